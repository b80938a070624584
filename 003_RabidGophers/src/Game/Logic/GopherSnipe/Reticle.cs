/*
 * Moves an aiming reticle with velocity-based motion. Accelerate adds input-scaled speed during a
 * frame. Update then moves the reticle, clamps it to the 50–1230 by 50–670 area and slows it on
 * frames with no input. Draw centres the texture on the position. Accelerate must come before
 * Update in a frame, because Update consumes and clears the input flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace RabidGophers.Game.Logic.GopherSnipe
{
    class Reticle
    {
        private Texture2D ReticleTexture;
        private Vector2 ReticleOrigin;

        private float Acceleration = C_MED_SENS_ACCELERATION;
        private Vector2 Velocity = Vector2.Zero;

        private Vector2 m_position;

        private bool IsAccelerating = false;

        private const float C_LOW_SENS_ACCELERATION = 1000;
        private const float C_MED_SENS_ACCELERATION = 3000;
        private const float C_HIG_SENS_ACCELERATION = 5000;

        private const float C_DRAG_PER_SECOND = 25;

        public void SetTexture(Texture2D rText)
        {
            ReticleTexture = rText;
            ReticleOrigin = new Vector2(rText.Width * 0.5f, rText.Height * 0.5f);
        }

        public Vector2 Position
        {
            get { return m_position; }
        }

        public void Reset(ControllerSensitivity sensitivity)
        {
            m_position = new Vector2(640, 360);

            Velocity = Vector2.Zero;

            // Values other than the three listed leave Acceleration as it was.
            switch (sensitivity)
            {
                case ControllerSensitivity.High:
                    Acceleration = C_HIG_SENS_ACCELERATION; 
                    break;
                case ControllerSensitivity.Medium:
                    Acceleration = C_MED_SENS_ACCELERATION;
                    break;
                case ControllerSensitivity.Low:
                    Acceleration = C_LOW_SENS_ACCELERATION;
                    break;
            }
        }

        public void Accelerate(float x, float y)
        {
            // Input against the current motion zeroes that axis first, so the reticle reverses at
            // once instead of braking through drag.
            if (x < 0 && Velocity.X > 0 || x > 0 && Velocity.X < 0)
                Velocity.X = 0;

            if (y < 0 && Velocity.Y > 0 || y > 0 && Velocity.Y < 0)
                Velocity.Y = 0;

            // Each call adds input times Acceleration: with medium sensitivity (3000) and x = 0.5,
            // a call adds 1500.
            Velocity.X += x * Acceleration;
            Velocity.Y += y * Acceleration;

            IsAccelerating = true;
        }

        public void Update(float elapsed)
        {
            m_position.X += Velocity.X * elapsed;
            m_position.Y += Velocity.Y * elapsed;

            // Hitting an edge stops motion on that axis, so the reticle does not keep pushing
            // outward.
            if (m_position.X < 50)
            {
                m_position.X = 50;
                Velocity.X = 0;
            }
            else if (m_position.X > 1230)
            {
                m_position.X = 1230;
                Velocity.X = 0;
            }

            if (m_position.Y < 50)
            {
                m_position.Y = 50;
                Velocity.Y = 0;
            }

            else
                if (m_position.Y > 670)
                {
                    m_position.Y = 670;
                    Velocity.Y = 0;
                }

            if (!IsAccelerating)
            {
                // Drag removes 25 × elapsed of the speed on each idle frame: at elapsed = 1/60
                // that is about 0.42, so a speed of 600 drops to about 350.
                Velocity.X -= Velocity.X * (C_DRAG_PER_SECOND * elapsed);
                Velocity.Y -= Velocity.Y * (C_DRAG_PER_SECOND * elapsed);
            }
            else
                IsAccelerating = false;
        }

        public void Draw(SpriteBatch sb)
        {
            sb.Draw(ReticleTexture, m_position, null, Color.White, 0f, ReticleOrigin, 1, SpriteEffects.None, 1);

        }
    }
}
