/*
 * Holds the per-run state of one particle effect: the effect it plays, an emitter clock, emit
 * timers, a position and the particle lists it draws. Initialize binds an effect and must run
 * before Update or GetLifePercent, since both read Effect. Update hands the instance to the effect
 * to advance it, and the two draw methods render its lists. Reset rewinds the clocks for another
 * run, while Dispose only clears flags, so the object can be initialized again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace PrireBex.Effects.Particles
{
    public class ParticleEffectInstance : IDisposable
    {
        public bool IsActive;
        public bool KeepAlive;
        public bool Disposed { get; private set; }
        public float EmitterDuration;
        public float[] TimeToEmit;
        public float RotationOffset;
        public ParticleEffect Effect { get; private set; }

        public Vector2 Position;
        public bool LoopEffect;
        public ParticleList ActiveParticles;

        public ParticleEffectInstance()
        {
            // Ten emit timers, zeroed by every Initialize and Reset.
            TimeToEmit = new float[10];
            ActiveParticles = new ParticleList();
        }

        /// <summary>
        /// Make this instance available for use
        /// </summary>
        /// <param name="pe"></param>
        public void Initialize(ParticleEffect pe)
        {
            //Perform a reset
            for (int i = 0; i < TimeToEmit.Length; i++)
                TimeToEmit[i] = 0;

            // LoopEffect, KeepAlive and Position are not touched here, so they keep whatever
            // values the caller last set.
            Disposed = false;
            IsActive = true;
            EmitterDuration = 0;
            Effect = pe;
            RotationOffset = 0;
        }

        /// <summary>
        /// Update this particle instance
        /// </summary>
        public void Update(float elapsed)
        {

            Effect.Update(elapsed, this);
        }

        /// <summary>
        /// Render the normal particles
        /// </summary>
        /// <param name="sb"></param>
        public void DrawNormal(SpriteBatch sb)
        {
            // Locking the list keeps this loop from overlapping with any other code that locks the
            // same list object while changing it.
            lock (ActiveParticles.NormalParticles)
            {
                for (int i = 0; i < ActiveParticles.NormalParticles.Count; i++)
                {
                    ActiveParticles.NormalParticles[i].Draw(sb);
                }
            }
        }

        /// <summary>
        /// Render the additive particles
        /// </summary>
        /// <param name="sb"></param>
        public void DrawAdditive(SpriteBatch sb)
        {
            lock (ActiveParticles.AdditiveParticles)
            {
                for (int i = 0; i < ActiveParticles.AdditiveParticles.Count; i++)
                {
                    ActiveParticles.AdditiveParticles[i].Draw(sb);
                }
            }
        }

        /// <summary>
        /// Reset this particle to be re-used on another run
        /// </summary>
        public void Reset()
        {
            // Unlike Initialize, this leaves Effect, IsActive and Disposed as they are.
            EmitterDuration = 0;
            for (int i = 0; i < TimeToEmit.Length; i++)
                TimeToEmit[i] = 0;
        }

        public float GetLifePercent()
        {
            // Example: EmitterDuration 1.5 with Life 3 gives 0.5; the result passes 1 once the
            // clock exceeds Life, and a Life of zero gives infinity or NaN.
            return EmitterDuration / Effect.Life; 
        }

        /// <summary>
        /// Deinitialize the particle
        /// </summary>
        public void Dispose()
        {
            Disposed = true;
            IsActive = false;
            LoopEffect = false;
            KeepAlive = false;
        }
    }
}
