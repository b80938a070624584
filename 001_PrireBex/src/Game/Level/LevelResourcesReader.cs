/*
 * Deserializes LevelResources from XNA content data, reusing any existing instance passed in, and
 * replaces its sprite sheet name list with a List<string> read from the stream.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Game.Level
{
    public class LevelResourcesReader : ContentTypeReader<LevelResources>
    {
        protected override LevelResources Read(ContentReader input, LevelResources existingInstance)
        {
            if (existingInstance == null)
                existingInstance = new LevelResources();

            existingInstance.ActiveSpriteSheetNames = input.ReadObject<List<string>>();
            return existingInstance;
        }
    }
}
