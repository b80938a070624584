/*
 * Loads an AABB from compiled content by reading two Vector2 values in order.
 */
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Physics.Collisions
{
    public class AABBReader : ContentTypeReader<AABB>
    {
        protected override AABB Read(ContentReader input, AABB existingInstance)
        {
            return new AABB(input.ReadVector2(), input.ReadVector2());
        }
    }
}
