/*
 * Holds an explosion's direction, angular spread and debris settings.
 */
using System;
using PrireBex.Effects.Debris;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Effects
{
    public class Explosion
    {
        public float Angle = -MathHelper.PiOver2;

        /// <summary>
        /// Twenty degrees converted to radians, about 0.349.
        /// </summary>
        public float Range = 20.0f*0.0174532925f;

        public DebrisInformation DebrisInformation = new DebrisInformation();
    }
}
