/*
 * Plain store for an entity's current and previous rotation, position, angular and linear
 * velocity; nothing here copies current values into the previous ones, so callers must.
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Game.Entities
{
    public class StaticEntityOrientation : IEntityOrientation
    {
        #region IEntityOrientation Implementation

        public float PreviousRotation { get; set; }
        public Vector2 PreviousPosition { get; set; }
        public float PreviousAngularVelocity { get; set; }
        public Vector2 PreviousLinearVelocity { get; set; }
        public float Rotation { get; set; }
        public Vector2 Position { get; set; }
        public float AngularVelocity { get; set; }
        public Vector2 LinearVelocity { get; set; }

        #endregion
    }
}
