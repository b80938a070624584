using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RabidGophers.Game.Components
{
    /// <summary>
    /// Task timer and display it
    /// </summary>
    class Timer
    {
        #region Attributes
        /// <summary>
        /// The background image of the timer
        /// </summary>
        private Texture2D Background;

        /// <summary>
        /// The font to draw the timer with
        /// </summary>
        private SpriteFont Font;

        /// <summary>
        /// The position of the timer
        /// </summary>
        public Vector2 Position;
        #endregion

        #region Privates
        #region Resource privates
        /// <summary>
        /// Time this timer has run
        /// </summary>
        private TimeSpan Span;

        /// <summary>
        /// Timer string
        /// </summary>
        private string TimeString = "00:00:00";
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Timer contructor
        /// </summary>
        public Timer(Texture2D backgroundTexture, SpriteFont textFont)
        {
            Background = backgroundTexture;
            Font = textFont;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Updates this timer value
        /// </summary>
        public void Update(float time)
        {
            Span = TimeSpan.FromSeconds(time);
            int centiseconds = Span.Milliseconds / 10;
            TimeString = string.Format("{0:00}:{1:00}:{2:00}", Span.Minutes, Span.Seconds, centiseconds);
        }

        /// <summary>
        /// Draws the timer
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            sb.Draw(Background, Position, Color.White);
            sb.DrawString(Font, TimeString, new Vector2(Position.X+11, Position.Y+6), Color.Black);
            sb.DrawString(Font, TimeString, new Vector2(Position.X+10, Position.Y+5), Color.White);
        }
        #endregion
    }
}
