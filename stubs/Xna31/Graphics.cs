/*
 * Stands in for the XNA 3.1 graphics members MonoGame (XNA 4.0 shape) lacks: SpriteBlendMode,
 * SaveStateMode, the 3.1 SpriteBatch.Begin overloads, Effect.Begin/End, EffectPass.Begin/End,
 * ResolveTexture2D and GraphicsDevice.ResolveBackBuffer. Each hands on to MonoGame.
 */
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// XNA 3.1 blend modes of SpriteBatch.Begin.
    /// </summary>
    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }

    /// <summary>
    /// XNA 3.1 device state saving of SpriteBatch.Begin; MonoGame never saves state.
    /// </summary>
    public enum SaveStateMode
    {
        None,
    }

    /// <summary>
    /// XNA 3.1 texture that receives a copy of the back buffer (GraphicsDevice.ResolveBackBuffer).
    /// </summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels != 1, format)
        {
        }
    }

    public static class Xna31GraphicsExtensions
    {
        /// <summary>
        /// XNA 3.1 sprites carry non-premultiplied alpha, so AlphaBlend is MonoGame's NonPremultiplied;
        /// Additive (source scaled by its alpha, added to the target) is MonoGame's Additive, a shared
        /// state that, unlike a BlendState made here, binds to every graphics device.
        /// </summary>
        private static BlendState ToBlendState(SpriteBlendMode blendMode)
        {
            switch (blendMode)
            {
                case SpriteBlendMode.None: return BlendState.Opaque;
                case SpriteBlendMode.Additive: return BlendState.Additive;
                default: return BlendState.NonPremultiplied;
            }
        }

        extension(SpriteBatch spriteBatch)
        {
            public void Begin(SpriteBlendMode blendMode)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, ToBlendState(blendMode));
            }

            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
            {
                spriteBatch.Begin(sortMode, ToBlendState(blendMode));
            }

            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
            {
                spriteBatch.Begin(sortMode, ToBlendState(blendMode), transformMatrix: transformMatrix);
            }
        }

        extension(Effect effect)
        {
            /// <summary>
            /// XNA 3.1 opened an effect before its passes; MonoGame needs nothing here.
            /// </summary>
            public void Begin()
            {
            }

            public void End()
            {
            }
        }

        extension(EffectPass pass)
        {
            /// <summary>
            /// XNA 3.1 EffectPass.Begin is MonoGame's Apply.
            /// </summary>
            public void Begin()
            {
                pass.Apply();
            }

            public void End()
            {
            }
        }

        extension(GraphicsDevice graphicsDevice)
        {
            /// <summary>
            /// Copies the back buffer into the texture; where their sizes differ, the overlapping
            /// top-left part is copied.
            /// </summary>
            public void ResolveBackBuffer(ResolveTexture2D resolveTarget)
            {
                var width = Math.Min(resolveTarget.Width, graphicsDevice.PresentationParameters.BackBufferWidth);
                var height = Math.Min(resolveTarget.Height, graphicsDevice.PresentationParameters.BackBufferHeight);
                var area = new Rectangle(0, 0, width, height);
                var pixels = new Color[width * height];
                graphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
                resolveTarget.SetData(0, area, pixels, 0, pixels.Length);
            }
        }
    }
}
