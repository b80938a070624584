/*
 * Describes the area particles are born in and picks a random birth point inside it. A shape is a
 * type, a size, an offset and, for polygons, a list of stored points. The Create methods set these
 * in code, and the nested Reader fills them from compiled content. GetNewEmissionPoint builds a
 * local offset for the current type, adds Offset, rotates the result and finally moves it to the
 * given world position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Effects.Particles
{
    public class EmitterShape
    {
        public enum EmitterShapeType { Point = 0, Ellipse, EllipseOutline, Rectangle, Polygon }

        private EmitterShapeType _type;
        private Vector2 _size;
        private Vector2 _offset;

        [ContentSerializerIgnore]
        public ParticleEmitter ParentEmitter { get; set; }
        public EmitterShapeType Type { get { return _type; } set { _type = value; } }
        public Vector2 Size { get { return _size; } set { _size = value; } }
        public Vector2 Offset { get { return _offset; } set { _offset = value; } }
        /// <summary>
        /// Candidate points used only by the Polygon type. The list starts empty, and the Reader
        /// replaces it with the stored list.
        /// </summary>
        public List<Vector2> PossibleOffsets = new List<Vector2>();

        public EmitterShape()
        {
            this.Type = EmitterShapeType.Point;
        }

        #region *** Creating Shapes ***
        public void CreateEllipse(Vector2 offset, float radius)
        {
            CreateEllipse(offset, radius, radius);
        }

        /// <summary>
        /// For both ellipse types Size holds the two radii, whereas the Rectangle type reads it as
        /// full width and height.
        /// </summary>
        public void CreateEllipse(Vector2 offset, float radiusX, float radiusY)
        {
            this.Type = EmitterShapeType.Ellipse;
            this.Offset = offset;
            this.Size = new Vector2(radiusX, radiusY);
        }

        public void CreateEllipseOutline(Vector2 offset, float radius)
        {
            CreateEllipseOutline(offset, radius, radius);
        }

        public void CreateEllipseOutline(Vector2 offset, float radiusX, float radiusY)
        {
            this.Type = EmitterShapeType.EllipseOutline;
            this.Offset = offset;
            this.Size = new Vector2(radiusX, radiusY);
        }
        #endregion

        #region *** Position Methods ***
        public Vector2 GetNewEmissionPoint(Vector2 position, float rotationOffset)
        {
            Vector2 randomOffset = Vector2.Zero;

            // Point has no case, so its local offset stays zero before Offset, rotation and
            // position are applied.
            switch (Type)
            {
                case EmitterShapeType.Rectangle:
                    // The rectangle is centred on the origin, so Size (20, 10) gives X in -10 to
                    // 10 and Y in -5 to 5.
                    float halfWidth = Size.X * 0.5f;
                    float halfHeight = Size.Y * 0.5f;

                    randomOffset.X = DreamRandom.Float(-halfWidth, halfWidth);
                    randomOffset.Y = DreamRandom.Float(-halfHeight, halfHeight);
                    break;

                case EmitterShapeType.Ellipse:
                    // Each axis gets its own random radius up to its Size. The point therefore
                    // stays inside the ellipse, since (x/Size.X) squared plus (y/Size.Y) squared
                    // is at most cos squared plus sin squared, which is 1.
                    Vector2 randNums = new Vector2(DreamRandom.Float(0, Size.X), DreamRandom.Float(0, Size.Y));
                    float angle = DreamRandom.AngleInRadians();

                    randomOffset.X = randNums.X * (float)Math.Cos(angle);
                    randomOffset.Y = randNums.Y * (float)Math.Sin(angle);
                    break;

                case EmitterShapeType.EllipseOutline:
                    float angle2 = DreamRandom.AngleInRadians();

                    // Full radii put every point exactly on the ellipse's edge.
                    randomOffset.X = Size.X * (float)Math.Cos(angle2);
                    randomOffset.Y = Size.Y * (float)Math.Sin(angle2);
                    break;

                case EmitterShapeType.Polygon:
                    // With no stored offsets the polygon behaves like a point.
                    if (PossibleOffsets.Count > 0)
                    {
                        int i = DreamRandom.Integer(0, PossibleOffsets.Count);
                        randomOffset.X = PossibleOffsets[i].X;
                        randomOffset.Y = PossibleOffsets[i].Y;
                    }
                    break;
            }

            // Offset is added before rotation, so it turns with rotationOffset instead of staying
            // fixed in world space.
            if (Offset != Vector2.Zero)
            {
                randomOffset.X += Offset.X;
                randomOffset.Y += Offset.Y;
            }

            if (rotationOffset != 0)
            {
                DreamMath.RotateVector(ref randomOffset, rotationOffset);
            }

            randomOffset.X += position.X;
            randomOffset.Y += position.Y;

            return randomOffset;
        }
        #endregion

        /// <summary>
        /// Reads type, size, offset and the offset list in the order the content writer stored
        /// them. ParentEmitter is not read; it is set when the shape is assigned to
        /// ParticleEmitter.Shape.
        /// </summary>
        public class Reader : ContentTypeReader<EmitterShape>
        {
            protected override EmitterShape Read(ContentReader input, EmitterShape existingInstance)
            {
                if (existingInstance == null)
                    existingInstance = new EmitterShape();

                existingInstance.Type = input.ReadObject<EmitterShapeType>();
                existingInstance.Size = input.ReadVector2();
                existingInstance.Offset = input.ReadVector2();
                existingInstance.PossibleOffsets = input.ReadObject<List<Vector2>>();

                return existingInstance;
            }
        }
    }
}
