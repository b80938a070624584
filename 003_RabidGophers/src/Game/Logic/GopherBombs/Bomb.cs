/*
 * Holds the state of one bomb in the gopher-bomb level: whether it is in play, whether it is
 * armed, and which button it asks for. It draws that button's glyph and a green light at fixed
 * positions.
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
using RabidGophers.Game.Logic;

namespace RabidGophers.Game.Logic.GopherBombs
{
    class Bomb
    {
        public Boolean IsActive;
        public Boolean IsArmed;
        public ButtonType ActiveButton;

        #region Resources

        private SpriteFont ButtonFont;
        private Texture2D LightTexture;

        #endregion

        /// <summary>
        /// Set once in the constructor; one places the button glyph and the other the armed light.
        /// </summary>
        public Vector2 ButtonPosition;
        public Vector2 LightPosition;

        public Bomb(Vector2 bPosition, Vector2 lPosition)
        {
            ButtonPosition = bPosition;
            LightPosition = lPosition;
        }

        /// <summary>
        /// Must run before Draw, which uses the font and texture loaded here.
        /// </summary>
        public void LoadResources(ResourceManager content)
        {
            ButtonFont = content.Load<SpriteFont>(ResourcePool.RabidGophers, "Fonts\\button_font");
            LightTexture = content.Load<Texture2D>(ResourcePool.RabidGophers2, "Textures\\Levels\\GopherBombs\\greenlight");
        }

        /// <summary>
        /// Puts the bomb in play with a new button and clears any earlier arming.
        /// </summary>
        public void Activate(ButtonType type)
        {
            IsActive = true;
            IsArmed = false;
            ActiveButton = type;
        }

        /// <summary>
        /// The caller decides whether the glyph shows; the light shows only while IsArmed is set,
        /// which this class never sets to true.
        /// </summary>
        public void Draw(SpriteBatch sb, bool drawButton)
        {
            if (drawButton)
            {
                sb.DrawString(ButtonFont, Button.GetButtonString(ActiveButton), ButtonPosition, Color.White);
            }
            if (IsArmed)
            {
                sb.Draw(LightTexture, LightPosition, Color.White);
            }
        }
    }
}
