using System;
using System.Linq;

namespace PrireBex.Physics.Dynamics.Springs
{
    public class FixedAngleSpring : Spring
    {
        private Body _body; // the body to attach the spring to
        private float _targetAngle; // the angle to try to achieve in radians
        private float _maxTorque = float.MaxValue; // the maximum torque the spring can accept
        private float _torqueMultiplier = 1.0f; // the multiplier on the resulting applied spring torque

        public FixedAngleSpring()
            : base()
        {
        }

        /// <summary>
        /// Constructs the fixed angle spring with the given body, spring constant, and damping constant
        /// </summary>
        /// <param name="body">Body to attach the spring to</param>
        /// <param name="springConstant">The spring constant</param>
        /// <param name="dampingConstant">The spring's damping constant</param>
        public FixedAngleSpring(Body body, float springConstant, float dampingConstant)
            : base()
        {
            _body = body;
            SpringConstant = springConstant;
            DampingConstant = dampingConstant;
            _targetAngle = body.TotalRotation;
        }

        /// <summary>
        /// The body on which this spring is applied
        /// </summary>
        public Body Body 
        {
            get { return _body; }
            set { _body = value; }
        }

        /// <summary>
        /// The fixed angle to which the spring tries to rotate, in radians
        /// </summary>
        public float TargetAngle 
        {
            get { return _targetAngle; }
            set { _targetAngle = value; }
        }

        /// <summary>
        /// The maximum torque that the spring can apply to the body
        /// </summary>
        public float MaxTorque
        {
            get { return _maxTorque; }
            set { _maxTorque = value; }
        }

        /// <summary>
        /// A multiplier on the amount of torque the spring is trying to apply
        /// </summary>
        public float TorqueMultiplier
        {
            get { return _torqueMultiplier; }
            set { _torqueMultiplier = value; }
        }

        /// <summary>
        /// Checks to see if the body this spring is attached to has been disposed, and disposes itself if so.
        /// </summary>
        public override void Validate()
        {
            if (_body.IsDisposed) // if the body is disposed, then this spring should be disposed also
            {
                Dispose();
            }
        }

        /// <summary>
        /// Applies the spring function on the attached body.
        /// </summary>
        /// <param name="dt">The change in time (seconds)</param>
        public override void Update(float dt)
        {
            base.Update(dt); // validates the spring

            if (IsDisposed) return; // the system has possibly been disposed so we don't want to attempt to apply a force

            // Angular Spring Force Calculations
            // target angle = the angle we want the attached body to reach
            // angle = the current angle of the body
            // theta = the difference between the target angle and angle
            // Torque = the torque applied to the body
            // Torque = k * theta - damp * angularVelocity
            // k, damp = spring constants
            float theta = _targetAngle - _body.totalRotation;
            float applySpringTorque = SpringConstant * theta;
            SpringError = theta;

            if (!_body.IsStatic)
            {
                //Damping torque
                applySpringTorque -= DampingConstant * _body.angularVelocity;

                //Apply the multiplier and limit to the max torque
                applySpringTorque = Math.Min(Math.Abs(applySpringTorque * _torqueMultiplier), _maxTorque) * Math.Sign(applySpringTorque);

                _body.ApplyTorque(applySpringTorque);
            }
        }
    }
}
