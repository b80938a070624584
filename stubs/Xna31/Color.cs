/*
 * Stands in for XNA 3.1's Color.TransparentWhite and Color.TransparentBlack (removed in XNA 4.0
 * and MonoGame): white and black with zero alpha, not premultiplied.
 */
namespace Microsoft.Xna.Framework
{
    public static class Xna31ColorExtensions
    {
        extension(Color)
        {
            public static Color TransparentWhite
            {
                get { return new Color((byte)255, (byte)255, (byte)255, (byte)0); }
            }

            public static Color TransparentBlack
            {
                get { return new Color((byte)0, (byte)0, (byte)0, (byte)0); }
            }
        }
    }
}
