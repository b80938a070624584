/*
 * Content pipeline reader that fills a Level, creating one when none is passed in, from three
 * objects read in sequence.
 */
using PrireBex.Game.Level.Collision;
using PrireBex.Game.Level.Layout;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Game.Level
{
    public class LevelReader : ContentTypeReader<Level>
    {
        protected override Level Read(ContentReader input, Level existingInstance)
        {
            if (existingInstance == null) existingInstance = new Level();

            // Resources, layout and collision are read in this fixed order, which has to match the
            // order in which they were written.
            existingInstance.Resources = input.ReadObject<LevelResources>();
            existingInstance.Layout = input.ReadObject<LevelLayout>();
            existingInstance.Collision = input.ReadObject<LevelCollision>();

            return existingInstance;
        }
    }
}
