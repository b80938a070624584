/*
 * A rigid body: mass, moment of inertia, position, rotation and velocities. It is the orientation
 * object of the entity it belongs to (SourceEntity), so the entity reads and writes its position,
 * rotation and velocities through it.
 */
using System;
using Microsoft.Xna.Framework;
using PrireBex.Game.Entities;

namespace PrireBex.Physics.Dynamics
{
    public class Body : IEntityOrientation, IDisposable
    {
        public bool Enabled = true;
        public bool IsStatic;
        public bool IgnoreGravity;
        public bool IsAutoIdle;
        public bool IsDisposed;

        /// <summary>
        /// When false, collisions move the body but do not turn it.
        /// </summary>
        public bool EnableCollisionRotation = true;

        public float Mass = 1.0f;
        public float MomentOfInertia = 1.0f;
        public float LinearDragCoefficient;
        public float RotationalDragCoefficient;

        /// <summary>
        /// The entity this body belongs to, or null for world geometry.
        /// </summary>
        public Entity SourceEntity;

        public Vector2 linearVelocity;
        public float angularVelocity;

        /// <summary>
        /// The rotation including every full turn, so it does not jump when the body turns past a
        /// full circle.
        /// </summary>
        public float totalRotation;

        private Vector2 position;
        private float rotation;
        private float torque;
        private Vector2 previousPosition;
        private float previousRotation;
        private Vector2 previousLinearVelocity;
        private float previousAngularVelocity;

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// The rotation in radians; turning the body this way counts toward TotalRotation too.
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set
            {
                totalRotation += value - rotation;
                rotation = value;
            }
        }

        public float TotalRotation
        {
            get { return totalRotation; }
        }

        public Vector2 LinearVelocity
        {
            get { return linearVelocity; }
            set { linearVelocity = value; }
        }

        public float AngularVelocity
        {
            get { return angularVelocity; }
            set { angularVelocity = value; }
        }

        public Vector2 PreviousPosition
        {
            get { return previousPosition; }
        }

        public float PreviousRotation
        {
            get { return previousRotation; }
        }

        public Vector2 PreviousLinearVelocity
        {
            get { return previousLinearVelocity; }
        }

        public float PreviousAngularVelocity
        {
            get { return previousAngularVelocity; }
        }

        public void SetPreviousPosition(Vector2 position)
        {
            previousPosition = position;
        }

        public void SetPreviousRotation(float rotation)
        {
            previousRotation = rotation;
        }

        /// <summary>
        /// Adds a torque to the torque acting on the body.
        /// </summary>
        public void ApplyTorque(float torque)
        {
            this.torque += torque;
        }

        /// <summary>
        /// Stops the body: clears its velocities, previous velocities and accumulated torque.
        /// </summary>
        /// <param name="resetOrientation">Also puts the body back at the origin with no rotation.</param>
        public void ResetDynamics(bool resetOrientation)
        {
            linearVelocity = previousLinearVelocity = Vector2.Zero;
            angularVelocity = previousAngularVelocity = 0.0f;
            torque = 0.0f;

            if (resetOrientation)
            {
                position = previousPosition = Vector2.Zero;
                rotation = previousRotation = totalRotation = 0.0f;
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
