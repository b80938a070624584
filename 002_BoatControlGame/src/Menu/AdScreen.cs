/*
 * Reached from the root menu's Exit item in the full version. It draws a still image over animated
 * water with an [A] Exit prompt, and pressing A closes the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Menu;
using BoatControl.Game.Effects;

namespace BoatControl.Game.Menu
{
    class AdScreen : Screen
    {
        RenderWaterEffect WaterEffect;
        Texture2D WaterTexture;
        Texture2D WaterRefractionTexture;

        Texture2D AdScreenBackground;

        TextObject SelectText;

        /// <summary>
        /// Fixed water settings passed unchanged to the water effect each frame; the game's total
        /// elapsed time drives the animation.
        /// </summary>
        Vector2 Wind = new Vector2(0.01f, 0.01f);
        float WaveHeight = 0.2f;
        float RippleSize = 3f;

        public AdScreen(GameModule module, ScreenSet set)
            : base(module, set)
        {
        }

        public override void Initialize()
        {
            WaterEffect = new RenderWaterEffect(ParentModule);
            WaterTexture = ParentModule.Content.Load<Texture2D>(PrireBex.ResourcePool.Textures, "Textures\\Interface\\Menu\\menu_water");
            WaterRefractionTexture = ParentModule.Content.Load<Texture2D>(PrireBex.ResourcePool.Textures, "Textures\\Scene\\water_bump");
            AdScreenBackground = ParentModule.Content.Load<Texture2D>(PrireBex.ResourcePool.Textures, "Textures\\Interface\\Menu\\other_games");

            SelectText = new TextObject();
            SelectText.ButtonScale = 0.8f;
            SelectText.Initialize(ParentModule.Content.Load<SpriteFont>(PrireBex.ResourcePool.Fonts, "Fonts\\Pericles_18"),
                ParentModule.Content.Load<SpriteFont>(PrireBex.ResourcePool.Fonts, "Fonts\\button_font"));
            SelectText.Position = new Vector2(600, 580);
            SelectText.Text = "[A] Exit";
        }

        public override void HandleInput(PlayerInput inputState)
        {
            base.HandleInput(inputState);

            // A ends the game outright instead of returning to a menu.
            if (inputState.ButtonA.IsNewlyPressed)
            {
                ParentModule.ParentGame.Exit();
            }
        }

        public override void Draw()
        {
            // The sprite batch already open when this runs is ended so the water effect can render
            // with its own state. It is then begun again with alpha blending for the background
            // and prompt, and left open for whoever ends it afterwards.
            ParentModule.SpriteBatch.End();
            WaterEffect.Render(WaterTexture, WaterRefractionTexture, ParentModule.ParentGame.TotalElapsedGameTime,
                WaveHeight, RippleSize, Wind);
            ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            ParentModule.SpriteBatch.Draw(AdScreenBackground, Vector2.Zero, Color.White);
            SelectText.Draw(ParentModule.SpriteBatch, Color.White);
            base.Draw();
        }
    }
}
