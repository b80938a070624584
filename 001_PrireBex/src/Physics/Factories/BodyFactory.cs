/*
 * Creates bodies with a moment of inertia that matches their shape and mass.
 */
using Microsoft.Xna.Framework;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Physics.Factories
{
    public class BodyFactory
    {
        public static readonly BodyFactory Instance = new BodyFactory();

        private BodyFactory()
        {
        }

        public Body CreateBody(float mass, float momentOfInertia)
        {
            Body body = new Body();
            body.Mass = mass;
            body.MomentOfInertia = momentOfInertia;
            return body;
        }

        /// <summary>
        /// Creates a body for a solid rectangle turning about its centre.
        /// </summary>
        public Body CreateRectangleBody(float width, float height, float mass)
        {
            return CreateBody(mass, mass * (width * width + height * height) / 12.0f);
        }

        /// <summary>
        /// Creates a body for a solid polygon turning about its centroid.
        /// </summary>
        public Body CreatePolygonBody(Vertices vertices, float mass)
        {
            // Sums over the edges (a, b) with cross = a x b: twice the signed area, six times the
            // area times the centroid, and twelve times the polar area moment about the origin.
            float area = 0.0f, moment = 0.0f;
            Vector2 centroid = Vector2.Zero;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vector2 a = vertices[i];
                Vector2 b = vertices[(i + 1) % vertices.Count];
                float cross = a.X * b.Y - a.Y * b.X;

                area += cross;
                centroid += (a + b) * cross;
                moment += cross * (Vector2.Dot(a, a) + Vector2.Dot(a, b) + Vector2.Dot(b, b));
            }
            area /= 2.0f;
            centroid /= 6.0f * area;
            moment /= 12.0f;

            // Moves the moment from the origin to the centroid (parallel axis theorem); the signs
            // of area and moment follow the winding, so their ratio is always positive.
            moment -= area * centroid.LengthSquared();
            return CreateBody(mass, mass * moment / area);
        }
    }
}
