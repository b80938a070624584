/*
 * Defines the base projectile that explodes on first contact with terrain or a destroyable entity,
 * applying direct or radius damage scaled by the shooter's damage module. Only the network master
 * decides when a collision becomes an explosion. It then records the explosion in ExplosionData
 * and forces an immediate sync. WriteNetworkSync serializes that data along with a one-time source
 * binding, and ReadNetworkSync on the shadow replays the same explosion path. The bind flag and
 * the explosion flag both keep RequiresNetworkSync true until WriteNetworkSync has written them
 * and cleared them.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using PrireBex.Drawing.Sprites;
using PrireBex.Game;
using PrireBex.Game.Damage;
using PrireBex.Networking;

using PrireBex.Physics.Collisions;
using PrireBex.Physics.Factories;

using Microsoft.Xna.Framework.Net;
using PrireBex.Animation.Handlers;

namespace PrireBex.Game.Entities
{
    /// <summary>
    /// provides a projectile containing information about exploding upon contact with a surface
    /// </summary>
    public abstract class SimpleProjectile : Projectile
    {
        #region Data
        /// <summary>
        /// indicates the states the explosion may have during an update interval
        /// </summary>
        protected enum ExplosionType
        {
            /// <summary>
            /// indicates the explosion was forced due to a collision with the world
            /// </summary>
            World = 1,
            /// <summary>
            /// indicates the explosion was forced due to a collision with another entity
            /// </summary>
            Entity
        }
        /// <summary>
        /// wraps the entire explosion partial entity sync state
        /// </summary>
        protected class ExplosionMessage
        {
            public ExplosionType Type; //the type of explosion
            public bool IsWaiting; //a flag indicating an explosion needs to be synchronized with the shadow
            public Vector2 Position; //the position of the explosion
            public Vector2 Normal; //the contact normal where explosion occurred
            public ushort EntityID; //entity where explosion occurred
        }
        /// <summary>
        /// encapsulates all partial entity sync force data for exploding during an update interval
        /// </summary>
        protected ExplosionMessage ExplosionData = new ExplosionMessage(); 
        /// <summary>
        /// indicates a pending module bind is needed due to shadow construction and we need to write the ID
        /// </summary>
        private bool ModuleBindPending = false;
        #endregion
        #region Network Properties & Members
        /// <summary>
        /// BindDamageModule - binds the source entity damage module to this projectile, and extracts the network
        /// ID needed for synchronization. 
        /// </summary>
        /// <param name="e"></param>
        private void BindDamageModule(Entity e)
        {
            SourceDamageModule = e.DamageModule;
            // Uses the entity's own ID when it is the network master and its NetworkShadowID
            // otherwise, the same rule applied to the explosion's EntityID. The receiving side
            // passes this value to GetNetworkEntity.
            PendingModuleEntityID = e.IsNetworkMaster ? e.ID : e.NetworkShadowID; 
            // Setting the flag keeps RequiresNetworkSync true until the next WriteNetworkSync
            // writes the ID once and clears it.
            ModuleBindPending = true; 
        }
        /// <summary>
        /// Flags this projectile as a high priority sync item always, so it gets sent first
        /// </summary>
        public override bool IsSyncImportant
        {
            get { return true; }
        }
        /// <summary>
        /// flag indicating the initial sync message has been sent
        /// </summary>
        public bool SentInitialSync = false;
        /// <summary>
        /// indicates whether a network synchronization message is required for this entity, as projectiles only need a one-time
        ///  initial sync message when requested, then switch to a faster predictive input algorithm
        /// </summary>
        public override bool RequiresNetworkSync
        {
            // Expands to !SentInitialSync || base.RequiresNetworkSync || ExplosionData.IsWaiting
            // || ModuleBindPending. A sync is needed before the first write, whenever the base
            // asks for one, or while an explosion or source bind is still unwritten.
            get { return !(SentInitialSync && !base.RequiresNetworkSync && !ExplosionData.IsWaiting) || ModuleBindPending;  }
        }

        /// <summary>
        /// network ID of the source entity whose damage module binding still has to be written
        /// </summary>
        private ushort PendingModuleEntityID; 
        
        /// <summary>
        /// construct a network sync update that can be serialized by the network manager
        /// </summary>
        /// <param name="writer">packet writer bfor writing sync message</param>
        public override void WriteNetworkSync(PacketWriter writer)
        {
            // The field order below must match ReadNetworkSync exactly: base data, bind flag,
            // optional 16-bit source ID, explosion flag, then type byte, packed position, and
            // either packed normal or entity ID.
            base.WriteNetworkSync(writer);
            //write module bind data if we have a pending bind
            writer.Write(ModuleBindPending);
            if (ModuleBindPending)
            {
                writer.Write(PendingModuleEntityID);
                // Clearing both values after writing means the bind is sent in one packet only,
                // and RequiresNetworkSync can drop back to false.
                PendingModuleEntityID = 0;
                ModuleBindPending = false;
            }
            //write explosion data
            writer.Write(ExplosionData.IsWaiting);
            if(ExplosionData.IsWaiting)
            {
                writer.Write((byte)ExplosionData.Type);
                 
                if(ExplosionData.Type == ExplosionType.World)
                {
                    // Packed vectors are read back with ReadUInt32 and UnPackVector2, so both
                    // sides must use the same Compression scheme.
                    writer.Write(Compression.Pack(ExplosionData.Position));
                    writer.Write(Compression.Pack(ExplosionData.Normal));
                }
                else
                {
                    writer.Write(Compression.Pack(ExplosionData.Position));
                    writer.Write(ExplosionData.EntityID);
                }
                // Clearing IsWaiting means the explosion is written once only. Until then,
                // ExplodeOn... calls on the master are ignored.
                ExplosionData.IsWaiting = false;
            }
            SentInitialSync = true;
        }

        /// <summary>
        /// consume a network sync for this entity
        /// </summary>
        /// <param name="reader">packet reader</param>
        public override void ReadNetworkSync(PacketReader reader)
        {
            base.ReadNetworkSync(reader);
            // A source ID that no longer resolves to an entity leaves the previous SourceEntity
            // and damage module unchanged.
            if (reader.ReadBoolean())
            {
                Entity sourceEntity = ParentModule.EntityManager.GetNetworkEntity(reader.ReadUInt16()); 
                if (sourceEntity != null)
                {
                    SourceEntity = sourceEntity;
                    SourceDamageModule = sourceEntity.DamageModule;
                }
            }
            if(reader.ReadBoolean())
            {
                ExplosionType explosionType = (ExplosionType)reader.ReadByte();
                if(explosionType == ExplosionType.World)
                {
                    // On a shadow, ExplodeOnWorldContact always runs, so the shadow applies its
                    // own damage and effects and removes itself at the received position.
                    ExplodeOnWorldContact(Compression.UnPackVector2(reader.ReadUInt32()), Compression.UnPackVector2(reader.ReadUInt32()));
                }
                else
                {
                    // The looked-up entity may be null. ExplodeOnEntityContact then skips direct
                    // damage but still plays the effect and removes the projectile.
                    ExplodeOnEntityContact(Compression.UnPackVector2(reader.ReadUInt32()), ParentModule.EntityManager.GetNetworkEntity(reader.ReadUInt16()));
                }
            }
            // Snaps the drawn position to the simulation position just read, then re-aims the
            // sprite along the synced velocity.
            Position = SimulationPosition;
            OrientToVelocity();
        }

        #endregion
        /// <summary>
        /// properly fetch damage for this projectile due to damage modification in ability damage modules
        /// </summary>
        /// <returns></returns>
        public ushort GetDamage()
        {
            // A modifier of exactly 1.0 or a missing module returns the base value unchanged.
            if (SourceDamageModule == null || SourceDamageModule.DamageModifier == 1.0f)
                return this.Damage;
            // The cast truncates toward zero. For example, Damage 35 with modifier 1.5 gives 52.5,
            // which becomes 52.
            return (ushort)(this.Damage * SourceDamageModule.DamageModifier);
        }
        
        /// <summary>
        /// base geometry damage for struck geometry
        /// </summary>
        protected ushort Damage = 35;
        /// <summary>
        /// base radius damage field
        /// </summary>
        protected ushort DamageRadius = 0;

        /// <summary>
        /// constructs a new simple projectile with all the necessary bindings to allow it
        ///  to work within the game module
        /// </summary>
        /// <param name="gm">module containing this projectile</param>
        public SimpleProjectile(GameModule gm,Player p, ushort type)
            : base(gm, p, type)
        {
            // Sets a short delay between sync sends for this type of entity.
            SetSyncDelay(0.02f);
        }
        /// <summary>
        /// entity is ready to start being reused
        /// </summary>
        /// <param name="p">player entity came from</param>
        public override void ReCondition(Player p)
        {
            base.ReCondition(p);
            // A reused projectile must send its initial sync again, so the sent and received flags
            // are reset and a full sync is forced; it also has yet to reach its apex.
            SentInitialSync = false;
            ReceivedNetworkSync = false;
            HasReachedApex = false;
            ForceFullSync();
        }
        /// <summary>
        /// checks if the projectile has exceeded the vertical midpoint of its trajectory or jump shot and has begun 
        /// falling
        /// </summary>
        bool m_has_reached_apex;
        /// <summary>
        /// Set once by OnReachApex and cleared again when the projectile is reconditioned for reuse.
        /// </summary>
        public bool HasReachedApex { get => m_has_reached_apex; protected set => m_has_reached_apex = value; }

        /// <summary>
        /// launches the projectile in the specified direction from a particular entity.
        /// this is done to avoid packet requests for an initial sync message when
        /// we already have that data info. 
        /// </summary>
        /// <param name="source">enitty that is firing this projectile</param>
        /// <param name="position">position of the origin</param>
        /// <param name="velocity">firing/launching velocity </param>
        public override void Launch(Entity source, Vector2 position, Vector2 velocity)
        {
            // Only the master launches. Shadows get their state from ReadNetworkSync.
            if (IsNetworkShadow)
                throw new Exception("Cannot launch a network shadow!");
            //bind the source directly instead of sending another sync
            BindDamageModule(source); 
            SourceEntity = source;
            SetPosition(position);
            LinearVelocity = velocity;
            OrientToVelocity(); 
        }

        /// <summary>
        /// update this projectile in time
        /// </summary>
        /// <param name="elapsed">seconds elapsed</param>
        public override void Update(float elapsed)
        {
            // The base update runs first, so the previous and current velocities compared below
            // belong to this step.
            base.Update(elapsed);
            //check if a projectile has reached its apex, this matters for jumpshots which
            //require needing to know when a peak falls back to earth
            if (!HasReachedApex && OrientationObject.PreviousLinearVelocity.Y < 0 && OrientationObject.LinearVelocity.Y >= 0)
                OnReachApex();
            OrientToVelocity(); 
        }
        /// <summary>
        /// indicates a projectile has reached the maximum height calculated by its
        /// initial jump velocity
        /// </summary>
        public virtual void OnReachApex()
        {
            HasReachedApex = true; 
        }

        /// <summary>
        /// collides the projectile with a generic body, used to check body-specific collisions and interations such as 
        /// rocket boosters, which need a response to the projectile world object rather than a generic geometry check
        /// of both objects
        /// </summary>
        /// <param name="g1">geometry of this body</param>
        /// <param name="g2">geometry of the other body</param>
        /// <param name="cList">list of contacts</param>
        /// <returns></returns>
        protected override bool OnCollision(Geom g1, Geom g2, ContactList cList)
        {
            return base.OnCollision(g1, g2, cList);
        }
        /// <summary>
        /// updates the projectile based upon a collision with the world
        /// </summary>
        /// <param name="wGeom">world geometry contacted</param>
        /// <param name="cList">contact data list</param>
        /// <returns></returns>
        public override bool OnWorldCollision(Geom wGeom, ContactList cList)
        {
            if (IsNetworkMaster)
                ExplodeOnWorldContact(cList[0].Position, cList[0].Normal); 
            // Returns false whether or not an explosion happened.
            return false;
        }
        /// <summary>
        /// explodes this projectile if it collides with an entity if it isnt already dead
        /// </summary>
        /// <param name="eGeom">geometry of this projectile</param>
        /// <param name="cList">contacts list</param>
        /// <returns></returns>
        public override bool OnEntityCollision(Geom eGeom, ContactList cList)
        {
            if (IsNetworkMaster)
            {
                Entity target = eGeom.Body.SourceEntity;
                // Targets that cannot be destroyed or are already destroyed are passed through
                // without exploding.
                if (target.IsDestroyable && !target.IsDestroyed)
                {
                    ExplodeOnEntityContact(cList[0].Position, target);
                }
            }
            return false;
        }
        /// <summary>
        /// explodes the projectile at the given collision position
        /// </summary>
        /// <param name="position">collision position</param>
        protected void ExplodeOnEntityContact(Vector2 position, Entity e)
        {
            // A shadow always proceeds. On the master, a second contact in the same step is
            // ignored while an unwritten explosion is pending, so damage is not applied twice.
            if (IsNetworkShadow || !ExplosionData.IsWaiting)
            {
                // Radius damage takes priority and replaces direct damage. Direct damage needs a
                // non-null, destroyable entity.
                if (DamageRadius > 0)
                    DamageFramework.ApplyRadiusDamage(GetDamage(), position, DamageRadius, true, this);
                else if (e != null && e.IsDestroyable)
                    e.DamageModule.ApplyDamage(GetDamage(), this);
                ExecuteExplosionEffect(position);
                OnExplosion(); 
                if (IsNetworkMaster)
                {
                    ExplosionData.Type = ExplosionType.Entity;
                    ExplosionData.Position = position;
                    ExplosionData.EntityID = (e.IsNetworkMaster) ? e.ID : e.NetworkShadowID;
                    ExplosionData.IsWaiting = true;
                    // Forces an immediate write so the shadow learns of the explosion before this
                    // projectile is removed.
                    ParentModule.NetworkManager.MessageManager.ForceSyncNow(this);
                }
                Remove();
            }
        }
        /// <summary>
        /// allows a derived simple projectile to modify specific data in forwarding the explosion event to
        /// an entity geometry
        /// </summary>
        protected virtual void OnExplosion()
        {
        }

        /// <summary>
        /// explodes the projectile at the given collision position
        /// </summary>
        /// <param name="position">collision position</param>
        /// <param name="normal">contact surface normal defining the angle between the 
        /// two objects/location of the contact on the incident edge
        /// </param>
        protected void ExplodeOnWorldContact(Vector2 position, Vector2 normal)
        {
            // Uses the same once-only guard as ExplodeOnEntityContact. World hits deal damage only
            // when DamageRadius is above zero.
            if(IsNetworkShadow || !ExplosionData.IsWaiting)
            {
                if (DamageRadius > 0)
                    DamageFramework.ApplyRadiusDamage(GetDamage(), position, DamageRadius, true, this);
                ExecuteExplosionEffect(position);
                OnExplosion(); 
                if (IsNetworkMaster)
                {
                    ExplosionData.Type = ExplosionType.World;
                    ExplosionData.Position = position;
                    // The normal is not used locally. It is only recorded so the shadow can replay
                    // ExplodeOnWorldContact with the same arguments.
                    ExplosionData.Normal = normal;
                    ExplosionData.IsWaiting = true;
                    ParentModule.NetworkManager.MessageManager.ForceSyncNow(this);
                }
                Remove();
            }
        }
    }
}
