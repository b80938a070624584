/*
 * The sprite sheets a level's layout draws from. The content holds their names; Initialize loads
 * them into the Level pool, and LevelLayoutBlock.SourceSheet indexes ActiveSpriteSheets.
 */
using System.Collections.Generic;
using PrireBex.Drawing.Sprites;

namespace PrireBex.Game.Level
{
    public class LevelResources
    {
        /// <summary>Content paths of the sprite sheets, in SourceSheet order.</summary>
        public List<string> ActiveSpriteSheetNames;

        /// <summary>The loaded sheets, one per name in ActiveSpriteSheetNames.</summary>
        public List<DynamicSpriteSheet> ActiveSpriteSheets;

        public LevelResources()
        {
            ActiveSpriteSheetNames = new List<string>();
            ActiveSpriteSheets = new List<DynamicSpriteSheet>();
        }

        /// <summary>
        /// Loads every named sheet into the Level pool, replacing any sheets loaded before.
        /// </summary>
        public void Initialize(ResourceManager content)
        {
            ActiveSpriteSheets.Clear();
            foreach (string name in ActiveSpriteSheetNames)
                ActiveSpriteSheets.Add(content.Load<DynamicSpriteSheet>(ResourcePool.Level, name));
        }
    }
}
