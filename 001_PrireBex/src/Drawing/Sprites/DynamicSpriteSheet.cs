using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Drawing.Sprites
{
    public class DynamicSpriteSheet
    {
        private Texture2D SpriteSheetTexture;
        private Rectangle[] SpriteRectangles;

        private Dictionary<string, int> SpriteNameLookup;

        public int Length { get { return SpriteRectangles.Length; } }

        /// <summary>
        /// Constructor invoked by DynamicSpriteSheetReader.
        /// </summary>
        internal DynamicSpriteSheet(ContentReader input)
        {
            //Read in the texture object.
            SpriteSheetTexture = input.ReadObject<Texture2D>();

            //Read in the source rectangles.
            SpriteRectangles = input.ReadObject<Rectangle[]>();

            //Read in the name to index lookup.
            SpriteNameLookup = input.ReadObject<Dictionary<string, int>>();
        }

        /// <summary>
        /// The 2D texture object shared by all 
        /// sprites in this SpriteSheet.
        /// </summary>
        public Texture2D Texture
        {
            get { return SpriteSheetTexture; }
        }

        /// <summary>
        /// Returns the source rectangle for the sprite
        /// in this SpriteSheet with the specified name.
        /// </summary>
        public Rectangle SourceRectangle(string spriteName)
        {
            int spriteIndex = GetIndex(spriteName);
            return SpriteRectangles[spriteIndex];
        }

        public string GetNameFromIndex(int index)
        {
            foreach (string key in SpriteNameLookup.Keys)
            {
                if (SpriteNameLookup[key] == index)
                {
                    return key;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the source rectangle for the sprite
        /// in this SpriteSheet with the specified index.
        /// </summary>
        public Rectangle SourceRectangle(int spriteIndex)
        {
            if (spriteIndex < 0 || spriteIndex >= SpriteRectangles.Length)
                throw new ArgumentOutOfRangeException("spriteIndex");
            return SpriteRectangles[spriteIndex];
        }

        /// <summary>
        /// Gets the zero-based index of the sprite with the
        /// specified name in this SpriteSheet.
        /// </summary>
        public int GetIndex(string spriteName)
        {
            int spriteIndex;
            if (!SpriteNameLookup.TryGetValue(spriteName, out spriteIndex))
            {
                string msg = "SpriteSheet does not contain " +
                    "a sprite named '{0}'.";
                throw new KeyNotFoundException(
                    String.Format(msg, spriteName));
            }
            return spriteIndex;
        }
    }
}
