/*
 * Deserializes a ParticleEmitter from compiled content, filling the instance passed in or a new
 * one when none is given.
 */
namespace PrireBex.Effects.Particles {
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Content;

    public class ParticleEmitterReader : ContentTypeReader<ParticleEmitter> {
        #region Inherited Methods

        protected override ParticleEmitter Read(ContentReader input, ParticleEmitter existingInstance) {
            if (existingInstance == null)
                existingInstance = new ParticleEmitter();

            // ContentReader reads sequentially, so these three reads must stay in the order the
            // data was written: opacity, particle types, then shape.
            existingInstance.GlobalOpacity = input.ReadObject<LinearProperty>();
            existingInstance.ParticleTypes = input.ReadObject<List<ParticleType>>();
            existingInstance.Shape = input.ReadObject<EmitterShape>();

            return existingInstance;
        }
        #endregion
    }
}
