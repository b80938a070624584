using System.Collections.Generic;
using PrireBex.Drawing.Sprites;

namespace PrireBex.Effects.Particles
{
    public class ParticleTrail
    {
        /// <summary>
        /// The name of this ParticleTrail
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The list of particle types that define this ParticleTrail
        /// </summary>
        public List<ParticleType> ParticleTypes
        {
            get;
            set;
        }

        public ParticleTrail()
        {
        }

        /// <summary>
        /// Initializes the defaults for a ParticleTrail to a meaningful state
        /// </summary>
        public void InitializeDefaultValues()
        {
            ParticleTypes = new List<ParticleType>();
            ParticleTypes.Add(new ParticleType());
            ParticleTypes[0].InitializeDefaultTrailValues();
        }

        /// <summary>
        /// Initializes the drawing of the ParticleTrail based on a DynamicSpriteSheet
        /// </summary>
        public void InitializeDrawing(DynamicSpriteSheet sheet)
        {
            for (int i = 0; i < ParticleTypes.Count; i++)
                ParticleTypes[i].InitializeDrawing(sheet);
        }

        /// <summary>
        /// Updates all particle trails in this ParticleTrailInstance according to their ParticleTrail data
        /// </summary>
        /// <param name="instance">The ParticleTrailInstance whose parameters we are to update</param>
        public void Update(ParticleTrailInstance instance)
        {
            for (int i = 0; i < ParticleTypes.Count; i++)
            {
                ParticleTypes[i].Update(i, instance);
            }
        }
    }
}
