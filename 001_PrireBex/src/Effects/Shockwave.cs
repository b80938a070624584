namespace PrireBex.Effects {
    #region Using Directives

    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using PrireBex.Animation;
    using PrireBex.Game;
    using Microsoft.Xna.Framework.Content;

    #endregion

    /// <summary>
    ///     <c>IEffect</c> drawn and transformed as a circle that radiates outward from its origin
    ///     towards a target size. The amount of distortion diminishes toward its final scale.
    /// </summary>
    public class Shockwave : IEffect, IAnimatable {
        #region Instance Variables
        /// <summary>
        /// Parent module
        /// </summary>
        protected GameModule ParentModule;

        /// <summary>
        ///     Position of the shockwave.
        /// </summary>
        protected Vector2 ShockwavePosition;

        /// <summary>
        ///     Texture containing the shockwave.
        /// </summary>
        protected Texture2D ShockwaveTexture;

        /// <summary>
        ///     Origin of the shockwave (center of texture).
        /// </summary>
        protected Vector2 ShockwaveOrigin;

        /// <summary>
        ///     Current strength of the shockwave.
        /// </summary>
        protected Single ShockwaveStrength;

        /// <summary>
        ///     Current scale of the shockwave.
        /// </summary>
        protected Single ShockwaveScale;

        /// <summary>
        /// Duration of the waveform fading
        /// </summary>
        private const float C_FALLOFF_DURATION = 0.2f;
        #endregion

        #region Instance Methods

        /// <summary>
        ///     Starts the shockwave at the given position, growing from the start size to the end size over its life.
        /// </summary>
        /// <param name="position">Position of the shockwave.</param>
        /// <param name="startSize">Starting size in pixels.</param>
        /// <param name="endSize">Final size in pixels.</param>
        /// <param name="life">Duration of the shockwave.</param>
        /// <param name="strength">Initial strength of the distortion.</param>
        public void Initialize(Vector2 position, UInt16 startSize, UInt16 endSize, Single life, Single strength) {
            this.IsActive = true;
            float startScale = (float)startSize / (float)ShockwaveTexture.Width;
            float endScale = (float)endSize / (float)ShockwaveTexture.Width;
            this.ShockwavePosition = position;
            this.ShockwaveStrength = strength;
            this.ShockwaveScale = startScale;
            ParentModule.Animator.Animate(this, "ShockwaveScale", startScale, endScale, life, () => { this.IsActive = false; });

            if (life > C_FALLOFF_DURATION) {
                ParentModule.TaskScheduler.ScheduleTask(life - C_FALLOFF_DURATION, () => {
                    ParentModule.Animator.Animate(this, "ShockwaveStrength", strength, 0f, C_FALLOFF_DURATION);
                });
            } else {
                ParentModule.Animator.Animate(this, "ShockwaveStrength", strength, 0f, C_FALLOFF_DURATION);
            }
        }
        #endregion

        #region Inherited Virtual Methods
        public bool IsAdditive {
            get { return false; }
        }

        public bool IsActive { get; protected set; }

        public void Update(float elapsed) {

        }

        public void Draw(SpriteBatch sb) {
            this.ParentModule.EffectManager.RefractionEffect.Draw(ShockwaveTexture,
                ShockwavePosition, null, Color.White, 0f,
                ShockwaveOrigin, new Vector2(ShockwaveScale), ShockwaveStrength);
        }
        #endregion
        #region Instance Constructors

        /// <summary>
        ///     Constructs a new <c>Shockwave</c> using the default ripple texture.
        /// </summary>
        /// <param name="parent">Parent module.</param>
        public Shockwave(GameModule parent) : this(parent, @"Textures\Effects\Refraction\ripple") { }

        /// <summary>
        /// Constructs a new <c>Shockwave</c> with the given parent module and texture.
        /// </summary>
        /// <param name="parent">Parent module.</param>
        /// <param name="texturePath">Texture containing the shockwave.</param>
        public Shockwave(GameModule parent, String texturePath) {
            this.ParentModule = parent;
            ShockwaveTexture = parent.Content.Load<Texture2D>(ResourcePool.Game, texturePath);
            ShockwaveOrigin = new Vector2(ShockwaveTexture.Width * 0.5f, ShockwaveTexture.Height * 0.5f);
        }
        #endregion

        public string[] AnimatableFields {
            get { return this.m_animatable_fields; }
        }

        public void Animate(string property, float value) {
            if (property == this.m_animatable_fields[0])
                this.ShockwaveScale = value;
            else if (property == this.m_animatable_fields[1])
                this.ShockwaveStrength = value;
            else throw new System.NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector2 value) {
            throw new System.NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector3 value) {
            throw new System.NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector4 value) {
            throw new System.NotImplementedException("This property has not been implemented for animation!");
        }

        private string[] m_animatable_fields = new string[] { "ShockwaveScale", "ShockwaveStrength" };
    }
}
