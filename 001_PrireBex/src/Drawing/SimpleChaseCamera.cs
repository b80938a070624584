/*
 * Keeps the target entity at the centre of the screen by recomputing the visible rectangle and a
 * translation matrix each time UpdateCamera runs.
 */
using PrireBex.Game;
using PrireBex.Game.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Drawing {
    public class SimpleChaseCamera: Camera {
        protected GraphicsDevice GraphicsDevice;
        public Entity Target { get; set; }
        public Vector2 ScreenOrigin;

        public SimpleChaseCamera(GameModule gm) : base(gm) {
            GraphicsDevice=gm.ParentGame.GraphicsDevice;
        }

        public override void UpdateCamera() {
            // Target must be set before this runs. With an 800 by 600 viewport and the target at
            // (1000, 500), the clip starts at (600, 200) and the transform shifts everything by
            // (-600, -200).
            int w = GraphicsDevice.Viewport.Width/2, h=GraphicsDevice.Viewport.Height/2;

            ScreenClip.Width=GraphicsDevice.Viewport.Width;
            ScreenClip.Height=GraphicsDevice.Viewport.Height;
            ScreenClip.X=Target.SimulationPosition.X-w;
            ScreenClip.Y=Target.SimulationPosition.Y-h;

            Transform=Matrix.CreateTranslation(new Vector3(-Target.SimulationPosition.X+w, -Target.SimulationPosition.Y+h, 0f));
        }
    }
}
