/*
 * Holds a collision polygon as a list of corners that can be shifted as a whole, and picks where a
 * new corner belongs by finding the edge nearest a point.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Level.Collision
{
    public class LevelCollisionBlock: IMoveable
    {
        #region IMoveable Implemenation

        /// <summary>
        /// Vector2 is a value type, so each corner is copied, changed and written back; editing
        /// only the copy would leave the list unchanged.
        /// </summary>
        public void Move(float x, float y)
        {
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 vertex = Vertices[i];
                vertex.X += x;
                vertex.Y += y;
                Vertices[i] = vertex;
            }
        }

        #endregion

        /// <summary>
        /// Edges run from each corner to the next, the last wrapping to the first; the end index of
        /// the nearest edge is returned, so inserting there splits it. With four corners and edge
        /// 3→0 nearest, it returns 0; an empty list also returns 0.
        /// </summary>
        public int GetInsertIndex(Vector2 p)
        {
            double min = double.MaxValue; 
            int minVertexIndex = 0;
            
            for(int i = 0; i < Vertices.Count; i++)
            {
                int v1 = i;
                int v2 = i + 1;
                
                if(v2 == Vertices.Count)
                    v2 = 0;

                double distance = DreamMath.DistanceBetweenPointAndLineSegment(p, Vertices[v1], Vertices[v2]);

                if (distance < min)
                {
                    min = distance;
                    minVertexIndex = v2;
                }               
            }

            return minVertexIndex;
        }

        public List<Vector2> Vertices = new List<Vector2>();
    }  
}
