using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing.Sprites;

namespace BoatControl.Game.Logic
{
    class Port
    {
        private const int C_DOCK_ANIMATION_FRAMES = 15;
        private const int C_ARROW_ANIMATION_FRAMES = 11;
        private const float C_DURATION_PER_FRAME = 1.0f / 20.0f;
        private int m_animation_frame = 0;
        private int m_dock_animation = 0;
        private float m_time_to_next_frame = 0;
        private DynamicSpriteSheet m_animation_sheet;
        private Vector2 m_animation_origin;


        private bool m_isSelected = false;
        private bool m_play_dock_animation = false;

        /// <summary>
        /// Gets or sets a value indicating of this port is selected as "My Port" for the player.
        /// When this is set to true, the Port will begin Updating its animations.
        /// </summary>
        public bool IsSelected { get { return m_isSelected; } set {
            m_isSelected = value;
            
            if(value)
            {
                m_animation_frame = 0;
                m_time_to_next_frame = C_DURATION_PER_FRAME;
            }
        } }
        
        /// <summary>
        /// Gets the location of the port in the world.
        /// </summary>
        public Vector2 Location { get; private set; }
        /// <summary>
        /// Gets the direction the port is facing in. This is used to determine if the player is close enough
        /// to be considered "docking".
        /// </summary>
        public Vector2 Direction { get; private set; }
        /// <summary>
        /// Gets the angle the port is facing at. This is used to draw the port's arrows correctly.
        /// </summary>
        public float Rotation { get; private set; }
        /// <summary>
        /// Gets the size at which this port is drawed in 2D as an arrow.
        /// </summary>
        public float Size { get; private set; }
        /// <summary>
        /// Gets the color that will be showed when this port is drawed in 2D as an arrow.
        /// </summary>
        public Color Color { get; private set; }
        /// <summary>
        /// Gets the depth of the sea inside the harbor for the port.
        /// </summary>
        public float HarborDepth { get; private set; }

        public void PlayDockAnimation()
        {
            m_play_dock_animation = true;
            m_dock_animation = 0;
            m_time_to_next_frame = C_DURATION_PER_FRAME;
        }

        /// <summary>
        /// Initializes a new instance of Port
        /// </summary>
        /// <param name="location">The location of the port in world space</param>
        /// <param name="angle">The angle the port is facing in, in degrees</param>
        /// <param name="size">The size at which this port is drawed on screen (2D)</param>
        /// <param name="c">The color the arrows will have in the 2D mode</param>
        public Port(Vector2 location, float angle, float size, float harborDepth, Color c, DynamicSpriteSheet selectedPortAnimation)
        {
            angle = MathHelper.ToRadians(angle); //Convert to radians
            Location = location;
            Rotation = angle;
            Size = size;
            HarborDepth = harborDepth;
            float x = (float)Math.Cos(angle);
            float y = (float)Math.Sin(angle);
            Direction = new Vector2(x, y);
            Color = c;

            m_animation_sheet = selectedPortAnimation;
            m_animation_origin = new Vector2(selectedPortAnimation.SourceRectangle(0).Width * 0.5f,
                                             selectedPortAnimation.SourceRectangle(0).Height * 0.5f);
        }

        /// <summary>
        /// Updates the port  and starts its animation(s), if this port is selected as "My Port"
        /// </summary>
        /// <param name="elapsed"></param>
        public void Update(float elapsed)
        {
            if (m_isSelected || m_play_dock_animation)
            {
                m_time_to_next_frame -= elapsed;

                if (m_time_to_next_frame <= 0.0f)
                {
                    m_animation_frame++;
                    m_dock_animation++;
                    if (m_animation_frame >= C_ARROW_ANIMATION_FRAMES)
                        m_animation_frame = 0;

                    if (m_dock_animation >= C_DOCK_ANIMATION_FRAMES)
                        m_play_dock_animation = false;

                    m_time_to_next_frame = C_DURATION_PER_FRAME;
                }
            }
        }

        /// <summary>
        /// Draws the port using its 2D parameters, but drawing should be done even if its not
        /// 2D at all times, so that the networked player gets shown.
        /// </summary>
        /// <param name="sb"></param>
        public void Draw(SpriteBatch sb)
        {
            if (m_play_dock_animation)
            {
                var rect = m_animation_sheet.SourceRectangle(10 + m_dock_animation);

                sb.Draw(m_animation_sheet.Texture, Location, rect, Color.White, 0.0f, new Vector2(rect.Width * 0.5f, rect.Height * 0.5f),
                        1.0f, SpriteEffects.None, 1.0f);
            }
            else if (m_isSelected)
            {
                sb.Draw(m_animation_sheet.Texture, Location, m_animation_sheet.SourceRectangle(m_animation_frame), Color.White, 0.0f, m_animation_origin,
                        1.0f, SpriteEffects.None, 1.0f);
            }
        }
    }
}
