/*
 * Draws a stretchable arrow from three slices of one texture. The tip sits at the end point, a
 * one-pixel-tall shaft is scaled vertically to the start–end distance, and a cap sits at the
 * start. UpdateArrow stores the endpoints, length and rotation that Draw uses, so it must run
 * first, since those fields start at zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Objects
{
    public class Arrow
    {
        protected Texture2D ArrowTexture;

        protected Vector2 ArrowStart;
        protected Vector2 ArrowEnd;
        protected float ArrowRotation;
        /// <summary>
        /// Only Y is changed, to the shaft length; X stays 1 so the shaft keeps its 11-pixel source
        /// width.
        /// </summary>
        protected Vector2 ArrowSpanVector = Vector2.One;

        protected static string C_ARROW_TEXTURE_PATH = "Textures\\Objects\\generic_arrow";

        protected static Rectangle C_ARROW_POINT_SRC = new Rectangle(0, 0, 11, 10);
        protected static Rectangle C_ARROW_MID_SRC = new Rectangle(0, 12, 11, 1);
        protected static Rectangle C_ARROW_CAP_SRC = new Rectangle(0, 20, 11, 2);

        protected static Vector2 C_ARROW_POINT_ORIG = new Vector2(5, 10);
        protected static Vector2 C_ARROW_MID_CAP_ORIG = new Vector2(5, 0);

        public Arrow(ResourceManager cm)
        {
            ArrowTexture = cm.Load<Texture2D>(ResourcePool.Shared, C_ARROW_TEXTURE_PATH);
        }

        public void UpdateArrow(Vector2 src, Vector2 end)
        {
            Vector2 d = end - src;
            // Atan2 gives the angle of the start-to-end direction, and the 1.57 offset, about a
            // quarter turn, maps the texture's vertical axis onto it; an end point straight to the
            // right of start gives 0 + 1.57.
            UpdateArrow(src, end, (float)Math.Atan2(d.Y, d.X) + 1.57f);
        }

        public void UpdateArrow(Vector2 src, Vector2 end, float rotation)
        {
            ArrowStart = src;
            ArrowEnd = end;
            ArrowSpanVector.Y = Vector2.Distance(src, end);
            ArrowRotation = rotation;
        }

        public void Draw(SpriteBatch sb, Color c)
        {
            // The top-center origin anchors the shaft at the end point, and after rotation its
            // local +Y runs back toward the start, so stretching by the distance makes it reach
            // the start.
            sb.Draw(ArrowTexture, ArrowEnd, C_ARROW_MID_SRC, c, ArrowRotation, C_ARROW_MID_CAP_ORIG, ArrowSpanVector, SpriteEffects.None, 0.0f);
            // The origin is at the bottom center of the tip slice, so the tip extends beyond the
            // end point.
            sb.Draw(ArrowTexture, ArrowEnd, C_ARROW_POINT_SRC, c, ArrowRotation, C_ARROW_POINT_ORIG, 1.0f, SpriteEffects.None, 0.0f);
            sb.Draw(ArrowTexture, ArrowStart, C_ARROW_CAP_SRC, c, ArrowRotation, C_ARROW_MID_CAP_ORIG, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}
