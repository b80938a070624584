/*
 * Draws a misfire icon that plays its animation once on the first miss. Draw starts the animation
 * the first time it is called with isMissed true, Update advances the frames on later calls, and
 * Reset rewinds it so the next miss can play it again.
 */
using PrireBex;
using PrireBex.Animation;
using PrireBex.Drawing.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Logic.GopherWack
{
    /// <summary>
    /// Miss icon indicating a miss
    /// </summary>
    class MissIcon : Components.GenericComponent
    {
        #region Attributes
        /// <summary>
        /// Miss icon sheet
        /// </summary>
        private DynamicSpriteSheet MissIconSheet;

        /// <summary>
        /// Miss icon animator
        /// </summary>
        private DynamicSpriteSheetAnimator MissIconAnimator;

        /// <summary>
        /// The miss icon origin
        /// </summary>
        private Vector2 MissIconOrigin;

        /// <summary>
        /// Helper to play the miss animation only once
        /// </summary>
        private bool IsMissed = false;
        #endregion

        #region Constructors
        public MissIcon(RabidGophersModule module)
            : base(module)
        {
            MissIconSheet = module.Content.Load<DynamicSpriteSheet>(ResourcePool.Level, "Textures\\Levels\\GopherWack\\ShotgunSheet");

            MissIconAnimator = new DynamicSpriteSheetAnimator(MissIconSheet);
            MissIconAnimator.GoToFrame("misfire_01");

            MissIconOrigin = new Vector2(MissIconAnimator.FrameRectangle.X * 0.5f, MissIconAnimator.FrameRectangle.Y);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clearing the flag allows the next miss to start the animation again from its first
        /// frame.
        /// </summary>
        public void Reset()
        {
            IsMissed = false;
            MissIconAnimator.GoToFrame("misfire_01");
        }

        public void Update(float elapsed)
        {
            MissIconAnimator.Update(elapsed);
        }

        public void Draw(Vector2 position, bool isMissed)
        {
            // The field keeps the animation from restarting on every frame while the caller keeps
            // passing true; it plays misfire_01 to misfire_06 once and then stays on its final
            // frame.
            if (isMissed && !IsMissed)
            {
                IsMissed = true;
                MissIconAnimator.Play("misfire_01", "misfire_06", false);
            }

            // The position is the top-left corner of the frame, since this call passes no origin.
            ParentModule.SpriteBatch.Draw(MissIconSheet.Texture, position, MissIconAnimator.FrameRectangle, Color.White);
        }
        #endregion
    }
}
