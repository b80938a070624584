/*
 * Camera fixed at the origin, whose clip covers the viewport and whose only movement is the
 * framework's shake offset.
 */
using PrireBex.Game;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Drawing {
	public class DefaultCamera : Camera {

		public DefaultCamera(GameModule gm, Viewport vp)
			: base(gm) {
			Transform = Matrix.Identity;
			ScreenClip = new RectangleF(0.0f, 0.0f, vp.Width, vp.Height);
		}

		public override void UpdateCamera() {
			// Apply any screen shake
			ScreenClip.X = PrireBex.CameraFramework.ShakeOffset.X;
			ScreenClip.Y = PrireBex.CameraFramework.ShakeOffset.Y;

			// Example: a shake offset of (3, -2) gives a translation of (-3, 2).
			Transform = Matrix.CreateTranslation(new Vector3(-ScreenClip.X, -ScreenClip.Y, 0));
		}
	}
}
