/*
 * Draws the scene once per active camera, splitting the back buffer into full-screen, top/bottom
 * halves or quarters depending on the camera count. Each pass sets the device viewport, makes that
 * camera the ActiveCamera, updates it, and invokes RenderScene with it. The original viewport is
 * saved first and put back at the end.
 */
namespace PrireBex.Drawing {
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using PrireBex;
    using PrireBex.Game;

    public class SplitScreenRenderManager : RenderManager {
        public SplitScreenRenderManager(GameModule pe) : base(pe) {
            this.DefaultCamera = new DefaultCamera(pe, pe.ParentGame.GraphicsDevice.Viewport);
        }

        private DefaultCamera DefaultCamera;

        public override void RenderScreen() {
            // A default camera is recreated here if none exists and no cameras are active, because
            // the single-camera fallback below dereferences it.
            if (this.ActiveCameras.Count == 0 && this.DefaultCamera == null)
                this.DefaultCamera = new DefaultCamera(this.ParentModule, this.ParentModule.ParentGame.GraphicsDevice.Viewport);

            if (this.ActiveCameras.Count > 4)
                throw new NotImplementedException("Support for more than 4 cameras is not allowed!");

            Viewport BackBuffer = this.ParentModule.ParentGame.GraphicsDevice.Viewport;

            // Because && binds tighter than ||, the default camera is used when no cameras are
            // active, or when the world size exactly matches the back buffer size, whatever the
            // number of active cameras.
            if (this.ActiveCameras.Count == 0 || ParentModule.GetWorldSize().X == BackBuffer.Width && ParentModule.GetWorldSize().Y == BackBuffer.Height) {
                this.ActiveCamera = this.DefaultCamera;
                this.ActiveCamera.UpdateCamera();
                this.RenderScene.Invoke(this.ActiveCamera);
            }
            else if (this.ActiveCameras.Count == 1) {
                this.ActiveCamera = this.ActiveCameras[0];
                this.ActiveCamera.UpdateCamera();
                this.RenderScene.Invoke(this.ActiveCamera);
            }
            else {
                Viewport v;

                // Two camera, top/bottom.
                if (this.ActiveCameras.Count == 2) {
                    v = ParentModule.ParentGame.GraphicsDevice.Viewport;
                    v.Height = v.Height / 2;
                    // Viewport is a struct, so v is a copy and changes take effect only when it is
                    // assigned back to the device.
                    ParentModule.ParentGame.GraphicsDevice.Viewport = v;

                    this.ActiveCamera = this.ActiveCameras[0];
                    this.ActiveCamera.UpdateCamera();
                    this.RenderScene.Invoke(this.ActiveCamera);

                    // The second camera reuses the halved height and is shifted down by it: on a
                    // 720-pixel-high buffer the first pass covers rows 0 to 359 and this one
                    // starts at row 360.
                    v.Y = v.Height;
                    ParentModule.ParentGame.GraphicsDevice.Viewport = v;

                    this.ActiveCamera = this.ActiveCameras[1];
                    this.ActiveCamera.UpdateCamera();
                    this.RenderScene.Invoke(this.ActiveCamera);
                }
                else {
                    // Four cameras, collide-o-scope.
                    v = ParentModule.ParentGame.GraphicsDevice.Viewport;
                    v.Width = v.Width / 2;
                    v.Height = v.Height / 2;

                    for (Int32 i = 0; i < this.ActiveCameras.Count; ++i) {
                        // With halved width w and height h, i=0 gives (0,0), i=1 gives (w,0), i=2
                        // gives (0,h) and i=3 gives (w,h), filling the quarters row by row; with
                        // three cameras the bottom-right quarter gets no pass.
                        v.X = v.Width * (i % 2);
                        v.Y = i > 1 ? v.Height : 0;
                        ParentModule.ParentGame.GraphicsDevice.Viewport = v;

                        this.ActiveCamera = this.ActiveCameras[i];
                        this.ActiveCamera.UpdateCamera();
                        this.RenderScene.Invoke(this.ActiveCamera);
                    }
                }
            }

            // Restores the full viewport saved before splitting, so drawing after this method is
            // not clipped to the last camera's region.
            ParentModule.ParentGame.GraphicsDevice.Viewport = BackBuffer;
        }
    }
}
