/*
 * Advances one running instance of a particle effect each frame. It moves the instance's emitter
 * clock and turns it into a fraction of the effect's life. Every particle type then spawns from
 * Shape using that fraction, and afterwards every particle in the instance's normal and additive
 * lists is updated, with dead ones handed to ParticleFactory. The emitter holds only
 * configuration, and all running state lives in the ParticleEffectInstance passed to Update.
 * ParentEffect must be set before Update, because its Life drives the clock.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using PrireBex.Drawing.Sprites;

namespace PrireBex.Effects.Particles
{
    public class ParticleEmitter
    {
        private EmitterShape _shape;
        [ContentSerializerIgnore]
        public ParticleEffect ParentEffect { get; set; }
        /// <summary>
        /// Assigning a shape also points its ParentEmitter back at this emitter, so the value must
        /// not be null.
        /// </summary>
        public EmitterShape Shape { get { return _shape; } set { _shape = value; _shape.ParentEmitter = this; } }
        public List<ParticleType> ParticleTypes { get; set; }
        public LinearProperty GlobalOpacity { get; set; }

        public ParticleEmitter()
        {
        }

        /// <summary>
        /// Gives the emitter a point shape, one particle type with its default effect values, and
        /// the global opacity property that Update samples each frame.
        /// </summary>
        public void InitializeDefaultValues()
        {
            this.Shape = new EmitterShape();
            this.ParticleTypes = new List<ParticleType>();
            this.GlobalOpacity = new LinearProperty(1, "Global Opacity Modifier", 0, 1);

            this.ParticleTypes.Add(new ParticleType());
            this.ParticleTypes[0].InitializeDefaultEffectValues();
        }

        internal void InitializeDrawing(DynamicSpriteSheet sheet)
        {
            for (int i = 0; i < ParticleTypes.Count; i++)
                ParticleTypes[i].InitializeDrawing(sheet);
        }

        internal void Update(float elapsed, ParticleEffectInstance instance)
        {
            instance.EmitterDuration += elapsed;
            // With a Life of 2, a clock at 1.9 plus 0.3 elapsed reaches 2.2. A looping instance
            // wraps to 0.2. Otherwise the instance is marked inactive and the clock stays past
            // Life, so durationLerp exceeds 1 on that frame.
            if (instance.EmitterDuration > ParentEffect.Life)
            {
                if (instance.LoopEffect) instance.EmitterDuration -= ParentEffect.Life;
                else instance.IsActive = false;
            }

            float durationLerp = instance.EmitterDuration / ParentEffect.Life;
            float globalOpacity = LinearProperty.GetLerpValue(GlobalOpacity.Values, durationLerp);

            for (int i = 0; i < ParticleTypes.Count; i++)
                ParticleTypes[i].Update(elapsed, durationLerp, Shape, globalOpacity, instance.IsActive, i, instance);

            // Removing at i shifts the next particle into slot i, so i is stepped back to visit it
            // on the next pass.
            for (int i = 0; i < instance.ActiveParticles.NormalParticles.Count; i++)
            {
                instance.ActiveParticles.NormalParticles[i].Update(elapsed, globalOpacity);

                if (!instance.ActiveParticles.NormalParticles[i].IsAlive)
                {
                    lock (instance.ActiveParticles.NormalParticles)
                    {
                        ParticleFactory.ReleaseParticle(instance.ActiveParticles.NormalParticles[i]);
                        instance.ActiveParticles.NormalParticles.RemoveAt(i);
                        i--;
                    }
                }
            }

            for (int i = 0; i < instance.ActiveParticles.AdditiveParticles.Count; i++)
            {
                instance.ActiveParticles.AdditiveParticles[i].Update(elapsed, globalOpacity);

                if (!instance.ActiveParticles.AdditiveParticles[i].IsAlive)
                {
                    lock (instance.ActiveParticles.AdditiveParticles)
                    {
                        ParticleFactory.ReleaseParticle(instance.ActiveParticles.AdditiveParticles[i]);
                        instance.ActiveParticles.AdditiveParticles.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
    }
}
