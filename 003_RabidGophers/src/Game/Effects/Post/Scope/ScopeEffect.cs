using System;
using PrireBex.Effects.Post;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using PrireBex.Game;
using PrireBex;

namespace RabidGophers.Game.Effects.Post.Scope
{
  /// <summary>
  /// Represents a scope effect that is applied to the screen
  /// </summary>
  public class ScopeEffect : IPostProcessEffect, IDisposable
  {
    #region Variables

    /// <summary>
    /// Module this belongs to
    /// </summary>
    GameModule ParentModule;

    /// <summary>
    /// Shader that draws the screen through the scope
    /// </summary>
    Effect ScopeShader;

    /// <summary>
    /// Position of scope shader
    /// </summary>
    EffectParameter Position;

    #endregion

    public void SetPosition(Vector2 position)
    {
      Position.SetValue(position);
    }

    #region Constructor

    /// <summary>
    /// Constructs a scope post effect
    /// </summary>
    /// <param name="m">Module this belongs to</param>
    public ScopeEffect(GameModule m)
    {
      ParentModule = m;
      ScopeShader = ParentModule.Content.Load<Effect>(ResourcePool.Level, "Shaders\\Scope");
      Position = ScopeShader.Parameters["Position"];
    }

    #endregion

    #region IPostProcessEffect Members

    public void Process(PostProcessBuffer buffer, Matrix drawTransform)
    {
      // get the current screen
      buffer.ResolveScreenTexture(true);

      // draw the screen through the scope shader
      ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, drawTransform);
      ScopeShader.Begin();
      ScopeShader.CurrentTechnique.Passes[0].Begin();
      ParentModule.SpriteBatch.Draw(buffer.CurrentScreenTexture, Vector2.Zero, Color.White);
      ScopeShader.CurrentTechnique.Passes[0].End();
      ScopeShader.End();
      ParentModule.SpriteBatch.End();
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Disposes all resources
    /// </summary>
    public void Dispose()
    {
      ParentModule = null;
      ScopeShader = null;
    }

    #endregion
  }
}
