/*
 * Kinematic state contract: settable velocity, angular velocity, position and rotation, each with
 * a read-only Previous counterpart.
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Game.Entities
{
    public interface IEntityOrientation
    {
        Vector2 LinearVelocity { get; set; }
        float AngularVelocity { get; set; }
        Vector2 Position { get; set; }
        float Rotation { get; set; }
        Vector2 PreviousLinearVelocity { get; }
        float PreviousAngularVelocity { get; }
        Vector2 PreviousPosition { get; }
        float PreviousRotation { get; }
    }
}
