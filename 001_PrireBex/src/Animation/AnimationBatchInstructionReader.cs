/*
 * Loads an AnimationBatchInstruction from compiled content, filling the given instance or a new
 * one. Fields are read in a fixed order that must match how the content was written.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using PrireBex.Animation;

namespace PrireBex.Animation
{
    public class AnimationBatchInstructionReader : ContentTypeReader<AnimationBatchInstruction>
    {
        protected override AnimationBatchInstruction Read(ContentReader input, AnimationBatchInstruction existingInstance)
        {
            if (existingInstance == null) existingInstance = new AnimationBatchInstruction();
            existingInstance.AutoExecute = input.ReadBoolean();
            existingInstance.Duration = input.ReadSingle();
            // EndEvent is stored as one byte, and the start and end values are read as objects so
            // their types come from the content.
            existingInstance.EndEvent = (AnimationBatchInstructionEndEvent)input.ReadByte();
            existingInstance.EndValue = input.ReadObject<object>();
            existingInstance.PropertyName = input.ReadString();
            existingInstance.StartValue = input.ReadObject<object>();
            existingInstance.AnimationCurve = input.ReadObject<Microsoft.Xna.Framework.Curve>();
            return existingInstance;
        }
    }
}
