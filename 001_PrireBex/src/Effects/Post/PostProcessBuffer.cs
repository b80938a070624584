using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PrireBex.Game;

namespace PrireBex.Effects.Post
{
    public class PostProcessBuffer : GameModuleComponent
    {
        // Could be Resolve 2D texture to avoid lots of draw state changes
        public ResolveTexture2D CurrentScreenTexture;

        public PostProcessBuffer(GameModule module) : base(module)
        {
            CurrentScreenTexture = new ResolveTexture2D(ParentModule.ParentGame.GraphicsDevice, ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferWidth, ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferHeight, 1, ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferFormat);
        }
        // Resolves the backbuffer into a texture. If requested, by default... will replace the backbuffer in the set rendertarget. We break this functionality down
        // just like the ScreenPass object does. The replacement covers only the current viewport's part of the screen.
        public void ResolveScreenTexture(bool replaceBackBuffer)
        {
            ParentModule.ParentGame.GraphicsDevice.ResolveBackBuffer(CurrentScreenTexture);
            if (replaceBackBuffer)
            {
                ParentModule.SpriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Deferred, SaveStateMode.None);
                ParentModule.SpriteBatch.Draw(CurrentScreenTexture, Vector2.Zero, ParentModule.ParentGame.GraphicsDevice.Viewport.Bounds, Color.White);
                ParentModule.SpriteBatch.End();
            }

        }
        // Will validate if the texture properties match the backBuffer of our Graphics Device. If need be, it will dispose of the old texture and
        // create a new one...
        public ResolveTexture2D ValidateScreenResolveTexture(ResolveTexture2D texture)
        {
            if (texture == null || texture.Width != ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferWidth ||
                texture.Height != ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferHeight || texture.Format !=
                ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferFormat) {
                // Still has a reference
                if (texture != null)
                    texture.Dispose();
                texture = new ResolveTexture2D(ParentModule.ParentGame.GraphicsDevice, ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferWidth, ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferHeight, 1, ParentModule.ParentGame.GraphicsDevice.PresentationParameters.BackBufferFormat);
            }

            return texture;

        }

        public override void Dispose()
        {
            CurrentScreenTexture.Dispose();
        }
    }
}
