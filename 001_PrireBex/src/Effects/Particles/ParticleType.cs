/*
 * Describes one kind of particle as pairs of LinearProperty curves, each a base value plus a
 * variation, and spawns particles from them. Texture data is resolved at run time by an
 * InitializeDrawing overload, either from a sprite sheet by name or from a whole texture. Two
 * internal Update overloads drive emission: one accumulates elapsed time in a
 * ParticleEffectInstance and emits at a rate, and the other fills in the distance a
 * ParticleTrailInstance moved. Both hand each point to SpawnParticle, which samples every curve
 * pair, takes a Particle from ParticleFactory and initializes it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing.Sprites;
using System;

namespace PrireBex.Effects.Particles
{
    public class ParticleType
    {
        #region Public Properties
        public string Name { get; set; }

        /// <summary>
        /// Optional in content, so a missing entry leaves it false; it is passed into every spawned
        /// particle.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public bool Additive { get; set; }

        public string TextureName { get; set; }

        /// <summary>
        /// Runtime-only drawing data, excluded from serialization and filled in by
        /// InitializeDrawing.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D ParticleTexture { get; private set; }

        /// <summary>
        /// Null when the whole texture is drawn; set to the sprite's sub-rectangle when drawing
        /// comes from a sprite sheet.
        /// </summary>
        [ContentSerializerIgnore]
        public Rectangle? ParticleRectangle { get; private set; }

        /// <summary>
        /// Centre of the drawn region; a 64 by 32 region gives (32, 16).
        /// </summary>
        [ContentSerializerIgnore]
        public Vector2 ParticleOrigin { get; private set; }

        /// <summary>
        /// Stores the name, then looks it up in the sheet; an unknown name throws
        /// KeyNotFoundException from GetIndex.
        /// </summary>
        public void InitializeDrawing(string texturePath, DynamicSpriteSheet sheet)
        {
            TextureName = texturePath;

            InitializeDrawing(sheet);
        }

        /// <summary>
        /// Uses the whole texture, so the origin comes from the texture's own size; a null texture
        /// throws when the origin is computed.
        /// </summary>
        public void InitializeDrawing(string textureName, Texture2D texture)
        {
            TextureName = textureName;
            ParticleTexture = texture;
            ParticleRectangle = null;
            ParticleOrigin = new Vector2(ParticleTexture.Width * 0.5f, ParticleTexture.Height * 0.5f);
        }

        /// <summary>
        /// Needs TextureName to be set already, either from content or by the public overload,
        /// because it is the key for the sheet lookup.
        /// </summary>
        internal void InitializeDrawing(DynamicSpriteSheet sheet)
        {
            ParticleTexture = sheet.Texture;
            ParticleRectangle = sheet.SourceRectangle(sheet.GetIndex(TextureName));
            ParticleOrigin = new Vector2(ParticleRectangle.Value.Width * 0.5f, ParticleRectangle.Value.Height * 0.5f);
        }

        #region Normal Properties
        /// <summary>
        /// Passed, together with Additive, into each particle's Initialize call.
        /// </summary>
        public OverLifeSettings OverLifeSettings;

        /// <summary>
        /// SpawnParticle samples each curve together with its Variation partner; EmissionRange
        /// serves as the variation of EmissionAngle.
        /// </summary>
        public LinearProperty EmissionAngle { get; set; }

        public LinearProperty EmissionRange { get; set; }

        public LinearProperty Life { get; set; }

        /// <summary>
        /// Read in two ways. The effect path samples it with variation and doubles it to get an
        /// emission rate, while the trail path takes only the first key's Y as particles per unit
        /// of distance.
        /// </summary>
        public LinearProperty Quantity { get; set; }

        public LinearProperty Width { get; set; }

        public LinearProperty Height { get; set; }

        public LinearProperty Velocity { get; set; }

        public LinearProperty Weight { get; set; }

        public LinearProperty Spin { get; set; }

        public LinearProperty MotionRandom { get; set; }

        public LinearProperty RedTint { get; set; }

        public LinearProperty GreenTint { get; set; }

        public LinearProperty BlueTint { get; set; }

        public LinearProperty Opacity { get; set; }

        public LinearProperty LifeVariation { get; set; }

        public LinearProperty QuantityVariation { get; set; }

        public LinearProperty WidthVariation { get; set; }

        public LinearProperty HeightVariation { get; set; }

        public LinearProperty VelocityVariation { get; set; }

        public LinearProperty WeightVariation { get; set; }

        public LinearProperty SpinVariation { get; set; }

        public LinearProperty MotionRandomVariation { get; set; }

        public LinearProperty RedTintVariation { get; set; }

        public LinearProperty GreenTintVariation { get; set; }

        public LinearProperty BlueTintVariation { get; set; }

        public LinearProperty OpacityVariation { get; set; }
        #endregion
        #endregion

        #region Private Variables

        /// <summary>
        /// Scratch position that is overwritten before each spawn and read only right after.
        /// </summary>
        private Vector2 CreationPoint = Vector2.Zero;
        #endregion

        /// <summary>
        /// Leaves every curve null; content loading or an Initialize*Values call must fill them
        /// before SpawnParticle runs, or it throws NullReferenceException.
        /// </summary>
        public ParticleType()
        {
        }

        /// <summary>
        /// Defaults for the effect path: quantity 250, life 0.5 and emission range 360. It also
        /// appends the point (1, 0) to the over-life opacity curve, on top of what
        /// InitializeDefaultValues adds.
        /// </summary>
        public void InitializeDefaultEffectValues()
        {
            Name = "New Particle Type";

            OverLifeSettings = new OverLifeSettings();
            OverLifeSettings.InitializeDefaultValues();
            OverLifeSettings.Opacity.Values.Add(new Vector2(1.0f, 0.0f));
            
            EmissionAngle = new LinearProperty(0.0f, "Emission Angle", 0.0f, 360.0f);
            EmissionRange = new LinearProperty(360.0f, "Emission Range", 0.0f, 360.0f);
            Life = new LinearProperty(0.5f, "Life", 0.0f, 10.0f);
            Quantity = new LinearProperty(250f, "Quantity", 0.0f, 500.0f);
            Width = new LinearProperty(1.0f, "Width", 0.0f, 10.0f);
            Height = new LinearProperty(1.0f, "Height", 0.0f, 10.0f);
            Weight = new LinearProperty(0.0f, "Weight", -1000.0f, 1000.0f);
            Velocity = new LinearProperty(4.0f, "Velocity", 0.0f, 1500.0f);
            Spin = new LinearProperty(0.0f, "Spin", -10.0f, 10.0f);
            MotionRandom = new LinearProperty(0.0f, "Motion Random", 0.0f, 100.0f);
            RedTint = new LinearProperty(1.0f, "Red Tint", 0.0f, 1.0f);
            GreenTint = new LinearProperty(1.0f, "Green Tint", 0.0f, 1.0f);
            BlueTint = new LinearProperty(1.0f, "Blue Tint", 0.0f, 1.0f);
            Opacity = new LinearProperty(1.0f, "Opacity", 0.0f, 1.0f);
            LifeVariation = new LinearProperty(0.0f, "Life Variation", 0.0f, 10.0f);
            QuantityVariation = new LinearProperty(0.0f, "Quantity Variation", 0.0f, 500.0f);
            WidthVariation = new LinearProperty(0.0f, "Width Variation", 0.0f, 10.0f);
            HeightVariation = new LinearProperty(0.0f, "Height Variation", 0.0f, 10.0f);
            WeightVariation = new LinearProperty(0.0f, "Weight Variation", -500.0f, 500.0f);
            VelocityVariation = new LinearProperty(0.0f, "Velocity Variation", 0.0f, 1000.0f);
            SpinVariation = new LinearProperty(0.0f, "Spin Variation", 0.0f, 10.0f);
            MotionRandomVariation = new LinearProperty(0.0f, "Motion Random Variation", 0.0f, 100.0f);
            RedTintVariation = new LinearProperty(0.0f, "Red Tint Variation", 0.0f, 1.0f);
            GreenTintVariation = new LinearProperty(0.0f, "Green Tint Variation", 0.0f, 1.0f);
            BlueTintVariation = new LinearProperty(0.0f, "Blue Tint Variation", 0.0f, 1.0f);
            OpacityVariation = new LinearProperty(0.0f, "Opacity Variation", 0.0f, 1.0f);
        }

        /// <summary>
        /// The trail defaults differ in life (3), quantity (0.2, within 0 to 2), velocity (0,
        /// within 0 to 10) and narrower weight ranges; the trail path reads Quantity per unit of
        /// distance.
        /// </summary>
        public void InitializeDefaultTrailValues()
        {
            Name = "New Particle Type";

            OverLifeSettings = new OverLifeSettings();
            OverLifeSettings.InitializeDefaultValues();
            OverLifeSettings.Opacity.Values.Add(new Vector2(1.0f, 0.0f));

            EmissionAngle = new LinearProperty(0.0f, "Emission Angle", 0.0f, 360.0f);
            EmissionRange = new LinearProperty(360.0f, "Emission Range", 0.0f, 360.0f);
            Life = new LinearProperty(3.0f, "Life", 0.0f, 10.0f);
            Quantity = new LinearProperty(0.2f, "Quantity", 0.0f, 2.0f);
            Width = new LinearProperty(1.0f, "Width", 0.0f, 10.0f);
            Height = new LinearProperty(1.0f, "Height", 0.0f, 10.0f);
            Weight = new LinearProperty(0.0f, "Weight", -100.0f, 100.0f);
            Velocity = new LinearProperty(0.0f, "Velocity", 0.0f, 10.0f);
            Spin = new LinearProperty(0.0f, "Spin", -10.0f, 10.0f);
            MotionRandom = new LinearProperty(0.0f, "Motion Random", 0.0f, 100.0f);
            RedTint = new LinearProperty(1.0f, "Red Tint", 0.0f, 1.0f);
            GreenTint = new LinearProperty(1.0f, "Green Tint", 0.0f, 1.0f);
            BlueTint = new LinearProperty(1.0f, "Blue Tint", 0.0f, 1.0f);
            Opacity = new LinearProperty(1.0f, "Opacity", 0.0f, 1.0f);
            LifeVariation = new LinearProperty(0.0f, "Life Variation", 0.0f, 10.0f);
            QuantityVariation = new LinearProperty(0.0f, "Quantity Variation", 0.0f, 500.0f);
            WidthVariation = new LinearProperty(0.0f, "Width Variation", 0.0f, 10.0f);
            HeightVariation = new LinearProperty(0.0f, "Height Variation", 0.0f, 10.0f);
            WeightVariation = new LinearProperty(0.0f, "Weight Variation", 0.0f, 100.0f);
            VelocityVariation = new LinearProperty(0.0f, "Velocity Variation", 0.0f, 10.0f);
            SpinVariation = new LinearProperty(0.0f, "Spin Variation", 0.0f, 10.0f);
            MotionRandomVariation = new LinearProperty(0.0f, "Motion Random Variation", 0.0f, 100.0f);
            RedTintVariation = new LinearProperty(0.0f, "Red Tint Variation", 0.0f, 1.0f);
            GreenTintVariation = new LinearProperty(0.0f, "Green Tint Variation", 0.0f, 1.0f);
            BlueTintVariation = new LinearProperty(0.0f, "Blue Tint Variation", 0.0f, 1.0f);
            OpacityVariation = new LinearProperty(0.0f, "Opacity Variation", 0.0f, 1.0f);
        }

        /// <summary>
        /// Time-based emission. TimeToEmit[index] holds this type's unspent time, the rate is the
        /// sampled Quantity doubled, and each spawn spends 1/rate of it. For example, Quantity 250
        /// gives a rate of 500, so 0.016 s yields round(8) = 8 spawns and leaves 0. With 0.003 s,
        /// 1.5 rounds to 2 and the accumulator drops to -0.001, which delays the next emission.
        /// While emit is false, no time accumulates.
        /// </summary>
        internal void Update(float elapsed, float globalLerpLife, EmitterShape shape, float globalOpacity, bool emit, int index, ParticleEffectInstance instance)
        {
            if (emit)
            {
                instance.TimeToEmit[index] += elapsed;

                float num = LinearProperty.GetLerpValueWithVariation(Quantity.Values, QuantityVariation.Values, globalLerpLife) * 2f;
                int numToEmit = (int)Math.Round(num * instance.TimeToEmit[index]);

                if (numToEmit > 0)
                {
                    // Only reached when numToEmit is positive, so a zero rate never divides here;
                    // with a zero rate the accumulator grows without being spent.
                    float dividor = 1f / num;
                    for (int i = 0; i < numToEmit; i++)
                    {
                        CreationPoint = shape.GetNewEmissionPoint(instance.Position, instance.RotationOffset);

                        // A point with X or Y below -20 is dropped without spending time, so its
                        // share stays in the accumulator for the next call.
                        if (CreationPoint.Y < -20 || CreationPoint.X < -20) continue;

                        instance.ActiveParticles.Add(SpawnParticle(globalLerpLife, CreationPoint, instance.RotationOffset, globalOpacity));
                        instance.TimeToEmit[index] -= dividor;
                    }
                }
            }
        }

        /// <summary>
        /// Distance-based emission along the path from the last recorded position. The first key's
        /// Y of Quantity times the distance, floored, gives the count. The inclusive loop spawns
        /// one more than that, evenly spaced with both ends included. For example, 0.2 over 23
        /// units gives floor(4.6) = 4, so five particles at fractions 0, 0.25, 0.5, 0.75 and 1.
        /// </summary>
        internal void Update(int index, ParticleTrailInstance instance)
        {
            if (instance.OldPosition[index] == instance.Position) return;

            float quantity = Quantity.Values[0].Y;
            float distance = Vector2.Distance(instance.OldPosition[index], instance.Position);
            int numToSpawn = (int)Math.Floor(quantity * distance);

            if (numToSpawn > 0)
            {
                for (int i = 0; i <= numToSpawn; i++)
                {
                    float amount = (float)i / (float)numToSpawn;

                    CreationPoint = Vector2.Lerp(instance.OldPosition[index], instance.Position, amount);

                    if (CreationPoint.Y < -20 || CreationPoint.X < -20) continue;

                    // Trail particles sample their curves at life position 0, with full global
                    // opacity and no rotation offset.
                    instance.ActiveParticles.Add(SpawnParticle(0.0f, CreationPoint, 1.0f));
                }

                // Updated only after a spawn, so moves too short to yield a particle add up until
                // the distance from the old point is long enough.
                instance.OldPosition[index].X = instance.Position.X;
                instance.OldPosition[index].Y = instance.Position.Y;
            }
        }

        /// <summary>
        /// Overload that uses a rotation offset of 0.
        /// </summary>
        private Particle SpawnParticle(float globalLerpLife, Vector2 position, float globalOpacity)
        {
            return SpawnParticle(globalLerpLife, position, 0.0f, globalOpacity);
        }

        /// <summary>
        /// Samples every curve pair at globalLerpLife, scales opacity by globalOpacity, and clamps
        /// only the three tints to 0 to 1. It then initializes a Particle from ParticleFactory and
        /// marks it alive.
        /// </summary>
        private Particle SpawnParticle(float globalLerpLife, Vector2 position, float rotOffset, float globalOpacity)
        {
            float life = LinearProperty.GetLerpValueWithVariation(Life.Values, LifeVariation.Values, globalLerpLife);
            float width = LinearProperty.GetLerpValueWithVariation(Width.Values, WidthVariation.Values, globalLerpLife);
            float height = LinearProperty.GetLerpValueWithVariation(Height.Values, HeightVariation.Values, globalLerpLife);
            float velocity = LinearProperty.GetLerpValueWithVariation(Velocity.Values, VelocityVariation.Values, globalLerpLife);
            float weight = LinearProperty.GetLerpValueWithVariation(Weight.Values, WeightVariation.Values, globalLerpLife);
            float spin = LinearProperty.GetLerpValueWithVariation(Spin.Values, SpinVariation.Values, globalLerpLife);
            float motionRandom = LinearProperty.GetLerpValueWithVariation(MotionRandom.Values, MotionRandomVariation.Values, globalLerpLife);
            float opacity = LinearProperty.GetLerpValueWithVariation(Opacity.Values, OpacityVariation.Values, globalLerpLife) * globalOpacity;
            // The angle is negated before conversion, so 90 degrees gives -π/2 radians, and
            // rotOffset is then added.
            float direction = MathHelper.ToRadians(-LinearProperty.GetLerpValueWithVariation(EmissionAngle.Values, EmissionRange.Values, globalLerpLife)) + rotOffset;

            // Variation can push a tint outside 0 to 1, so each tint is clamped; opacity is not.
            float red = MathHelper.Clamp(LinearProperty.GetLerpValueWithVariation(RedTint.Values, RedTintVariation.Values, globalLerpLife), 0.0f, 1.0f);
            float green = MathHelper.Clamp(LinearProperty.GetLerpValueWithVariation(GreenTint.Values, GreenTintVariation.Values, globalLerpLife), 0.0f, 1.0f);
            float blue = MathHelper.Clamp(LinearProperty.GetLerpValueWithVariation(BlueTint.Values, BlueTintVariation.Values, globalLerpLife), 0.0f, 1.0f);

            Particle particle = ParticleFactory.GetParticle();
            particle.Initialize( this, life, width, height, velocity, weight, 
                                spin, motionRandom, direction, position, rotOffset,
                                red, green, blue, opacity, OverLifeSettings, Additive);
            particle.IsAlive = true;

            return particle;
        }
    }
}
