/*
 * Writers for animation batches; each writes the fields in the order its engine reader reads them.
 */
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using PrireBex.Animation;

namespace PrireBex.ContentPipeline
{
    [ContentTypeWriter]
    public class AnimationBatchWriter : EngineWriter<AnimationBatch, AnimationBatchReader>
    {
        protected override void Write(ContentWriter output, AnimationBatch value)
        {
            output.WriteObject(value.Instructions);
        }
    }

    [ContentTypeWriter]
    public class AnimationBatchInstructionWriter : EngineWriter<AnimationBatchInstruction, AnimationBatchInstructionReader>
    {
        protected override void Write(ContentWriter output, AnimationBatchInstruction value)
        {
            output.Write(value.AutoExecute);
            output.Write(value.Duration);
            // The enum is written as one byte, so the reader must read a byte, and only values 0
            // to 255 come back intact.
            output.Write((byte)value.EndEvent);
            // Typed as object, so the writer of the value's runtime type is chosen and its type
            // index written first; the same applies to StartValue below.
            output.WriteObject<object>(value.EndValue);
            output.Write(value.PropertyName);
            output.WriteObject<object>(value.StartValue);
            // Each WriteObject call here uses the writer registered for that value's type and
            // writes its type index first.
            output.WriteObject(value.AnimationCurve);
        }
    }
}
