/*
 * Base for the main menu screens. It draws animated water, the menu panel, an anchor that slides
 * between items, Back and Select prompts, a purchase prompt in trial mode, and a best scores table
 * beside the menu. The table copies records from BestScoresManager into preformatted lines; it
 * retries every frame until the manager reports it is loaded, then refreshes every 10 seconds, and
 * Activate forces a refresh. Fifteen rows show at a time and the right stick scrolls them, while
 * the item list's selection event drives the anchor animation. Subclasses add the menu items and
 * can hide the prompts.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Menu;

namespace BoatControl.Game.Menu
{
    abstract class MainMenuBaseScreen : Screen
    {
        /// <summary>
        /// Subclasses clear these to hide the prompts; ShowSelectButton matters only while
        /// ShowButtons is set.
        /// </summary>
        protected bool ShowButtons = true;
        protected bool ShowSelectButton = true;

        class BestScoreLine
        {
            public string GamerTag = string.Empty;
            public string Score = string.Empty;
        }
        /// <summary>
        /// Seconds between one-line scroll steps while the stick is held, and seconds between best
        /// score refreshes.
        /// </summary>
        const float C_SCORE_SCROLL_DELAY = 0.1f;
        const float C_BESTSCORES_UPDATE_DELAY = 10f;

        bool LoadedBestScores = false;
        /// <summary>
        /// Index of the first record shown; input keeps it between 0 and TotalLineCount - 15.
        /// </summary>
        int ScoreLineOffset = 0;
        int TotalLineCount = 0;
        float ScoreScrollDelay = C_SCORE_SCROLL_DELAY;
        public void UpdateBestScores()
        {
            if (!BestScoresManager.IsLoaded)
                return;
            // Once this is set, Update stops retrying every frame and waits for the refresh delay
            // instead.
            LoadedBestScores = true;
            BestScoresUpdateDelay = C_BESTSCORES_UPDATE_DELAY;
            TotalLineCount = BestScoresManager.BestScores.Count;
            for (int i = 0; i < BestScoreLines.Length; i++)
            {
                if (i < TotalLineCount)
                {
                    // The rank is built into the text, so record 0 becomes "1. " followed by its
                    // tag; Draw depends on this exact format to find the master player's row.
                    BestScoreLines[i].GamerTag = string.Format("{0}. {1}", i + 1, BestScoresManager.BestScores[i].GamerTag);
                    BestScoreLines[i].Score = BestScoresManager.BestScores[i].Score.ToString();
                }
                else
                {
                    // Slots past the loaded records are blanked so that lines from an earlier,
                    // longer list do not stay on screen.
                    BestScoreLines[i].GamerTag = string.Empty;
                    BestScoreLines[i].Score = string.Empty;
                }
            }
        }
        /// <summary>
        /// One slot for each record the manager can hold; the constructor fills every slot so
        /// UpdateBestScores can write into them.
        /// </summary>
        BestScoreLine[] BestScoreLines = new BestScoreLine[BestScoresManager.C_MAX_RECORDS];

        float BestScoresUpdateDelay = C_BESTSCORES_UPDATE_DELAY;

        BoatControl.Game.Effects.RenderWaterEffect WaterEffect;
        Texture2D WaterTexture;
        Texture2D WaterRefractionTexture;

        Texture2D UnderlineTexture;

        Texture2D MenuBackgroundTexture;
        Texture2D SelectionTexture;
        Vector2 SelectionOrigin;

        Vector2 Wind = new Vector2(0.01f, 0.01f);
        float WaveHeight = 0.2f;
        float RippleSize = 3;

        bool HasSelectedPosition = false;
        float SelectionLerp = 0;
        Vector2 SelectionPosition;
        Vector2 PreviousSelection;
        Vector2 NewSelection;

        SpriteFont BestScoresFont;
        Texture2D BestScoresUpArrow;
        Texture2D BestScoresDownArrow;

        PrireBex.Drawing.TextObject SelectText;
        PrireBex.Drawing.TextObject BackText;
        Texture2D UnlockGameTexture;
        Vector2 UnlockGamePosition = new Vector2(136, 525);
        public MainMenuBaseScreen(GameModule module, ScreenSet set)
            : base(module, set)
        {
            for (int i = 0; i < BestScoreLines.Length; i++)
            {
                BestScoreLines[i] = new BestScoreLine();
            }
        }

        public override void Initialize()
        {
            LoadUseSound("Sounds\\GUI\\menu_move");

            WaterEffect = new BoatControl.Game.Effects.RenderWaterEffect(ParentModule);
            WaterTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Menu\\menu_water");
            WaterRefractionTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Scene\\water_bump");

            BestScoresUpArrow = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Menu\\arrow_up");
            BestScoresDownArrow = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Menu\\arrow_down");

            MenuBackgroundTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Menu\\main_menu");
            BestScoresFont = ParentModule.Content.Load<SpriteFont>(ResourcePool.Persistent, "Fonts\\Pericles_14");
            SelectionTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Menu\\selection_anchor");
            // The origin sits 50 pixels in from the anchor's left edge and halfway down, so that
            // point lands on the selected item's center.
            SelectionOrigin = new Vector2(50, SelectionTexture.Height * 0.5f);
            UnderlineTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Persistent, "Textures\\Interface\\white_1px");
            
            BackText = new PrireBex.Drawing.TextObject();
            BackText.ButtonScale = 0.8f;
            BackText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Persistent, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.Persistent, "Fonts\\button_font"));
            BackText.Position = new Vector2(375, 460);
            BackText.Text = "[B] Back";

            SelectText = new PrireBex.Drawing.TextObject();
            SelectText.ButtonScale = 0.8f;
            SelectText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Persistent, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.Persistent, "Fonts\\button_font"));
            SelectText.Position = new Vector2(225, 460);
            SelectText.Text = "[A] Select";
            // The purchase image is loaded only in trial mode, and Draw uses it only in trial
            // mode.
            if (Guide.IsTrialMode)
                UnlockGameTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Persistent, "Textures\\Interface\\Menu\\purchase_now");
            // Selection changes in the item list move the anchor through ChangeSelection.
            Items.OnSelectionChanged += new ItemList.SelectionChangedCallback(Items_OnSelectionChanged);
        }

        void Items_OnSelectionChanged(Item newItem)
        {
            ChangeSelection(newItem.Center);
        }

        public override void Activate()
        {
            base.Activate();
            // Zeroing the delay makes the next Update reload the table, so scores that arrived
            // while the screen was hidden appear at once.
            BestScoresUpdateDelay = 0;
        }

        public override void HandleInput(PlayerInput inputState)
        {
            base.HandleInput(inputState);
            if (inputState.ButtonX.IsNewlyPressed && Guide.IsTrialMode)
            {
                // Only a LIVE account allowed to buy content reaches the marketplace; any other
                // account gets an explanatory message box.
                SignedInGamer CurrentGamer = SignedInGamer.SignedInGamers[GameModule.MasterPlayer.LocalPlayerIndex];
                if (CurrentGamer == null || !CurrentGamer.IsSignedInToLive || !CurrentGamer.Privileges.AllowPurchaseContent)
                {
                    Guide.BeginShowMessageBox(GameModule.MasterPlayer.LocalPlayerIndex,
                        "Invalid Account for Purchase",
                        "Your current account is not allowed to purchase online games. Make sure you are signed into Xbox LIVE and that your parental controls have downloadable content enabled.",
                        new string[] { "Ok" },
                        0, MessageBoxIcon.Error,
                        null, null);
                }
                else
                    Guide.ShowMarketplace(GameModule.MasterPlayer.LocalPlayerIndex);
            }
            // Releasing the stick clears the delay, so the next push scrolls at once; holding the
            // stick steps one line every 0.1 seconds.
            if (inputState.StickRight.StickOrientation == Vector2.Zero)
                ScoreScrollDelay = 0;
            else if (ScoreScrollDelay <= 0)
            {
                // Up moves toward the top, and down stops once the last 15 records fill the table,
                // so with 20 records the offset runs from 0 to 5.
                if (inputState.StickRight.StickOrientation.Y > 0 && ScoreLineOffset > 0)
                    ScoreLineOffset--;
                else if (inputState.StickRight.StickOrientation.Y < 0 && ScoreLineOffset < TotalLineCount - 15)
                    ScoreLineOffset++;
                ScoreScrollDelay = C_SCORE_SCROLL_DELAY;
            }
        }

        void ChangeSelection(Vector2 p)
        {
            // The first selection snaps the anchor into place; later ones start a slide from its
            // current position.
            if (!HasSelectedPosition)
            {
                HasSelectedPosition = true;
                SelectionPosition = p;
            }
            else
            {
                PreviousSelection = SelectionPosition;
                NewSelection = p;
                SelectionLerp = 1;
            }
        }

        public override void Update(float elapsed)
        {
            if (SelectionLerp > 0)
            {
                // The weight falls from 1 to 0 in 0.2 seconds, and Lerp from NewSelection toward
                // PreviousSelection by that weight moves the anchor from the old item to the new
                // one; at 60 frames per second this takes about 12 frames.
                SelectionLerp = Math.Max(0, SelectionLerp - elapsed * 5);
                SelectionPosition = Vector2.Lerp(NewSelection, PreviousSelection, SelectionLerp);
            }

            if (!LoadedBestScores)
                UpdateBestScores();
            else
            {
                // UpdateBestScores resets this delay, so after the first load the table reloads
                // once every 10 seconds.
                BestScoresUpdateDelay -= elapsed;
                if (BestScoresUpdateDelay <= 0)
                    UpdateBestScores();
            }


            if (ScoreScrollDelay > 0)
                ScoreScrollDelay -= elapsed;

            base.Update(elapsed);
        }

        public override void Draw()
        {
            // Water renders outside the sprite batch, which is then begun again so the panel,
            // anchor and text draw over it.
            ParentModule.SpriteBatch.End();
            WaterEffect.Render(WaterTexture, WaterRefractionTexture, ParentModule.ParentGame.TotalElapsedGameTime, WaveHeight, RippleSize, Wind);
            ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            ParentModule.SpriteBatch.Draw(MenuBackgroundTexture, new Vector2(110, 80), Color.White);
            // Drawn at SelectionPosition, which Update slides between items.
            ParentModule.SpriteBatch.Draw(SelectionTexture, SelectionPosition, null, Color.White, 0, SelectionOrigin, 1, SpriteEffects.None, 1);

            if(ShowButtons)
            {
                BackText.Draw(ParentModule.SpriteBatch, Color.White);
                if (ShowSelectButton)
                    SelectText.Draw(ParentModule.SpriteBatch, Color.White);

                if (Guide.IsTrialMode)
                {
                    ParentModule.SpriteBatch.Draw(UnlockGameTexture, UnlockGamePosition, Color.White);
                }
            }

            // The arrows appear only when there are records above or below the fifteen visible
            // rows.
            if (ScoreLineOffset > 0)
                ParentModule.SpriteBatch.Draw(BestScoresUpArrow, new Vector2(885, 153), null, Color.White);
            if (ScoreLineOffset < TotalLineCount - 15)
                ParentModule.SpriteBatch.Draw(BestScoresDownArrow, new Vector2(885, 588), null, Color.White);

            // Rows are 26 pixels apart starting at y 188, so the fifteenth row sits at y 552; the
            // loop stops early when fewer records remain.
            for (int i = 0; i < 15; i++)
            {
                int q = ScoreLineOffset + i;
                if (q >= TotalLineCount)
                    break;
                // The master player's row turns red when the rank-prefixed name rebuilt here
                // equals the stored line.
                Color c = (GameModule.MasterPlayer != null && string.Format("{0}. {1}", q + 1, GameModule.MasterPlayer.Name) == BestScoreLines[q].GamerTag) ? Color.Red : Color.White;
                ParentModule.SpriteBatch.DrawString(BestScoresFont, BestScoreLines[q].GamerTag, new Vector2(750, 188 + 26 * i), c);
                ParentModule.SpriteBatch.DrawString(BestScoresFont, BestScoreLines[q].Score, new Vector2(1010, 188 + 26 * i), c);
            }

            base.Draw();
        }
    }
}
