using System;
using PrireBex;
using PrireBex.Animation;
using PrireBex.Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Logic
{
    /// <summary>
    /// The gopher screen that pops up
    /// </summary>
    class GopherScreen
    {
        #region Delegates
        public delegate void OnGopherShowDelegate();
        #endregion

        #region Constants
        /// <summary>
        /// Speed for animation in pixels per second
        /// </summary>
        private const float C_SPEED = 10000;
        #endregion

        #region Publics
        /// <summary>
        /// Called when the gopher finishes showing
        /// </summary>
        public OnGopherShowDelegate OnGopherShowFinished;

        /// <summary>
        /// Gets whether or not the gopher is active
        /// </summary>
        public bool IsActive { get; private set; }
        #endregion

        #region Privates
        /// <summary>
        /// The attack sound
        /// </summary>
        private SoundEffect AttackSound;

        /// <summary>
        /// Gopher texture
        /// </summary>
        private Texture2D GopherTexture;

        /// <summary>
        /// Position for the gopher
        /// </summary>
        private Vector2 GopherPosition = new Vector2(228, 0);
        #endregion

        #region Public Methods
        public void LoadResources(ResourceManager content)
        {
            GopherTexture = content.Load<Texture2D>(ResourcePool.Level, "Textures\\Entities\\RabidGopher\\gopherupclose");
            AttackSound = content.Load<SoundEffect>(ResourcePool.Level, "Sounds\\Effects\\gopher_attack");
        }

        public void Reset()
        {
            IsActive = false;
        }

        public void Show()
        {
            if (!IsActive)
            {
                AttackSound.Play();

                GopherPosition.Y = -GopherTexture.Height;
                IsActive = true;
            }
        }

        public void Update(float elapsed)
        {
            if (IsActive && GopherPosition.Y < 0)
            {
                GopherPosition.Y = Math.Min(0, GopherPosition.Y + elapsed * C_SPEED);

                // Animation is done
                if (GopherPosition.Y == 0)
                    OnGopherShowFinished();
            }
        }

        public void Draw(SpriteBatch sb)
        {
            if (IsActive)
            {
                sb.Draw(GopherTexture, GopherPosition, Color.White);
            }
        }
        #endregion
    }
}
