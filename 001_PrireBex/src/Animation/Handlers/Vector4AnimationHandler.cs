/*
 * Interpolates a Vector4 between two stored endpoints and pushes the result into an IAnimatable by
 * field name. Initialize must run first, because Update with a null target throws
 * NullReferenceException.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing.Sprites;

namespace PrireBex.Animation.Handlers
{
    public class Vector4AnimationHandler
    {
        IAnimatable AnimatedObject;
        string AnimatedObjectField;
        Vector4 CurrentValue;
        Vector4 StartValue;
        Vector4 EndValue;

        public void Initialize(IAnimatable obj, string field, Vector4 start, Vector4 end)
        {
            AnimatedObject = obj;
            AnimatedObjectField = field;
            StartValue = start;
            EndValue = end;
        }

        /// <summary>
        /// Each component uses MathHelper.Lerp, which does not clamp. For example, start (0,0,0,0)
        /// and end (10,20,30,40) at 0.5 give (5,10,15,20), while 1.5 overshoots the end.
        /// </summary>
        public void Update(float lerpPosition)
        {
            CurrentValue.X = MathHelper.Lerp(StartValue.X, EndValue.X, lerpPosition);
            CurrentValue.Y = MathHelper.Lerp(StartValue.Y, EndValue.Y, lerpPosition);
            CurrentValue.Z = MathHelper.Lerp(StartValue.Z, EndValue.Z, lerpPosition);
            CurrentValue.W = MathHelper.Lerp(StartValue.W, EndValue.W, lerpPosition);

            AnimatedObject.Animate(AnimatedObjectField, CurrentValue);
        }
    }
}
