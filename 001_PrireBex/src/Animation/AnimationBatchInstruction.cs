/*
 * One animation step: a named property moved from StartValue to EndValue over Duration, optionally
 * shaped by AnimationCurve. Batch, Target and OnFinished are set at runtime, not loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Animation
{
    public class AnimationBatchInstruction
    {
        [ContentSerializerIgnore]
        public AnimationBatch Batch;

        [ContentSerializerIgnore]
        public IAnimatable Target;

        public string PropertyName;
        public float Duration;
        public object StartValue;
        public object EndValue;

        [ContentSerializerIgnore]
        public AnimationInstance.AnimationFinishedDelegate OnFinished;

        public uint CurrentAnimationID;

        public bool AutoExecute = false;

        public AnimationBatchInstructionEndEvent EndEvent;

        [ContentSerializer(AllowNull = true)]
        public Curve AnimationCurve;

        /// <summary>
        /// Tells the owning batch first, then runs the optional OnFinished callback; Batch must be
        /// set.
        /// </summary>
        public void Finished()
        {
            // Read first, because a Loop or Reverse restart clears OnFinished.
            AnimationInstance.AnimationFinishedDelegate onFinished = this.OnFinished;
            this.Batch.InstructionFinished(this.Target, this);
            if (onFinished != null) onFinished();
        }
    }
}
