/*
 * Static math helpers shared by the engine and the games: index and angle wrapping, turning
 * towards a heading, vector rotation and a sine pulse between two values.
 */
using System;
using Microsoft.Xna.Framework;

namespace PrireBex
{
    /// <summary>
    /// Provides public static math helpers.
    /// </summary>
    public static class DreamMath
    {
        /// <summary>
        /// Wraps an index into [0, count); e.g. count 4 gives 4 -> 0 and -1 -> 3.
        /// </summary>
        /// <param name="count">Number of items.</param>
        /// <param name="index">Index to wrap, may be negative or past the end.</param>
        public static int WrapIndex(int count, int index)
        {
            int wrapped = index % count;
            return wrapped < 0 ? wrapped + count : wrapped;
        }

        /// <summary>
        /// Wraps an angle in radians into [-Pi, Pi].
        /// </summary>
        public static float WrapAngle(float radians)
        {
            return MathHelper.WrapAngle(radians);
        }

        /// <summary>
        /// Turns currentAngle towards targetAngle the short way round by at most turnSpeed and
        /// returns the new angle, wrapped into [-Pi, Pi].
        /// </summary>
        public static float TurnToFace(float currentAngle, float targetAngle, float turnSpeed)
        {
            float difference = MathHelper.Clamp(WrapAngle(targetAngle - currentAngle), -turnSpeed, turnSpeed);
            return WrapAngle(currentAngle + difference);
        }

        /// <summary>
        /// Returns the vector rotated by the given angle in radians.
        /// </summary>
        public static Vector2 Rotate(Vector2 vector, float radians)
        {
            RotateVector(ref vector, radians);
            return vector;
        }

        /// <summary>
        /// Rotates the vector in place by the given angle in radians.
        /// </summary>
        public static void RotateVector(ref Vector2 vector, float radians)
        {
            float cos = (float)Math.Cos(radians);
            float sin = (float)Math.Sin(radians);
            vector = new Vector2(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
        }

        /// <summary>
        /// Returns the unit vector pointing along the given angle (0 is +X).
        /// </summary>
        public static Vector2 RotationToVector(float radians)
        {
            return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians));
        }

        /// <summary>
        /// Returns the distance from point p to the nearest point of the segment a-b.
        /// </summary>
        public static float DistanceBetweenPointAndLineSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float lengthSquared = ab.LengthSquared();
            if (lengthSquared == 0)
                return Vector2.Distance(p, a);

            float t = MathHelper.Clamp(Vector2.Dot(p - a, ab) / lengthSquared, 0, 1);
            return Vector2.Distance(p, a + ab * t);
        }

        /// <summary>
        /// Returns a value swinging between min and max along a sine of time * frequency
        /// (frequency in radians per second); it starts halfway.
        /// </summary>
        public static float Pulsate(float time, float frequency, float min, float max)
        {
            float unit = ((float)Math.Sin(time * frequency) + 1) * 0.5f;
            return min + (max - min) * unit;
        }
    }
}
