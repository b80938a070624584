/*
 * Shows the end-of-run panel with the player's time and Retry and Menu prompts, plus a Purchase
 * prompt for qualifying trial runs. Show reports the time to BestTimesManager, formats it and
 * starts a fade-in. Update moves the fade along, and once the panel is fully shown it reads the
 * master player's buttons; A or Y hands control back to the module and starts a fade-out that
 * clears IsActive. Draw renders either the trial panel or the normal panel with an optional
 * best-time badge, all tinted by the fade alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using PrireBex;
using PrireBex.Game;
using PrireBex.Drawing;
using PrireBex.Settings;

using RabidGophers.Game;
using RabidGophers.Game.Logic;
using RabidGophers.Game.Logic.GopherBombs;

namespace RabidGophers.Game.Components
{
    class TimeDisplay : GenericComponent
    {
        private const string C_TITLE_STRING = "Your Time";
        /// <summary>
        /// Alpha change per unit of elapsed: a full fade takes 0.25 units, e.g. frames of 0.1 give
        /// 0.4, 0.8, then 1.2 clamped to 1.
        /// </summary>
        private const float C_FADE_SPEED = 4f;
        /// <summary>
        /// Overlay darkness when fully shown; during a fade it is scaled by the fade alpha.
        /// </summary>
        private const float C_BACKGROUND_FADE_ALPHA = 0.6f;

        #region Private Members

        /// <summary>
        /// Set by Show; it selects the trial panel and enables the X purchase prompt.
        /// </summary>
        private bool CanPurchase;
        private Boolean m_is_fading_in = false;
        private Boolean m_is_fading_out = false;
        /// <summary>
        /// Fade level from 0 (hidden) to 1 (shown); Update clamps it to that range.
        /// </summary>
        private float m_fade_alpha = 0.0f;

        private Texture2D WhiteOverlay;
        private Texture2D NormalPanelBackground;
        private Texture2D HighScorePanel;
        private Texture2D TrialPanelBackground;

        private SpriteFont Font_14;
        private SpriteFont Font_32;

        private String TimeString;
        private Vector2 TimeOrigin;
        /// <summary>
        /// Prompts in Draw are offset from these panel positions, while some text uses fixed screen
        /// coordinates.
        /// </summary>
        private Vector2 NormalPanelPosition = new Vector2(458, 255);
        private Vector2 TrialPanelPosition = new Vector2(273, 105);
        /// <summary>
        /// Point the time string is centered on, by way of TimeOrigin.
        /// </summary>
        private Vector2 TimePosition = new Vector2(640, 345);
        private Vector2 TimeShadowPosition = new Vector2(642, 347);

        private TextObject RetryText;
        private TextObject MenuText;
        private TextObject PurchaseText;
        /// <summary>
        /// Result of BestTimesManager.ReportTime, which shows the best-time badge.
        /// </summary>
        private Boolean IsHighScore;

        #endregion
        #region Properties

        /// <summary>
        /// True from Show until the fade-out finishes.
        /// </summary>
        public Boolean IsActive { get; private set; }
        public Boolean IsFading
        {
            get
            {
                return m_is_fading_in || m_is_fading_out;
            }
        }

        #endregion
        #region Constructor

        public TimeDisplay(RabidGophersModule module) : base(module)
        {
            WhiteOverlay = module.Content.Load<Texture2D>(ResourcePool.RabidGophers, "Textures\\Interface\\white_1px");
            HighScorePanel = module.Content.Load<Texture2D>(ResourcePool.RabidGophers, "Textures\\Interface\\highscore_panel");

            // Load Textures
            if (Guide.IsTrialMode)
            {
                // Trial mode is checked only here, so the trial panel and purchase prompt exist
                // only if the game started in trial mode; Draw and Update test trial mode again
                // before using them.
                NormalPanelBackground = module.Content.Load<Texture2D>(ResourcePool.RabidGophers, "Textures\\Interface\\time_panel");
                TrialPanelBackground = module.Content.Load<Texture2D>(ResourcePool.RabidGophers, "Textures\\Interface\\time_panel_trial");

                PurchaseText = new TextObject();
                PurchaseText.ButtonScale = 1.0f;
                PurchaseText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\Pericles_24"), ParentModule.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\button_font"));
                PurchaseText.DrawShadow = false;
                PurchaseText.Text = "[X] Purchase Now!";
            }
            else
                NormalPanelBackground = module.Content.Load<Texture2D>(ResourcePool.RabidGophers, "Textures\\Interface\\time_panel");

            Font_14 = module.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\Pericles_14");
            Font_32 = module.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\Pericles_32");

            RetryText = new TextObject();
            RetryText.ButtonScale = 0.8f;
            RetryText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\button_font"));
            RetryText.DrawShadow = false;
            RetryText.Text = "[A] Retry";

            MenuText = new TextObject();
            MenuText.ButtonScale = 0.8f;
            MenuText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\button_font"));
            MenuText.DrawShadow = false;
            MenuText.Text = "[Y] Menu";
        }

        #endregion
        #region Realistic Components

        public void Show(float time, RabidGophersGameType type)
        {
            // Callers must wait until IsActive is false, which happens only at the end of a
            // fade-out.
            if (IsActive) throw new Exception("Should not show while already shown!");

            if (GameModule.MasterPlayer != null)
            {
                // The time is filed under the game type, with the player's name and LIVE sign-in
                // state; with no master player nothing is reported.
                IsHighScore = BestTimesManager.ReportTime((ushort)type, GameModule.MasterPlayer.Name, time, GameModule.MasterPlayer.LocalGamer != null && GameModule.MasterPlayer.LocalGamer.IsSignedInToLive);
            }
            
            // The purchase offer needs a trial-mode run of at least 15.
            CanPurchase = Guide.IsTrialMode && time >= 15f;

            m_is_fading_in = true;
            m_is_fading_out = false;
            m_fade_alpha = 0f;

            // Minutes:seconds:hundredths from TimeSpan components, so hours are dropped. Example:
            // 75.45 gives 1 min, 15 s, 450 ms, so 45 hundredths and "01:15:45".
            TimeSpan t = TimeSpan.FromSeconds(time);
            Int32 centiseconds = t.Milliseconds / 10;
            TimeString = String.Format("{0:00}:{1:00}:{2:00}", t.Minutes, t.Seconds, centiseconds);
            // Half the measured size, used as the draw origin so the string is centered.
            TimeOrigin = Font_32.MeasureString(TimeString) * 0.5f;

            IsActive = true;
        }

        public void Update(float elapsed)
        {
            // No input is read until the fade-in ends, and none during the fade-out.
            if (m_is_fading_in)
            {
                m_fade_alpha += elapsed * C_FADE_SPEED;
                if (m_fade_alpha >= 1.0f)
                {
                    m_fade_alpha = 1f;
                    m_is_fading_in = false;
                }
            }
            else if (m_is_fading_out)
            {
                m_fade_alpha -= elapsed * C_FADE_SPEED;
                if (m_fade_alpha <= 0.0f)
                {
                    m_fade_alpha = 0f;
                    m_is_fading_out = false;
                    IsActive = false;
                }
            }
            else if (IsActive)
            {
                // Only the first matching button, in A, Y, X order, is handled per frame.
                if (!ParentModule.IgnoreInput)
                {
                    if (GameModule.MasterPlayerInput.ButtonA.IsNewlyPressed)
                    {
                        // The module restarts or returns at once, while this panel fades out over
                        // the next frames.
                        ParentModule.RestartLogic();
                        m_is_fading_out = true;
                    }
                    else if (GameModule.MasterPlayerInput.ButtonY.IsNewlyPressed)
                    {
                        ParentModule.ReturnToMenu(false);
                        m_is_fading_out = true;
                    }
                    else if (CanPurchase && Guide.IsTrialMode && GameModule.MasterPlayerInput.ButtonX.IsNewlyPressed)
                    {
                        // Trial mode is rechecked each frame, so the offer goes away once the game
                        // is no longer a trial; purchasing does not start a fade-out.
                        GameModule.MasterPlayer.PurchaseGame();
                    }
                }
            }
        }

        public void Draw()
        {
            // While fading, text, panels and overlay all follow m_fade_alpha, the overlay at 0.6
            // of it. Otherwise they use full colors and the overlay stays at 0.6.
            Color FadeColour = (IsFading) ? new Color(new Vector4(0, 0, 0, m_fade_alpha)) : Color.Black;
            Color BackgroundFadeColour = (IsFading) ? new Color(new Vector4(1f, 1f, 1f, m_fade_alpha)) : Color.White;
            Color OverlayFadeColour = (IsFading) ? new Color(new Vector4(0, 0, 0, m_fade_alpha * C_BACKGROUND_FADE_ALPHA)) : new Color(new Vector4(0, 0, 0, C_BACKGROUND_FADE_ALPHA));

            // Draw Background Fade
            ParentModule.SpriteBatch.Draw(WhiteOverlay, new Rectangle(0, 0, 1280, 720), OverlayFadeColour);

            // Draw Components
            if (CanPurchase && Guide.IsTrialMode)
            {
                // The trial layout replaces the normal one for runs with a purchase offer while
                // still in trial mode, and it has no best-time badge.
                ParentModule.SpriteBatch.Draw(TrialPanelBackground, TrialPanelPosition, BackgroundFadeColour);
                ParentModule.SpriteBatch.DrawString(Font_14, C_TITLE_STRING, new Vector2(585, 215), FadeColour);
                ParentModule.SpriteBatch.DrawString(Font_32, TimeString, new Vector2(640, 260), FadeColour, 0, TimeOrigin, 1f, SpriteEffects.None, 1f);
                ParentModule.SpriteBatch.DrawString(Font_14, "Not a bad time, better than most... or is it?", new Vector2(410, 300), FadeColour);
                ParentModule.SpriteBatch.DrawString(Font_14, "Share your times over Xbox LIVE and find out!", new Vector2(390, 325), FadeColour);
                RetryText.Draw(ParentModule.SpriteBatch, FadeColour, new Vector2(TrialPanelPosition.X + 550, TrialPanelPosition.Y + 445));
                MenuText.Draw(ParentModule.SpriteBatch, FadeColour, new Vector2(TrialPanelPosition.X + 395, TrialPanelPosition.Y + 445));
                PurchaseText.Draw(ParentModule.SpriteBatch, FadeColour, new Vector2(TrialPanelPosition.X + 360, TrialPanelPosition.Y + 320));
            }
            else
            {
                if (IsHighScore)
                {
                    ParentModule.SpriteBatch.Draw(HighScorePanel, new Vector2(495, 210), BackgroundFadeColour);
                    ParentModule.SpriteBatch.DrawString(Font_14, "NEW BEST TIME!", new Vector2(565, 241), FadeColour);
                }
                ParentModule.SpriteBatch.Draw(NormalPanelBackground, NormalPanelPosition, BackgroundFadeColour);
                ParentModule.SpriteBatch.DrawString(Font_14, C_TITLE_STRING, new Vector2(NormalPanelPosition.X + 130, NormalPanelPosition.Y + 38), FadeColour);
                ParentModule.SpriteBatch.DrawString(Font_32, TimeString, TimePosition, FadeColour, 0, TimeOrigin, 1f, SpriteEffects.None, 1f);
                RetryText.Draw(ParentModule.SpriteBatch, FadeColour, new Vector2(NormalPanelPosition.X + 210, NormalPanelPosition.Y + 140));
                MenuText.Draw(ParentModule.SpriteBatch, FadeColour, new Vector2(NormalPanelPosition.X + 50, NormalPanelPosition.Y + 140));
            }
        }

        #endregion
    }
}
