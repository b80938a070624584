/*
 * Shrinks values for network messages. Pack and UnPackVector2 round-trip a Vector2 through two
 * 16-bit half floats held in one uint, losing precision. PackRotation and UnPackRotation map a
 * radian angle onto one byte of 256 steps, so each pair must be used together.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace PrireBex.Networking
{
    /// <summary>
    /// This class will provide functionality to reduce the byte size of data types.
    /// It's the first step in optimizing bandwidth.
    /// </summary>
    public static class Compression
    {
        /// <summary>
        /// Takes a vector2 and shrinks the storage size from 8 bytes to 4 bytes.
        /// </summary>
        public static uint Pack(Vector2 v2)
        {
            return (new HalfVector2(v2)).PackedValue;
        }

        public static byte PackRotation(float rot)
        {
            // A full turn becomes 256 steps, so Pi gives 128; the cast truncates, and angles are
            // expected in [0, 2Pi).
            return (byte)((rot * 256) / MathHelper.TwoPi);
        }

        public static float UnPackRotation(byte b)
        {
            // Returns the start of the byte's step, so a round trip can lose up to 2Pi/256
            // radians.
            return (b * MathHelper.TwoPi) / 256;
        }

        public static Vector2 UnPackVector2(uint packedValue)
        {
            var hv2 = new HalfVector2();
            // Assigning PackedValue loads both half floats straight from the uint written by Pack.
            hv2.PackedValue = packedValue;
            return hv2.ToVector2();
        }
    }

}
