/*
 * Contract for a fluid region that other code can test geometry against, both by bounding-box
 * intersection with an AABB and by whether it holds a single point.
 */
using PrireBex.Physics.Collisions;
using Microsoft.Xna.Framework;

namespace PrireBex.Physics.Interfaces
{
    /// <summary>
    /// Contains takes its Vector2 by ref, so the struct is not copied per call, and an
    /// implementation could write to the caller's variable.
    /// </summary>
    public interface IFluidContainer
    {
        /// <summary>
        /// Checks whether this <see cref="IFluidContainer"/> intersects an <see cref="AABB"/>
        /// </summary>
        /// <param name="aabb"><see cref="AABB"/> to inspect</param>
        /// <returns>true when the <see cref="IFluidContainer"/> intersects the bounding volume</returns>
        bool Intersect(AABB aabb);

        /// <summary>
        /// Checks whether this <see cref="IFluidContainer"/> contains a <see cref="Vector2"/>
        /// </summary>
        /// <param name="vector">Vector to check</param>
        /// <returns>true when this <see cref="IFluidContainer"/> contains the vector</returns>
        bool Contains(ref Vector2 vector);
    }
}
