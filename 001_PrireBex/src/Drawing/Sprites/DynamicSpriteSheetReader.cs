using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Drawing.Sprites
{
    /// <summary>
    /// Extends the built-in ContentReader class to create
    /// SpriteSheet objects at run-time from XNB files.
    /// </summary>
    public class DynamicSpriteSheetReader
        : ContentTypeReader<DynamicSpriteSheet>
    {
        /// <summary>
        /// Create a SpriteSheet from raw content data.
        /// </summary>
        /// <param name="input">The ContentReader instance
        /// associated with this content reader instance.</param>
        /// <param name="existingInstance">The preexising
        /// SpriteSheet object in which to put the data.  Currently
        /// this will always be null because SpriteSheet objects are
        /// immutable.</param>
        protected override DynamicSpriteSheet Read(ContentReader input,
            DynamicSpriteSheet existingInstance)
        {
            return new DynamicSpriteSheet(input);
        }
    }
}
