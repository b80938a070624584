/*
 * A post-process pass run over a shared buffer with a view transform; it is also disposable.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Effects.Post
{
    public interface IPostProcessEffect : IDisposable
    {
        void Process(PostProcessBuffer buffer, Matrix viewTransform);
    }
}
