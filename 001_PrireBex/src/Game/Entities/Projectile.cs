namespace PrireBex.Game.Entities {
    #region Using Directives

    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using PrireBex.Game.Damage;
    using PrireBex.Physics;
    using PrireBex.Physics.Collisions;
    using PrireBex.Effects;
    using Microsoft.Xna.Framework.Audio;
    using PrireBex.Effects.Particles;

    #endregion

    /// <summary>
    ///     The base class of all Projectiles.
    /// </summary>
    public abstract class Projectile : Entity {
        #region Instance Variables
        protected const float C_PROJ_ROT_OFFSET = (float)Math.PI / 2f;

        /// <summary>
        ///     Weapon-based damagemodule.
        /// </summary>
        protected DamageModule SourceDamageModule;

        public Entity ReflectedBy;

        /// <summary>
        /// Shockwave caused when the projectile destructs (is used)
        /// </summary>
        private Shockwave ExplosionShockwave;
        private float ExplosionShockwaveStrength;
        private float ExplosionShockwaveDuration;
        private UInt16 ExplosionShockwaveEndSize;

        /// <summary>
        /// Sound effect played when this projectile explodes.
        /// </summary>
        private SoundEffect ExplosionSoundEffect;

        /// <summary>
        /// Instance of the sound effect when this projectile explodes.
        /// </summary>
        private SoundEffectInstance ExplosionSoundEffectInstance;

        /// <summary>
        /// Particle Effect played when this projectile explodes.
        /// </summary>
        protected string ExplosionParticleEffect;

        /// <summary>
        /// Emitter for the explosion's particle effect.
        /// </summary>
        protected Objects.Emitters.ParticleEmitter ExplosionEffectEmitter;
        
        /// <summary>
        ///     Sound effect played when this projectile launches.
        /// </summary>
        private SoundEffect LaunchSoundEffect;

        /// <summary>
        ///     Instance of the sound effect when this projectile launches.
        /// </summary>
        private SoundEffectInstance LaunchSoundEffectInstance;
        
        /// <summary>
        ///     Whether the projectile's visual orientation should be locked to its velocity.
        /// </summary>
        protected Boolean LockOrientationToVelocity = true;

        /// <summary>
        ///     Whether the launch sound has already been played.
        /// </summary>
        protected Boolean HasPlayedLaunchSound = false;

        protected ParticleTrailInstance TrailInstance;

        #endregion

        #region Instance Properties

        /// <summary>
        ///     Amount of Projectile entities currently alive.
        /// </summary>
        public static Int32 LiveProjectiles { get; protected set; }

        /// <summary>
        /// The launcher of this projectile.
        /// </summary>
        public Entity SourceEntity { get; protected set; }

        /// <summary>
        /// Whether the projectile can be used (active, visible, NSO authorized to be used)
        /// </summary>
        protected Boolean ProjectileActive { get { return !IsNetworkShadow || ReceivedNetworkSync; } }
        #endregion

        #region Abstract Methods

        /// <summary>
        /// Launches the projectile.
        /// </summary>
        /// <param name="source">Source of the projectile launch.</param>
        public abstract void Launch(Entity source, Vector2 position, Vector2 velocity);

        /// <summary>
        /// Occurs when the projectile hits something in the world.
        /// </summary>
        /// <param name="wGeom">World Geometry</param>
        /// <param name="cList">Collision Detail List</param>
        /// <returns>True to allow collision, False if not.</returns>
        public abstract Boolean OnWorldCollision(Geom wGeom, ContactList cList);

        /// <summary>
        ///     Occurs when the projectile hits an entity.
        /// </summary>
        /// <param name="eGeom">Entity Geometry</param>
        /// <param name="cList">Collision Detail List</param>
        /// <returns>True to allow collision, False if not.</returns>
        public abstract Boolean OnEntityCollision(Geom eGeom, ContactList cList);

        /// <summary>
        ///     Draws the projectile on screen.
        /// </summary>
        protected abstract void DrawProjectile();

        #endregion

        #region Inherited Virtual Methods

        public override void SetPosition(Vector2 position) {
            if (TrailInstance != null)
                TrailInstance.SetPosition(position);

            base.SetPosition(position);
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Initializes information about the shockwave
        /// </summary>
        protected void InitializeShockwave(float strength, float duration, UInt16 size) {
            ExplosionShockwave = new Shockwave(ParentModule);
            ExplosionShockwaveStrength = strength;
            ExplosionShockwaveDuration = duration;
            ExplosionShockwaveEndSize = size;
        }

        /// <summary>
        /// Loads the explosion's sound effect.
        /// </summary>
        /// <param name="path">Path of the sound effect.</param>
        public void LoadExplosionSoundEffect(String path) {
            ExplosionSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game, path);
        }

        /// <summary>
        /// Plays the explosion sound, particle and shockwave effects of this projectile at the given position.
        /// </summary>
        protected virtual void ExecuteExplosionEffect(Vector2 position) {
            // Sound effect
            if (ExplosionSoundEffect != null) {
                if (ExplosionSoundEffectInstance == null) {
                    ExplosionSoundEffectInstance = ParentModule.SoundManager.PlayPositionalSound(ExplosionSoundEffect, position, 1.0f, false);
                }
                else {
                    ParentModule.SoundManager.PlayPositionalSound(ExplosionSoundEffectInstance, position, 1.0f, false);    
                }
            }

            // Particle effect
            if (ExplosionParticleEffect != null) {
                ExplosionEffectEmitter = ParentModule.EffectManager.ParticleManager.CreateParticleEmitter(ExplosionParticleEffect, position, false);
            }

            // Shockwave
            if (ExplosionShockwave != null) {
                this.ExplosionShockwave.Initialize(position, 5, ExplosionShockwaveEndSize, ExplosionShockwaveDuration, ExplosionShockwaveStrength);
                ParentModule.EffectManager.RegisterEffect(this.ExplosionShockwave);
            }
        }

        /// <summary>
        ///     Loads the launch sound effect.
        /// </summary>
        /// <param name="path">Path of the sound effect.</param>
        public void LoadLaunchSoundEffect(String path) {
            LaunchSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game, path);
        }

        /// <summary>
        ///     Plays the launch sound effect of this projectile at its position.
        /// </summary>
        protected void PlayLaunchSoundEffect() {
            if (LaunchSoundEffect != null) {
                if (LaunchSoundEffectInstance == null) {
                    LaunchSoundEffectInstance = ParentModule.SoundManager.PlayPositionalSound(LaunchSoundEffect, Position, 1.0f,
                        false);
                }
                else {
                    ParentModule.SoundManager.PlayPositionalSound(LaunchSoundEffectInstance, Position, 1.0f, false);
                }
            }
        }

        public void LoadParticleTrail(String trailPath) {
            TrailInstance = ParentModule.EffectManager.ParticleManager.RequestTrail(trailPath);
        }
        #endregion

        #region Instance Constructors
        /// <summary>
        /// Builds a new Projectile.
        /// </summary>
        /// <param name="gm">ParentModule</param>
        /// <param name="p">Player owning this projectile</param>
        /// <param name="type">Entity type</param>
        public Projectile(GameModule gm, Player p, UInt16 type) :
            base(gm, p, type) {
            IsTemporary = true;
            Flags |= EntityFlags.RemoveWorldBoundsX;
            PrecisionNetworking = true;
        }
        #endregion

        #region Inherited Methods
        public override void ReCondition(Player p) {
            base.ReCondition(p);

            HasPlayedLaunchSound = false;

            ReflectedBy = null;
        }

        public override void Implement() {
            base.Implement();

            // Keep track of our current projectiles.
            LiveProjectiles++;
        }

        public override void DeImplement() {
            base.DeImplement();

            // Keep track of our current projectiles.
            LiveProjectiles--;
        }

        protected override Boolean OnCollision(Geom g1, Geom g2, ContactList cList) {
            if (IsNetworkShadow && !ReceivedNetworkSync) return false;

            if (!Initialized || !IsImplemented) return false;

            // Other geometries are non-applicable.
            if (g1.IsSensor || g2.IsSensor) return false;

            // Projectiles interact with these entities alone.
            if (g1 == CollisionGeometry) {
                // World Collision
                if (g2.Body.SourceEntity == null || (g2.Body.IsStatic && !g2.Body.SourceEntity.IsDestroyable))
                    return OnWorldCollision(g2, cList);

                // Entities flagged to ignore projectiles are not collided with.
                if ((g2.Body.SourceEntity.Flags & EntityFlags.IgnoreProjectileCollision) ==
                    EntityFlags.IgnoreProjectileCollision)
                    return false;

                // Entity Collision
                return OnEntityCollision(g2, cList);
            }

            if (g2 == CollisionGeometry) {
                // World Collision
                if (g1.Body.SourceEntity == null || (g1.Body.IsStatic && !g1.Body.SourceEntity.IsDestroyable))
                    return OnWorldCollision(g1, cList);

                // Entities flagged to ignore projectiles are not collided with.
                if ((g1.Body.SourceEntity.Flags & EntityFlags.IgnoreProjectileCollision) ==
                    EntityFlags.IgnoreProjectileCollision)
                    return false;

                // Entity Collision
                return OnEntityCollision(g1, cList);
            }

            // Something got really, really messed up somewhere.
            throw new InvalidOperationException();
        }

        public override void Draw() {
            if (ProjectileActive) {
                DrawProjectile();
            }
        }

        public override void Update(float elapsed) {
            // Update our position(s).
            base.Update(elapsed);

            if (!HasPlayedLaunchSound && (!IsNetworkShadow || ReceivedNetworkSync)) {
                // Play our launch sound effect.
                PlayLaunchSoundEffect();
                HasPlayedLaunchSound = true;
            }

            if (TrailInstance != null)
                TrailInstance.UpdatePosition(Position);
        }

        /// <summary>
        ///     Orients our CollisionBody to our direction of travel.
        /// </summary>
        protected void OrientToVelocity() {
            if (LockOrientationToVelocity) {
                CollisionBody.Rotation = (Single)Math.Atan2(LinearVelocity.Y, LinearVelocity.X) + C_PROJ_ROT_OFFSET;
                Rotation = CollisionBody.Rotation;
            }
        }

        public override void Dispose() {
            base.Dispose();

            if (this.TrailInstance != null)
                ParentModule.EffectManager.ParticleManager.Retire(TrailInstance);
        }
        #endregion
    }
}
