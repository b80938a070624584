using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using PrireBex.Physics.Collisions;

namespace PrireBex.Physics.Collisions
{
    /// <summary>
    ///   Defines a reader for a vertices object
    /// </summary>
    public class VerticesReader : ContentTypeReader<Vertices>
    {
        protected override Vertices Read(ContentReader input, Vertices existingInstance)
        {
            return new Vertices(input.ReadObject<Vector2[]>());
        }
    }
}
