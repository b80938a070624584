/*
 * Post-process pass that, when enabled, redraws the captured screen through a blur shader loaded
 * once from shared content when the effect is built.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;

namespace PrireBex.Effects.Post.Blur
{
    public class BlurEffect: IPostProcessEffect, IDisposable
    {
        private Effect BlurShader; 
        private GameModule ParentModule;

        public bool Enabled = false;

        #region Constructor

        public BlurEffect(GameModule m)
        {
            ParentModule = m;
            BlurShader = ParentModule.Content.Load<Effect>(ResourcePool.Shared, "Shaders\\Blur");
        }

        #endregion

        #region IPostProcessEffect Interface

        /// <summary>
        /// Does nothing while Enabled is false; otherwise resolves the screen into
        /// buffer.CurrentScreenTexture and draws the current viewport's part of it back in place,
        /// inside the first pass of the shader's current technique. The resolved screen is already
        /// in screen space, so drawTransform is not applied to it.
        /// </summary>
        public void Process(PostProcessBuffer buffer, Matrix drawTransform)
        {
            if (Enabled == false)
                return;

            buffer.ResolveScreenTexture(true);

            // Immediate sends the sprite while the shader's pass is begun.
            ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);

            BlurShader.Begin();
            BlurShader.CurrentTechnique.Passes[0].Begin();
            
            ParentModule.SpriteBatch.Draw(buffer.CurrentScreenTexture, Vector2.Zero, ParentModule.ParentGame.GraphicsDevice.Viewport.Bounds, Color.White);
            
            BlurShader.CurrentTechnique.Passes[0].End();
            BlurShader.End();

            ParentModule.SpriteBatch.End();
        }

        #endregion        

        #region IDisposable Interface

        /// <summary>
        /// Only clears the references to the module and shader; it calls Dispose on neither.
        /// </summary>
        public void Dispose()
        { 
            ParentModule = null;
            BlurShader = null;
        }

        #endregion
    }
}
