using System.Linq;
using Microsoft.Xna.Framework;

namespace PrireBex.Drawing
{
    /// <summary>
    /// Defines a button glyph used for rendering a text with button graphics
    /// </summary>
    public class ButtonGlyph
    {
        /// <summary>
        /// Gets or sets a value determining the size of the glyph
        /// </summary>
        public Vector2 Size;

        /// <summary>
        /// Gets or sets a value determining the offset position from the starting textual position
        /// </summary>
        public Vector2 Offset;

        /// <summary>
        /// Gets or sets the button glyph string character. This is to be used with XNA SpriteBatch.DrawString
        /// </summary>
        public string GlyphString;

        public ButtonGlyph()
        {

        }
    }
}
