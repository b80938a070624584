/*
 * Describes a circle by its center and radius, with a point-containment test, a circle-overlap
 * test and equality on both fields.
 */
using System;
using Microsoft.Xna.Framework;

namespace PrireBex
{
    /// <summary>
    /// Defines a simple circle.
    /// </summary>
    public class Circle : IEquatable<Circle>
    {
        /// <summary>Defines the center of the circle.</summary>
        public Vector2 Center;
        
        /// <summary>Defines the radius of the circle.</summary>
        public float Radius;


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the circle class.
        /// </summary>
        public Circle() { }


        /// <summary>
        /// Initializes a new instance of the circle class.
        /// </summary>
        /// <param name="center">The center of a circle.</param>
        /// <param name="radius">The radius of the circle.</param>
        public Circle(Vector2 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
        #endregion

        #region Methods
        #region Public Methods

        /// <summary>
        /// Determines if a <see cref="Circle"/> contains a specified <see cref="Vector2"/>.
        /// </summary>
        public bool Contains(Vector2 v2)
        {
            // The edge counts as inside: center (0,0) with radius 5 contains (3,4), which is at
            // distance exactly 5.
            return Vector2.Distance(Center, v2) <= Radius;
        }


        /// <summary>
        /// Determines if a <see cref="Circle"/> intersects a specified <see cref="Circle"/>.
        /// </summary>
        public bool Intersects(Circle r)
        {
            // Touching circles do not intersect: centers 10 apart with radii 4 and 6 give 10 < 10,
            // which is false.
            return Vector2.Distance(Center, r.Center) < Radius + r.Radius;
        }
        #endregion

        #region Equality methods
        /// <summary>
        /// Determines whether the specified Object is equal to the Circle.
        /// </summary>
        /// <param name="obj">
        /// The Object to compare with the current Circle.
        /// </param>
        public override bool Equals(object obj)
        {
            // Any non-Circle argument, including null, is unequal.
            if (!(obj is Circle))
            {
                return false;
            }
            return Equals((Circle)obj);
        }


        #region IEquatable<Circle> Members

        /// <summary>
        /// Determines whether the specified Circle is equal to the Circle.
        /// </summary>
        /// <param name="other">
        /// The Circle to compare with the current Circle.
        /// </param>
        public bool Equals(Circle other)
        {
            // A null other gives false. Center and Radius must match exactly as floats.
            return !ReferenceEquals(other, null) && Center == other.Center && Radius == other.Radius;
        }


        #endregion

        /// <summary>
        /// Gets the hash code of this Circle.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes from Center and Radius, as equality does.
            return HashCode.Combine(Center, Radius);
        }
        #endregion
        #endregion
        #region Operators
        /// <summary>
        /// Compares whether two Circle instances are equal.
        /// </summary>
        /// <param name="c1">Circle instance on the left of the equal sign.</param>
        /// <param name="c2">Circle instance on the right of the equal sign.</param>
        public static bool operator ==(Circle c1, Circle c2)
        {
            // Two nulls are equal. A null on the right reaches Equals(Circle), which returns false
            // without throwing.
            if (ReferenceEquals(c1, null)) return ReferenceEquals(c2, null);
            return c1.Equals(c2);
        }


        /// <summary>
        /// Compares whether two Circle instances are not equal.
        /// </summary>
        /// <param name="c1">Circle instance on the left of the equal sign.</param>
        /// <param name="c2">Circle instance on the right of the equal sign.</param>
        public static bool operator !=(Circle c1, Circle c2)
        {
            return !(c1 == c2);
        }
        #endregion
    }
}
