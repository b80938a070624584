/*
 * One point of contact between two geometries: where they touch and the direction of the contact
 * normal. A class, so that ContactList compares contacts by reference.
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Physics.Collisions
{
    public class Contact
    {
        /// <summary>The world position of the contact point.</summary>
        public Vector2 Position;

        /// <summary>The unit normal of the contact.</summary>
        public Vector2 Normal;
    }
}
