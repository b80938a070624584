/*
 * Draws a shotgun sprite anchored at its bottom centre and slides it toward each shot's target.
 * Shoot starts a move from the current position to the target. Update advances Lerp at ten per
 * second, so a move takes about a tenth of a second, then snaps to the target and plays the fire
 * frames before returning to the idle frame. If Shoot arrives mid-move, the pending move is
 * finished and fired at once before the new one starts. Update must run every frame for the move
 * and the sprite animation to advance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing.Sprites;
using PrireBex.Animation;
using RabidGophers.Game.Components;

namespace RabidGophers.Game.Logic.GopherWack
{
    /// <summary>
    /// Handles the shotgun buddy during game play.
    /// </summary>
    class Shotgun : GenericComponent
    {
        /// <summary>
        /// Starting position; because the origin is the frame's bottom centre, this is where the
        /// sprite's base sits.
        /// </summary>
        Vector2 Position = new Vector2(640, 720);

        /// <summary>
        /// Instantiates a new instance of the Shotgun class.
        /// </summary>
        /// <param name="module">The module holding this object.</param>
        public Shotgun(RabidGophersModule module)
            : base(module)
        {
            ShotgunSheet = module.Content.Load<DynamicSpriteSheet>(PrireBex.ResourcePool.Global, "Textures\\Levels\\GopherWack\\ShotgunSheet");
            ShotgunAnimator = new DynamicSpriteSheetAnimator(ShotgunSheet);

            ShotgunAnimator.GoToFrame("shotgun");
            // Bottom-centre origin, using the idle frame selected just above.
            ShotgunOrigin = new Vector2(ShotgunAnimator.FrameRectangle.Width * 0.5f, ShotgunAnimator.FrameRectangle.Height);
        }

        #region Load Resources, Update, and Draw

        DynamicSpriteSheet ShotgunSheet;
        DynamicSpriteSheetAnimator ShotgunAnimator;
        Vector2 ShotgunOrigin;

        /// <summary>
        /// Shoots the shotgun.
        /// </summary>
        public void Shoot(Vector2 position)
        {
            // A move is still in progress: jump to its target and fire there, so that shot is not
            // lost.
            if (Lerp < 1.0f)
            {
                Position = NewPosition;
                ShotgunAnimator.Play("shotgun_fire_01", "shotgun_fire_03", false, () =>
                {
                    ShotgunAnimator.GoToFrame("shotgun");
                });
            }

            NewPosition = position;

            // The new move always begins from where the shotgun is now, including a position just
            // snapped above.
            OldPosition = Position;
            Lerp = 0.0f;
        }

        Vector2 OldPosition, NewPosition;
        /// <summary>
        /// 1 means no move is in progress; Shoot sets it to 0 to start one.
        /// </summary>
        float Lerp = 1;

        /// <summary>
        /// Updates this object.
        /// </summary>
        /// <param name="elapsed">The amount of time elapsed since the last update.</param>
        public void Update(float elapsed)
        {
            if (Lerp < 1)
            {
                // For example, with elapsed 0.016 Lerp grows by 0.16 per frame and reaches 1 after
                // seven frames.
                Lerp += elapsed * 10;
                if (Lerp >= 1)
                {
                    Position = NewPosition;
                    ShotgunAnimator.Play("shotgun_fire_01", "shotgun_fire_03", false, () =>
                        {
                            ShotgunAnimator.GoToFrame("shotgun");
                        });
                }
                else
                    Position = Vector2.Lerp(OldPosition, NewPosition, Lerp);
            }

            // Runs even when no move is in progress, so the fire frames play through to their
            // completion callback.
            ShotgunAnimator.Update(elapsed);
        }

        /// <summary>
        /// Draws this object.
        /// </summary>
        public void Draw()
        {
            ParentModule.SpriteBatch.Draw(ShotgunSheet.Texture, Position, ShotgunAnimator.FrameRectangle, Color.White, 0, ShotgunOrigin, 1, SpriteEffects.None, 1);
        }

        #endregion
    }
}
