/*
 * Lays out display text for SpriteBatch drawing, wrapping words to a clip width and replacing
 * bracketed button tokens with glyphs from a second sprite font. Initialize must run first: it
 * fills the token table and stores both fonts, and until then every re-parse returns early.
 * Setting Text, ClipSize or ButtonScale re-parses the stored source string into two outputs:
 * wrapped text with blank spaces reserved where glyphs go, and a list of glyphs with pixel
 * offsets. Draw then renders the shadow, the text, and each glyph at its offset with the button
 * scale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Drawing
{
    /// <summary>
    /// Holds both the source text and its parsed form; Text returns the parsed form, with inserted
    /// line breaks and padding spaces, not the string that was assigned.
    /// </summary>
    public class TextObject
    {
        #region Member Variables

                /// <summary>
                ///   Denotes the color of the shadow text. Default color is black.
                /// </summary>
                public Color ShadowColor = Color.Black;

                /// <summary>
                /// When true, Draw renders the text a second time at ShadowOffset, before the main
                /// text.
                /// </summary>
                public bool DrawShadow = true;
                /// <summary>
                /// Added to the draw position for the shadow pass; the default moves it one pixel
                /// right and one pixel down.
                /// </summary>
                public Vector2 ShadowOffset = Vector2.One;

                /// <summary>
                /// Font for plain text; it also supplies the space width and line spacing that
                /// position the glyphs.
                /// </summary>
                private SpriteFont TextFont;

                // The text clip size, determines when newlines will be created when the text would be larger then the passed measurement
                private Vector2 m_clip_size = Vector2.Zero;

                /// <summary>
                ///   Maps a button type to it's corresponding spritefont glyph character
                /// </summary>
                private Dictionary<string, string> ButtonGlyphLookup = new Dictionary<string, string>();

                /// <summary>
                /// m_base_text is the string last assigned to Text and is what every re-parse
                /// reads; m_text is the laid-out result that gets drawn.
                /// </summary>
                private string m_base_text, m_text;
                /// <summary>
                /// Font whose characters are the button images; the token table maps each token to
                /// one of its characters.
                /// </summary>
                private SpriteFont ButtonGlyphFont;

                /// <summary>
                /// Multiplies both the glyph size measured for layout and the scale glyphs are
                /// drawn at, so the two stay in step.
                /// </summary>
                private float m_button_scale = 1.0f;

                /// <summary>
                /// Null until the first successful parse; each parse replaces it with a new list.
                /// </summary>
                private List<ButtonGlyph> ActiveGlyphs;

                #endregion

                #region Public Properties

                /// <summary>
                /// Draw origin used by the Draw overload that takes no position.
                /// </summary>
                public Vector2 Position { get; set; }

                /// <summary>
                /// A zero vector turns wrapping off; any other value wraps against its X component,
                /// and Y is never read.
                /// </summary>
                public Vector2 ClipSize
                {
                    get
                    {
                        return m_clip_size;
                    }
                    set
                    {
                        m_clip_size = value;
                        // Re-parses so the new width takes effect at once; before Initialize this
                        // does nothing.
                        ReadTextString(m_base_text);
                    }
                }

                /// <summary>
                /// Reading returns the laid-out text, so a value read back differs from the one
                /// assigned, for example by an added trailing space.
                /// </summary>
                public string Text
                {
                    get
                    {
                        return m_text;
                    }
                    set
                    {
                        // The source is kept separately so later changes to ClipSize or
                        // ButtonScale can lay it out again.
                        m_base_text = value;
                        ReadTextString(m_base_text);
                    }
                }

                public float ButtonScale
                {
                    get
                    {
                        return m_button_scale;
                    }
                    set
                    {
                        m_button_scale = value;
                        ReadTextString(m_base_text);
                    }
                }
                #endregion

                /// <summary>
                ///   Initializes this instance
                /// </summary>
                /// <param name="textFont">The spritefont to be used as the text base</param>
                /// <param name="buttonFont">The spritefont containing the button glyphs to be used</param>
                public void Initialize(SpriteFont textFont, SpriteFont buttonFont)
                {
                    // Rebuilt on every call, so a second Initialize resets the table; keys include
                    // the brackets because the parser looks up the whole bracketed token.
                    ButtonGlyphLookup = new Dictionary<string, string>();
                    ButtonGlyphLookup.Add("[LTHUMB]", " ");
                    ButtonGlyphLookup.Add("[RTHUMB]", "\"");
                    ButtonGlyphLookup.Add("[DPAD]", "!");
                    ButtonGlyphLookup.Add("[BACK]", "#");
                    ButtonGlyphLookup.Add("[GUIDE]", "$");
                    ButtonGlyphLookup.Add("[START]", "%");
                    ButtonGlyphLookup.Add("[X]", "&");
                    ButtonGlyphLookup.Add("[Y]", "(");
                    ButtonGlyphLookup.Add("[A]", "'");
                    ButtonGlyphLookup.Add("[B]", ")");
                    ButtonGlyphLookup.Add("[LB]", "-");
                    ButtonGlyphLookup.Add("[RB]", "*");
                    ButtonGlyphLookup.Add("[RT]", "+");
                    ButtonGlyphLookup.Add("[LT]", ",");

                    // Both fonts must be non-null, or ReadTextString keeps returning without
                    // laying anything out.
                    TextFont = textFont;
                    ButtonGlyphFont = buttonFont;

                    // Lays out any text assigned before Initialize, since those assignments could
                    // not be parsed then.
                    ReadTextString(m_base_text);
                }

                /// <summary>
                ///   Reads a text string and finds all textual indicators.
                /// </summary>
                /// <param name="text">The text to be parsed for indicators.</param>
                private void ReadTextString(string text)
                {
                    // Returning here leaves the previous m_text and ActiveGlyphs as they were.
                    if (TextFont == null || text == null || ButtonGlyphFont == null)
                        return;

                    StringBuilder sb = new StringBuilder();
                    List<ButtonGlyph> glyphs = new List<ButtonGlyph>();

                    // Splitting on single spaces yields an empty entry for each extra space, so "a
                    // b" gives "a", "" and "b", and the empty-entry branch keeps the double space.
                    string[] words = text.Split(new char[] { ' ' });

                    // width is the running X of the current line; height is the tallest piece
                    // measured so far in the whole text, not per line.
                    float width = 0, height = 0;
                    int numNewlines = 0;

                    bool clippingEnabled = ClipSize != Vector2.Zero;

                    // Width of one space, used both to separate words and to convert glyph widths
                    // into padding spaces.
                    Vector2 spaceSize = TextFont.MeasureString(" ");
                    Vector2 wordSize = Vector2.Zero;

                    // For each word, we will measure the length of the wordclipped
                    // substring, and check if it can be drawn inside the specified
                    // constraints. Guh, this might be time consuming...
                    foreach (string word in words)
                    {
                        // An empty entry stands for an extra space, so it adds one space with no
                        // wrap check.
                        if (word.Length == 0)
                        {
                            sb.Append(' ');
                            width += spaceSize.X;
                            continue;
                        }

                        // Words without '[' take the plain path; words with one are scanned
                        // character by character for tokens.
                        int glyphIndex = word.IndexOf('[');

                        // This word has no additional characters we need to parse.
                        if (glyphIndex < 0)
                        {
                            wordSize = TextFont.MeasureString(word);

                            if (wordSize.Y > height)
                                height = wordSize.Y;

                            if (clippingEnabled)
                            {
                                // Wraps before the word when it would reach or pass the clip
                                // width. With ClipSize.X 100, spaces 5 and words 40 wide, the
                                // first word ends at 45 and the second at 90. The third breaks
                                // because 90 + 40 = 130 >= 100, leaving width at 45 on the new
                                // line.
                                if (width + wordSize.X >= ClipSize.X)
                                {
                                    numNewlines++;
                                    sb.Append('\n');
                                    width = 0;
                                }
                            }

                            // Each word is followed by one space that counts toward the line
                            // width.
                            sb.Append(word);
                            sb.Append(' ');
                            width += wordSize.X + spaceSize.X;
                        }
                        else
                        {
                            #region Character Parsing

                            // parsingControlChars is true between a '[' and its closing ']';
                            // lastIndex marks the first character not yet emitted.
                            bool parsingControlChars = false;
                            int lastIndex = 0;
                            int controlCharStartIndex = 0;

                            for (int i = 0; i < word.Length; i++)
                            {
                                if (!parsingControlChars)
                                {
                                    if (word[i] == '[')
                                    {
                                        // Emits the plain text before the '[' as its own measured
                                        // piece, with the same wrap check as whole words.
                                        var length = i - lastIndex;

                                        if (length > 0)
                                        {
                                            string substr = word.Substring(lastIndex, length);

                                            wordSize = TextFont.MeasureString(substr);

                                            if (wordSize.Y > height)
                                                height = wordSize.Y;

                                            if (clippingEnabled)
                                            {
                                                if (width + wordSize.X >= ClipSize.X)
                                                {
                                                    numNewlines++;
                                                    sb.Append('\n');
                                                    width = 0;
                                                }
                                            }

                                            sb.Append(substr);
                                            width += wordSize.X;
                                        }

                                        // A further '[' met inside a token is not treated
                                        // specially, so the token runs from the first '[' to the
                                        // next ']'.
                                        parsingControlChars = true;
                                        controlCharStartIndex = i;
                                        lastIndex = i;
                                    }
                                }
                                else
                                {
                                    if (parsingControlChars)
                                    {
                                        if (word[i] == ']')
                                        {
                                            // Token length counts both brackets, so "[A]" has
                                            // length 3.
                                            int length = i + 1 - controlCharStartIndex;

                                            // Tokens with something between the brackets are
                                            // looked up; "[]" has length 2 and goes to the else
                                            // branch as plain text.
                                            if (length > 2)
                                            {
                                                string substr = word.Substring(controlCharStartIndex, length);

                                                // [NL] forces a line break and adds no text.
                                                if (substr == "[NL]")
                                                {
                                                    numNewlines++;
                                                    sb.Append('\n');
                                                    width = 0;
                                                }
                                                else
                                                {
                                                    // Tokens missing from the lookup table yield null
                                                    // and are dropped from the output, leaving no text
                                                    // or space behind.
                                                    ButtonGlyph buttonGlyph = CreateGlyph(substr);
                                                    if (buttonGlyph != null)
                                                    {
                                                        if (clippingEnabled)
                                                        {
                                                            // Glyphs wrap only when they would pass the clip
                                                            // width, whereas text also wraps on exactly reaching
                                                            // it.
                                                            if (width + buttonGlyph.Size.X > ClipSize.X)
                                                            {
                                                                numNewlines++;
                                                                sb.Append('\n');
                                                                width = 0;
                                                            }
                                                        }

                                                        // Centres the glyph vertically on the text. A glyph
                                                        // 40 high next to text 30 high gives yOffset 5,
                                                        // raising the glyph by 5 pixels. Before any text is
                                                        // measured, the font's line spacing stands in for
                                                        // text height.
                                                        float yOffset = (buttonGlyph.Size.Y - (height == 0 ? TextFont.LineSpacing : height)) * 0.5f;

                                                        // X is the line position before padding; Y is the
                                                        // line's top, the break count times the line
                                                        // spacing.
                                                        buttonGlyph.Offset = new Vector2(width, (numNewlines * TextFont.LineSpacing) - yOffset);

                                                        // Reserves room in the text with spaces: a glyph 32
                                                        // wide with spaces 10 wide rounds 3.2 to 3 spaces
                                                        // and advances width by 30. The advance follows the
                                                        // rounded count, not the exact glyph width.
                                                        int numSpaces = (int)Math.Round((buttonGlyph.Size.X / spaceSize.X));
                                                        for (int j = 0; j < numSpaces; j++)
                                                            sb.Append(' ');

                                                        width += (numSpaces * spaceSize.X);

                                                        glyphs.Add(buttonGlyph);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Empty brackets are measured and emitted like plain
                                                // text, with the wrap check.
                                                string substr = word.Substring(controlCharStartIndex, length);

                                                wordSize = TextFont.MeasureString(substr);

                                                if (wordSize.Y > height)
                                                    height = wordSize.Y;

                                                if (clippingEnabled)
                                                {
                                                    if (width + wordSize.X >= ClipSize.X)
                                                    {
                                                        numNewlines++;
                                                        sb.Append('\n');
                                                        width = 0;
                                                    }
                                                }

                                                sb.Append(substr);
                                                width += wordSize.X;
                                            }

                                            // Resumes plain scanning after the ']'.
                                            parsingControlChars = false;
                                            lastIndex = i + 1;
                                        }
                                    }
                                }
                            }

                            // Add end of string, if any chars were left unadded
                            var remainder = word.Length - lastIndex;
                            // Emits whatever follows the last token. That includes an unclosed '['
                            // and the text after it, since lastIndex was left at that '['; "ab[cd"
                            // emits "ab" and then "[cd".
                            if (remainder > 0)
                            {
                                string substr = word.Substring(lastIndex, remainder);
                                wordSize = TextFont.MeasureString(substr);

                                if (wordSize.Y > height)
                                    height = wordSize.Y;

                                if (clippingEnabled)
                                {
                                    if (width + wordSize.X >= ClipSize.X)
                                    {
                                        numNewlines++;
                                        sb.Append('\n');
                                        width = 0;
                                    }
                                }

                                sb.Append(substr);
                                width += wordSize.X;
                            }

                            // Every word, with tokens or without, ends with a space, so the
                            // laid-out text carries a trailing space.
                            sb.Append(' ');
                            width += spaceSize.X;

                            #endregion

                        }
                    }

                    // Both outputs are assigned only after the whole source has been laid out.
                    ActiveGlyphs = glyphs;
                    m_text = sb.ToString();
                }

                /// <summary>
                /// Creates a glyph object according to the specified button layout
                /// </summary>
                /// <param name="glyphString">The layout string to be used.</param>
                /// <returns>A glyph object, containing the corresponding spritefont glyph character and size of the 'character'</returns>
                private ButtonGlyph CreateGlyph(string glyphString)
                {
                    ButtonGlyph glyph = null;

                    // Unknown tokens return null, which the caller skips.
                    if (ButtonGlyphLookup.ContainsKey(glyphString))
                    {
                        glyph = new ButtonGlyph();
                        glyph.GlyphString = ButtonGlyphLookup[glyphString];
                        // Scaled by the button scale so layout widths match the scale used when
                        // drawing.
                        glyph.Size = ButtonGlyphFont.MeasureString(glyph.GlyphString) * m_button_scale;
                    }

                    return glyph;
                }

                public void Draw(SpriteBatch sb, Color c)
                {
                    Draw(sb, c, Position);
                }

                public void Draw(SpriteBatch sb, Color c, Vector2 position)
                {
                    // Draw the shadow
                    if (DrawShadow)
                    {
                        // An opaque colour uses ShadowColor unchanged; otherwise the shadow takes
                        // c's alpha, so it fades with the text.
                        sb.DrawString(TextFont, m_text, position + ShadowOffset, c.A == 255 ? ShadowColor : new Color(ShadowColor.R, ShadowColor.G, ShadowColor.B, c.A));
                    }

                    // Draw the text
                    sb.DrawString(TextFont, m_text, position, c);

                    // Draw the glyphs
                    if (ActiveGlyphs != null && ActiveGlyphs.Count > 0)
                    {
                        // Glyphs are tinted white to keep the font's own colours, taking c's alpha
                        // when it is not opaque.
                        Color glyphColor = c.A == 255 ? Color.White : new Color((byte)255, (byte)255, (byte)255, c.A);

                        for (int i = 0; i < ActiveGlyphs.Count; i++)
                        {
                            // Each glyph is offset from the same origin as the text and drawn with
                            // the button scale, so it lands in the padding spaces reserved for it
                            // during layout.
                            sb.DrawString(ButtonGlyphFont,
                                          ActiveGlyphs[i].GlyphString,
                                          position + ActiveGlyphs[i].Offset,
                                          glyphColor,
                                          0.0f,
                                          Vector2.Zero,
                                          m_button_scale,
                                          SpriteEffects.None,
                                          1.0f);
                        }
                    }
                }
    }
}
