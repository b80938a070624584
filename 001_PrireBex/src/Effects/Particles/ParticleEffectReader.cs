/*
 * Content pipeline reader that rebuilds a ParticleEffect from compiled content, filling the given
 * instance or a new one. Fields are read as name, emitter, then life, and this order must match
 * how the content was written.
 */
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Effects.Particles
{
    public class ParticleEffectReader : ContentTypeReader<ParticleEffect>
    {
        protected override ParticleEffect Read(ContentReader input, ParticleEffect existingInstance)
        {
            if (existingInstance == null) existingInstance = new ParticleEffect();

            // read simple data
            existingInstance.Name = input.ReadString();
            existingInstance.Emitter = input.ReadObject<ParticleEmitter>();
            existingInstance.Life = input.ReadSingle();

            return existingInstance;
        }
    }
}
