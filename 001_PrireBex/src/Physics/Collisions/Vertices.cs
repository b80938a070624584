/*
 * The corner points of a polygon, in order, in the local frame of the body they belong to.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PrireBex.Physics.Collisions
{
    public class Vertices : List<Vector2>
    {
        /// <summary>
        /// Creates a polygon from a copy of the given points.
        /// </summary>
        /// <param name="vertices">The points, in order around the polygon.</param>
        public Vertices(IList<Vector2> vertices)
            : base(vertices)
        {
        }
    }
}
