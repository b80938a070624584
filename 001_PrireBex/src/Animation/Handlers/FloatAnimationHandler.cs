/*
 * Blends a single number between a start value and an end value and sends the result to an
 * animated object under a field name. Initialize stores the object, the field name and both
 * endpoints. Each Update then computes the value for the given position and hands it to Animate.
 */
using System.Linq;

using Microsoft.Xna.Framework;

namespace PrireBex.Animation.Handlers
{
    /// <summary>
    /// Provides functionality definition for resolving a valid float animation
    /// </summary>
    public class FloatAnimationHandler
    {
        #region Data
        /// <summary>
        /// animated object interface
        /// </summary>
        private IAnimatable AnimatedObject;
        /// <summary>
        /// field define for float value
        /// </summary>
        private string AnimatedObjectField;
        /// <summary>
        /// all defined fields for float animation
        /// </summary>
        float CurrentValue, StartValue, EndValue;
        #endregion
        /// <summary>
        /// initializes the float handler with the necessary data field membera
        /// needed to validate updates
        /// </summary>
        /// <param name="obj">the animated object in play</param>
        /// <param name="field">the string representation of the field for updating</param>
        /// <param name="start">start value</param>
        /// <param name="end">end value</param>
        public void Initialize(IAnimatable obj, string field, float start, float end)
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
            // There is no clamping here. For example, start 2 and end 6 give 4 at 0.5 and 8 at
            // 1.5.
            CurrentValue = MathHelper.Lerp(StartValue, EndValue, lerpPosition);
            //commit to the animatible interface
            AnimatedObject.Animate(AnimatedObjectField, CurrentValue);
        }
    }
}
