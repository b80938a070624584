/*
 * Moves a point through 2D space over one shared position axis by keeping two separate XNA Curves,
 * one per component, and always adding keys to both so their key positions stay aligned.
 */
namespace PrireBex.Animation {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    public class Curve2D {

        private Curve X = new Curve();
        private Curve Y = new Curve();

        public void AddKey(float position, float x, float y) {
            this.X.Keys.Add(new CurveKey(position, x));
            this.Y.Keys.Add(new CurveKey(position, y));
        }

        public void AddKey(float position, Vector2 value) {
            this.AddKey(position, value.X, value.Y);
        }

        /// <summary>
        /// Tangents are computed only for keys present at the time of the call, so this belongs
        /// after the last AddKey.
        /// </summary>
        public void ComputeTangents(CurveTangent type) {
            this.X.ComputeTangents(type);
            this.Y.ComputeTangents(type);
        }

        /// <summary>
        /// Each axis is looked up on its own curve at the same position, and the results are paired
        /// into one vector.
        /// </summary>
        public Vector2 Evaluate(float position) {
            return new Vector2(this.X.Evaluate(position), this.Y.Evaluate(position));
        }

        public void Clear() {
            this.X.Keys.Clear();
            this.Y.Keys.Clear();
        }
    }
}
