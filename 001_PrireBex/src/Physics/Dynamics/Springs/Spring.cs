/*
 * Base of every spring. A spring holds its constants and last error; each update first validates
 * the spring, which lets a subclass dispose it when what it acts on is gone.
 */
using System;

namespace PrireBex.Physics.Dynamics.Springs
{
    public abstract class Spring : IDisposable
    {
        public bool IsDisposed;
        public float SpringConstant;
        public float DampingConstant;

        /// <summary>
        /// How far the spring was from its rest state at its last update.
        /// </summary>
        public float SpringError;

        /// <summary>
        /// Checks that the spring can still act, and disposes it if not.
        /// </summary>
        public abstract void Validate();

        /// <summary>
        /// Validates the spring; subclasses then apply their forces.
        /// </summary>
        /// <param name="dt">The change in time (seconds)</param>
        public virtual void Update(float dt)
        {
            Validate();
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
