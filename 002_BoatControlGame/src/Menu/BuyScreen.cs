/*
 * Shows a purchase screen over the animated menu water. In trial mode, X opens the marketplace for
 * the master player or explains why the account cannot buy, and A exits the game. Initialize loads
 * the textures and the prompt that Draw uses, so it must run before the first Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using PrireBex;
using PrireBex.Game;
using PrireBex.Menu;
using PrireBex.Drawing;

namespace BoatControl.Game.Menu
{
    class BuyScreen : Screen
    {
        BoatControl.Game.Effects.RenderWaterEffect WaterEffect;
        Texture2D WaterTexture;
        Texture2D WaterRefractionTexture;

        Texture2D BuyScreenBackground;

        /// <summary>
        /// Wind, wave height and ripple size are passed unchanged to the water effect every frame.
        /// </summary>
        Vector2 Wind = new Vector2(0.01f, 0.01f);
        float WaveHeight = 0.2f;
        float RippleSize = 3;

        PrireBex.Drawing.TextObject SelectText;

        public BuyScreen(GameModule module, ScreenSet set)
            : base(module, set) { }

        public override void Initialize()
        {
            WaterEffect = new BoatControl.Game.Effects.RenderWaterEffect(ParentModule);
            WaterTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Menu\\menu_water");
            WaterRefractionTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Scene\\water_bump");
            BuyScreenBackground = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Menu\\menu_buyscreen");

            SelectText = new PrireBex.Drawing.TextObject();
            SelectText.ButtonScale = 0.8f;
            SelectText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Persistent, "Fonts\\Pericles_18"), ParentModule.Content.Load<SpriteFont>(ResourcePool.Persistent, "Fonts\\button_font"));
            SelectText.Position = new Vector2(600, 580);
            SelectText.Text = "[A] Exit";
        }

        public override void HandleInput(PlayerInput inputState)
        {
            base.HandleInput(inputState);
            if (inputState.ButtonX.IsNewlyPressed && Guide.IsTrialMode)
            {
                // The master player's index selects the gamer; the entry can be null when no one
                // is signed in at that index, which the next check handles.
                SignedInGamer CurrentGamer = SignedInGamer.SignedInGamers[PrireBex.Game.GameModule.MasterPlayer.LocalPlayerIndex];

                // The marketplace opens only for a LIVE account that may buy content; any other
                // account gets a message box with a single Ok button.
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
            if (inputState.ButtonA.IsNewlyPressed)
                ParentModule.ParentGame.Exit();
        }

        public override void Draw()
        {
            // The sprite batch is ended so the water effect can render on its own, then begun
            // again so the background and prompt draw over the water.
            ParentModule.SpriteBatch.End();
            WaterEffect.Render(WaterTexture, WaterRefractionTexture, ParentModule.ParentGame.TotalElapsedGameTime, WaveHeight, RippleSize, Wind);
            ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            ParentModule.SpriteBatch.Draw(BuyScreenBackground, Vector2.Zero, Color.White);
            SelectText.Draw(ParentModule.SpriteBatch, Color.White);

            base.Draw();
        }
    }
}
