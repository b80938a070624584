/*
 * Supplies random floats, integers and angles from one shared System.Random instance that every
 * static method draws on, so callers need no setup and no call order.
 */
using System;
using Microsoft.Xna.Framework;

namespace PrireBex
{
    /// <summary>
    /// This class provides public static methods for creating different ranges of random numbers.
    /// Random class is supposed to be used as singleton for faster execution. However, at the
    /// current stage we are not experiencing problems with effeciency and thus we are not
    /// implementing singleton pattern or using 3rd party library for random number generation.
    /// </summary>
    public static class DreamRandom
    {
        /// <summary>
        /// Created once when the class is first used; every method below advances this one
        /// generator.
        /// </summary>
        private static Random RandomGenerator = new Random();

        /// <summary>
        /// Returns a random number between 0 and 1.0.
        /// </summary>
        public static float Float() { return (float)RandomGenerator.NextDouble(); }

        /// <summary>
        /// Returns a random number in the specified range.
        /// </summary>
        /// <param name="min">Number range's lower bound.</param>
        /// <param name="max">Number range's upper bound.</param>
        public static float Float(float min, float max)
        {
            // NextDouble lies in [0, 1), so the result lies in [min, max); e.g. min 2, max 6 and a
            // draw of 0.5 give 2 + 0.5 * 4 = 4.
            return min + (float)RandomGenerator.NextDouble() * (max - min);
        }

        /// <summary>
        /// Returns a random number in the specified range.
        /// </summary>
        /// <param name="min">Number range's lower bound.</param>
        /// <param name="max">Number range's upper bound.</param>
        public static int Integer(int min, int max) { return RandomGenerator.Next(min, max); }


        /// <summary>
        /// Returns a random angle in degrees between 0 and 360.
        /// </summary>
        public static float AngleInDegrees() { return 360.0f*(float)RandomGenerator.NextDouble(); }

        /// <summary>
        /// Returns a random angle in radians between 0 and 2Pi.
        /// </summary>
        public static float AngleInRadians() { return MathHelper.TwoPi * (float)RandomGenerator.NextDouble(); }

    }
}
