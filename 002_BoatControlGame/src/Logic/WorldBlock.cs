using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;

namespace BoatControl.Game.Logic
{
    class WorldBlock
    {
        /// <summary>
        /// Determines whether the block should be drawn above the player, or below them.
        /// </summary>
        public bool IsForeground;

        Texture2D BlockTexture;

        /// <summary>
        /// Gets the position, in world co-ordinates, of the top-left corner of the block.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// Gets the blocks world transform.
        /// </summary>
        public Matrix WorldTransform;

        /// <summary>
        /// Gets whether the block has a collision texture loaded.
        /// </summary>
        public bool HasCollision;

        /// <summary>
        /// Gets the block's collision boundaries.
        /// </summary>
        public Rectangle WorldCollisionBounds;

        /// <summary>
        /// Gets whether the block has extra alarms loaded.
        /// </summary>
        public bool HasAlarms;

        /// <summary>
        /// Gets the block's alarm boundaries.
        /// </summary>
        public Rectangle WorldAlarmBounds;

        /// <summary>
        /// Gets an array containing the world positions of the alarms.
        /// </summary>
        public Vector2[] WorldAlarms;

        public bool[] CollisionData;

        /// <summary>
        /// Create a new instance of WorldBlock.
        /// </summary>
        /// <param name="blockTexture">A texture containing the block to be drawn.</param>
        /// <param name="position">The position, in world co-ordinates, of the top-left corner of the block.</param>
        /// <returns>An initialized instance of WorldBlock.</returns>
        public static WorldBlock Create(Texture2D blockTexture, Texture2D collisionTexture, Vector2 position, bool hasCollision, bool foreground,
            params Vector2[] alarms)
        {
            WorldBlock b = new WorldBlock();
            b.IsForeground = foreground; 
            b.Position = position;
            b.BlockTexture = blockTexture;
            b.WorldTransform = Matrix.CreateTranslation(new Vector3(position, 0));
            b.WorldAlarms = alarms;

            if (hasCollision)
            {
                b.HasCollision = true;

                int length = collisionTexture.Width * collisionTexture.Height;
                Color[] collisionTemp = new Color[length];
                collisionTexture.GetData<Color>(collisionTemp);
                b.CollisionData = new bool[length];
                for (int i = 0; i < length; i++)
                {
                    b.CollisionData[i] = collisionTemp[i].A > 0;
                }

                b.WorldCollisionBounds = new Rectangle((int)position.X, (int)position.Y, collisionTexture.Width, collisionTexture.Height);

                if (alarms.Length > 0)
                {
                    b.HasAlarms = true;

                    float left = float.PositiveInfinity, top = float.PositiveInfinity, right = float.NegativeInfinity, bottom = float.NegativeInfinity;
                    for (int i = 0; i < alarms.Length; i++)
                    {
                        left = Math.Min(left, alarms[i].X);
                        top = Math.Min(top, alarms[i].Y);
                        right = Math.Max(right, alarms[i].X);
                        bottom = Math.Max(bottom, alarms[i].Y);
                    }

                    b.WorldAlarmBounds = new Rectangle((int)(left - 45), (int)(top - 45), (int)(right + 90 - left), (int)(bottom + 90 - top));
                    b.WorldAlarms = alarms;
                }
                else
                {
                    b.HasAlarms = false;
                }
            }

            return b;
        }

        /// <summary>
        /// Draws the block.
        /// </summary>
        /// <param name="sb">A SpriteBatch instance to use when drawing the block.</param>
        public void Draw(SpriteBatch sb)
        {
            sb.Draw(BlockTexture, Position, null, Color.White);
        }
    }
}
