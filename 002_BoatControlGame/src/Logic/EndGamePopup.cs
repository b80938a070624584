using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Game;
using System;
using System.Linq;

namespace BoatControl.Game.Logic
{
    /// <summary>
    /// This class represents an in-game overlay that simplifies level restarts and quitting to the main menu
    /// 
    /// Resource loads are loaded from the game module's loader since it runs continuously and maintains resources
    /// </summary>
    class EndGamePopup
    {
        private const float C_FADE_SPEED = 4f;
        private const float C_BACKGROUND_FADE_ALPHA = .6f;

        private BoatModule ParentModule; //Reference to local parent module
        private SpriteFont Font_14; //Small format text
        private SpriteFont Font_32; //Large format text
        private Texture2D WhiteOverlay; //Background overlay texture (whole screen)
        private Texture2D NormalBackground; //Background panel for retail
        private Texture2D TrialBackground; //Background panel for trial mode
        private float m_fade_alpha = 0f; //Current fade amount
        private bool m_is_fading_in = false; //Are we showing the popup
        private bool m_is_fading_out = false; //Are we hiding the popup

        private string ScoreString; //Player's final score
        private Vector2 ScoreOrigin; //Text origin used for drawing

        //Button pseudonym graphics
        private TextObject RetryText; 
        private TextObject MenuText;
        private TextObject PurchaseText;


        /// <summary>
        /// Determines if the popup is currently visible
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Determines whether the popup is currently fading
        /// </summary>
        public bool IsFading 
        { 
            get { 
                return (m_is_fading_in || m_is_fading_out); 
            } 
        }


        /// <summary>
        /// Initialize the popup graphics
        /// </summary>
        /// <param name="module"></param>
        public EndGamePopup(BoatModule module)
        {
            ParentModule = module;
            WhiteOverlay = module.Content.Load<Texture2D>(ResourcePool.Universal, "Textures\\Interface\\white_1px");
            NormalBackground = module.Content.Load<Texture2D>(ResourcePool.Universal, "Textures\\Interface\\Game\\gameover_panel");
            TrialBackground = module.Content.Load<Texture2D>(ResourcePool.Universal, "Textures\\Interface\\Game\\gameover_panel_trial");
            Font_14 = module.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\Pericles_14");
            Font_32 = module.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\Pericles_32");

            if (Guide.IsTrialMode)
            {
                PurchaseText = new TextObject();
                PurchaseText.ButtonScale = 1f;
                PurchaseText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\Pericles_24"), ParentModule.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\button_font"));
                PurchaseText.DrawShadow = false;
                PurchaseText.Text = "[X] Purchase Now!";
            }

            RetryText = new TextObject();
            RetryText.ButtonScale = .8f;
            RetryText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\button_font"));
            RetryText.DrawShadow = false;
            RetryText.Text = "[A] Retry";

            MenuText = new TextObject();
            MenuText.ButtonScale = .8f;
            MenuText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.Universal, "Fonts\\button_font"));
            MenuText.DrawShadow = false;
            MenuText.Text = "[Y] Menu";
        }

        /// <summary>
        /// Show the popup instance
        /// </summary>
        /// <param name="score">The game score that should be rendered to the user</param>
        public void Show(ushort score)
        {

            if (GameModule.MasterPlayer != null)
                BestScoresManager.ReportScore(GameModule.MasterPlayer.Name, score, GameModule.MasterPlayer.LocalGamer != null && GameModule.MasterPlayer.LocalGamer.IsSignedInToLive, DateTime.Now.TimeOfDay.Ticks);

            ScoreString = score.ToString();
            ScoreOrigin = Font_32.MeasureString(ScoreString) * .5f;
            m_is_fading_in = true;
            m_is_fading_out = false;
            m_fade_alpha = 0f;
            IsActive = true;
        }

        /// <summary>
        /// Update the UI based on player input
        /// </summary>
        /// <param name="elapsed">Time passed since last frame in seconds</param>
        public void Update(float elapsed)
        {
            //Case: Activating element (fading in)
            if (m_is_fading_in)
            {
                m_fade_alpha += elapsed * C_FADE_SPEED;

                if (m_fade_alpha >= 1f)
                {
                    m_fade_alpha = 1f;
                    m_is_fading_in = false;
                }
            }

            //Case: Deactivating element (fading out)
            else if (m_is_fading_out)
            {
                m_fade_alpha -= elapsed * C_FADE_SPEED;

                if (m_fade_alpha <= 0f)
                {
                    m_fade_alpha = 0f;
                    m_is_fading_out = false;
                    IsActive = false;
                }
            }

            //Case: Element active normally (not fading)
            else if (IsActive)
            {
                if (ParentModule.IgnoreInput) //Case: Ignore input
                    return;

                if (GameModule.MasterPlayerInput.ButtonA.IsNewlyPressed)
                {
                    ParentModule.RestartLogic();
                    m_is_fading_out = true;
                }
                else if (GameModule.MasterPlayerInput.ButtonY.IsNewlyPressed)
                {
                    ParentModule.ReturnToMenu(false);
                    m_is_fading_out = true;
                }
                else if (Guide.IsTrialMode && GameModule.MasterPlayerInput.ButtonX.IsNewlyPressed)
                {
                    GameModule.MasterPlayer.PurchaseGame();
                }
            }
        }

        /// <summary>
        /// Draw the UI
        /// </summary>
        public void Draw()
        {
            //Calculate the colors at which the UI should be drawn
            Color c_overlay = (IsFading ? new Color(new Vector4(1, 1, 1, m_fade_alpha)) : Color.White);
            Color c_background_overlay = (IsFading ? new Color(new Vector4(0, 0, 0, m_fade_alpha * C_BACKGROUND_FADE_ALPHA)) : new Color(new Vector4(0, 0, 0, C_BACKGROUND_FADE_ALPHA)));

            //Draw background fadeout
            ParentModule.SpriteBatch.Draw(WhiteOverlay, new Rectangle(0, 0, 1280, 720), c_background_overlay);

            //Draw type-specific graphics
            if (Guide.IsTrialMode)
            {
                ParentModule.SpriteBatch.Draw(TrialBackground, new Vector2(188, 74), c_overlay);
                ParentModule.SpriteBatch.DrawString(Font_32, ScoreString, new Vector2(640, 250), c_overlay, 0.0f, ScoreOrigin, 1.0f, SpriteEffects.None, 1f);
                
                RetryText.Draw(ParentModule.SpriteBatch, c_overlay, new Vector2(655, 560));
                MenuText.Draw(ParentModule.SpriteBatch, c_overlay, new Vector2(520, 560));
            }
            else
            {
                ParentModule.SpriteBatch.Draw(NormalBackground, new Vector2(343, 71), c_overlay);
                ParentModule.SpriteBatch.DrawString(Font_32, ScoreString, new Vector2(640, 178), c_overlay, 0.0f, ScoreOrigin, 1.0f, SpriteEffects.None, 1f);

                RetryText.Draw(ParentModule.SpriteBatch, c_overlay, new Vector2(655, 225));
                MenuText.Draw(ParentModule.SpriteBatch, c_overlay, new Vector2(520, 225));
            }
        }
    }
}
