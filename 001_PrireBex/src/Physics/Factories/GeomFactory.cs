/*
 * Creates the collision geometry of a body.
 */
using Microsoft.Xna.Framework;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Physics.Factories
{
    public class GeomFactory
    {
        public static readonly GeomFactory Instance = new GeomFactory();

        private GeomFactory()
        {
        }

        /// <summary>
        /// Creates a rectangle centred on the body's position.
        /// </summary>
        public Geom CreateRectangleGeom(Body body, float width, float height)
        {
            float x = width / 2.0f, y = height / 2.0f;
            return new Geom(body, new Vertices(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }));
        }

        /// <summary>
        /// Creates a polygon from vertices in the body's local frame.
        /// </summary>
        /// <param name="collisionGridSize">The cell size of the grid a narrow phase would sample the
        /// shape on; there is no narrow phase, so it is not used.</param>
        /// <param name="isSensor">A sensor reports collisions but nothing bounces off it.</param>
        public Geom CreatePolygonGeom(Body body, Vertices vertices, float collisionGridSize, bool isSensor)
        {
            Geom geom = new Geom(body, vertices);
            geom.IsSensor = isSensor;
            return geom;
        }
    }
}
