/*
 * Defines the animation enums and the IAnimatable contract, through which interpolated values
 * reach an object by field name.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PrireBex.Animation
{
    public enum AnimationBatchInstructionEndEvent
    {
        End=0,
        Loop=1,
        Reverse=2,
        GoToNextAnimation=3,
    }

    public enum AnimationFieldType
    {
        Float=0,
        Vector2=1,
        Vector3=2,
        Vector4=3,
    }

    /// <summary>
    /// There is one Animate overload per AnimationFieldType kind, and AnimatableFields lists the
    /// field names.
    /// </summary>
    public interface IAnimatable
    {
        string[] AnimatableFields { get; }

        void Animate(string property, float value);
        void Animate(string property, Vector2 value);
        void Animate(string property, Vector3 value);
        void Animate(string property, Vector4 value);
    }
}
