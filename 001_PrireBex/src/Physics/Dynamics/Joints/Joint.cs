/*
 * Base of every joint between bodies. JointList drops joints whose IsDisposed is set.
 */
namespace PrireBex.Physics.Dynamics.Joints
{
    public abstract class Joint
    {
        public bool IsDisposed;
    }
}
