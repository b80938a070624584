using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using PrireBex.Physics.Dynamics;
using PrireBex.Physics.Factories;
using PrireBex.Physics.Collisions;
using PrireBex.Physics;

namespace PrireBex.Game.Level.Collision
{
    /// <summary>
    /// Represents all of the collision data in a LevelModule
    /// </summary>
    public class LevelCollision
    {
        /// <summary>
        /// The set of collision blocks which will be constructed into level geometry
        /// </summary>
        public List<LevelCollisionBlock> CollisionBlocks = new List<LevelCollisionBlock>();
        
        /// <summary>
        /// A Body which will be attached to all collision geometry in the level
        /// </summary>
        [ContentSerializer(Optional = true, SharedResource = true)]
        public Body LevelBody;

        /// <summary>
        /// An array of geometry which spans the entire CollisionBlocks list; Each Geom is constructed from CollisionBlocks[x].Vertices
        /// </summary>
        [ContentSerializer(Optional = true)]
        public List<Geom> LevelGeometry = new List<Geom>();

        /// <summary>
        /// Constructs all geometry from the CollisionBlocks list, and creates the LevelBody to associate it with
        /// </summary>
        public void CreateCollision()
        {
            if (CollisionBlocks.Count > 0)
            {
                //Create the body to attach this all to
                LevelBody = BodyFactory.Instance.CreateBody(1.0f, 1.0f);

                LevelBody.IsStatic = true;
                LevelBody.Position = Vector2.Zero;

                LevelGeometry.Clear();
                //For each block we have, create a polygon geometry of the vertices and add it to our geometry set
                for (int i = CollisionBlocks.Count - 1; i >= 0; i--)
                {
                    LevelCollisionBlock lvlcol = CollisionBlocks[i];
                    //If there are less than 3 vertices, then we can't generate a polygon
                    if (lvlcol.Vertices.Count < 3) CollisionBlocks.RemoveAt(i);
                    else
                    {
                        //Creates the geometry
                        Geom polyGeom = GeomFactory.Instance.CreatePolygonGeom(LevelBody, new Vertices(lvlcol.Vertices), 5.0f, false);
                        //Set the collider to our collision group
                        polyGeom.CollisionGroup = 1;
                        //Add it to the list
                        LevelGeometry.Add(polyGeom);
                    }
                }
            }
        }

        /// <summary>
        /// Registers all of the collision with a physics simulator
        /// </summary>
        /// <param name="ps">The physics simulator we are registering the collision with</param>
        public void RegisterCollision(PhysicsSimulator ps)
        {
            if (LevelGeometry.Count > 0)
            {
                ps.Add(LevelBody);
                foreach (Geom g in LevelGeometry) ps.Add(g);
            }
        }

        /// <summary>
        /// Unregisters this collision, and dereferences things to allow the GC to cleanup this item
        /// </summary>
        public void UnRegisterCollision()
        {
            if (LevelBody != null)
            {
                LevelBody.Dispose();
                foreach (Geom g in LevelGeometry) g.Dispose();
            }
            LevelGeometry.Clear();
            LevelBody = null;
        }
    }
}
