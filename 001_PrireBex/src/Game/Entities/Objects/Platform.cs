using System.Collections.Generic;
using PrireBex.Game;
using PrireBex.Game.Entities.Objects;
using PrireBex.Physics;
using PrireBex.Physics.Collisions;
using PrireBex.Physics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Entities.Objects
{
    /// <summary>
    /// Provides a platform which is a child class from rigid decoration which
    /// will by default have all the rigid decoration built in. This is the most
    /// basic of platforms. Override to create new kinds of platforms.
    /// </summary>
    public class Platform : RigidDecoration
    {
        /// <summary>
        /// Gets or sets the collision vertices for this object. Similar to
        /// RigidDecoration. But it has extra set data.
        /// </summary>
        [EntityFieldSave()]
        public new List<Vector2> CollisionVertices
        {
            get
            {
                return base.CollisionVertices;
            }
            set
            {
                base.CollisionVertices = value;

                if (CollisionBody != null)
                {
                    if(IsNetworkShadow)
                    {
                        CollisionBody.IsStatic = false;
                        CollisionBody.IgnoreGravity = true;
                        CollisionBody.EnableCollisionRotation = false;
                        CollisionBody.IsAutoIdle = false;
                        CollisionBody.Mass = 15f;
                        CollisionGeometry.CollisionGroup = 1;

                        AutoCalcVelocities = false;
                    }
                }
            }
        }

        public new bool IgnoreGravity
        {
            get
            {
                return true;
            }
            set
            {
                
            }
        }

        public new bool IsStatic
        {
            get
            {
                 return false;
            }
            set
            {
                
            }
        }

        public Platform(GameModule game, Player p, ushort t)
            : base(game, p, t)
        {
            AutoCalcVelocities = true;
            SetSyncDelay(0.01f);
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);
        }
    }
}
