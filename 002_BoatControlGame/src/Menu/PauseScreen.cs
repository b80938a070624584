/*
 * Draws a pause overlay: a translucent black layer over the 1280x720 screen, a centred GAME PAUSED
 * title and two button prompts, followed by the base screen's drawing. Fonts and the overlay
 * texture load once in Initialize, and every Activate makes the screen visible again. Setting
 * IsVisible to false hides all of it, the base drawing included.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex;
using PrireBex.Game;
using PrireBex.Menu;
using PrireBex.Drawing;

namespace BoatControl.Game.Menu
{
    class PauseScreen : Screen
    {
        private const string C_TITLE_STRING = "GAME PAUSED";
        
        private Texture2D OverlayTexture;
        private SpriteFont TitleFont;
        private Vector2 TitlePosition = new Vector2(640, 350);
        private Vector2 TitleOrigin;

        private TextObject ResumeText, MenuText;

        public bool IsVisible = true;

        public PauseScreen(GameModule module, ScreenSet set) : base(module, set)
        {
        }

        public override void Initialize()
        {
            OverlayTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.GLOBAL, "Textures\\Interface\\white_1px");
            TitleFont = ParentModule.Content.Load<SpriteFont>(ResourcePool.GLOBAL, "Fonts\\Pericles_32");
            // The origin is the full measured size with X halved, so the title is centred
            // horizontally on x = 640 and its bottom edge sits at y = 350, just above the prompts
            // at y = 360.
            TitleOrigin = TitleFont.MeasureString(C_TITLE_STRING);
            TitleOrigin.X *= 0.5f;

            ResumeText = new TextObject();
            ResumeText.ButtonScale = 0.8f;
            ResumeText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.GLOBAL, "Fonts\\Pericles_18"),
                                  ParentModule.Content.Load<SpriteFont>(ResourcePool.GLOBAL, "Fonts\\button_font"));
            ResumeText.Position = new Vector2(650, 360);
            ResumeText.Text = "[A] Resume";
            
            MenuText = new TextObject();
            MenuText.ButtonScale = 0.8f;
            MenuText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.GLOBAL, "Fonts\\Pericles_18"),
                                  ParentModule.Content.Load<SpriteFont>(ResourcePool.GLOBAL, "Fonts\\button_font"));
            MenuText.Position = new Vector2(500, 360);
            MenuText.Text = "[Y] Menu";
        }

        public override void Activate()
        {
            IsVisible = true;
        }

        public override void Draw()
        {
            if (IsVisible)
            {
                // An alpha of 150 out of 255 darkens the game behind the pause text while leaving
                // it visible.
                ParentModule.SpriteBatch.Draw(OverlayTexture, new Rectangle(0, 0, 1280, 720), new Color((byte)0, (byte)0, (byte)0, (byte)150));
                ParentModule.SpriteBatch.DrawString(TitleFont, C_TITLE_STRING, TitlePosition, Color.White, 0.0f, TitleOrigin, 1.0f, SpriteEffects.None, 1.0f);
                
                ResumeText.Draw(ParentModule.SpriteBatch, Color.White);
                MenuText.Draw(ParentModule.SpriteBatch, Color.White);


                base.Draw();
            }
        }
    }
}
