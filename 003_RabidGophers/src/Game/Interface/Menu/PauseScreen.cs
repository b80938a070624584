/*
 * Pause overlay screen. Initialize loads a one-pixel texture and fonts from the Interface resource
 * pool and builds two button-hint text objects. Activate makes the screen visible again. While
 * IsVisible is set, Draw dims the whole 1280x720 view, draws the centred title and both hints,
 * then runs the base Screen drawing. Initialize must run before Draw, because Draw uses the
 * texture, font and text objects it creates.
 */
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Interface.Menu
{
    class PauseScreen : Screen
    {
        #region Constants
            const string C_TITLE_STRING = "GAME PAUSED";
        #endregion

        #region Private Members
            Texture2D OverlayTexture;
            SpriteFont TitleFont;
            /// <summary>
            /// Fixed point in 1280x720 screen space. Together with TitleOrigin, it puts the title's
            /// horizontal centre at x 640 and its bottom edge at y 350.
            /// </summary>
            Vector2 TitlePosition = new Vector2(640, 350);
            Vector2 TitleOrigin;

            TextObject ResumeText;
            TextObject MenuText;
        #endregion

        #region Public Properties
            /// <summary>
            /// Public field rather than a property. Draw does nothing while it is false, and
            /// Activate sets it back to true.
            /// </summary>
            public bool IsVisible = true;
        #endregion

        #region Constructor
            public PauseScreen(GameModule module, ScreenSet set)
                :base(module, set)
            {

            }
        #endregion

        #region Initialize
            public override void Initialize()
            {
                // Draw stretches and tints this single white pixel to make the full-screen dimming
                // overlay.
                OverlayTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Interface, "Textures\\Interface\\white_1px");
              
                TitleFont      = ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\Pericles_32");
                // The origin is the measured width halved with the full height kept, so the title
                // is centred horizontally on TitlePosition and sits on it. For example, a 300x40
                // measurement gives an origin of (150, 40).
                TitleOrigin    = TitleFont.MeasureString(C_TITLE_STRING);
                TitleOrigin.X *= 0.5f;

                // Resume Game
                ResumeText = new TextObject();
                ResumeText.ButtonScale = 0.8f;
                ResumeText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\Pericles_18"),
                                      ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\button_font"));
                // Both hints share y 360, just below the title's bottom edge. Resume sits at x 650
                // and Menu at x 500.
                ResumeText.Position = new Vector2(650, 360);
                ResumeText.Text     = "[A] Resume";

                // Back To Main Menu
                MenuText = new TextObject();
                MenuText.ButtonScale = 0.8f;
                MenuText.Initialize(ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\Pericles_18"),
                                    ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\button_font"));
                MenuText.Position = new Vector2(500, 360);
                MenuText.Text = "[Y] Menu";
            }
        #endregion

        #region Activate
            public override void Activate()
            {
                IsVisible = true;
            }
        #endregion

        #region Draw
            public override void Draw()
            {
                // There is no Begin or End here, so a SpriteBatch must already be open when Draw
                // is called.
                if(IsVisible)
                {
                    // The pixel is stretched over the whole 1280x720 area in black with alpha 150.
                    // This darkens what was drawn earlier without hiding it.
                    ParentModule.SpriteBatch.Draw(OverlayTexture, new Rectangle(0, 0, 1280, 720), new Color(0, 0, 0, 150));
                    ParentModule.SpriteBatch.DrawString(TitleFont, C_TITLE_STRING, TitlePosition, Color.White, 0, TitleOrigin,
                                                        1f,
                                                        SpriteEffects.None, 1f);

                    ResumeText.Draw(ParentModule.SpriteBatch, Color.White);
                    MenuText.Draw(ParentModule.SpriteBatch, Color.White);

                    // The base drawing sits inside the visibility check, so hiding the screen
                    // suppresses it as well.
                    base.Draw();
                }
            }
        #endregion
    }
}
