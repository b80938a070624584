/*
 * A timed effect on an entity. Entity.AddPower activates it unless it is already active or the
 * entity already holds a powerup of a type listed in NotStackable; Entity.UpdatePowerups counts
 * Duration down and deactivates it at zero.
 */
using System;

namespace PrireBex.Game.Entities
{
    public abstract class Powerup
    {
        /// <summary>Seconds the powerup has left.</summary>
        public float Duration;

        /// <summary>Powerup types this one may not be added alongside; null when it stacks with any.</summary>
        public Type[] NotStackable;

        /// <summary>The entity the powerup is active on, or null.</summary>
        protected Entity Target;

        public bool IsActive { get; private set; }

        /// <summary>
        /// Applies the powerup to the entity.
        /// </summary>
        public virtual void Activate(Entity target)
        {
            Target = target;
            IsActive = true;
        }

        /// <summary>
        /// Removes the powerup from its entity.
        /// </summary>
        public virtual void DeActivate()
        {
            Target = null;
            IsActive = false;
        }
    }
}
