using PrireBex;
using PrireBex.Animation;
using PrireBex.Drawing.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Logic.GopherWack
{
    /// <summary>
    /// Hamster that hangs from the ceiling
    /// </summary>
    class HangingHamster
    {
        #region Constants
        /// <summary>
        /// Minimum time between performing actions
        /// </summary>
        private const float C_MIN_ACTION_DELAY = 1.0f;

        /// <summary>
        /// Maximum time between performing actions
        /// </summary>
        private const float C_MAX_ACTION_DELAY = 3.0f;
        #endregion

        #region Privates
        private RabidGophersModule ParentModule;

        /// <summary>
        /// The hamster sprite sheet
        /// </summary>
        private DynamicSpriteSheet HamsterSheet;

        /// <summary>
        /// The hamsters animator
        /// </summary>
        private DynamicSpriteSheetAnimator HamsterAnimator;

        /// <summary>
        /// The origin for the hamster
        /// </summary>
        private Vector2 HamsterOrigin;

        /// <summary>
        /// How long hamster picker is swinging
        /// </summary>
        private float SwingTime = 0.0f;

        /// <summary>
        /// Swinging rotation current value
        /// </summary>
        private float SwingRotation = 0.0f;

        /// <summary>
        /// Hamster picker swing curve
        /// </summary>
        private Curve SwingCurve;

        /// <summary>
        /// Hamsters action timer
        /// </summary>
        private float ActionTimer = C_MIN_ACTION_DELAY;

        /// <summary>
        /// Gets whether or not the hamster is dead
        /// </summary>
        private bool IsDead = false;
        #endregion

        #region Constructors
        public HangingHamster(RabidGophersModule module)
        {
            ParentModule = module;

            // Load hamster animate
            HamsterSheet = module.Content.Load<DynamicSpriteSheet>(ResourcePool.Level, "Textures\\Levels\\GopherWack\\HamsterSheet");

            HamsterAnimator = new DynamicSpriteSheetAnimator(HamsterSheet);
            HamsterAnimator.GoToFrame("hamsterhang");
            HamsterAnimator.SetFPS(1 / 12.0f);
            HamsterOrigin = new Vector2(HamsterAnimator.FrameRectangle.Width * 0.5f, 0);

            SwingCurve = module.Content.Load<Curve>(ResourcePool.NoObject, "Curves\\swing");
        }
        #endregion

        #region Methods
        public void Reset()
        {
            IsDead = false;
            HamsterAnimator.GoToFrame("hamsterhang");
        }

        public void Update(float elapsed)
        {
            // Update swinging
            SwingTime += elapsed;
            SwingRotation = DreamMath.Pulsate(SwingTime, 2.0f, 0, 1);
            SwingRotation = (SwingCurve.Evaluate(SwingRotation) - 0.5f) * 0.4f;

            // Check timer for actions
            ActionTimer -= elapsed;

            if (ActionTimer <= 0 && !IsDead)
            {
                // Execute random animation
                float rand = DreamRandom.Float();

                if (rand < 0.5f)
                    HamsterAnimator.Play("hamsterhang_blink_01", "hamsterhang_blink_04", false, () => { HamsterAnimator.GoToFrame("hamsterhang"); });
                else
                    HamsterAnimator.Play("hamsterhang_flap_01", "hamsterhang_flap_05", false, () => { HamsterAnimator.GoToFrame("hamsterhang"); });

                ActionTimer = DreamRandom.Float(C_MIN_ACTION_DELAY, C_MAX_ACTION_DELAY);
            }


            HamsterAnimator.Update(elapsed);
        }

        public void Draw()
        {
            ParentModule.SpriteBatch.Draw(HamsterSheet.Texture, new Vector2(640, -50), HamsterAnimator.FrameRectangle, Color.White,
                SwingRotation, HamsterOrigin, 1.0f, SpriteEffects.None, 1);
        }
        #endregion

        #region Implementation
        internal void Kill()
        {
            IsDead = true;
            HamsterAnimator.IsStopped = true;
            HamsterAnimator.GoToFrame("hamsterhang_dead");
        }
        #endregion
    }
}
