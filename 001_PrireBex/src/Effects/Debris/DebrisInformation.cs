/*
 * Mutable debris settings: an ejection force of 300, between 2 and 5 pieces, and a list of image
 * indices.
 */
using System.Collections.Generic;

namespace PrireBex.Effects.Debris
{
    public class DebrisInformation
    {
        public int DebrisEjectionForce = 300;
        public int MinNumberDebris = 2;
        public int MaxNumberDebris = 5;
        public List<int> DebrisImageIndexList = new List<int>();
    }
}
