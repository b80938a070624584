using Microsoft.Xna.Framework;

namespace PrireBex.Animation.Handlers
{
    public class Vector3AnimationHandler
    {
        IAnimatable AnimatedObject;
        string AnimatedObjectField;
        Vector3 CurrentValue;
        Vector3 StartValue;
        Vector3 EndValue;

        /// <summary>
        /// Initialize the vector animator
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="field"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        public void Initialize(IAnimatable obj, string field, Vector3 start, Vector3 end)
        {
            AnimatedObject = obj;
            AnimatedObjectField = field;
            StartValue = start;
            EndValue = end;
        }

        /// <summary>
        /// Lerp the value by the specified amount 
        /// </summary>
        /// <param name="lerpPosition"></param>
        public void Update(float lerpPosition)
        {
            CurrentValue.X = MathHelper.Lerp(StartValue.X, EndValue.X, lerpPosition);
            CurrentValue.Y = MathHelper.Lerp(StartValue.Y, EndValue.Y, lerpPosition);
            CurrentValue.Z = MathHelper.Lerp(StartValue.Z, EndValue.Z, lerpPosition);

            AnimatedObject.Animate(AnimatedObjectField, CurrentValue);
        }
    }
}
