/*
 * Base class for networked game entities that manages their network IDs, physics orientation,
 * replication to remote copies, hitpoints, timed powerups, mount points and property animation.
 * Construction only stores the module, player and type. Initialize has the subclass build its
 * physics, picks the orientation source and then calls ReCondition, which assigns an ID, resets
 * state and calls Implement to register with the physics simulator, the shadow manager and the
 * damage framework. Setters and damage events OR bits into EntitySyncFlags; WriteNetworkSync
 * serializes the flagged fields and clears the bits, and ReadNetworkSync on a shadow reads them
 * back in the same order. Each frame, Update refreshes ground contact, runs local logic only on
 * non-shadows, copies simulation state into Position and Rotation, and ticks mount points and
 * powerups.
 */
using System;
using System.Collections.Generic;
using PrireBex;
using PrireBex.Networking.Sync;
using PrireBex.Game.Objects;
using PrireBex.Networking;
using PrireBex.Physics.Dynamics;
using PrireBex.Physics.Collisions;
using PrireBex.Game.Damage;
using PrireBex.Animation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Entities
{
    /// <summary>
    /// Subclasses must implement InitializePhysicsAndCollision; most other behaviour is virtual and
    /// can be extended by overriding.
    /// </summary>
    public abstract class Entity : INetworkShadowSyncObject, INetworkSyncObject, IDisposable, IMoveable, IAnimationBatchContainer, IAnimatable
    {
        /// <summary>
        /// Bit values meant to be combined with |; Remove tests EnableRecycle and ExternallyManaged
        /// with &amp;, and new entities start with EnableRecycle alone.
        /// </summary>
        public enum EntityFlags
        {
            None = 0,
            /// <summary>
            /// Set this flag to enable this entity to be recycled into the entity factory for reuse on Entity.Remove()
            /// </summary>
            EnableRecycle = 1,
            /// <summary>
            /// Set this flag to let the parent module know NOT to dispose of this entity. It's still removed from the entity collection.
            /// </summary>
            ExternallyManaged = 2,
            /// <summary>
            /// Set this flag to signal that this entity should no respond to or cause collisions with projectiles.
            /// </summary>
            IgnoreProjectileCollision = 4,
            /// <summary>
            /// Whenever the entity collides with the world boundary on the X axis, the X speed (velocity) of the entity will be inverted (bounced).
            /// </summary>
            BounceWorldBoundsX = 8,
            /// <summary>
            /// Whenever the entity collides with the world boundary on the Y axis, the Y speed (velocity) of the entity will be inverted (bounced).
            /// </summary>
            BounceWorldBoundsY = 16,
            /// <summary>
            /// Whenever the entity collides with the world boundary on the X axis, the entity will be removed. Careful in World spaces.
            /// </summary>
            RemoveWorldBoundsX = 32,
            /// <summary>
            /// Whenever the entity collides with the world boundary on the Y axis, the entity will be removed. Careful in World spaces.
            /// </summary>
            RemoveWorldBoundsY = 64,
        }


        #region Internals

        /// <summary>
        /// Called from Initialize before OrientationObject is chosen; if it leaves CollisionBody
        /// null, a StaticEntityOrientation is used instead and no collision handler is attached.
        /// </summary>
        protected abstract void InitializePhysicsAndCollision();

        /// <summary>
        /// Static, so all entities share this pool; it supplies IDs for entities with no player, a
        /// remote player, or a local player in a Local session.
        /// </summary>
        private static DreamIDManager EntityIDPool = new DreamIDManager(999);

        private AnimationBatch m_animation_batch = null;
        /// <summary>
        /// When false, the next ReCondition skips Implement and sets this back to true, so the skip
        /// covers a single ReCondition.
        /// </summary>
        public bool ShouldImplementSelf = true;
        /// <summary>
        /// When true, ReadNetworkSync applies every received position instead of only jumps larger
        /// than 0.4 on an axis.
        /// </summary>
        public bool PrecisionNetworking;

        [EntityFieldSave]
        public EntityFlags Flags = EntityFlags.EnableRecycle;

        /// <summary>
        /// The order is relied on: the Vector2 Animate overload matches index 0 and the float
        /// overload matches index 1.
        /// </summary>
        protected string[] m_animatable_fields = new string[] { "SimulationPosition", "SimulationRotation" };

        protected List<MountPoint> AttachedMountPoints; 

        #endregion

        #region Entitiy Properties

        /// <summary>
        /// Contains the network ID of this entity.
        /// </summary>
        public ushort ID { get; private set; }
       
        /// <summary>
        /// IDs above 1000 come from a player's own block, built in ReCondition as (NetGamer.Id + 1)
        /// * 1000 plus a local number. Subtracting 1000 until the value is 1000 or less recovers
        /// that number; for example 3007 becomes 7 and goes back to the player's
        /// AvailableEntityIDs. All other IDs go back to the shared pool. ID is then zeroed, so a
        /// second call does nothing.
        /// </summary>
        public void ReleaseID()
        {
            if (ID != 0)
            {
                if (ControllingPlayer == null || !ControllingPlayer.IsLocal)
                    Entity.EntityIDPool.RetireID(ID);
                else
                {
                    if (ID > 1000)
                    {
                        while (ID > 1000)
                            ID -= 1000;
                        ControllingPlayer.AvailableEntityIDs.RetireID(ID);
                    }
                    else
                        Entity.EntityIDPool.RetireID(ID);
                }
            }
            ID = 0;
        }

        [EntityFieldSave]
        public ushort ReferenceID { get; set; }
        public Guid EditorGUID { get; set; }

        /// <summary>
        /// Entity type identifier.
        /// </summary>
        public ushort Type { get; private set; }
        /// <summary>
        /// Used to check if the entity has been allocated a network ID or not.
        /// </summary>
        public virtual bool Initialized { get; private set; }

        /// <summary>
        /// Holds a reference to the GameModule this entity is part of.
        /// </summary>
        public GameModule ParentModule { get; private set; }
        /// <summary>
        /// Holds a reference to the player controlling this entity.
        /// </summary>
        public Player ControllingPlayer { get; private set; }

        /// <summary>
        /// Assigns only when no player is bound yet; ReCondition can still replace the player
        /// afterwards.
        /// </summary>
        protected void BindControllingPlayer(Player p)
        {
            if (this.ControllingPlayer == null)
                this.ControllingPlayer = p;
        }

        [EntityFieldSave(LocalOnly = false)]
        public bool IsTemporary { get; protected set; }
        public bool IsFlaggedForRemoval { get; protected set; }
        public bool IgnoreUpdate { get; protected set; }

        /// <summary>
        /// Setting a new batch first ends every animation in the old one. The new batch is then
        /// given the parent module and starts executing against this entity at once. Assigning null
        /// just stops the old batch.
        /// </summary>
        [EntityFieldSave(LocalOnly = true)]
        public AnimationBatch AnimationBatch
        {
            get { return m_animation_batch; }
            set
            {
                if (m_animation_batch != null)
                    m_animation_batch.EndAllAnimations();
                m_animation_batch = value;
                if (m_animation_batch != null)
                {
                    m_animation_batch.RegisterGameModule(ParentModule);
                    m_animation_batch.Execute(this);
                }
            }
        }
        public virtual string[] AnimatableFields { get { return m_animatable_fields; } }
        /// <summary>This method is called by a running AnimationBatch when it requests another float to be animated, and should not be called directly unless the field is float based and you want animation control yourself!</summary>
        public virtual void Animate(string property, float value)
        {
            // Only the rotation field is handled; overrides add more names, and any unknown name
            // throws.
            if (property == m_animatable_fields[1])
                this.SimulationRotation = value;
            else
                throw new NotImplementedException("This property has not been implemented for animation!");
        }
        /// <summary>This method is called by a running AnimationBatch when it requests another Vector2 to be animated, and should not be called directly unless the field is float based and you want animation control yourself!</summary>
        public virtual void Animate(string property, Vector2 value)
        {
            // Only the position field is handled. Because it goes through SimulationPosition, each
            // animated step also flags a position sync.
            if (property == m_animatable_fields[0])
                this.SimulationPosition = value;
            else
                throw new NotImplementedException("This property has not been implemented for animation!");
        }
        /// <summary>This method is called by a running AnimationBatch when it requests another Vector3 to be animated, and should not be called directly unless the field is float based and you want animation control yourself!</summary>
        public virtual void Animate(string property, Vector3 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }
        /// <summary>This method is called by a running AnimationBatch when it requests another Vector4 to be animated, and should not be called directly unless the field is float based and you want animation control yourself!</summary>
        public virtual void Animate(string property, Vector4 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        //Mountpoint managment

        public MountPoint CreateMountPoint(Vector2 offset) { return CreateMountPoint(offset, 0.0f); }
        /// <summary>
        /// AttachedMountPoints is created in Initialize, so mount points can only be created after
        /// Initialize has run.
        /// </summary>
        public MountPoint CreateMountPoint(Vector2 offset, float baseRot)
        {
            MountPoint ret = new MountPoint(offset, baseRot, this);
            AttachedMountPoints.Add(ret);
            return ret;
        }

        public MountPoint ParentMount { get; protected set; }
        public bool IsMounted { get; protected set; }

        /// <summary>
        /// While mounted, UpdateLocal copies the mount's world position and rotation every frame.
        /// That happens only on non-shadow entities. Passing null detaches.
        /// </summary>
        public void MountTo(MountPoint mount)
        {
            if (mount == null)
            {
                this.ParentMount = null;
                this.IsMounted = false;
            }
            else
            {
                this.ParentMount = mount;
                this.IsMounted = true;
            }
        }

        #endregion

        #region Collision Handling

        public Body CollisionBody { get; protected set; }
        public Geom CollisionGeometry { get; protected set; }

        public bool IsOnGround { get; protected set; }
        /// <summary>
        /// Written by OnCollision during the physics step and consumed and cleared by Update, which
        /// turns them into the smoothed IsOnGround value.
        /// </summary>
        protected int UpdatesSinceGroundContact = 0;
        protected bool IsCurrentlyOnGround = false;

        /// <summary>
        /// A contact counts as ground when it has a greater Y than Position and the absolute Y of
        /// its normal exceeds 0.25. The sign of the normal is ignored, so only mostly-horizontal
        /// normals, such as walls, are excluded. Returning true lets the collision go ahead.
        /// </summary>
        protected virtual Boolean OnCollision(Geom g1, Geom g2, ContactList cList)
        {
            for (int i = 0; i < cList.Count; i++)
            {
                if (cList[i].Position.Y > this.Position.Y && (cList[i].Normal.Y < -0.25f || cList[i].Normal.Y > 0.25f))
                {
                    this.IsCurrentlyOnGround = true;
                    this.UpdatesSinceGroundContact = 0;
                }
            }
            return true;
        }

        #endregion

        #region Networking

        #region Game Messages
        public virtual void ReadNetworkMessage(PacketReader reader)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// True while a hitpoint change is waiting to be sent.
        /// </summary>
        public virtual Boolean IsSyncImportant { get { return ((this.EntitySyncFlags & EntityNetSyncFlagsEnum.SyncDamageModule) == EntityNetSyncFlagsEnum.SyncDamageModule); } }
        #endregion

        #region Shadow Syncing

        /// <summary>
        /// Cleared on every ReCondition, so a recycled entity starts with an empty list.
        /// </summary>
        public List<NetworkGamer> SentToGamers = new List<NetworkGamer>();

        public ushort NetworkShadowID { get; private set; }
        public void SetNetworkShadowID(ushort id)
        {
            this.NetworkShadowID = id;
        }
        public bool IsNetworkMaster { get; set; }
        /// <summary>
        /// Any non-zero shadow ID makes this a receiving copy. ReadNetworkSync requires a shadow,
        /// while InvokeMethodOnNetworkShadows and Implement's master registration apply only to
        /// non-shadows.
        /// </summary>
        public bool IsNetworkShadow { get { return (this.NetworkShadowID > 0); } }
        public bool ReceivedNetworkSync { get; protected set; }

        protected float SyncDelay { get; private set; } //Sync object
        protected float TimeToSync { get; set; } //Sync object
        /// <summary>
        /// SmoothingDecay is the reciprocal of the delay. With the default 0.1 set in Initialize it
        /// is 10 per second, so a smoothing factor of 1.0 would fade to 0 over 0.1 seconds.
        /// </summary>
        protected void SetSyncDelay(float delay)
        {
            SyncDelay = delay;
            SmoothingDecay = 1.0f / SyncDelay;
        }

        protected float CurrentSmoothing { get; private set; }
        protected float SmoothingDecay { get; private set; }

        public bool AutoSyncRotation { get; protected set; }
        public bool AutoSyncPosition { get; protected set; }

        /// <summary>
        /// Implement calls this, so a newly implemented entity sends its complete state the next
        /// time RequiresNetworkSync is checked.
        /// </summary>
        public virtual void ForceFullSync()
        {
            EntitySyncFlags = EntityNetSyncFlagsEnum.SyncAll;
            DueForSync = true;
        }

        protected Boolean DueForSync;
        protected Boolean LockPositionToSimulation;
        /// <summary>
        /// NoSyncRequired is 1 rather than 0, so OR-ing other bits onto it keeps bit 1 set.
        /// RequiresNetworkSync compares for exact equality with NoSyncRequired, so any added bit
        /// counts as pending. SyncAll is 62, which fits the byte that WriteNetworkSync sends.
        /// </summary>
        public enum EntityNetSyncFlagsEnum
        {
            NoSyncRequired = 1,
            SyncPosition = 2,
            SyncRotation = 4,
            SyncLinearVelocity = 8,
            SyncAngularVelocity = 16,
            SyncDamageModule = 32,
            SyncAll = SyncPosition |
                SyncRotation |
                SyncLinearVelocity |
                SyncAngularVelocity |
                SyncDamageModule
        }

        public EntityNetSyncFlagsEnum EntitySyncFlags { get; private set; }
        /// <summary>
        /// Both conditions are needed: at least one change bit, and DueForSync, which
        /// UpdateNetworking sets once TimeToSync has run out.
        /// </summary>
        public virtual Boolean RequiresNetworkSync { get { return (EntitySyncFlags != EntityNetSyncFlagsEnum.NoSyncRequired && DueForSync); } }
        /// <summary>
        /// The flags are copied and reset before anything is written, and TimeToSync is re-armed so
        /// the next send waits a full SyncDelay. The field order here (ID, flag byte, position,
        /// rotation, linear velocity, angular velocity, hitpoints) must match ReadNetworkSync
        /// exactly, which reads a UInt32 for each vector and a byte for rotation.
        /// </summary>
        public virtual void WriteNetworkSync(PacketWriter writer)
        {
            if (ID == 0)
                throw new Exception("ID Should not be 0!");

            EntityNetSyncFlagsEnum LocalSyncFlags = EntitySyncFlags;
            EntitySyncFlags = EntityNetSyncFlagsEnum.NoSyncRequired;
            DueForSync = false;
            TimeToSync = this.SyncDelay; //Sync Object

            writer.Write(ID);
            writer.Write((Byte)LocalSyncFlags);
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncPosition) == EntityNetSyncFlagsEnum.SyncPosition)
                writer.Write(Compression.Pack(OrientationObject.Position));
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncRotation) == EntityNetSyncFlagsEnum.SyncRotation)
                writer.Write(Compression.PackRotation(OrientationObject.Rotation));
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncLinearVelocity) == EntityNetSyncFlagsEnum.SyncLinearVelocity)
                writer.Write(Compression.Pack(OrientationObject.LinearVelocity));
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncAngularVelocity) == EntityNetSyncFlagsEnum.SyncAngularVelocity)
                writer.Write(OrientationObject.AngularVelocity);
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncDamageModule) == EntityNetSyncFlagsEnum.SyncDamageModule)
            {
                // A zero is written for entities that cannot be destroyed, so the hitpoint field
                // is present whenever its bit is set and the reader stays aligned. The reader
                // discards the value for such entities.
                if (IsDestroyable)
                    writer.Write(DamageModule.CurrentHitpoints);
                else
                    writer.Write((UInt16)0);
            }
        }

        /// <summary>
        /// The ID written first by WriteNetworkSync is not read here, so the reader must already be
        /// positioned at the flag byte.
        /// </summary>
        public virtual void ReadNetworkSync(PacketReader reader)
        {
            if (!IsNetworkShadow)
                throw new Exception("Why are we trying to update a server object?");

            EntityNetSyncFlagsEnum LocalSyncFlags = (EntityNetSyncFlagsEnum)reader.ReadByte();
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncPosition) == EntityNetSyncFlagsEnum.SyncPosition)
            {
                Vector2 newPos = Compression.UnPackVector2(reader.ReadUInt32());
                // On the first sync the position is applied with SetPosition, which also sets
                // Position when LockPositionToSimulation is on, so the shadow does not slide from
                // its parking spot.
                if (!ReceivedNetworkSync) //Avoids jerking from startpos
                    SetPosition(newPos);
                else
                {
                    // Later positions apply only past a 0.4 threshold on either axis, unless
                    // PrecisionNetworking is set. For example, from (10,10) an update to
                    // (10.3,10.2) is ignored and one to (10.5,10) is applied. Position follows
                    // only when LockPositionToSimulation is set.
                    if (Math.Abs(newPos.X - this.OrientationObject.Position.X) > 0.4f || Math.Abs(newPos.Y - this.OrientationObject.Position.Y) > 0.4f || PrecisionNetworking)
                    {
                        OrientationObject.Position = newPos;
                        if (LockPositionToSimulation)
                        {
                            Position = newPos;
                        }
                    }
                }
            }
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncRotation) == EntityNetSyncFlagsEnum.SyncRotation)
                OrientationObject.Rotation = Compression.UnPackRotation(reader.ReadByte());
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncLinearVelocity) == EntityNetSyncFlagsEnum.SyncLinearVelocity)
                OrientationObject.LinearVelocity = Compression.UnPackVector2(reader.ReadUInt32());
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncAngularVelocity) == EntityNetSyncFlagsEnum.SyncAngularVelocity)
                OrientationObject.AngularVelocity = reader.ReadSingle();
            if ((LocalSyncFlags & EntityNetSyncFlagsEnum.SyncDamageModule) == EntityNetSyncFlagsEnum.SyncDamageModule)
            {
                UInt16 new_hp = reader.ReadUInt16();
                if (IsDestroyable)
                {
                    // The received value is turned into a damage or repair amount so the module's
                    // events fire. For example, current 80 and received 50 gives delta -30 and
                    // applies 30 damage; received 100 gives a repair of 20.
                    Int32 delta = (Int32)new_hp - DamageModule.CurrentHitpoints;
                    if (delta < 0)
                        DamageModule.ApplyDamage((UInt16)(-delta), null, true);
                    else if (delta > 0)
                        DamageModule.Repair((UInt16)delta, null, true);
                }
            }
            // A smoothing factor of 1 means full weight on the old displayed state; the decay in
            // SetSyncDelay is meant to reduce it.
            this.CurrentSmoothing = 1.0f;
            ReceivedNetworkSync = true;
        }

        /// <summary>
        /// Compares against the orientation's previous-step values. A change in linear velocity
        /// flags both velocity and position. Rotation and angular velocity are flagged only when
        /// AutoSyncRotation is set.
        /// </summary>
        protected virtual void CheckForStateChanges()
        {
            if (OrientationObject.PreviousLinearVelocity != OrientationObject.LinearVelocity)
            {
                EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncLinearVelocity;
                EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncPosition;
            }
            if (OrientationObject.PreviousRotation != OrientationObject.Rotation && AutoSyncRotation)
                EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncRotation;
            if (OrientationObject.PreviousAngularVelocity != OrientationObject.AngularVelocity && AutoSyncRotation)
                EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncAngularVelocity;
        }

        /// <summary>
        /// In a Local session type nothing is sent and the call returns silently.
        /// </summary>
        public virtual void InvokeMethodOnNetworkShadows(String method)
        {
            if (IsNetworkShadow)
                throw new Exception("Network shadows cannot execute methods.");
            if (ParentModule.NetworkManager.ActiveSession.SessionType != NetworkSessionType.Local)
                ParentModule.ShadowManager.SendMethodInvokeToShadow(ID, method);
        }

        #endregion

        #endregion

        #region Damage Module Integration

        public Boolean IsDestroyable { get; protected set; }
        public Boolean IsDestroyed { get { return (IsDestroyable && DamageModule.IsDestroyed); } }
        public DamageModule DamageModule { get; protected set; }

        /// <summary>
        /// Implement and ReCondition check IsDestroyable, so a module created after them is not
        /// registered with DamageFramework or repaired until the next Implement or ReCondition.
        /// </summary>
        protected void InitializeDamageModule(UInt16 maxHP)
        {
            IsDestroyable = true;
            DamageModule = new DamageModule(this, maxHP);
            DamageModule.OnDamage += OnDamage;
            DamageModule.OnDestroyed += OnDestroyed;
            DamageModule.OnRepair += OnRepair;
        }

        /// <summary>
        /// Each of the three damage events only flags hitpoints for the next sync; overrides should
        /// keep the base call so the flag is still set.
        /// </summary>
        protected virtual void OnDestroyed(DamageModule module, Single damage_delta, Entity source)
        {
            EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncDamageModule;
        }

        protected virtual void OnDamage(DamageModule module, Single damage_delta, Entity source)
        {
            EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncDamageModule;
        }

        protected virtual void OnRepair(DamageModule module, Single repair_delta, Entity source)
        {
            EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncDamageModule;
        }

        #endregion

        #region Power Ups

        protected List<Powerup> ActivePowerups = new List<Powerup>();

        /// <summary>
        /// Fails if p is already active, or if the exact runtime type of any active powerup appears
        /// in p.NotStackable. The comparison is exact type equality, so subclasses of a listed type
        /// are not blocked. On success p is activated before being added.
        /// </summary>
        public Boolean AddPower(Powerup p)
        {
            if (p.IsActive)
                return false;
            if (p.NotStackable != null)
                foreach (Powerup power in this.ActivePowerups)
                {
                    Type t = power.GetType();
                    foreach (Type n in p.NotStackable)
                        if (n == t)
                            return false;
                }

            p.Activate(this);
            ActivePowerups.Add(p);
            return true;
        }

        /// <summary>
        /// Returns the first active powerup whose runtime type is exactly type, or null if none
        /// matches.
        /// </summary>
        public Powerup GetPowerup(Type type)
        {
            for (Int32 i = 0; i < ActivePowerups.Count; i++)
            {
                if (ActivePowerups[i].GetType() == type)
                    return ActivePowerups[i];
            }
            return null;
        }

        public void ClearPowerups()
        {
            // Iterates backwards so RemoveAt does not shift entries that have not been visited
            // yet.
            for (Int32 i = ActivePowerups.Count - 1; i >= 0; i--)
            {
                ActivePowerups[i].DeActivate();
                ActivePowerups.RemoveAt(i);
            }
        }

        /// <summary>
        /// Duration counts down by elapsed. For example, 0.05 remaining with elapsed 0.1 reaches
        /// -0.05, and the powerup is deactivated and removed in the same call.
        /// </summary>
        public void UpdatePowerups(float elapsed)
        {
            for (Int32 i = ActivePowerups.Count - 1; i >= 0; i--)
            {
                ActivePowerups[i].Duration -= elapsed;
                if (ActivePowerups[i].Duration <= 0.0f)
                {
                    ActivePowerups[i].DeActivate();
                    ActivePowerups.RemoveAt(i);
                }
            }
        }

        #endregion

        #region Velocity and Position

        public IEntityOrientation OrientationObject { get; protected set; }

        /// <summary>
        /// The setter always flags a position sync and mirrors the value into Position only when
        /// LockPositionToSimulation is set.
        /// </summary>
        [EntityFieldSave]
        public Vector2 SimulationPosition
        {
            get { return OrientationObject.Position; }
            set
            {
                EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncPosition;
                OrientationObject.Position = value;
                if (this.LockPositionToSimulation)
                    this.Position = value;
            }
        }
        /// <summary>
        /// Unlike position, setting rotation here flags nothing; rotation is sent when SetRotation
        /// is used or when CheckForStateChanges sees a change with AutoSyncRotation on.
        /// </summary>
        [EntityFieldSave]
        public float SimulationRotation
        {
            get { return OrientationObject.Rotation; }
            set
            {
                OrientationObject.Rotation = value;
            }
        }
        public Vector2 LinearVelocity
        {
            get { return OrientationObject.LinearVelocity; }
            set
            {
                OrientationObject.LinearVelocity = value;
            }
        }
        public float AngularVelocity
        {
            get { return OrientationObject.AngularVelocity; }
            set
            {
                OrientationObject.AngularVelocity = value;
            }
        }

        /// <summary>
        /// The displayed state, kept separate from the orientation object; Update overwrites it
        /// from SimulationPosition every frame.
        /// </summary>
        public Vector2 Position { get; protected set; }
        public virtual void SetPosition(Vector2 position)
        {
            EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncPosition;
            this.SimulationPosition = position;
            if (this.LockPositionToSimulation)
                this.Position = position;
        }
        /// <summary>
        /// Shifts both the displayed and the simulated position by the same offset, so they stay
        /// apart by the same amount.
        /// </summary>
        public void Move(Single x, Single y)
        {
            Position = new Vector2(Position.X + x, Position.Y + y);
            SimulationPosition = new Vector2(SimulationPosition.X + x, SimulationPosition.Y + y);
            EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncPosition;
        }

        public float Rotation { get; protected set; }
        public void SetRotation(float rot)
        {
            this.Rotation = rot;
            this.SimulationRotation = rot;
            EntitySyncFlags |= EntityNetSyncFlagsEnum.SyncRotation;
        }

        #endregion

        #region Others

        public Boolean Visible = true;
        protected bool CollisionImplemented = false;

        #endregion

        #region Methods

        /// <summary>
        /// Stores only; OrientationObject stays null until Initialize, so position members cannot
        /// be used before then.
        /// </summary>
        public Entity(GameModule game, Player p, UInt16 type)
        {
            this.Type = type;
            this.ParentModule = game;
            this.ControllingPlayer = p;
        }

        /// <summary>
        /// Runs in this order: mount list, sync delay, subclass physics, orientation choice,
        /// collision hook, then ReCondition. Initialized is set before ReCondition so the entity
        /// already counts as initialized when Implement runs.
        /// </summary>
        public virtual void Initialize()
        {
            AttachedMountPoints = new List<MountPoint>();
            this.AutoSyncPosition = true;
            this.SetSyncDelay(0.1f);
            InitializePhysicsAndCollision();

            if (CollisionBody != null)
                OrientationObject = this.CollisionBody;
            else
                OrientationObject = new StaticEntityOrientation();

            if (CollisionGeometry != null)
                this.CollisionGeometry.OnCollision = new Geom.CollisionEventHandler(OnCollision);
            Initialized = true;
            this.ReCondition(ControllingPlayer);
        }

        public void ReCondition() { ReCondition(this.ControllingPlayer); }
        /// <summary>
        /// Resets the entity for first use or reuse: the old ID is released first, then a new one
        /// is taken.
        /// </summary>
        public virtual void ReCondition(Player p)
        {
            this.ReleaseID();
            this.SentToGamers.Clear();

            if (p == null || !p.IsLocal)
                ID = (UInt16)Entity.EntityIDPool.RequestID();
            
            else
            {
                // For a local player with a network gamer, the ID comes from that player's block.
                // For example, gamer Id 0 with local number 5 gives 1005. The check throws if the
                // value runs past the block end, (Id + 1) * 1000 + 999.
                if (p.NetGamer != null)
                {
                    ID = (UInt16)((p.NetGamer.Id + 1) * 1000 + p.AvailableEntityIDs.RequestID());
                    if (ID > ((p.NetGamer.Id + 1) * 1000) + 999)
                        throw new Exception("Invalid!");
                }
                else
                {
                    // A local player without a network gamer is accepted only in a Local session,
                    // where the shared pool is used; in any other session type it throws.
                    if (ParentModule.NetworkManager.ActiveSession.SessionType == NetworkSessionType.Local)
                    {
                        ID = (UInt16)Entity.EntityIDPool.RequestID();
                    }
                    else
                        throw new Exception("Invalid signed in player combination!");
                }
            }
            this.ControllingPlayer = p;
            if (IsDestroyable)
                DamageModule.Repair();
            ClearPowerups();

            // These initial bits are replaced by SyncAll whenever Implement runs, since Implement
            // ends with ForceFullSync.
            EntitySyncFlags = EntityNetSyncFlagsEnum.SyncPosition | EntityNetSyncFlagsEnum.SyncRotation;
            DueForSync = true;
            this.ReceivedNetworkSync = false;
            this.IsFlaggedForRemoval = false;
            if (ShouldImplementSelf) 
                this.Implement();
            else
                ShouldImplementSelf = true;
            // Clears leftover motion so a recycled body does not keep its previous velocity.
            if (this.CollisionBody != null)
                CollisionBody.ResetDynamics(false);
                

            if (OrientationObject != null)
            {
                // Parks the entity at (-100,-100) and copies it into Position and a zero Rotation,
                // so both states agree until the real placement. SetPosition also flags a position
                // sync.
                SetPosition(new Vector2(-100.0f,-100.0f));
                Position = SimulationPosition;
                Rotation = 0.0f;
            }
        }

        public Boolean IsImplemented { get; private set; }
        /// <summary>
        /// Throws if already implemented. An entity registers as a shadow or as a master, never
        /// both, and as neither when both flags are false.
        /// </summary>
        public virtual void Implement()
        {
            if (IsImplemented)
                throw new Exception("This entity is already implemented!");
            ImplementCollision();
            if (IsNetworkShadow)
                ParentModule.ShadowManager.RegisterShadow(this);
            else if(IsNetworkMaster)
                ParentModule.ShadowManager.RegisterLocalSyncObject(this);
            if (IsDestroyable)
                DamageFramework.RegisterModule(DamageModule);
            IsImplemented = true;
            ForceFullSync();
        }

        /// <summary>
        /// Undoes Implement in the same order and with the same shadow-or-master choice; it throws
        /// if the entity is not implemented.
        /// </summary>
        public virtual void DeImplement()
        {
            if (!IsImplemented)
                throw new Exception("This entity should be implemented before trying to DeImplement it.");
            DeImplementCollision();
            if (IsNetworkShadow)
                ParentModule.ShadowManager.UnRegisterShadow(this);
            else if (IsNetworkMaster)
                ParentModule.ShadowManager.UnRegisterLocalSyncObject(this);
            if (IsDestroyable)
                DamageFramework.UnRegisterModule(DamageModule);
            IsImplemented = false;
        }

        /// <summary>
        /// Any pending entry in the simulator's remove lists is dropped before adding, so a body
        /// that was removed and added again is not left queued for removal. The
        /// CollisionImplemented flag prevents adding the same body twice.
        /// </summary>
        public virtual void ImplementCollision()
        {
            if (!CollisionImplemented && CollisionBody != null)
            {
                if (ParentModule.PhysicsSimulator.bodyRemoveList.Contains(CollisionBody))
                    ParentModule.PhysicsSimulator.bodyRemoveList.Remove(CollisionBody);

                ParentModule.PhysicsSimulator.Add(CollisionBody);
                if (CollisionGeometry != null)
                {
                    if (ParentModule.PhysicsSimulator.geomRemoveList.Contains(CollisionGeometry))
                        ParentModule.PhysicsSimulator.geomRemoveList.Remove(CollisionGeometry);
                    ParentModule.PhysicsSimulator.Add(CollisionGeometry);
                }
                this.CollisionImplemented = true;
            }
        }

        /// <summary>
        /// Dynamics are reset on removal as well as in ReCondition, so a removed body keeps no
        /// leftover motion.
        /// </summary>
        public virtual void DeImplementCollision()
        {
            if (CollisionImplemented && CollisionBody != null)
            {
                ParentModule.PhysicsSimulator.Remove(CollisionBody);
                CollisionBody.ResetDynamics(false);
                if (CollisionGeometry != null)
                    ParentModule.PhysicsSimulator.Remove(CollisionGeometry);
                this.CollisionImplemented = false;
            }
        }

        /// <summary>
        /// IsOnGround has slack: with contact at frame 0 the counter is 0; after frames 1 and 2
        /// without contact it is 1 and 2 and the entity is still grounded; at frame 3 it reaches 3,
        /// which is over 2, and IsOnGround becomes false.
        /// </summary>
        public virtual void Update(float elapsed)
        {
            #region Determine Ground Contact

            if (!IsCurrentlyOnGround)
            {
                this.UpdatesSinceGroundContact++;
                if (UpdatesSinceGroundContact > 2) 
                    this.IsOnGround = false;
            }
            else
                IsOnGround = true;
            this.IsCurrentlyOnGround = false;

            #endregion
            // Only masters run UpdateLocal (sync timer, change detection, mounting and input);
            // shadows just copy the received simulation state into Position and Rotation.
            if (!IsNetworkShadow)
            {
                UpdateLocal(elapsed);
                UpdateStatesWithoutSmoothing();
            }
            else
                UpdateStatesWithoutSmoothing();


            // Mount points are updated after this entity's position is final, so entities mounted
            // to them read this frame's values.
            for (int i = 0; i < AttachedMountPoints.Count; i++)
                AttachedMountPoints[i].Update();

            UpdatePowerups(elapsed);
        }

        private void UpdateStatesWithoutSmoothing()
        {
            this.Position = this.SimulationPosition;
            this.Rotation = this.SimulationRotation;
        }

        private void UpdateStatesWithSmoothing(float elapsed)
        {
                this.Position = Vector2.Lerp(this.SimulationPosition, this.Position, CurrentSmoothing);
                this.Rotation = MathHelper.Lerp(SimulationRotation, Rotation, CurrentSmoothing);
                this.CurrentSmoothing = MathHelper.Clamp(this.CurrentSmoothing - (SmoothingDecay * elapsed), 0.0f, 1.0f);
        }

        /// <summary>
        /// The sync timer and change detection run before mounting and input, so changes made here
        /// are first compared against the previous step on the next frame.
        /// </summary>
        protected virtual void UpdateLocal(float elapsed)
        {
            UpdateNetworking(elapsed);
            CheckForStateChanges();

            if (IsMounted)
            {
                SetPosition(ParentMount.WorldPosition);
                SetRotation(ParentMount.WorldRotation);
            }

            if (ControllingPlayer != null)
                UpdateInput(this.ControllingPlayer.Input, elapsed);
        }
        /// <summary>
        /// The countdown runs only while not due; WriteNetworkSync resets TimeToSync and DueForSync
        /// after each send.
        /// </summary>
        protected virtual void UpdateNetworking(float elapsed)
        {
            if (!DueForSync)
            {
                TimeToSync -= elapsed;
                if (TimeToSync <= 0.0f)
                    DueForSync = true;
            }
        }
        protected virtual void UpdateInput(PlayerInput input, float elapsed) { }
        public virtual void Draw() { throw new NotImplementedException(); }

        public virtual void Dispose()
        {
            // Only clears Initialized; subclasses add their own cleanup. Clearing it also makes
            // any later Remove a no-op.
            this.Initialized = false;
        }

        /// <summary>
        /// Runs once per life: Initialized and IsFlaggedForRemoval guard repeats until ReCondition
        /// clears the flag. Recycling takes priority. ExternallyManaged matters only when recycling
        /// is off, and then stops Dispose. The animation batch is disposed, but the reference is
        /// kept.
        /// </summary>
        public virtual void Remove()
        {
            if (this.Initialized && !this.IsFlaggedForRemoval)
            {
                if ((Flags & EntityFlags.EnableRecycle) == EntityFlags.EnableRecycle)
                    ParentModule.EntityFactory.DestroyEntity(this);
                else
                    if (!((Flags & EntityFlags.ExternallyManaged) == EntityFlags.ExternallyManaged))
                        Dispose();
                IsFlaggedForRemoval = true;
                if (AnimationBatch != null)
                    AnimationBatch.Dispose();
            }    
        }
        /// <summary>
        /// Uses the geometry's AABB when there is geometry, otherwise a 100 by 100 square centred
        /// on Position; for example, Position (300,200) gives X 250, Y 150.
        /// </summary>
        public virtual PrireBex.RectangleF CreateBoundsRectangleF()
        {
            PrireBex.RectangleF rect = new PrireBex.RectangleF();
            if (CollisionGeometry != null)
            {
                rect.X = CollisionGeometry.AABB.Min.X;
                rect.Y = CollisionGeometry.AABB.Min.Y;
                rect.Width= CollisionGeometry.AABB.Width;
                rect.Height= CollisionGeometry.AABB.Height;
            }
            else
            {
                rect.X = Position.X - 50.0f;
                rect.Y = Position.Y - 50.0f;
                rect.Width = 100.0f;
                rect.Height = 100.0f;
            }
            return rect;
        }


        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        public virtual void Refresh() { }
        #endregion
    }

    
}
