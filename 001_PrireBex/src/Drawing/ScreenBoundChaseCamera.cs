/*
 * A camera that centres on its target but shifts so the view never goes past the world's edges. It
 * keeps the clipped screen rectangle and the translation matrix in step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;
using PrireBex.Game.Entities;

namespace PrireBex.Drawing
{
    public class ScreenBoundChaseCamera : Camera
    {
        protected GraphicsDevice GraphicsDevice;
        public Entity Target { get; set; }

        private Vector2 ScreenOffset = Vector2.Zero;
        public Vector2 ScreenOrigin;

        public ScreenBoundChaseCamera(GameModule gm) : base(gm) 
        {
            GraphicsDevice = gm.ParentGame.GraphicsDevice;
        }

        public override void UpdateCamera()
        {
            // Integer halves of the viewport; Target must be set before this runs.
            int halfWidth = GraphicsDevice.Viewport.Width / 2;
            int halfHeight = GraphicsDevice.Viewport.Height / 2;

            ScreenClip.Width = GraphicsDevice.Viewport.Width;
            ScreenClip.Height = GraphicsDevice.Viewport.Height;
            ScreenClip.X = Target.SimulationPosition.X - halfWidth;
            ScreenClip.Y = Target.SimulationPosition.Y - halfHeight;

            Vector2 worldSize = ParentModule.GetWorldSize();

            // For example, an 800x600 viewport with the target at X 100 gives a ScreenClip.X of
            // -300. The offset is then 300, the clip starts at 0, and the translation X is
            // -100+400-300 = 0.
            if (ScreenClip.X < 0) ScreenOffset.X = -ScreenClip.X;
            else if (ScreenClip.Right > worldSize.X) ScreenOffset.X = worldSize.X - ScreenClip.Right;
            else ScreenOffset.X = 0;

            // The top and left checks run first, so in a world smaller than the view the view is
            // pinned to the top-left.
            if (ScreenClip.Y < 0) ScreenOffset.Y = -ScreenClip.Y;
            else if (ScreenClip.Bottom > worldSize.Y) ScreenOffset.Y = worldSize.Y - ScreenClip.Bottom;
            else ScreenOffset.Y = 0;

            ScreenClip.X += ScreenOffset.X;
            ScreenClip.Y += ScreenOffset.Y;

            Transform = Matrix.CreateTranslation(new Vector3(
                -Target.SimulationPosition.X + halfWidth - ScreenOffset.X,
                -Target.SimulationPosition.Y + halfHeight - ScreenOffset.Y,
                0)
                );
        }
    }
}
