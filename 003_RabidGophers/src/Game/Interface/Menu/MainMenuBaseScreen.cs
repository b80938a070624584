/*
 * Gives every main-menu screen a shared layout: a full-screen background, a title with an
 * underline sized to its text, [A]/[B] button hints, and a purchase prompt when the game runs in
 * trial mode. Initialize loads the fonts and textures and builds the text objects, HandleInput
 * adds the X-button purchase path on top of the base input handling, and Draw renders the shared
 * pieces before calling the base Draw. Subclasses call base.Initialize first, then set Title and
 * the ShowButtons/ShowSelectButton flags.
 */
using System;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace RabidGophers.Game.Interface.Menu
{
    /// <summary>
    /// Main menu base screen class
    /// </summary>
    abstract class MainMenuBaseScreen : Screen
    {
        #region Attributes
        /// <summary>
        /// Menu title
        /// </summary>
        public string Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
                // The width is measured with TitleFont, which is loaded in Initialize, so Title
                // can only be assigned after Initialize has run; the measured width later sets the
                // underline length in Draw.
                TitleSize = TitleFont.MeasureString(m_title);
            }
        }
        #endregion

        #region Properties
        string m_title = string.Empty;

        /// <summary>
        /// Subclasses clear these to hide hints. ShowButtons hides every hint, including the trial
        /// prompt. ShowSelectButton hides only [A] Select, as the options screen does.
        /// </summary>
        protected bool ShowButtons = true;
        protected bool ShowSelectButton = true;

        /// <summary>
        /// Background image
        /// </summary>
        private Texture2D Background;

        /// <summary>
        /// Underline drawing texture
        /// </summary>
        private Texture2D UnderlineTexture;

        /// <summary>
        /// Version font
        /// </summary>
        private SpriteFont VersionFont;

        /// <summary>
        /// Title font
        /// </summary>
        private SpriteFont TitleFont;

        /// <summary>
        /// Title screen position
        /// </summary>
        private Vector2 TitlePosition = new Vector2(190, 140);

        /// <summary>
        /// Title screen size
        /// </summary>
        private Vector2 TitleSize;

        private TextObject SelectText;
        private TextObject BackText;

        // Trial warnign
        private TextObject UnlockFullVersionText;
        #endregion

        #region Constructors
        public MainMenuBaseScreen(GameModule module, ScreenSet set)
            : base(module, set)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each font is loaded again for every text object rather than reused, and the two hints
        /// sit on one row at y 605 with Select left of Back.
        /// </summary>
        public override void Initialize()
        {
            Background = ParentModule.Content.Load<Texture2D>(ResourcePool.NoObject, "Textures\\Interface\\Menu\\MainMenu\\mainmenu_background");
            UnderlineTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.NoObject, "Textures\\Interface\\white_1px");

            VersionFont = ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\Pericles_18");
            TitleFont = ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\Pericles_32");

            BackText = new TextObject();
            BackText.ButtonScale = 0.8f;
            BackText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\button_font"));
            BackText.Position = new Vector2(275, 605);
            BackText.Text = "[B] Back";

            SelectText = new TextObject();
            SelectText.ButtonScale = 0.8f;
            SelectText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\button_font"));
            SelectText.Position = new Vector2(115, 605);
            SelectText.Text = "[A] Select";

            // trial
            if (Guide.IsTrialMode)
            {
                // The purchase prompt exists only when trial mode is on at initialization. Draw
                // and HandleInput check Guide.IsTrialMode again before using it.
                UnlockFullVersionText = new TextObject();
                UnlockFullVersionText.ButtonScale = 0.8f;
                UnlockFullVersionText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\Pericles_18"),
                    ParentModule.Content.Load<SpriteFont>(ResourcePool.NoObject, "Fonts\\button_font"));
                UnlockFullVersionText.Position = new Vector2(115, 570);
                UnlockFullVersionText.Text = "[X] Buy Full Version";
            }
        }

        public override void HandleInput(PlayerInput inputState)
        {
            base.HandleInput(inputState);

            // The base handling runs first, so the X press is checked only after the screen's
            // normal navigation has seen the input.
            if (inputState.ButtonX.IsNewlyPressed && Guide.IsTrialMode)
            {
                SignedInGamer gamer = Gamer.SignedInGamers[PrireBex.Game.GameModule.MasterPlayer.LocalPlayerIndex];

                // A purchase needs a signed-in gamer for the master player who is on Xbox LIVE and
                // has the purchase-content privilege. If any of these fails, an error message box
                // with a single Ok button is shown and the Marketplace is not opened.
                if (gamer == null || !gamer.IsSignedInToLive || !gamer.Privileges.AllowPurchaseContent)
                {
                    Guide.BeginShowMessageBox(PrireBex.Game.GameModule.MasterPlayer.LocalPlayerIndex, "Invalid Account for Purchase", "Your current account is not allowed to purchase online games. Make sure you are signed into Xbox LIVE and that your parental controls have downloadable content enabled.", new List<string>() { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                    return;
                }

                Guide.ShowMarketplace(PrireBex.Game.GameModule.MasterPlayer.LocalPlayerIndex);
            }
        }


        public override void Draw()
        {
            ParentModule.SpriteBatch.Draw(Background, Vector2.Zero, Color.White);

            ParentModule.SpriteBatch.DrawString(TitleFont, m_title, TitlePosition, Color.White);
            // The texture is scaled by (TitleSize.X, 3), so a one-pixel texture becomes a bar as
            // wide as the measured title and three pixels tall, 50 pixels below the title's top
            // edge.
            ParentModule.SpriteBatch.Draw(UnderlineTexture, new Vector2(TitlePosition.X, TitlePosition.Y + 50), null, Color.White, 0,
                Vector2.Zero, new Vector2(TitleSize.X, 3), SpriteEffects.None, 1.0f);

            if (ShowButtons)
            {
                BackText.Draw(ParentModule.SpriteBatch, Color.White);
                if (ShowSelectButton)
                    SelectText.Draw(ParentModule.SpriteBatch, Color.White);

                // The buy prompt sits at y 570, just above the other hints, and shows only while
                // ShowButtons is on.
                if (Guide.IsTrialMode)
                {
                    UnlockFullVersionText.Draw(ParentModule.SpriteBatch, Color.White);
                }
            }

            base.Draw();
        }
        #endregion
    }
}
