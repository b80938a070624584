/*
 * Owns the particle manager, the refraction and blur post-process effects and a list of generic
 * effects, and runs their updates on a background thread started in the constructor. That thread
 * loops until IsDisposed and calls ParticleManager.Update, then UpdateGenericEffects, about every
 * 16 ms at most. Draw runs on the caller's thread and renders a normal pass, then an additive
 * pass. The two threads share the particle lists and ActiveEffects, which are guarded by locks and
 * by IsDrawingGenericEffects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using PrireBex.Game;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Effects.Post;
using PrireBex.Effects.Post.Blur;
using PrireBex.Effects.Post.Refraction;
using PrireBex.Effects.Particles;
using System.Diagnostics;

namespace PrireBex.Effects
{
    public class EffectManager : GameModuleComponent
    {
        /// <summary>
        /// Set for the length of DrawGenericEffects. While it is true, the update thread leaves
        /// finished effects in the list instead of removing them.
        /// </summary>
        protected bool IsDrawingGenericEffects = false; // to prevent enumeration exceptions

        public bool IsDisposed { get; private set; }

        // Threading
        private Thread EffectUpdateThread;

        // Particle Manager
        public ParticleManager ParticleManager { get; private set; }

        // PostProcessor Manager
        private PostProcessBuffer PostProcessBuffer = null;
        public RefractionEffect RefractionEffect;
        public BlurEffect BlurEffect;

        private List<IEffect> ActiveEffects = new List<IEffect>();

        public EffectManager(GameModule game)
            : base(game)
        {
            
            PostProcessBuffer = new PostProcessBuffer(game);
            this.RefractionEffect = new RefractionEffect(game);
            this.BlurEffect = new BlurEffect(game);
            
            
            this.ParticleManager = new ParticleManager(this.ParentModule);

            var threadStart = new ThreadStart(() =>
            {
                Thread.CurrentThread.SetProcessorAffinity(4);

                // Timing - Similair procress as the one in game module.
                Thread.Sleep(1000);
                // The stopwatch is not started before the first pass. The first elapsed is
                // therefore 0, so the thread sleeps 16 ms and reports 0.016 s.
                var stopWatch = new Stopwatch();

                while (!this.IsDisposed)
                {
                    // Calculate elapsed game seconds since last frame
                    float elapsed = (float)stopWatch.ElapsedTicks / (float)System.Diagnostics.Stopwatch.Frequency;

                    // Frames are clamped to a 16 ms minimum. If the last update took 0.010 s, the
                    // thread sleeps (0.016 - 0.010) * 1000 = 6 ms and reports 0.016 s; an update
                    // of 0.025 s reports 0.025 s with no sleep. The stopwatch restarts after the
                    // sleep, so the next reading covers only the update work.
                    if (elapsed < 0.016f)
                    {
                        Thread.Sleep((int)(((0.016f) - elapsed) * 1000));
                        elapsed = 0.016f;
                    }
                    stopWatch.Reset();
                    stopWatch.Start();

                    // Adjust for time scaling.
                    if (this.ParentModule.TimeScale != 1.0f)
                        elapsed *= this.ParentModule.TimeScale;

                    // Elapsed is already scaled here: 0.016 s at a TimeScale of 0.5 becomes 0.008
                    // s. A paused game skips both updates, and because the stopwatch was already
                    // restarted, the loop keeps polling about every 16 ms until the game resumes.
                    if (this.ParentModule.AllowEffectPause && this.ParentModule.IsGamePaused)
                    {
                        continue;
                    }

                    // Particles are updated before generic effects on every pass.
                    this.ParticleManager.Update(elapsed);
                    this.UpdateGenericEffects(elapsed);
                }
            });
            this.EffectUpdateThread = new Thread(threadStart);
            this.EffectUpdateThread.Start();
        }

        /// <summary>
        /// Execute all post-processing effects currently stored in the post-proccess queue.
        /// </summary>
        public void ExecutePostProcessEffects(Matrix viewTransform)
        {
            // Refraction always runs before blur on the shared buffer.
            this.RefractionEffect.Process(PostProcessBuffer, viewTransform);
            this.BlurEffect.Process(PostProcessBuffer, viewTransform);
        }

        /// <summary>
        /// Execute a post-processing effect.
        /// </summary>
        /// <param name="effect"></param>
        public void ExecutePostProcessEffect(PrireBex.Effects.Post.IPostProcessEffect effect, Matrix viewTransform)
        {
            effect.Process(PostProcessBuffer, viewTransform);
        }

        /// <summary>
        /// Registers an effect with the EffectManager.
        /// </summary>
        public void RegisterEffect(IEffect effect)
        {
            // Duplicates are ignored, so an effect registered twice is still updated and drawn
            // only once per pass.
            lock (this.ActiveEffects)
            {
                if (!this.ActiveEffects.Contains(effect))
                    this.ActiveEffects.Add(effect);
            }
        }

        /// <summary>
        /// Called from the update thread. Drops effects that are no longer active unless a draw is
        /// in progress, and updates the rest.
        /// </summary>
        public void UpdateGenericEffects(float elapsed)
        {
            // The list lock is held for the whole walk, so a clear or register on another thread
            // cannot change the list under the index.
            lock (this.ActiveEffects)
            {
                // Loop through active effects
                for (int i = 0; i < this.ActiveEffects.Count; ++i)
                {
                    // Remove finished effects
                    if (!this.ActiveEffects[i].IsActive && !this.IsDrawingGenericEffects)
                    {
                        this.ActiveEffects.RemoveAt(i);
                        --i;
                        continue;
                    }
                    // Update active effects
                    if (this.ActiveEffects[i].IsActive)
                        this.ActiveEffects[i].Update(elapsed);
                }
            }
        }

        /// <summary>
        /// Draws only active effects whose additive flag matches the requested pass. The list lock
        /// is held so the update thread cannot remove entries during the foreach.
        /// </summary>
        public void DrawGenericEffects(bool additive)
        {
            this.IsDrawingGenericEffects = true;

            lock (this.ActiveEffects)
            {
                foreach (IEffect e in this.ActiveEffects)
                {
                    if (!e.IsActive) continue;
                    if (e.IsAdditive != additive) continue;
                    e.Draw(this.ParentModule.SpriteBatch);
                }
            }

            this.IsDrawingGenericEffects = false;
        }

        /// <summary>
        /// Empties the list under the same lock the update thread uses for removal.
        /// </summary>
        public void ClearGenericEffects()
        {
            lock (this.ActiveEffects)
            {
                this.ActiveEffects.Clear();
            }
        }

        public override void Draw()
        {
            // Draws with no camera transform for the additive pass.
            this.Draw(Matrix.Identity);
        }

        /// <summary>
        /// The caller must already have begun the SpriteBatch. The normal pass draws into that
        /// batch and ends it, an additive batch with the camera matrix follows, and a fresh
        /// alpha-blend batch is left open for the caller to continue drawing and end.
        /// </summary>
        public void Draw(Matrix cameraMatrix)
        {
            this.ParticleManager.DrawNormal();
            this.DrawGenericEffects(false);
            this.ParentModule.SpriteBatch.End();

            this.ParentModule.SpriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
            this.ParticleManager.DrawAdditive();
            this.DrawGenericEffects(true);
            this.ParentModule.SpriteBatch.End();

            this.ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, cameraMatrix);
        }

        public override void Dispose()
        {
            // Setting the flag lets the update loop exit at its next check.
            this.IsDisposed = true;
            this.RefractionEffect.Dispose();
        }
    }
}
