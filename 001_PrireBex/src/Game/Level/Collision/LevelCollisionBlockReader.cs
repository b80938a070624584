/*
 * Deserializes a LevelCollisionBlock from XNA content data, reusing the instance the content
 * manager passes in when there is one. Its vertex list is read as one List<Vector2> object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Game.Level.Collision
{
    public class LevelCollisionBlockReader : ContentTypeReader<LevelCollisionBlock>
    {
        protected override LevelCollisionBlock Read(ContentReader input, LevelCollisionBlock existingInstance)
        {
            if (existingInstance == null)
                existingInstance = new LevelCollisionBlock();

            existingInstance.Vertices = input.ReadObject<List<Microsoft.Xna.Framework.Vector2>>();
            return existingInstance;
        }
    }
}
