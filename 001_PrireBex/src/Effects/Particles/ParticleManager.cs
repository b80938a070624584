/*
 * Keeps fixed pools of 100 particle effect instances and 100 trail instances, caches each loaded
 * effect and trail definition by its content path, and updates and draws the instances in use.
 * Update runs on the effect update thread that EffectManager starts, while DrawNormal and
 * DrawAdditive run from the draw call, so the active lists are shared between threads and guarded
 * by locks on the lists themselves. Effects move between the free queue and the active list
 * directly under those locks. Trails instead pass through AddTrailQueue and RemoveTrailQueue,
 * which Update drains, so only Update changes the active trail list. Where several locks are
 * taken, the active list is locked first, then the free queue, then the particle lists.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing.Sprites;
using PrireBex.Game;
using Microsoft.Xna.Framework.Content;
using PrireBex.Game.Entities.Management;
using PrireBex.Game.Entities.Objects.Emitters;

namespace PrireBex.Effects.Particles
{
    public class ParticleManager : IDisposable
    {
        /// <summary>
        /// Effect instances currently handed out. Update and the draw methods walk this list, and
        /// it is also the lock object for effect bookkeeping.
        /// </summary>
        private List<ParticleEffectInstance> ActiveEffectInstances = new List<ParticleEffectInstance>();
        /// <summary>
        /// Idle effect instances, filled once with 100 in the constructor and never grown, so
        /// RequestEffect throws once all of them are in use.
        /// </summary>
        private Queue<ParticleEffectInstance> FreeEffectInstances = new Queue<ParticleEffectInstance>();

        private List<ParticleTrailInstance> ActiveTrailInstances = new List<ParticleTrailInstance>();
        private Queue<ParticleTrailInstance> FreeTrailInstances = new Queue<ParticleTrailInstance>();
        /// <summary>
        /// Trails requested since the last Update; they join ActiveTrailInstances only when Update
        /// drains this queue.
        /// </summary>
        private Queue<ParticleTrailInstance> AddTrailQueue = new Queue<ParticleTrailInstance>();
        /// <summary>
        /// Retired trails waiting for Update to release their particles and take them out of
        /// ActiveTrailInstances.
        /// </summary>
        private Queue<ParticleTrailInstance> RemoveTrailQueue = new Queue<ParticleTrailInstance>();

        public bool Enabled = true;

        /// <summary>
        /// Definitions loaded through the module's content manager, keyed by path, so each path is
        /// loaded and bound for drawing only once and then shared by every instance of it.
        /// </summary>
        private Dictionary<string, ParticleEffect> LoadedEffects = new Dictionary<string, ParticleEffect>();
        private Dictionary<string, ParticleTrail> LoadedTrails = new Dictionary<string, ParticleTrail>();

        private GameModule ParentModule = null;
        private DynamicSpriteSheet ParticleSheet = null;

        public ParticleManager(GameModule module)
        {
            this.ParentModule = module;

            // Fills both pools up front, and nothing adds to them later, so this count caps how
            // many effects and trails can be requested at once.
            for (int i = 0; i < 100; ++i)
            {
                FreeEffectInstances.Enqueue(new ParticleEffectInstance());
                FreeTrailInstances.Enqueue(new ParticleTrailInstance());
            }
        }

        /// <summary>
        /// Must run before the first request that loads a new path, because newly loaded
        /// definitions are bound to this sheet; definitions already cached keep the sheet they were
        /// bound to.
        /// </summary>
        public void LoadParticleResources(DynamicSpriteSheet particleSprites)
        {
            this.ParticleSheet = particleSprites;
        }

        public ParticleEffectInstance RequestEffect(string effectPath)
        {
            lock (this.ActiveEffectInstances)
            {
                lock (this.FreeEffectInstances)
                {
                    if (this.FreeEffectInstances.Count == 0)
                        throw new Exception("No free particle effect instances.");

                    // The first request for a path loads and binds the definition; later requests
                    // reuse the cached one.
                    if (!this.LoadedEffects.ContainsKey(effectPath))
                    {
                        var effect = this.ParentModule.Content.Load<ParticleEffect>(ResourcePool.Game, effectPath);
                        effect.InitializeDrawing(this.ParticleSheet);
                        this.LoadedEffects.Add(effectPath, effect);
                    }

                    var instance = this.FreeEffectInstances.Dequeue();
                    // The same cached definition backs every instance of this path.
                    instance.Initialize(this.LoadedEffects[effectPath]);

                    this.ActiveEffectInstances.Add(instance);

                    return instance;
                }
            }
        }

        /// <summary>
        /// Releases every particle of the instance back to ParticleFactory, then moves the instance
        /// from the active list to the free queue. Locks are taken in the same order as in
        /// RequestEffect. A null instance returns once the locks are held and changes nothing.
        /// </summary>
        public void Retire(ParticleEffectInstance instance)
        {
            lock (this.ActiveEffectInstances)
            {
                lock (this.FreeEffectInstances)
                {
                    if (instance == null) return;

                    lock (instance.ActiveParticles.AdditiveParticles)
                    {
                        // Always takes index 0 until the list is empty, releasing each particle
                        // before removing it from the list.
                        while (instance.ActiveParticles.AdditiveParticles.Count > 0)
                        {
                            ParticleFactory.ReleaseParticle(instance.ActiveParticles.AdditiveParticles[0]);
                            instance.ActiveParticles.AdditiveParticles.RemoveAt(0);
                        }
                    }
                    lock (instance.ActiveParticles.NormalParticles)
                    {
                        while (instance.ActiveParticles.NormalParticles.Count > 0)
                        {
                            ParticleFactory.ReleaseParticle(instance.ActiveParticles.NormalParticles[0]);
                            instance.ActiveParticles.NormalParticles.RemoveAt(0);
                        }
                    }

                    this.ActiveEffectInstances.Remove(instance);
                    this.FreeEffectInstances.Enqueue(instance);
                }
            }
        }

        /// <summary>
        /// Unlike RequestEffect, this takes no lock on the free queue or the definition cache. The
        /// new trail is only queued here; it is updated and drawn from the next Update onward.
        /// </summary>
        public ParticleTrailInstance RequestTrail(string effectPath)
        {
            if (this.FreeTrailInstances.Count == 0)
                throw new Exception("No free particle trail instances.");

            if (!this.LoadedTrails.ContainsKey(effectPath))
            {
                var effect = this.ParentModule.Content.Load<ParticleTrail>(ResourcePool.Game, effectPath);
                effect.InitializeDrawing(this.ParticleSheet);
                LoadedTrails.Add(effectPath, effect);
            }

            var instance = this.FreeTrailInstances.Dequeue();
            instance.Initialize(this.LoadedTrails[effectPath]);

            lock (this.AddTrailQueue)
            {
                this.AddTrailQueue.Enqueue(instance);
            }

            return instance;
        }

        /// <summary>
        /// The instance goes back on the free queue at once. Its particles are released, and it
        /// leaves the active list, only when Update next drains RemoveTrailQueue.
        /// </summary>
        public void Retire(ParticleTrailInstance instance)
        {
            if (instance == null) return;

            this.FreeTrailInstances.Enqueue(instance);

            lock (this.RemoveTrailQueue)
            {
                this.RemoveTrailQueue.Enqueue(instance);
            }
        }

        /// <summary>
        /// Checks that an effect instance is free, then requests a ParticleEmitter entity from the
        /// module's entity factory and sets its position, looping flag and effect path. No effect
        /// instance is taken from the pool here; only the path is stored on the emitter.
        /// </summary>
        public PrireBex.Game.Entities.Objects.Emitters.ParticleEmitter CreateParticleEmitter(string effect, Vector2 position, bool loop = false)
        {
            if (this.FreeEffectInstances.Count == 0)
                throw new Exception("No free particle effect instances.");

            // request particle emitter entity
            var emitter = this.ParentModule.EntityFactory.Request(EntityTypeLibrary.GetType("ParticleEmitter"), null, 0, true, false) as PrireBex.Game.Entities.Objects.Emitters.ParticleEmitter;
            emitter.SetPosition(position);
            emitter.LoopEffect = loop;
            emitter.EffectPath = effect;

            return emitter;
        }

        public void Update(float elapsed)
        {
            if (!this.Enabled) return;

            // loop effects
            for (int i = this.ActiveEffectInstances.Count - 1; i >= 0; --i)
            {
                // An effect is retired only when it is disposed, has no live particles and is not
                // kept alive, so a disposed effect keeps updating until its last particle is gone.
                // The loop runs backwards so that Retire's removal does not shift entries still to
                // be visited.
                if (this.ActiveEffectInstances[i].Disposed && this.ActiveEffectInstances[i].ActiveParticles.Count == 0 && !this.ActiveEffectInstances[i].KeepAlive)
                    this.Retire(this.ActiveEffectInstances[i]);
                else
                    this.ActiveEffectInstances[i].Update(elapsed);
            }

            // dump old trails in the remove queue
            // and move queued trails into the active trails list
            ParticleTrailInstance trail;
            // Removals are processed before additions, all while the active trail lock is held, so
            // a draw never sees the list half changed.
            lock (this.ActiveTrailInstances)
            {
                lock (this.RemoveTrailQueue)
                {
                    while (this.RemoveTrailQueue.Count > 0)
                    {
                        trail = this.RemoveTrailQueue.Dequeue();

                        lock (trail.ActiveParticles.AdditiveParticles)
                        {
                            while (trail.ActiveParticles.AdditiveParticles.Count > 0)
                            {
                                ParticleFactory.ReleaseParticle(trail.ActiveParticles.AdditiveParticles[0]);
                                trail.ActiveParticles.AdditiveParticles.RemoveAt(0);
                            }
                        }
                        lock (trail.ActiveParticles.NormalParticles)
                        {
                            while (trail.ActiveParticles.NormalParticles.Count > 0)
                            {
                                ParticleFactory.ReleaseParticle(trail.ActiveParticles.NormalParticles[0]);
                                trail.ActiveParticles.NormalParticles.RemoveAt(0);
                            }
                        }

                        this.ActiveTrailInstances.Remove(trail);
                    }
                }

                lock (this.AddTrailQueue)
                {
                    while (this.AddTrailQueue.Count > 0)
                    {
                        this.ActiveTrailInstances.Add(this.AddTrailQueue.Dequeue());
                    }
                }
            }

            // update trails
            for (int i = this.ActiveTrailInstances.Count - 1; i >= 0; --i)
            {
                // Trails are updated outside the lock; only this method adds or removes active
                // trails, so the count cannot change under the loop.
                this.ActiveTrailInstances[i].Update(elapsed);
            }
        }

        /// <summary>
        /// Draws the non-additive particles of every active effect and trail into the module's
        /// SpriteBatch, which the caller must already have begun. The locks stop the update thread
        /// from changing either list during the loop.
        /// </summary>
        public void DrawNormal()
        {
            if (!this.Enabled) return;

            lock (this.ActiveEffectInstances)
            {
                for (int i = 0; i < this.ActiveEffectInstances.Count; i++)
                {
                    this.ActiveEffectInstances[i].DrawNormal(this.ParentModule.SpriteBatch);
                }
            }

            lock (this.ActiveTrailInstances)
            {
                for (int i = 0; i < this.ActiveTrailInstances.Count; i++)
                {
                    this.ActiveTrailInstances[i].DrawNormal(this.ParentModule.SpriteBatch);
                }
            }
        }

        /// <summary>
        /// Same walk as DrawNormal but for additive particles; EffectManager calls it inside an
        /// additive-blend batch.
        /// </summary>
        public void DrawAdditive()
        {
            if (!this.Enabled) return;

            lock (this.ActiveEffectInstances)
            {
                for (int i = 0; i < this.ActiveEffectInstances.Count; i++)
                {
                    this.ActiveEffectInstances[i].DrawAdditive(this.ParentModule.SpriteBatch);
                }
            }

            lock (this.ActiveTrailInstances)
            {
                for (int i = 0; i < this.ActiveTrailInstances.Count; i++)
                {
                    this.ActiveTrailInstances[i].DrawAdditive(this.ParentModule.SpriteBatch);
                }
            }
        }

        /// <summary>
        /// Retires every active effect back to the pool. Retire takes the list lock again, which
        /// works because C# locks are re-entrant for the same thread. Trails only have their
        /// particles released and stay in ActiveTrailInstances.
        /// </summary>
        public void Cleanup()
        {
            lock (this.ActiveEffectInstances)
            {
                while (this.ActiveEffectInstances.Count > 0)
                {
                    this.Retire(this.ActiveEffectInstances[0]);
                }
            }

            lock (this.ActiveTrailInstances)
            {
                for (int i = 0; i < this.ActiveTrailInstances.Count; ++i)
                {
                    ParticleTrailInstance t = this.ActiveTrailInstances[i];
                    lock (t.ActiveParticles.AdditiveParticles)
                    {
                        while (t.ActiveParticles.AdditiveParticles.Count > 0)
                        {
                            ParticleFactory.ReleaseParticle(t.ActiveParticles.AdditiveParticles[0]);
                            t.ActiveParticles.AdditiveParticles.RemoveAt(0);
                        }
                    }
                    lock (t.ActiveParticles.NormalParticles)
                    {
                        while (t.ActiveParticles.NormalParticles.Count > 0)
                        {
                            ParticleFactory.ReleaseParticle(t.ActiveParticles.NormalParticles[0]);
                            t.ActiveParticles.NormalParticles.RemoveAt(0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops references and empties the effect list and definition cache, then sets both to
        /// null, so no method that reads them may run afterwards.
        /// </summary>
        public void Dispose()
        {
            this.ParentModule = null;
            this.ParticleSheet = null;
            this.ActiveEffectInstances.Clear();
            this.ActiveEffectInstances = null;
            this.LoadedEffects.Clear();
            this.LoadedEffects = null;
        }
    }
}
