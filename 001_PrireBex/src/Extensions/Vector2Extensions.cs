/*
 * Drops the fractional part of each component with an int cast, which truncates toward zero, so
 * (2.7, -2.7) becomes (2, -2).
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Extensions
{
    public static class Vector2Extensions
    {
        public static Vector2 ToIntVector2(this Vector2 vector)
        {
            return new Vector2((int)vector.X, (int)vector.Y);
        }
    }
}
