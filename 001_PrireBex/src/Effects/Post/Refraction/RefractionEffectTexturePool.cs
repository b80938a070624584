/*
 * Fixed-size stack of refraction textures, all created up front. GetTexture hands out the next one
 * and ReleaseTexture takes back the one most recently handed out.
 */
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing;
using PrireBex.Game;

namespace PrireBex.Effects.Post.Refraction
{
    /// <summary>
    /// Defines a texture pooling object.
    /// </summary>
    public class RefractionEffectTexturePool
    {
        protected RefractionEffectTexture[] TextureList;

        public int Count { get; private set; }

        public RefractionEffectTexturePool(int maximumTextures)
        {
            TextureList = new RefractionEffectTexture[maximumTextures];
            for (int i = 0; i < maximumTextures; i++)
                TextureList[i] = new RefractionEffectTexture();
        }

        public RefractionEffectTexture GetTexture()
        {
            // Count is both the number in use and the next index. Calling this when Count equals
            // the capacity throws IndexOutOfRangeException, and so does releasing when Count is
            // zero.
            return TextureList[Count++];
        }

        public RefractionEffectTexture ReleaseTexture()
        {
            return TextureList[--Count];
        }
    }
}
