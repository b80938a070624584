/*
 * Writers for the physics types that have engine readers; each writes the fields in the order its
 * reader reads them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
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

    /// <summary>
    /// Vertices has no parameterless constructor, so the XML reader cannot make one by reflection;
    /// its XML is the points as a list of Vector2 ("x y x y ...").
    /// </summary>
    [ContentTypeSerializer]
    public class VerticesSerializer : ContentTypeSerializer<Vertices>
    {
        // The points are this element's own text, not a child element.
        static readonly ContentSerializerAttribute Points = new ContentSerializerAttribute { FlattenContent = true };

        protected override Vertices Deserialize(IntermediateReader input, ContentSerializerAttribute format, Vertices existingInstance)
        {
            return new Vertices(input.ReadRawObject<List<Vector2>>(Points));
        }

        protected override void Serialize(IntermediateWriter output, Vertices value, ContentSerializerAttribute format)
        {
            output.WriteRawObject<List<Vector2>>(value, Points);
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
