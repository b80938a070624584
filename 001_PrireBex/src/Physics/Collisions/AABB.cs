/*
 * Axis-aligned bounding box given by its minimum (top-left) and maximum (bottom-right) corners.
 * The corners are public fields so that callers can set their X and Y in place.
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Physics.Collisions
{
    public class AABB
    {
        public Vector2 min;
        public Vector2 max;

        /// <summary>
        /// Creates an empty box with both corners at the origin.
        /// </summary>
        public AABB()
        {
        }

        /// <summary>
        /// Creates a box from its two corners.
        /// </summary>
        /// <param name="min">The minimum (top-left) corner.</param>
        /// <param name="max">The maximum (bottom-right) corner.</param>
        public AABB(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }

        public Vector2 Min
        {
            get { return min; }
        }

        public Vector2 Max
        {
            get { return max; }
        }

        public float Width
        {
            get { return max.X - min.X; }
        }

        public float Height
        {
            get { return max.Y - min.Y; }
        }
    }
}
