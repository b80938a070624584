/*
 * Writers for the physics types that have engine readers; each writes the fields in the order its
 * reader reads them.
 */
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Dynamics;

namespace PrireBex.ContentPipeline
{
    [ContentTypeWriter]
    public class AABBWriter : EngineWriter<AABB, AABBReader>
    {
        protected override void Write(ContentWriter output, AABB value)
        {
            output.Write(value.min);
            output.Write(value.max);
        }
    }

    [ContentTypeWriter]
    public class VerticesWriter : EngineWriter<Vertices, VerticesReader>
    {
        protected override void Write(ContentWriter output, Vertices value)
        {
            output.WriteObject(value.ToArray());
        }
    }

    [ContentTypeWriter]
    public class BodyWriter : EngineWriter<Body, BodyReader>
    {
        protected override void Write(ContentWriter output, Body value)
        {
            output.Write(value.Enabled);
            output.Write(value.IgnoreGravity);
            output.Write(value.IsStatic);
            output.Write(value.LinearDragCoefficient);
            output.Write(value.linearVelocity);
            output.Write(value.Mass);
            output.Write(value.MomentOfInertia);
            output.Write(value.Position);
            output.Write(value.Rotation);
            output.Write(value.RotationalDragCoefficient);
        }
    }
}
