/*
 * Runs one timed interpolation of a named property on an IAnimatable, between two values,
 * optionally shaped by an XNA Curve. Initialize picks one of four typed handlers from the runtime
 * type of the start value, mapping Color to Vector4, and resets progress to 0. Each frame, Animate
 * advances progress by elapsed seconds, passes the clamped or curve-mapped fraction to the chosen
 * handler, and fires the finished callback once progress reaches 1. IsActive reads progress only,
 * and Cancel ends it without the callback.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Animation
{
    using PrireBex.Animation.Handlers;

    public class AnimationInstance
    {
        public uint ID { get; private set; }
        public IAnimatable AnimatedObject { get; private set; }
        /// <summary>
        /// Derived purely from progress, so a new instance reads inactive until Initialize runs.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return LerpPosition < 1.0f;
            }
        }

        public bool IsImportant;

        public delegate void AnimationFinishedDelegate();
        /// <summary>
        /// Called from Animate on the step where progress reaches 1 and may be null.
        /// </summary>
        private AnimationFinishedDelegate OnAnimationFinished;
        
        /// <summary>
        /// Selects which handler Animate updates; Color values are stored under Vector4.
        /// </summary>
        private AnimationFieldType Type;

        /// <summary>
        /// Optional easing; when null, the linear fraction goes straight to the handler.
        /// </summary>
        private Curve AnimationCurve;

        private FloatAnimationHandler FloatAnimation = new FloatAnimationHandler();
        private Vector2AnimationHandler Vector2Animation = new Vector2AnimationHandler();
        private Vector3AnimationHandler Vector3Animation = new Vector3AnimationHandler();
        private Vector4AnimationHandler Vector4Animation = new Vector4AnimationHandler(); 
        
        /// <summary>
        /// Starts at 1.0 so IsActive is false before Initialize.
        /// </summary>
        private float LerpPosition = 1.0f;
        /// <summary>
        /// Progress gained per second of elapsed time, set to 1/duration.
        /// </summary>
        private float LerpPerSecond = 0.0f;

        public AnimationInstance(uint id)
        {
            ID = id;
        }

        public void Initialize(IAnimatable o, string propName, object valueOne, object valueTwo, float duration, AnimationFinishedDelegate finishedDelegate, Curve animCurve)
        {
            AnimatedObject = o;
            AnimationCurve = animCurve;
            OnAnimationFinished = finishedDelegate;

            // Only valueOne's type is checked, and valueTwo is cast to the same type, so a
            // mismatched pair fails at that cast.
            Type t = valueOne.GetType();

            if (t == typeof(float))
            {
                Type = AnimationFieldType.Float;
                FloatAnimation.Initialize(o, propName, (float)valueOne, (float)valueTwo);
            }
            else if (t == typeof(Vector2))
            {
                Type = AnimationFieldType.Vector2;
                Vector2Animation.Initialize(o, propName, (Vector2)valueOne, (Vector2)valueTwo);
            }
            else if (t == typeof(Vector3))
            {
                Type = AnimationFieldType.Vector3;
                Vector3Animation.Initialize(o, propName, (Vector3)valueOne, (Vector3)valueTwo);
            }
            else if (t == typeof(Vector4))
            {
                Type = AnimationFieldType.Vector4;
                Vector4Animation.Initialize(o, propName, (Vector4)valueOne, (Vector4)valueTwo);
            }
            else if (t == typeof(Color))
            {
                Type = AnimationFieldType.Vector4;
                Vector4Animation.Initialize(o, propName, ((Color)valueOne).ToVector4(), ((Color)valueTwo).ToVector4());
            }
            else
                throw new Exception("Could not find handler for given value type!");
            
            // Example: duration 0.5 gives 2 per second, so 0.25 s of Animate calls brings progress
            // to 0.5.
            LerpPerSecond = 1.0f / duration;
            LerpPosition = 0.0f;
        }

        public void Animate(float elapsed)
        {
            // Clamped so the last frame lands exactly on the end value; at 0.9 with rate 2 and
            // elapsed 0.1, 0.9 + 0.2 = 1.1 becomes 1.0.
            float lp = Math.Min(LerpPosition + (LerpPerSecond * elapsed), 1.0f);
            switch (Type)
            {
                case AnimationFieldType.Float:
                    FloatAnimation.Update(AnimationCurve != null ? AnimationCurve.Evaluate(lp) : lp);
                    break;
                case AnimationFieldType.Vector2:
                    Vector2Animation.Update(AnimationCurve != null ? AnimationCurve.Evaluate(lp) : lp);
                    break;
                case AnimationFieldType.Vector3:
                    Vector3Animation.Update(AnimationCurve != null ? AnimationCurve.Evaluate(lp) : lp);
                    break;
                case AnimationFieldType.Vector4:
                    Vector4Animation.Update(AnimationCurve != null ? AnimationCurve.Evaluate(lp) : lp);
                    break;
            }

            // The exact comparison holds because of the clamp above. Animate does not check
            // IsActive, so every later call also takes this branch and invokes the callback again.
            if (lp == 1.0f)
            {
                // Later Animate calls then pass the raw fraction instead of a curve value.
                AnimationCurve = null;
                if (OnAnimationFinished != null)
                    OnAnimationFinished();
            }

            // Stored after the callback runs, so IsActive still reads true inside it, and a
            // restart through Initialize inside the callback is overwritten to 1 here.
            LerpPosition = lp;
        }

        public void Cancel()
        {
            // The finished callback is not called, and the property keeps its last interpolated
            // value.
            LerpPosition = 1.0f;
        }
    }
}
