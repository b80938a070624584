/*
 * Content pipeline reader that rebuilds a LevelLayout from compiled content by reading its list of
 * layout blocks into a new or existing instance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Game.Level.Layout
{
    public class LevelLayoutReader : ContentTypeReader<LevelLayout>
    {
        protected override LevelLayout Read(ContentReader input, LevelLayout existingInstance)
        {
            if (existingInstance == null) existingInstance = new LevelLayout();
            existingInstance.LayoutBlocks = input.ReadObject<List<LevelLayoutBlock>>();
            return existingInstance;
        }
    }
}
