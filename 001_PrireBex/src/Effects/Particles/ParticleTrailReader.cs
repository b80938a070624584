/*
 * Deserializes a ParticleTrail from compiled content, reusing the given instance or creating one
 * when it is null.
 */
namespace PrireBex.Effects.Particles {
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Content;

    public class ParticleTrailReader : ContentTypeReader<ParticleTrail> {
        #region Inherited Methods

        protected override ParticleTrail Read(ContentReader input, ParticleTrail existingInstance) {
            if (existingInstance == null)
                existingInstance = new ParticleTrail();

            // The name is stored as a plain string ahead of the particle type list, and this read
            // order must match how the content was written.
            existingInstance.Name = input.ReadString();

            existingInstance.ParticleTypes = input.ReadObject<List<ParticleType>>();

            return existingInstance;
        }
        #endregion
    }
}
