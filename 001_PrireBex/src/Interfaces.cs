/*
 * Engine-wide contracts for scaling, moving, holding an animation batch and importing collision
 * vertices. It also covers the game host, which exposes drawing, resources, the graphics device,
 * total time and the active module, plus a message box answer callback.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using PrireBex.Animation;
using PrireBex.Effects;
using PrireBex.Game;

namespace PrireBex
{
    public interface IScaleable
    {
        /// <summary>
        /// Read-only here; changes go through SetScale with separate x and y values.
        /// </summary>
        Vector2 Scale { get; }
        void SetScale(float x, float y);
    }

    public interface IMoveable
    {
        void Move(float x, float y);
    }

    /// <summary>
    /// Extends IAnimatable, so any implementer must also supply AnimatableFields and all four
    /// Animate overloads.
    /// </summary>
    public interface IAnimationBatchContainer : IAnimatable
    {
        AnimationBatch AnimationBatch { get; set; }
    }

    public interface ICollisionDataContainer
    {
        List<Vector2> CollisionVertices { get; set; }
        void ImportCollisionData(List<Vector2> vertices);
    }

    public interface IDreamscapeGame
    {
        SpriteBatch SpriteBatch { get; }
        ResourceManager ResourceManager { get; }
        GraphicsDevice GraphicsDevice { get; }
        float TotalElapsedGameTime { get; }
        GameModule ActiveModule { get; }

        void Exit();
    }

    public delegate void MessageBoxResponseDelegate(MessageBoxResponse response);
}
