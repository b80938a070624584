/*
 * Particles are reused objects: a new one starts with IsAlive false, Initialize resets it with
 * base values and over-life curves, and each Update recomputes size, speed, gravity, spin and tint
 * from how far the particle is through its life before moving it. Draw uses the texture, source
 * rectangle and origin of the ParticleType passed to Initialize, so Initialize must run before
 * Update or Draw. Once CurrentLife passes MaxLife, Update only sets IsAlive to false and leaves
 * every other value as it was.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace PrireBex.Effects.Particles {

    public class Particle {
        // Used for scaling all the particle effects over time depending on the Time
        // passed into the game loop
        public static Boolean ScaleVelocityToTime = true;

        // Caches a reference to the particle type that created this object
        private ParticleType Type;

        // This should be false for most cases except for things like sparks
        public Boolean IsAdditive { get; private set; }

        // Color used when drawing the particle
        private Color Tint;

        // Time in seconds of the maximum life time of the particle
        internal float MaxLife;

        // Current life of the particle in seconds
        internal float CurrentLife;

        // Marks whether or not this particle has finished it's life cycle and is eligible
        // to be recycled
        internal Boolean IsAlive;

        // Base properties, stored to make some over-life properties easier to calculate
        // These are calculated based on properties set by the user
        private float InitialWidth;
        private float InitialHeight;
        private float InitialVelocity;
        private float InitialWeight;
        private float InitialSpin;
        private float InitialMotionRandom;
        private float InitialDirection;
        private Vector4 InitialTintValue;

        // Position and movement
        private Vector2 Position;
        private Vector2 PositionDelta;

        // Rotation and size
        private float Rotation;
        private float Width;
        private float Height;
        private float Velocity;
        private float Weight; // Gravity
        private float Spin; // Rotation delta
        private float MotionRandom; // How much randomness in the movment

        // Color
        private Vector4 TintValue;

        // Currently calculated gravity based on the current life
        float Gravity;

        /// <summary>
        /// A collection of settings used for values over life
        /// </summary>
        OverLifeSettings OverLifeSettings;

        // Particle constructor
        public Particle() {
            // A new particle begins in the same not-alive state that Update leaves an expired one
            // in.
            IsAlive = false;
            InitialTintValue = Vector4.Zero;
        }

        /// <summary>
        /// Reinitializes a particle for use after recycled
        /// </summary>
        /// 
        /// <param name="type"> Particle type this was created from </param>
        /// <param name="life"> Maximum life of the particle lifecycle </param>
        /// <param name="width"> Width of the sprite </param>
        /// <param name="height"> Height of the sprite </param>
        /// <param name="velocity"> Velocity of the sprite </param>
        /// <param name="weight"> Gravity / Weight </param>
        /// <param name="spin"> Rotation delta </param>
        /// <param name="motionRandom"> Position delta random </param>
        /// <param name="direction"> Delta angle in radians </param>
        /// <param name="position"> Starting position of particle </param>
        /// <param name="rotation"> Current rotation angle </param>
        /// <param name="redTint"> Red color value between 0.0f and 1.0f </param>
        /// <param name="greenTint"> Green color value between 0.0f and 1.0f </param>
        /// <param name="blueTint"> Blue color value between 0.0f and 1.0f </param>
        /// <param name="opacity"> Opacity value between 0.0f and 1.0f </param>
        /// <param name="overLifeSettings"> Values over life settings </param>
        /// <param name="isAdditive"> Value for determining the blend state when drawing </param>
        internal void Initialize(ParticleType type, float life, float width, float height,
                                 float velocity, float weight, float spin, float motionRandom,
                                 float direction, Vector2 position, float rotation,
                                 float redTint, float greenTint, float blueTint, float opacity,
                                 OverLifeSettings overLifeSettings, Boolean isAdditive) {
            // Store the type this particle was created from
            Type = type;

            // Store basic values
            MaxLife = life;
            // Resetting to zero makes the next Update sample every over-life curve at ratio 0.
            CurrentLife = 0.0f;

            // Store values that update over time
            InitialWidth = width;
            InitialHeight = height;
            InitialVelocity = velocity;
            InitialWeight = weight;
            InitialSpin = spin;
            InitialMotionRandom = motionRandom;
            InitialDirection = direction;

            // Store starting position and rotation
            Position = position;
            Rotation = rotation;

            // Store the color values
            InitialTintValue.X = redTint;
            InitialTintValue.Y = greenTint;
            InitialTintValue.Z = blueTint;
            InitialTintValue.W = opacity;

            // Store over life settings
            OverLifeSettings = overLifeSettings;

            // Initial gravity starts out at 0 and is updated based off the 
            // Weight component over life
            Gravity = 0.0f;

            // Copy bool to public property
            IsAdditive = isAdditive;
        }

        /// <summary>
        /// elapsed is in seconds. The expiry test is strict, so when CurrentLife equals MaxLife the
        /// particle gets one more update with a life ratio of exactly 1.
        /// </summary>
        internal void Update(float elapsed, float globalOpacity) {
            // Particle is dead, set cleanup flag
            if (CurrentLife > MaxLife) IsAlive = false;
            // Particle is still alive, regenerate properties and update position
            else {
                // Get a linear ratio from 0.0f - 1.0f for the current life position
                float lifeRatio = CurrentLife / MaxLife;

                // Calculate properties over life
                Width = InitialWidth * LinearProperty.GetLerpValue(OverLifeSettings.Width.Values, lifeRatio);
                Height = InitialHeight * LinearProperty.GetLerpValue(OverLifeSettings.Height.Values, lifeRatio);
                Velocity = InitialVelocity * LinearProperty.GetLerpValue(OverLifeSettings.Velocity.Values, lifeRatio);
                Weight = InitialWeight + LinearProperty.GetLerpValue(OverLifeSettings.Weight.Values, lifeRatio);
                Spin = InitialSpin + LinearProperty.GetLerpValue(OverLifeSettings.Spin.Values, lifeRatio);
                MotionRandom = InitialMotionRandom * LinearProperty.GetLerpValue(OverLifeSettings.MotionRandom.Values, lifeRatio);

                // Calculate colors over life
                TintValue.X = InitialTintValue.X * LinearProperty.GetLerpValue(OverLifeSettings.RedTint.Values, lifeRatio);
                TintValue.Y = InitialTintValue.Y * LinearProperty.GetLerpValue(OverLifeSettings.GreenTint.Values, lifeRatio);
                TintValue.Z = InitialTintValue.Z * LinearProperty.GetLerpValue(OverLifeSettings.BlueTint.Values, lifeRatio);
                // Opacity also takes globalOpacity. For example, opacity 0.8, a curve value of 0.5
                // and globalOpacity 0.5 give an alpha of 0.2.
                TintValue.W = InitialTintValue.W * LinearProperty.GetLerpValue(OverLifeSettings.Opacity.Values, lifeRatio) * globalOpacity;

                // Calculate the position delta based off direction and velocity over life
                // Note: Making it global for gravity
                PositionDelta = new Vector2(Velocity * (float)Math.Cos(InitialDirection),
                                            Velocity * (float)Math.Sin(InitialDirection));

                // If scaling was enabled, we will scale this position delta over time depending on the passed in elapsed time
                if (ScaleVelocityToTime) {
                    // With Velocity 100 and elapsed 0.016, the step is 1.6 units for this update.
                    PositionDelta.X *= elapsed;
                    PositionDelta.Y *= elapsed;
                }

                // Calculate gravity over life
                if (Weight != 0.0f) {
                    // Update Gravity global var
                    Gravity = Weight * elapsed;

                    // Add the gravity to the position delta if there is any
                    PositionDelta.Y += Gravity;
                }

                // Apply the position change
                Position += PositionDelta;

                // Apply Spin / Rotational change
                Rotation += Spin * elapsed;

                // Update the draw tint value from the calculated tint value
                // Note: variable 'globalOpacity' is factored into the tint value when initially calculated 
                Tint = new Color(TintValue);

                // Update the current particle life
                CurrentLife += elapsed;
            }
        }

        /// <summary>
        /// The Vector2 built from Width and Height is SpriteBatch's scale, so these values multiply
        /// the source rectangle's size rather than set a size in pixels. Layer depth is always 0.
        /// </summary>
        internal void Draw(SpriteBatch sb) {
            sb.Draw(Type.ParticleTexture,
                    Position,
                    Type.ParticleRectangle,
                    Tint,
                    Rotation,
                    Type.ParticleOrigin,
                    new Vector2(Width, Height),
                    SpriteEffects.None,
                    0.0f);
        }
    }
}
