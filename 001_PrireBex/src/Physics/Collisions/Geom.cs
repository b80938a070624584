/*
 * The collision shape of a body: a polygon in the body's local frame, placed in the world by the
 * body's position and rotation. OnCollision is asked about every collision the geometry takes
 * part in; returning false ignores that collision.
 */
using System;
using Microsoft.Xna.Framework;
using PrireBex.Physics.Dynamics;

namespace PrireBex.Physics.Collisions
{
    public class Geom : IDisposable
    {
        public delegate bool CollisionEventHandler(Geom geometry1, Geom geometry2, ContactList contactList);

        public CollisionEventHandler OnCollision;

        public bool CollisionEnabled = true;
        public bool CollisionResponseEnabled = true;
        public bool IsSensor;
        public float FrictionCoefficient;
        public float RestitutionCoefficient;
        public int collisionGroup;
        public bool IsDisposed;

        /// <summary>
        /// True while the geometry is not in a simulator: from its creation until it is added, and
        /// again from the moment it is removed.
        /// </summary>
        public bool isRemoved = true;

        private Body body;
        private Vertices localVertices;
        private AABB aabb = new AABB();

        public Geom(Body body, Vertices localVertices)
        {
            this.body = body;
            this.localVertices = localVertices;
        }

        public Body Body
        {
            get { return body; }
        }

        /// <summary>
        /// Geometries in the same non-zero group do not collide with each other.
        /// </summary>
        public int CollisionGroup
        {
            get { return collisionGroup; }
            set { collisionGroup = value; }
        }

        /// <summary>
        /// The box around the world vertices, computed from the body's current position and
        /// rotation.
        /// </summary>
        public AABB AABB
        {
            get
            {
                float cos = (float)Math.Cos(body.Rotation);
                float sin = (float)Math.Sin(body.Rotation);

                for (int i = 0; i < localVertices.Count; i++)
                {
                    Vector2 local = localVertices[i];
                    Vector2 world = body.Position + new Vector2(local.X * cos - local.Y * sin, local.X * sin + local.Y * cos);

                    aabb.min = (i == 0) ? world : Vector2.Min(aabb.min, world);
                    aabb.max = (i == 0) ? world : Vector2.Max(aabb.max, world);
                }
                return aabb;
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
