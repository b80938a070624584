/*
 * Blends a 2D point between a start value and an end value and pushes the result to an animated
 * object under a field name. Initialize must run before Update, because Update uses the stored
 * object and endpoints. Each Update blends X and Y separately from the given position and hands
 * the point to Animate.
 */
using System.Linq;

using Microsoft.Xna.Framework;

namespace PrireBex.Animation.Handlers
{
    /// <summary>
    /// Provides functionality definition for resolving a valid vec2 animation
    /// </summary>
    public class Vector2AnimationHandler
    {
        #region Data
        /// <summary>
        /// animated object interface
        /// </summary>
        private IAnimatable AnimatedObject;
        /// <summary>
        /// field define for Vector2 value
        /// </summary>
        private string AnimatedObjectField;
        /// <summary>
        /// all defined fields for vector2 animation
        /// </summary>
        Vector2 CurrentValue, StartValue, EndValue;
        #endregion
        /// <summary>
        /// initializes the vector handler with the necessary data field membera
        /// needed to validate updates
        /// </summary>
        /// <param name="obj">the animated object in play</param>
        /// <param name="field">the string representation of the field for updating</param>
        /// <param name="start">start position</param>
        /// <param name="end">end position</param>
        public void Initialize(IAnimatable obj, string field, Vector2 start, Vector2 end)
        {
            AnimatedObject = obj;
            AnimatedObjectField = field;
            StartValue = start;
            EndValue = end;
        }
        /// <summary>
        /// update lerped position againmst defined motion path
        /// </summary>
        /// <param name="lerpPosition">distance from destination point clamped in [0,1]</param>
        public void Update(float lerpPosition)
        {
            // MathHelper.Lerp does not clamp its input. For example, start (0,0) and end (10,20)
            // at 0.5 give (5,10), and values outside 0 to 1 go past the endpoints.
            CurrentValue.X = MathHelper.Lerp(StartValue.X, EndValue.X, lerpPosition);
            CurrentValue.Y = MathHelper.Lerp(StartValue.Y, EndValue.Y, lerpPosition);
            //commit to the animatible interface
            AnimatedObject.Animate(AnimatedObjectField, CurrentValue);
        }
    }
}
