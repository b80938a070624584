/*
 * Animates named properties using a fixed pool of AnimationInstance objects, handing free ones out
 * through an AnimationQueue and taking them back once they stop. Animate takes a free instance and
 * initializes it, or returns ID 0 (no animation) when every instance is in use. Update steps every
 * active instance by the elapsed time and returns any that have just finished. The cancel methods
 * stop instances by ID, by target object, or all at once, and return them to the queue. Update and
 * the cancel methods lock on the Animator, but Animate does not.
 */
using System;

namespace PrireBex.Animation
{
    public class Animator : IDisposable
    {
        public AnimationInstance[] Animations;
        public AnimationQueue FreeAnimations;

        public bool Disposed { get; private set; }

        public Animator(uint maxAnimations)
        {
            // Slot i gets ID i + 1, so IDs start at one; maxAnimations 3 gives IDs 1, 2 and 3.
            Animations = new AnimationInstance[maxAnimations];
            FreeAnimations = new AnimationQueue();

            for (uint i = 0; i < maxAnimations; i++)
            {
                Animations[i] = new AnimationInstance(i + 1);
                // Every slot begins in the free queue.
                FreeAnimations.ReleaseAnimation(Animations[i]);
            }
        }

        public uint Animate(IAnimatable o, string propName,
                        object valueTwo, float duration,
                        AnimationInstance.AnimationFinishedDelegate finishedDelegate,
                        Microsoft.Xna.Framework.Curve animationCurve,
                        bool isImportant)
        {
            // The start value is the property's current value, read through ReflectionHelper.
            return Animate(o, propName, ReflectionHelper.GetValue(o, propName), valueTwo, duration, finishedDelegate, animationCurve, isImportant);
        }

        public uint Animate(IAnimatable o, string propName,
                        object valueOne, object valueTwo, float duration,
                        AnimationInstance.AnimationFinishedDelegate finishedDelegate = null,
                        Microsoft.Xna.Framework.Curve animCurve = null,
                        bool isImportant = false)
        {
            AnimationInstance ai = FreeAnimations.RequestAnimation();
            // With no free instance the animation is refused.
            if (ai == null) return 0;

            ai.Initialize(o, propName, valueOne, valueTwo, duration, finishedDelegate, animCurve);
            // Set after Initialize, so it applies to this run of the instance.
            ai.IsImportant = isImportant;

            return ai.ID;
        }

        public void Update(float elapsed)
        {
            lock (this)
            {
                for (int i = 0; i < Animations.Length; i++)
                {
                    if (Animations[i].IsActive)
                    {
                        // Activity is checked again after stepping, so an instance that ended
                        // during this step returns to the queue in the same update.
                        Animations[i].Animate(elapsed);
                        if (!Animations[i].IsActive) FreeAnimations.ReleaseAnimation(Animations[i]);
                    }
                }
            }
        }

        public void Dispose()
        {
            // Only the flag is set; the pool and the queue are left untouched.
            Disposed = true;
        }

        public void CancelAnimation(uint animID)
        {
            lock (this)
            {
                for (int i = 0; i < Animations.Length; i++)
                {
                    // Only an active slot is cancelled and released, since idle slots have already
                    // been returned to the queue.
                    if (Animations[i].ID == animID &&
                        Animations[i].IsActive)
                    {
                        Animations[i].Cancel();
                        FreeAnimations.ReleaseAnimation(Animations[i]);
                    }
                }
            }
        }

        public void CancelAnimationsFor(IAnimatable cancelObject)
        {
            lock (this)
            {
                for (int i = 0; i < Animations.Length; i++)
                {
                    if (Animations[i].IsActive &&
                        Animations[i].AnimatedObject == cancelObject)
                    {
                        Animations[i].Cancel();
                        FreeAnimations.ReleaseAnimation(Animations[i]);
                    }
                }
            }
        }

        public void CancelAllAnimations(bool cancelImportant)
        {
            lock (this)
            {
                for (int i = 0; i < Animations.Length; i++)
                {
                    if (Animations[i].IsActive)
                    {
                        // Important animations are skipped only when cancelImportant is false.
                        // With true, every active animation is cancelled.
                        if (Animations[i].IsImportant && Animations[i].IsImportant != cancelImportant) continue;

                        Animations[i].Cancel();
                        FreeAnimations.ReleaseAnimation(Animations[i]);
                    }
                }
            }
        }

    }
}
