using System;
using System.Collections.Generic;
using PrireBex.Effects.Particles;
using PrireBex.Game;
using PrireBex.Game.Entities;
using PrireBex.Game.Entities.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Entities.Objects.Emitters
{
    /// <summary>
    /// Creates a particle emitter. Particle emitters display and update a given
    /// type of particle. The type of particle is selected by the effect path.
    /// </summary>
    public class ParticleEmitter : Entity
    {
        private string m_effect_path = String.Empty;
        
        protected ParticleEffectInstance ActiveEffectInstance = null;

        private Texture2D ParticleEmitterTexture;

        [EntityFieldSave()]
        public string EffectPath
        {
            get
            {
                return m_effect_path;
            }
            set
            {
                if (ActiveEffectInstance != null)
                {
                    ActiveEffectInstance.Dispose();
                    ActiveEffectInstance = null;
                }

                if (String.IsNullOrEmpty(value))
                    m_effect_path = String.Empty;
                else
                {
                    try
                    {
                        ActiveEffectInstance = ParentModule.EffectManager.ParticleManager.RequestEffect(value);
                        ActiveEffectInstance.LoopEffect = this.LoopEffect;
                        ActiveEffectInstance.Position = this.Position;

                        if (!LoopEffect)
                            this.Life = ActiveEffectInstance.Effect.Life;

                        m_effect_path = value;
                    }
                    catch
                    {
                        EffectPath = string.Empty;
                    }
                }
            }
        }

        public bool LoopEffect { get; set; }
        public float Life { get; set; }
        public bool AutoRemove = true;

        private bool m_lock_rotation_to_emitter = false;
        /// <summary>
        /// Gets or sets whether the rotation of the emitter locks the rotation of its attached
        /// particle effect instance. This property is not saved, and will automatically reset on
        /// each subsequent recondition.
        /// </summary>
        public bool LockRotationToEmitter
        {
            get
            {
                return m_lock_rotation_to_emitter;
            }
            set
            {
                m_lock_rotation_to_emitter = value;
                if (m_lock_rotation_to_emitter && ActiveEffectInstance != null && ActiveEffectInstance.RotationOffset != Rotation)
                    ActiveEffectInstance.RotationOffset = Rotation;
            }
        }

        /// <summary>
        /// Creates a new emitter.
        /// </summary>
        /// <param name="p"></param>
        public ParticleEmitter(GameModule gm, Player p, ushort t)
            : base(gm, p, t)
        {
            ParticleEmitterTexture = gm.Content.Load<Texture2D>(ResourcePool.Shared, "Textures\\Objects\\icon_particleemitter");

            LoopEffect = true;

            LockPositionToSimulation = true;
        }

        /// <summary>
        /// Overriden to reset additional properties.
        /// </summary>
        /// <param name="p"></param>
        public override void ReCondition(Player p)
        {
            base.ReCondition(p);

            m_lock_rotation_to_emitter = false;
        }

        /// <summary>
        /// Initializes the Physics and Collision data for this object. Particle emitters
        /// do not have physics or collision.
        /// </summary>
        protected override void InitializePhysicsAndCollision()
        {
            OrientationObject = new StaticEntityOrientation();
        }

        /// <summary>
        /// Implements the ParticleEmitter's base update method.
        /// </summary>
        /// <param name="elapsed"></param>
        public override void Update(float elapsed)
        {
            if (ActiveEffectInstance != null)
            {
                if (ActiveEffectInstance.Position != SimulationPosition)
                    ActiveEffectInstance.Position = SimulationPosition;

                if (m_lock_rotation_to_emitter && ActiveEffectInstance.RotationOffset != Rotation)
                    ActiveEffectInstance.RotationOffset = Rotation;

                if (Life > 0)
                {
                    Life -= elapsed;
                    if (Life <= 0)
                    {
                        Life = 0;
                        this.Remove();
                    }
                }
                else if (!ActiveEffectInstance.IsActive && AutoRemove)
                {
                    Life = 0;
                    this.Remove();
                }
            }
        }

        /// <summary>
        /// Draws the particle emitter.
        /// </summary>
        public override void Draw()
        {
            if(ActiveEffectInstance == null && PrireBex.Settings.Environment.IsEditor)
            {
                ParentModule.SpriteBatch.Draw(ParticleEmitterTexture,
                            SimulationPosition,
                            null,
                            Color.White,
                            0,
                            new Vector2(ParticleEmitterTexture.Width / 2, ParticleEmitterTexture.Height / 2),
                            1f,
                            SpriteEffects.None,
                            1);
            }
        }

        public override RectangleF CreateBoundsRectangleF()
        {
            return new RectangleF(this.SimulationPosition.X - 25, this.SimulationPosition.Y - 25, 50, 50);
        }

        public override void Remove()
        {
            if (ActiveEffectInstance != null)
            {
                ActiveEffectInstance.Dispose();
                ActiveEffectInstance = null;
            }

            m_effect_path = string.Empty;

            base.Remove();
        }
    }
}
