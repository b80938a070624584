/*
 * Writers for missions and their levels; each writes the fields in the order its engine reader
 * reads them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using PrireBex.Game.Level;
using PrireBex.Game.Level.Collision;
using PrireBex.Game.Level.Layout;
using PrireBex.Physics.Collisions;

namespace PrireBex.ContentPipeline
{
    [ContentTypeWriter]
    public class MissionWriter : EngineWriter<Mission, MissionReader>
    {
        protected override void Write(ContentWriter output, Mission value)
        {
            output.Write(value.Gravity);
            // Level is written in full by LevelWriter here, between the raw Gravity and
            // MissionSize values, so the reader must read it with ReadObject at exactly this
            // point.
            output.WriteObject(value.Level);
            output.Write(value.MissionSize);
            // Entities goes through WriteObject, so each entity in it is written by
            // MissionEntityWriter.
            output.WriteObject(value.Entities);
            output.WriteObject(value.MissionSettings);
        }
    }

    [ContentTypeWriter]
    public class MissionEntityWriter : EngineWriter<MissionEntity, MissionEntityReader>
    {
        protected override void Write(ContentWriter output, MissionEntity value)
        {
            output.Write(value.Type);
            // BinaryWriter.Write(byte[]) writes the raw bytes with no length in front, so the
            // reader must read exactly the 16 bytes that Guid.ToByteArray always gives.
            output.Write(value.EditorGUID.ToByteArray());
            output.WriteObject(value.Properties);
        }
    }

    /// <summary>
    /// Reads a mission entity's EditorGUID from its element's text, which the XML reader cannot
    /// fill by reflection.
    /// </summary>
    [ContentTypeSerializer]
    public class GuidSerializer : ContentTypeSerializer<System.Guid>
    {
        protected override System.Guid Deserialize(IntermediateReader input, ContentSerializerAttribute format, System.Guid existingInstance)
        {
            // The Guid constructor parses the element's text, and malformed text throws a
            // FormatException, which fails the content build for that file.
            return new System.Guid(input.Xml.ReadString());
        }

        protected override void Serialize(IntermediateWriter output, System.Guid value, ContentSerializerAttribute format)
        {
            // ToString gives the hyphenated form, which the Guid constructor in Deserialize reads
            // back unchanged.
            output.Xml.WriteString(value.ToString());
        }
    }

    [ContentTypeWriter]
    public class MissionEntityPropertyWriter : EngineWriter<MissionEntityProperty, MissionEntityPropertyReader>
    {
        protected override void Write(ContentWriter output, MissionEntityProperty value)
        {
            output.Write(value.Name);
            output.Write(value.IsProperty);
            output.Write(value.IsField);
            output.Write(value.LocalOnly);
            // Value is declared as object, so its runtime type picks the writer; any type with a
            // registered writer can be stored, and the reader gets it back through ReadObject.
            output.WriteObject<object>(value.Value);
        }
    }

    [ContentTypeWriter]
    public class LevelWriter : EngineWriter<Level, LevelReader>
    {
        protected override void Write(ContentWriter output, Level value)
        {
            // Resources, Layout and Collision are each written by their own writer below, in this
            // order.
            output.WriteObject(value.Resources);
            output.WriteObject(value.Layout);
            output.WriteObject(value.Collision);
        }
    }

    [ContentTypeWriter]
    public class LevelResourcesWriter : EngineWriter<LevelResources, LevelResourcesReader>
    {
        protected override void Write(ContentWriter output, LevelResources value)
        {
            output.WriteObject(value.ActiveSpriteSheetNames);
        }
    }

    [ContentTypeWriter]
    public class LevelLayoutWriter : EngineWriter<LevelLayout, LevelLayoutReader>
    {
        protected override void Write(ContentWriter output, LevelLayout value)
        {
            output.WriteObject(value.LayoutBlocks);
        }
    }

    [ContentTypeWriter]
    public class LevelLayoutBlockWriter : EngineWriter<LevelLayoutBlock, LevelLayoutBlockReader>
    {
        protected override void Write(ContentWriter output, LevelLayoutBlock value)
        {
            // Order and Effect go through WriteObject and carry a type index, while the fields
            // after them are raw writes; the reader must mix ReadObject and raw reads in this same
            // sequence.
            output.WriteObject(value.Order);
            output.WriteObject(value.Effect);
            output.Write(value.Origin);
            output.Write(value.Position);
            output.Write(value.Rotation);
            output.Write(value.Scale);
            output.Write(value.SourceSheet);
            output.Write(value.ParallaxStrength);
            // AnimationBatch is written by AnimationBatchWriter, nested inside the block's raw
            // fields.
            output.WriteObject(value.AnimationBatch);
            output.Write(value.SourceImage);
        }
    }

    [ContentTypeWriter]
    public class LevelCollisionWriter : EngineWriter<LevelCollision, LevelCollisionReader>
    {
        protected override void Write(ContentWriter output, LevelCollision value)
        {
            output.WriteObject(value.CollisionBlocks);
            // LevelGeometry is handled by GeomListWriter, which writes an empty list whatever this
            // field holds.
            output.WriteObject(value.LevelBody);
            output.WriteObject(value.LevelGeometry);
        }
    }

    [ContentTypeWriter]
    public class LevelCollisionBlockWriter : EngineWriter<LevelCollisionBlock, LevelCollisionBlockReader>
    {
        protected override void Write(ContentWriter output, LevelCollisionBlock value)
        {
            output.WriteObject(value.Vertices);
        }
    }

    /// <summary>
    /// Writes LevelCollision.LevelGeometry for the ListReader that LevelCollisionReader reads it
    /// with. A Geom cannot come from XML (it has no parameterless constructor) and the engine has no
    /// reader for one, so the stored list is always empty.
    /// </summary>
    [ContentTypeWriter]
    public class GeomListWriter : ContentTypeWriter<List<Geom>>
    {
        protected override void Write(ContentWriter output, List<Geom> value)
        {
            // ListReader reads a count and then that many items, so a count of 0 yields an empty
            // list, and the value passed in is never looked at.
            output.Write(0);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            // Only the reader is named; the runtime type comes from the base ContentTypeWriter.
            return typeof(ListReader<Geom>).AssemblyQualifiedName;
        }
    }

    /// <summary>
    /// Keeps the XML reader from describing Geom by reflection, which fails on its collision
    /// delegate. A Geom cannot come from XML, so LevelCollision XML leaves LevelGeometry out.
    /// </summary>
    [ContentTypeSerializer]
    public class GeomSerializer : ContentTypeSerializer<Geom>
    {
        protected override Geom Deserialize(IntermediateReader input, ContentSerializerAttribute format, Geom existingInstance)
        {
            // InvalidContentException makes the pipeline report a build error for the XML file
            // instead of crashing.
            throw new InvalidContentException("A Geom cannot be read from XML; give the level's collision as CollisionBlocks.");
        }

        protected override void Serialize(IntermediateWriter output, Geom value, ContentSerializerAttribute format)
        {
            // Writing a Geom to XML is not supported either; the serializer exists only to stop
            // reflection over Geom.
            throw new System.NotSupportedException();
        }
    }
}
