/*
 * Writers for particle effects and trails; each writes the fields in the order its engine reader
 * reads them.
 */
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using PrireBex.Effects.Particles;

namespace PrireBex.ContentPipeline
{
    [ContentTypeWriter]
    public class ParticleEffectWriter : EngineWriter<ParticleEffect, ParticleEffectReader>
    {
        protected override void Write(ContentWriter output, ParticleEffect value)
        {
            output.Write(value.Name);
            // Emitter is written in full by ParticleEmitterWriter between the raw Name and Life
            // values.
            output.WriteObject(value.Emitter);
            output.Write(value.Life);
        }
    }

    [ContentTypeWriter]
    public class ParticleEmitterWriter : EngineWriter<ParticleEmitter, ParticleEmitterReader>
    {
        protected override void Write(ContentWriter output, ParticleEmitter value)
        {
            // GlobalOpacity is a LinearProperty, so it goes through LinearPropertyWriter here.
            output.WriteObject(value.GlobalOpacity);
            output.WriteObject(value.ParticleTypes);
            output.WriteObject(value.Shape);
        }
    }

    [ContentTypeWriter]
    public class ParticleTrailWriter : EngineWriter<ParticleTrail, ParticleTrailReader>
    {
        protected override void Write(ContentWriter output, ParticleTrail value)
        {
            output.Write(value.Name);
            // Each particle type in the collection is written by ParticleTypeWriter.
            output.WriteObject(value.ParticleTypes);
        }
    }

    [ContentTypeWriter]
    public class ParticleTypeWriter : EngineWriter<ParticleType, ParticleTypeReader>
    {
        protected override void Write(ContentWriter output, ParticleType value)
        {
            // The fields follow alphabetical order by name, except Additive, which comes last.
            // Name and TextureName are raw writes, and every other field goes through WriteObject
            // with a type index. A new field must go where the reader expects it, not where its
            // name would sort.
            output.WriteObject(value.BlueTint);
            output.WriteObject(value.BlueTintVariation);
            output.WriteObject(value.EmissionAngle);
            output.WriteObject(value.EmissionRange);
            output.WriteObject(value.GreenTint);
            output.WriteObject(value.GreenTintVariation);
            output.WriteObject(value.Height);
            output.WriteObject(value.HeightVariation);
            output.WriteObject(value.Life);
            output.WriteObject(value.LifeVariation);
            output.WriteObject(value.MotionRandom);
            output.WriteObject(value.MotionRandomVariation);
            output.Write(value.Name);
            output.WriteObject(value.Opacity);
            output.WriteObject(value.OpacityVariation);
            // OverLifeSettings is written in full by OverLifeSettingsWriter, in the middle of this
            // sequence.
            output.WriteObject(value.OverLifeSettings);
            output.WriteObject(value.Quantity);
            output.WriteObject(value.QuantityVariation);
            output.WriteObject(value.RedTint);
            output.WriteObject(value.RedTintVariation);
            output.WriteObject(value.Spin);
            output.WriteObject(value.SpinVariation);
            output.Write(value.TextureName);
            output.WriteObject(value.Velocity);
            output.WriteObject(value.VelocityVariation);
            output.WriteObject(value.Weight);
            output.WriteObject(value.WeightVariation);
            output.WriteObject(value.Width);
            output.WriteObject(value.WidthVariation);
            // Additive comes after WidthVariation, so the reader must take this bool last, not in
            // name order.
            output.Write(value.Additive);
        }
    }

    [ContentTypeWriter]
    public class OverLifeSettingsWriter : EngineWriter<OverLifeSettings, OverLifeSettingsReader>
    {
        protected override void Write(ContentWriter output, OverLifeSettings value)
        {
            // Each over-life curve is written by LinearPropertyWriter, in alphabetical order by
            // field name.
            output.WriteObject(value.BlueTint);
            output.WriteObject(value.GreenTint);
            output.WriteObject(value.Height);
            output.WriteObject(value.MotionRandom);
            output.WriteObject(value.Opacity);
            output.WriteObject(value.RedTint);
            output.WriteObject(value.Spin);
            output.WriteObject(value.Velocity);
            output.WriteObject(value.Weight);
            output.WriteObject(value.Width);
        }
    }

    /// <summary>
    /// Names LinearPropertyReader rather than the nested LinearProperty.Reader: both fill the
    /// LinearProperty that OverLifeSettingsReader, ParticleTypeReader and ParticleEmitterReader read
    /// with ReadObject, but only LinearPropertyReader keeps the bounds and description as well.
    /// </summary>
    [ContentTypeWriter]
    public class LinearPropertyWriter : EngineWriter<LinearProperty, LinearPropertyReader>
    {
        protected override void Write(ContentWriter output, LinearProperty value)
        {
            // The bounds and Description are raw writes; only Values carries a type index, so the
            // reader reads three raw values and then one ReadObject.
            output.Write(value.BoundsLower);
            output.Write(value.BoundsUpper);
            output.Write(value.Description);
            output.WriteObject(value.Values);
        }
    }

    /// <summary>
    /// Names the stand-alone EmitterShapeReader, like every other particle writer, rather than the
    /// nested EmitterShape.Reader; both read the same four values, in different orders.
    /// </summary>
    [ContentTypeWriter]
    public class EmitterShapeWriter : EngineWriter<EmitterShape, EmitterShapeReader>
    {
        protected override void Write(ContentWriter output, EmitterShape value)
        {
            // Offset and Size are raw writes, and PossibleOffsets and Type go through WriteObject;
            // the reader must follow this same order, which differs from that of the nested
            // EmitterShape.Reader.
            output.Write(value.Offset);
            output.WriteObject(value.PossibleOffsets);
            output.Write(value.Size);
            output.WriteObject(value.Type);
        }
    }
}
