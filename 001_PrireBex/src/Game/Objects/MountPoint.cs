/*
 * Attaches a point to an entity and, on each Update, turns its base offset and rotation into a
 * world rotation and position from the parent's current Rotation and Position. The world values
 * stay stale until Update runs after the parent has moved.
 */
using PrireBex.Game.Entities;
using Microsoft.Xna.Framework;

namespace PrireBex.Game.Objects
{
    public class MountPoint
    {
        public Entity ParentEntity { get; protected set; }

        public bool LockRotationToParent = true;
        public float BaseRotation { get; set; }

        public bool LockOffsetToParentRotation = true;
        public Vector2 BaseOffset { get; set; }

        public float WorldRotation { get; protected set; }
        public Vector2 WorldPosition { get; protected set; }

        public MountPoint(Vector2 offset, Entity parent)
        {
            this.BaseRotation = 0f;
            this.BaseOffset = offset;
            this.ParentEntity = parent;
        }

        public MountPoint(Vector2 offset, float baseRot, Entity parent)
        {
            this.BaseRotation = baseRot;
            this.BaseOffset = offset;
            this.ParentEntity = parent;
        }

        public void Update()
        {
            if (this.LockRotationToParent)
                this.WorldRotation = this.BaseRotation + this.ParentEntity.Rotation;
            else
                this.WorldRotation = this.BaseRotation;

            // A locked, nonzero offset is rotated by the parent's rotation and then added to the
            // parent position. A zero offset lands on the parent position with no DreamMath.Rotate
            // call. An unlocked offset is added unrotated, so an offset of (10, 0) on a parent at
            // (100, 50) gives (110, 50) whatever the parent's rotation.
            if (this.LockOffsetToParentRotation && this.BaseOffset != Vector2.Zero)
                this.WorldPosition = DreamMath.Rotate(this.BaseOffset, this.ParentEntity.Rotation) + this.ParentEntity.Position;
            else if (this.BaseOffset == Vector2.Zero)
                this.WorldPosition = this.ParentEntity.Position;
            else if (!this.LockOffsetToParentRotation)
                this.WorldPosition = this.ParentEntity.Position + this.BaseOffset;
        }
    }
}
