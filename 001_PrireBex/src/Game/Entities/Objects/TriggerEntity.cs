using System;
using Microsoft.Xna.Framework;
using PrireBex.Game.Damage;

namespace PrireBex.Game.Entities.Objects
{
    /// <summary>
    /// A basic trigger entity which can activate methods on other entities
    /// </summary>
    public class TriggerEntity : DestructableRigidDecoration
    {
        public enum TriggerExecutionCondition
        {
            Destruction = 1,
            Collision = 2
        };

        /// <summary>
        /// True if this TriggerEntity has been invoked, prevents multiple invocation
        /// </summary>
        private bool Invoked = false;

        /// <summary>
        /// The condition(s) under which the trigger will be activated 
        /// </summary>
        [EntityFieldSave(LocalOnly=false)]
        public TriggerExecutionCondition Condition = TriggerExecutionCondition.Destruction;

        /// <summary>
        /// The reference ID of the first entity to make some action on
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public ushort LinkReferenceID1
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the method to invoke on entity 1
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public string LinkMethodName1
        {
            get;
            set;
        }

        /// <summary>
        /// The reference ID of the second entity to make some action on
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public ushort LinkReferenceID2
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the method to invoke on entity 2
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public string LinkMethodName2
        {
            get;
            set;
        }

        /// <summary>
        /// The reference ID of the third entity to make some action on
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public ushort LinkReferenceID3
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the method to invoke on entity 3
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public string LinkMethodName3
        {
            get;
            set;
        }

        /// <summary>
        /// The reference ID of the fourth entity to make some action on
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public ushort LinkReferenceID4
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the method to invoke on entity 4
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public string LinkMethodName4
        {
            get;
            set;
        }

        /// <summary>
        /// The reference ID of the fifth entity to make some action on
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public ushort LinkReferenceID5
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the method to invoke on entity 5
        /// </summary>
        [EntityFieldSave(LocalOnly = false)]
        public string LinkMethodName5
        {
            get;
            set;
        }

        /// <summary>
        /// Invokes this TriggerEntity's action
        /// </summary>
        public void InvokeTrigger()
        {
            if (Invoked) return;

            if(LinkReferenceID1 != 0 && !String.IsNullOrEmpty(LinkMethodName1))
            {
                ExecuteMethod(LinkReferenceID1, LinkMethodName1);
            }
            if (LinkReferenceID2 != 0 && !String.IsNullOrEmpty(LinkMethodName2))
            {
                ExecuteMethod(LinkReferenceID2, LinkMethodName2);
            }
            if (LinkReferenceID3 != 0 && !String.IsNullOrEmpty(LinkMethodName3))
            {
                ExecuteMethod(LinkReferenceID3, LinkMethodName3);
            }
            if (LinkReferenceID4 != 0 && !String.IsNullOrEmpty(LinkMethodName4))
            {
                ExecuteMethod(LinkReferenceID4, LinkMethodName4);
            }
            if (LinkReferenceID5 != 0 && !String.IsNullOrEmpty(LinkMethodName5))
            {
                ExecuteMethod(LinkReferenceID5, LinkMethodName5);
            }

            Invoked = true;
            DeImplement();
        }

        /// <summary>
        /// Executes a method of some Entity with reference id eid
        /// </summary>
        /// <param name="eid">The reference ID of the Entity we are trying to get</param>
        /// <param name="mName">The name of the method to execute</param>
        private void ExecuteMethod(ushort eid, String mName)
        {
            Entity e = ParentModule.EntityManager.GetEntityByReferenceID(eid);
            if (e != null)
            {
                System.Reflection.MethodInfo info = e.GetType().GetMethod(mName);
                if (info != null)
                {
                    info.Invoke(e, null);
                }
            }
        }

        /// <summary>
        /// Constructs a new TriggerEntity
        /// </summary>
        /// <param name="game">The GameModule this TriggerEntity is a part of</param>
        /// <param name="p">The Player controlling this Entity; 'null' if this entity is completely under control of the local system</param>
        /// <param name="type">The type of entity</param>
        public TriggerEntity(GameModule game, Player p, ushort type)
            : base(game, p, type)
        {
        }

        /// <summary>
        /// Readies a recycled trigger to be invoked again
        /// </summary>
        public override void ReCondition(Player p)
        {
            base.ReCondition(p);
            Invoked = false;
        }

        /// <summary>
        /// Draws the entity if it's currently implemented and not yet invoked
        /// </summary>
        public override void Draw()
        {
            if(!Invoked)
                base.Draw();
        }

        /// <summary>
        /// Event fired when this entity collides with another
        /// </summary>
        /// <param name="g1">The geometry of this entity</param>
        /// <param name="g2">The geometry of the entity we are colliding with</param>
        /// <param name="cList">The list of contacts on the collider</param>
        protected override bool OnCollision(PrireBex.Physics.Collisions.Geom g1, PrireBex.Physics.Collisions.Geom g2, PrireBex.Physics.Collisions.ContactList cList)
        {
            if ((Condition & TriggerExecutionCondition.Collision) == TriggerExecutionCondition.Collision)
                InvokeTrigger();
            return base.OnCollision(g1, g2, cList);
        }

        /// <summary>
        /// Event which fires whenever this entity is destroyed
        /// </summary>
        /// <param name="module">The damage module on which this entity was destroyed</param>
        /// <param name="damage_delta">The damage done to destroy this entity</param>
        /// <param name="source">The source of the entity which destroyed this module</param>
        protected override void OnDestroyed(DamageModule module, float damage_delta, Entity source)
        {
            base.OnDestroyed(module, damage_delta, source);
            if ((Condition & TriggerExecutionCondition.Destruction) == TriggerExecutionCondition.Destruction)
                InvokeTrigger();
        }

        /// <summary>
        /// Refreshes this entity when respawning
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            Invoked = false;
            if (!IsImplemented)
                Implement();
        }
    }
}
