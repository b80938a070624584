/*
 * Loads a LevelCollision from compiled content: the content pipeline calls Read, which fills
 * either the instance it is given or a new one with the collision blocks, the level body and the
 * geometry list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Dynamics;
using PrireBex.Drawing;

namespace PrireBex.Game.Level.Collision
{
    public class LevelCollisionReader : ContentTypeReader<LevelCollision>
    {
        /// <summary>
        /// Reads the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="existingInstance">The existing instance.</param>
        /// <returns></returns>
        protected override LevelCollision Read(ContentReader input, LevelCollision existingInstance)
        {
            // The pipeline may pass an earlier instance to refill; when it passes none, a fresh
            // one is built here.
            if (existingInstance == null)
                existingInstance = new LevelCollision();


            // ContentReader reads one item after another, so these three calls must stay in the
            // order the objects appear in the compiled stream.
            existingInstance.CollisionBlocks = input.ReadObject<List<LevelCollisionBlock>>();
            existingInstance.LevelBody = input.ReadObject<Body>();
            existingInstance.LevelGeometry = input.ReadObject<List<Geom>>();

            return existingInstance;
        }
    }
}
