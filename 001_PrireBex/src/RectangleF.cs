/*
 * A float-precision axis-aligned rectangle kept as a mutable reference type with public X, Y,
 * Width and Height fields. Right and Bottom are derived from those fields, and writing either one
 * resizes the rectangle rather than moving it. Hit tests, containment and equality only read the
 * four fields. The combine, rotate, inflate and deflate methods rewrite them in place, while Scale
 * returns a new instance. Several methods take the integer XNA Rectangle as well, and Round
 * converts back to one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PrireBex
{
    /// <summary>
    /// Because this is a class, a null reference is possible, which is why Intersect(RectangleF)
    /// and Equals(RectangleF) test for it.
    /// </summary>
    public class RectangleF : IEquatable<RectangleF>
    {
        #region RectangleF Fields

        /// <summary>
        /// Specifies the x-coordinate of the upper-left corner of this <see cref="RectangleF"/>.
        /// </summary>
        public float X;

        /// <summary>
        /// Specifies the y-coordinate of the upper-left corner of this <see cref="RectangleF"/>.
        /// </summary>
        public float Y;

        /// <summary>
        /// Specifies the width of this <see cref="RectangleF"/>.
        /// </summary>
        public float Width;

        /// <summary>
        /// Specifies the height of this <see cref="RectangleF"/>.
        /// </summary>
        public float Height;

        #endregion

        #region RectangleF Properties

        /// <summary>
        /// Returns the x-coordinate of the upper-left corner of this <see cref="RectangleF"/>.
        /// </summary>
        /// <value>The x-coordinate of the upper-left corner of this <see cref="RectangleF"/>.</value>
        public float Left
        {
            get { return X; }
        }

        /// <summary>
        /// Returns the y-coordinate of the upper-left corner of this <see cref="RectangleF"/>.
        /// </summary>
        /// <value>The y-coordinate of the upper-left corner of this <see cref="RectangleF"/>.</value>
        public float Top
        {
            get { return Y; }
        }

        /// <summary>
        /// Returns the x-coordinate of the lower-right corner of this <see cref="RectangleF"/>.
        /// </summary>
        /// <value>The x-coordinate of the lower-right corner of this <see cref="RectangleF"/>.</value>
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public float Right
        {
            get { return X + Width; }
            // X stays fixed and Width is adjusted: with X = 2, setting Right to 10 gives Width 8,
            // and a value left of X gives a negative Width.
            set { Width = value - X; }
        }

        /// <summary>
        /// Returns the y-coordinate of the lower-right corner of this <see cref="RectangleF"/>.
        /// </summary>
        /// <value>The y-coordinate of the lower-right corner of this <see cref="RectangleF"/>.</value>
        [Microsoft.Xna.Framework.Content.ContentSerializerIgnore]
        public float Bottom
        {
            get { return Y + Height; }
            // The same rule applies vertically: Y stays and Height becomes the value minus Y.
            set { Height = value - Y; }
        }

        #endregion

        #region RectangleF Public Methods

        public override string ToString()
        {
            return string.Format("RectangleF [ X = {0}, Y = {1}, WIDTH = {2}, HEIGHT = {3} ]", X, Y, Width, Height);
        }

        #endregion

        #region RectangleF Constructors

        public RectangleF() { }

        /// <summary>
        /// Creates a bounding box from a list of points
        /// </summary>
        /// <param name="points"></param>
        public RectangleF(List<Vector2> points)
        {
            // The bounds are seeded with opposite extremes so the first point sets both min and
            // max. Example: points (1,5) and (4,2) give X 1, Y 2, Width 3, Height 3. With an empty
            // list, X and Y stay float.MaxValue and Width and Height become float.MinValue minus
            // float.MaxValue, which overflows to negative infinity. A null list throws when
            // foreach starts.
            float minx = float.MaxValue;
            float miny = float.MaxValue;
            float maxx = float.MinValue;
            float maxy = float.MinValue;

            foreach (var p in points)
            {
                minx = Math.Min(p.X, minx);
                miny = Math.Min(p.Y, miny);
                maxx = Math.Max(p.X, maxx);
                maxy = Math.Max(p.Y, maxy);
            }

            X = minx;
            Y = miny;
            Width = maxx - minx;
            Height = maxy - miny;
        }

        /// <summary>
        /// Creates a new instance of <c>RectangleF</c> class with the specified
        /// position and size, both given as a <see cref="Vector2"/>.
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="size"></param>
        public RectangleF(Vector2 loc, Vector2 size)
        {
            X = loc.X;
            Y = loc.Y;
            Width = size.X;
            Height = size.Y;
        }

        /// <summary>
        /// Creates a new instance of <c>RectangleF</c> class with the specified
        /// x-coordinate, y-coordinate, width and height, where x,y are <see cref="float"/>s
        /// representing the coordinates.
        /// </summary>
        /// <param name="x">The x-coordinate of the bounding box.</param>
        /// <param name="y">The y-coordinate of the bounding box.</param>
        /// <param name="width">The width of the rectangle.</param>
        /// <param name="height">The height of the rectangle.</param>
        public RectangleF(float x, float y, float width, float height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        #endregion

        #region Intersection methods

        /// <summary>
        /// Does an intersection test between 2 rectangles.
        /// Returns true if the two rectangles intersect, false otherwise.
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public bool Intersect(Rectangle r)
        {
            // Edges are compared with strict inequalities, so rectangles that only touch count as
            // intersecting: Right 10 against r.Left 10 returns true.
            return !((r.Left > Right) ||
                     (r.Right < Left) ||
                     (r.Top > Bottom) ||
                     (r.Bottom < Top));
        }

        public bool Intersect(RectangleF r)
        {
            // A null argument reports no intersection instead of throwing.
            if (r == null)
                return false;

            return !((r.Left > Right) ||
                     (r.Right < Left) ||
                     (r.Top > Bottom) ||
                     (r.Bottom < Top));
        }

        public bool IsContained(Rectangle r)
        {
            // This is the reverse of Contains(Rectangle): it is true when this rectangle lies
            // inside r, and shared edges are allowed.
            return !((Left < r.Left)   ||
                     (Top < r.Top)     ||
                     (Bottom > r.Bottom) ||
                     (Right > r.Right));
        }

        #endregion

        #region Containment methods

        public bool Contains(Point p)
        {
            // All four edges are inclusive, so a point exactly on Right or Bottom is inside: for
            // (0,0,10,10), the point (10,10) returns true.
            return p.X >= Left && p.Y >= Top && p.X <= Right && p.Y <= Bottom;
        }

        public bool Contains(Vector2 p)
        {
            return p.X >= Left && p.Y >= Top && p.X <= Right && p.Y <= Bottom;
        }

        public bool Contains(Rectangle r)
        {
            return r.Left >= Left && r.Top >= Top && r.Bottom <= Bottom && r.Right <= Right;
        }

        public bool Contains(RectangleF r)
        {
            return r.Left >= Left && r.Top >= Top && r.Bottom <= Bottom && r.Right <= Right;
        }

        #endregion

        #region Combine Functions

        /// <summary>
        /// Grows this instance in place instead of returning a new rectangle.
        /// </summary>
        public void CombineWith(Rectangle rect)
        {
            // Right and Bottom are read before X and Y move, as they follow X and Y.
            float right = Math.Max(Right, rect.Right), bottom = Math.Max(Bottom, rect.Bottom);
            X = Math.Min(X, rect.X);
            Y = Math.Min(Y, rect.Y);
            
            Right = right;
            Bottom = bottom;
        }

        public void CombineWith(RectangleF rect)
        {
            // Right and Bottom are read before X and Y move, as they follow X and Y.
            float right = Math.Max(Right, rect.Right), bottom = Math.Max(Bottom, rect.Bottom);
            X = Math.Min(X, rect.X);
            Y = Math.Min(Y, rect.Y);

            Right = right;
            Bottom = bottom;
        }

        #endregion

        #region Scale Methods

        /// <summary>
        /// Returns a scaled version of the original rectangle.
        /// </summary>
        public RectangleF Scale(Vector2 scale)
        {
            // Position is multiplied as well as size, so the rectangle scales about the coordinate
            // origin and not about its own corner: (2,3,4,5) scaled by (2,2) becomes (4,6,8,10).
            return new RectangleF(X * scale.X,
                                  Y * scale.Y,
                                  Width * scale.X,
                                  Height * scale.Y);
        }

        /// <summary>
        /// Returns a scaled version of the original rectangle.
        /// </summary>
        public RectangleF Scale(float scaleX, float scaleY)
        {
            return new RectangleF(X * scaleX,
                                  Y * scaleY,
                                  Width * scaleX,
                                  Height * scaleY);
        }

        #endregion

        #region Rotation methods

        /// <summary>
        /// Replaces this rectangle with the axis-aligned bounding box of itself rotated by rads
        /// radians about its own center. Repeated calls compound, because each one starts from the
        /// previous box and not from the unrotated rectangle.
        /// </summary>
        public void TransformToRotation(float rads)
        {
            // find the center of the rect
            Vector2 origin;
            origin.X = X + Width / 2;
            origin.Y = Y + Height / 2;

            // translate the ul corner to the center and then rotate and translate back
            Vector2 ul = new Vector2(X - origin.X, Y - origin.Y);
            
            // ur corner to center and rotate
            Vector2 ur = new Vector2(Right - origin.X, ul.Y);
           
            // Together ul, ur, lr and ll hold the four corners relative to the center: for width w
            // and height h they are (−w/2,−h/2), (w/2,−h/2), (w/2,h/2) and (−w/2,h/2).
            Vector2 lr = new Vector2(ur.X, Bottom - origin.Y);

            Vector2 ll = new Vector2(ul.X, lr.Y);

            double cos = Math.Cos(rads);
            double sin = Math.Sin(rads);

            // Each corner is rotated about the center with x' = x·cos − y·sin and y' = y·cos +
            // x·sin.
            ul = new Vector2((float)((cos * ul.X) - (sin * ul.Y)), (float)(cos * ul.Y + sin * ul.X));
            ur = new Vector2((float)((cos * ur.X) - (sin * ur.Y)), (float)(cos * ur.Y + sin * ur.X));
            lr = new Vector2((float)((cos * lr.X) - (sin * lr.Y)), (float)(cos * lr.Y + sin * lr.X));
            ll = new Vector2((float)((cos * ll.X) - (sin * ll.Y)), (float)(cos * ll.Y + sin * ll.X));

            // find the bounding box
            float leftMost = Math.Min(ul.X, Math.Min(ur.X, Math.Min(lr.X, ll.X)));
            float rightMost = Math.Max(ul.X, Math.Max(ur.X, Math.Max(lr.X, ll.X)));

            float topMost = Math.Min(ul.Y, Math.Min(ur.Y, Math.Min(lr.Y, ll.Y)));
            float bottomMost = Math.Max(ul.Y, Math.Max(ur.Y, Math.Max(lr.Y, ll.Y)));

            // set the current bounding box
            X = leftMost + origin.X;
            // Adding the center back returns to world coordinates. Example: (0,0,4,2) rotated by
            // π/2 has center (2,1), and its corners map to (1,−2), (1,2), (−1,2) and (−1,−2), so
            // the box becomes X 1, Y −1, Width 2, Height 4.
            Y = topMost + origin.Y;
            Width = rightMost - leftMost;
            Height = bottomMost - topMost;
        }

        #endregion

        #region Inflate Functions

        public void Inflate(float amount)
        {
            Inflate(amount, amount);
        }

        public void Inflate(Vector2 amount)
        {
            Inflate(amount.X, amount.Y);
        }

        /// <summary>
        /// Adds xAmount to the total width and yAmount to the total height while keeping the center
        /// fixed, with half of each amount on each side: (0,0,10,10) inflated by 4 becomes
        /// (−2,−2,14,14). Negative amounts shrink the rectangle.
        /// </summary>
        public void Inflate(float xAmount, float yAmount)
        {
            X -= xAmount * .5f;
            Y -= yAmount * .5f;
            Width += xAmount;
            Height += yAmount;
        }

        #endregion

        #region Deflate Functions

        public void Deflate(float amount)
        {
            Deflate(amount, amount);
        }

        public void Deflate(Vector2 amount)
        {
            Deflate(amount.X, amount.Y);
        }

        /// <summary>
        /// This is the exact inverse of Inflate: (−2,−2,14,14) deflated by 4 returns to
        /// (0,0,10,10). Amounts larger than the size leave a negative Width or Height.
        /// </summary>
        public void Deflate(float xAmount, float yAmount)
        {
            X += xAmount * .5f;
            Y += yAmount * .5f;
            Width -= xAmount;
            Height -= yAmount;
        }

        #endregion

        #region Equality Members

        public bool Equals(RectangleF other)
        {
            if (other == null)
                return false;

            // Uses exact float equality on all four fields with no tolerance, so values that
            // differ only by rounding compare unequal.
            return (X == other.X && Y == other.Y && Height == other.Height && Width == other.Width);
        }

        public override bool Equals(object obj)
        {
            // Any argument that is not a RectangleF, null included, is unequal.
            if (!(obj is RectangleF))
            {
                return false;
            }

            return Equals((RectangleF)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Width, Height);
        }

        #endregion

        #region Rounding Methods

        public Rectangle Round()
        {
            // Position is floored and size is ceiled independently before the int cast: X 0.5 with
            // Width 1.2 gives X 0 and Width 2.
            return new Rectangle((int)Math.Floor(X),
                                 (int)Math.Floor(Y),
                                 (int)Math.Ceiling(Width),
                                 (int)Math.Ceiling(Height));
        }

        #endregion
    }
}
