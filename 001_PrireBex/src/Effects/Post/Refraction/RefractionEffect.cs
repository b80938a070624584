/*
 * Queues sprites whose drawing should bend the already-rendered scene, then draws them in a
 * post-process pass with a refraction shader. Draw only records each request in a pooled entry.
 * Process later resolves the screen into the buffer, binds it as the shader's second texture, and
 * draws every queued entry with its own size, offset and strength until the queue is empty. Both
 * methods lock on the pool, so recording on one thread and processing on another do not
 * interleave. The shader and its four parameter handles are loaded once in the constructor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex;

namespace PrireBex.Effects.Post.Refraction
{
    public class RefractionEffect : IPostProcessEffect, IDisposable
    {
        GameModule ParentModule;

        RefractionEffectTexturePool Pool;

        Effect RefractionShader;

        EffectParameter P_ViewportSize;
        EffectParameter P_ViewportOffset;
        EffectParameter P_TextureSize;
        EffectParameter P_RefractionStrength;

        public RefractionEffect( GameModule m )
        {
            ParentModule = m;

            Pool = new RefractionEffectTexturePool(100);

            RefractionShader = ParentModule.Content.Load<Effect>(ResourcePool.Shared, "Shaders\\Refraction");

            P_ViewportSize = RefractionShader.Parameters["ViewportSize"];
            P_ViewportOffset = RefractionShader.Parameters["ViewportOffset"];
            P_TextureSize = RefractionShader.Parameters["TextureSize"];
            P_RefractionStrength = RefractionShader.Parameters["RefractionStrength"];
        }

        public void Draw( Texture2D texture,
                          Vector2 position,
                          Rectangle? source, 
                          Color color, 
                          float rotation, 
                          Vector2 origin, 
                          Vector2 scale, 
                          float refractionStrength )
        {
            if (texture == null)
                throw new Exception("Cannot use a Null texture as refraction texture!");

            lock (Pool)
            {
                RefractionEffectTexture t = Pool.GetTexture();

                t.Texture = texture;
                // TextureSize is the whole texture's size after scaling, ignoring the source
                // rectangle. RealOffset is where the scaled origin places the top-left corner,
                // ignoring rotation. Example: a 32×32 texture at (100,50) with origin (16,16) and
                // scale 2 gives TextureSize (64,64) and RealOffset (68,18).
                t.TextureSize.X = texture.Width * scale.X;
                t.TextureSize.Y = texture.Height * scale.Y;
                t.RealOffset.X = position.X - (origin.X * scale.X);
                t.RealOffset.Y = position.Y - (origin.Y * scale.Y);
                t.Position = position;
                t.Source = source;
                t.Color = color;
                t.Rotation = rotation;
                t.Origin = origin;
                t.Scale = scale;
                t.RefractionStrength = refractionStrength;
            }
        }

        public void Process(PostProcessBuffer buffer, Matrix drawTransform)
        {
            lock (Pool)
            {
                // Returns before resolving the screen when nothing was queued.
                if (Pool.Count == 0)
                    return;

                buffer.ResolveScreenTexture(true);
                // Slot 1 keeps the resolved scene apart from slot 0, which SpriteBatch uses for
                // the sprite's own texture.
                ParentModule.ParentGame.GraphicsDevice.Textures[1] = buffer.CurrentScreenTexture;
                P_ViewportSize.SetValue(new Vector2(ParentModule.ParentGame.GraphicsDevice.Viewport.Width,
                                                               ParentModule.ParentGame.GraphicsDevice.Viewport.Height));

                while (Pool.Count > 0)
                {
                    RefractionEffectTexture t = Pool.ReleaseTexture();
                    P_TextureSize.SetValue(t.TextureSize);
                    P_RefractionStrength.SetValue(t.RefractionStrength);
                    // Only the transform's translation is added: a translation of (−20,0) moves an
                    // offset of (68,18) to (48,18).
                    P_ViewportOffset.SetValue(new Vector2(t.RealOffset.X + drawTransform.Translation.X, 
                                                          t.RealOffset.Y + drawTransform.Translation.Y));

                    // Each entry gets its own Begin and End, and Immediate sends its sprite while the
                    // shader's pass is begun, so the shader draws it with that entry's parameter values.
                    ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, drawTransform);

                    RefractionShader.Begin();
                    RefractionShader.CurrentTechnique.Passes[0].Begin();

                    ParentModule.SpriteBatch.Draw(t.Texture, t.Position, t.Source, t.Color, t.Rotation, t.Origin, t.Scale, SpriteEffects.None, 1);

                    RefractionShader.CurrentTechnique.Passes[0].End();
                    RefractionShader.End();

                    ParentModule.SpriteBatch.End();
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose only drops references, so calling Draw or Process afterwards fails when it
            // tries to lock the null pool.
            this.ParentModule = null;
            this.Pool = null;
            this.RefractionShader = null;
        }

        #endregion
    }
}
