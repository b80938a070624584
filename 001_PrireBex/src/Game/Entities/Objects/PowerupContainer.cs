using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using PrireBex.Effects.Particles;
using PrireBex.Extensions;
using PrireBex.Physics.Collisions;

namespace PrireBex.Game.Entities.Objects
{
    public abstract class PowerupContainer : Entity
    {
                #region Member Variables

                /// <summary>
                ///   Specifies whether or not this powerup has provided a powerup to an entity
                /// </summary>
                protected bool HasBeenAwarded;

                protected Microsoft.Xna.Framework.Graphics.Texture2D Icon;
                protected Vector2 Origin;

                private SoundEffect CollisionWithWorldSoundEffect;
                private SoundEffectInstance CollisionWithWorldSoundEffectInstance;

                private SoundEffect PowerupGivenSoundEffect;
                private SoundEffectInstance PowerupGivenSoundEffectInstance;

                private ParticleEffectInstance ParticleEffectInstance;

                private static int m_live_powerups;
                #endregion

                #region Public Properties

                /// <summary>
                ///   Gets or sets the number of currently active powerups
                /// </summary>
                public static int LivePowerups { get { return m_live_powerups; } protected set { m_live_powerups = value; } }

                #endregion

                #region Constructors

                /// <summary>
                ///   Initializes a new instance of the <see cref="PowerupContainer"/> object.
                /// </summary>
                /// <param name="gm">The game module this entity is to be used in</param>
                /// <param name="p">The player this entity is to be bound to</param>
                /// <param name="type">The type of this instance</param>
                public PowerupContainer(GameModule gm, Player p, ushort type)
            : base(gm, p, type)
                {
                    IsTemporary = true;
                }

                #endregion

                #region Public Methods

                /// <summary>
                ///   Reinitializes the powerup for reuse when a new game is started
                /// </summary>
                public override void ReCondition(Player p)
                {
                    base.ReCondition(p);

                    HasBeenAwarded = false;
                }

                /// <summary>
                ///   Gives the specified entity the carried powerup
                /// </summary>
                /// <param name="e">The entity receiving the powerup, if valid</param>
                public abstract bool GivePowerup(Entity e);

                /// <summary>
                /// Prepares the powerup for being implemented in the entity manager
                /// </summary>
                public override void Implement()
                {
                    base.Implement();
                    ParticleEffectInstance.IsActive = true;
                    LivePowerups++;
                }

                /// <summary>
                /// Prepares the programmical instance of this entity to be removed from the Entity Manager
                /// </summary>
                public override void DeImplement()
                {
                    base.DeImplement();
                    ParticleEffectInstance.IsActive = false;
                    LivePowerups--;
                }

                /// <summary>
                ///   Called when this object is dectected to be in a collision state
                /// </summary>
                /// <param name="g1">The geom belonging to this instance</param>
                /// <param name="g2">The geom belonging to another instance</param>
                /// <param name="cList">The list of collisions between the geoms</param>
                /// <returns>
                ///   True if collision is to be ignored by the body.Also, 
                ///   true if the entity is a projectile, for ommitting contacts.
                /// </returns>
                protected override bool OnCollision(Geom g1, Geom g2, ContactList cList)
                {
                    if (g1 == CollisionGeometry)
                    {
                        if (g2.Body.SourceEntity != null)
                        {
                            return OnEntityCollision(g2, cList);
                        }
                        else
                        {
                            if (LinearVelocity.Length() * Math.Abs(Vector2.Dot(Vector2.Normalize(LinearVelocity), cList[0].Normal)) > 20)
                                PlayCollisionWithWorldSound();
                            return true;
                        }
                    }
                    else if (g2 == CollisionGeometry)
                    {
                        if (g1.Body.SourceEntity != null)
                        {
                            return OnEntityCollision(g1, cList);
                        }
                        else
                        {
                            if (LinearVelocity.Length() * Math.Abs(Vector2.Dot(Vector2.Normalize(LinearVelocity), cList[0].Normal)) > 20)
                                PlayCollisionWithWorldSound();
                            return true;
                        }
                    }
                    else
                        throw new InvalidOperationException();
                }

                /// <summary>
                ///   Called when a collision has been made with another entity.
                /// </summary>
                /// <param name="eGeom">The collision geometry of the entity</param>
                /// <param name="cList">A reference to the list of contacts</param>
                /// <returns>True if the collision should not be considered.</returns>
                public virtual bool OnEntityCollision(Geom eGeom, ContactList cList)
                {
                    var eEnt = eGeom.Body.SourceEntity;

                    if (!eGeom.IsSensor && eGeom.Body.IsStatic)
                    {
                        if (LinearVelocity.Length() * Math.Abs(Vector2.Dot(Vector2.Normalize(LinearVelocity), cList[0].Normal)) > 20)
                            PlayCollisionWithWorldSound();
                        return true;
                    }
                    else if (eGeom.Body.SourceEntity is Projectile)
                        return true;
                    else if (IsNetworkShadow) // If collision was made with a remote powerup, we will rely on network messages for gathering the powerup, and just bounce off the entity, rather than take the powerup
                        return false;
                    else
                    {
                        if (!HasBeenAwarded && GivePowerup(eEnt))
                        {
                            HasBeenAwarded = true;
                            SendGivePowerupMessage(eEnt.IsNetworkShadow ? eEnt.NetworkShadowID : eEnt.ID);
                            PlayPowerupGiveSound();
                            Remove();
                        }

                        return false;
                    }
                }

                /// <summary>
                /// Gives the powerup to a remote player
                /// </summary>
                /// <param name="eid">The ID of the player that has collided with the powerup</param>
                public void GivePowerup(ushort eid)
                {
                    Entity eEnt = ParentModule.EntityManager.GetNetworkEntity(eid);

                    if (eEnt != null)
                    {
                        GivePowerup(eEnt);
                        PlayPowerupGiveSound();
                        Remove();
                    }
                }

                /// <summary>
                /// This method is called every frame, and updates the position of the entity.
                /// </summary>
                /// <param name="elapsed">The amount of time that elapsed before this update and the last Update call.</param>
                public override void Update(float elapsed)
                {
                    base.Update(elapsed);

                    if (ParticleEffectInstance != null)
                        ParticleEffectInstance.Position = Position;
                }

                /// <summary>
                ///   Draws the entity
                /// </summary>
                public override void Draw()
                {
                    if (Icon != null)
                        ParentModule.SpriteBatch.Draw(Icon, Position.ToIntVector2(), null, Microsoft.Xna.Framework.Color.White, Rotation, Origin, 1.0f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 1.0f);
                }

                public override void Dispose()
                {
                    base.Dispose();
                    ParticleEffectInstance.Dispose();
                }

                #endregion

                #region Protected Methods

                protected void InitializeIcon(string iconPath)
                {
                    Icon = ParentModule.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourcePool.Game, iconPath);
                    Origin = new Vector2(Icon.Width / 2, Icon.Height / 2);
                }

                public void LoadCollisionWithWorldSound(string soundPath)
                {
                    CollisionWithWorldSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game, soundPath);
                }

                private void PlayCollisionWithWorldSound()
                {
                    if (CollisionWithWorldSoundEffect != null)
                    {
                        if (CollisionWithWorldSoundEffectInstance == null)
                            CollisionWithWorldSoundEffectInstance = ParentModule.SoundManager.PlayPositionalSound(CollisionWithWorldSoundEffect, this, 0.75f);
                        else
                        {
                            // If already stopped, replay the sound
                            if (CollisionWithWorldSoundEffectInstance.State == SoundState.Stopped)
                                ParentModule.SoundManager.PlayPositionalSound(CollisionWithWorldSoundEffectInstance, this, 0.75f);
                        }
                    }
                }

                public void LoadPowerupGivenSound(string soundPath)
                {
                    PowerupGivenSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game, soundPath);
                }

                public void UnloadPowerupGivenSound()
                {
                    PowerupGivenSoundEffect = null;

                    if (PowerupGivenSoundEffectInstance != null)
                    {
                        if (PowerupGivenSoundEffectInstance.State != SoundState.Stopped)
                            PowerupGivenSoundEffectInstance.Stop();

                        PowerupGivenSoundEffectInstance = null;
                    }
                }

                private void PlayPowerupGiveSound()
                {
                    if (PowerupGivenSoundEffect != null)
                    {
                        if (PowerupGivenSoundEffectInstance == null)
                            PowerupGivenSoundEffectInstance = ParentModule.SoundManager.PlayPositionalSound(PowerupGivenSoundEffect, this.Position, 0.75f);
                        else
                        {
                            // If already stopped, replay the sound
                            if (PowerupGivenSoundEffectInstance.State == SoundState.Stopped)
                                ParentModule.SoundManager.PlayPositionalSound(PowerupGivenSoundEffectInstance, this.Position, 0.75f);
                        }
                    }
                }

                protected string EmitterPath
                {
                    set
                    {
                        ParticleEffectInstance = ParentModule.EffectManager.ParticleManager.RequestEffect(value);
                        ParticleEffectInstance.KeepAlive = true;
                        ParticleEffectInstance.LoopEffect = true;
                    }
                }

                #endregion

                #region Private Methods

                private void SendGivePowerupMessage(ushort sid)
                {
                    var shadow = ParentModule.NetworkManager.MessageManager.BeginShadowMessage(this.ID);

                    shadow.Write((byte)MessageType.GivePowerup);
                    shadow.Write(sid);
                    ParentModule.NetworkManager.MessageManager.SendShadowMessage();
                }

                #endregion

                #region Network Methods

                public override void ReadNetworkMessage(PacketReader reader)
                {
                    MessageType messageType = (MessageType)reader.ReadByte();

                    switch (messageType)
                    {
                        case MessageType.GivePowerup:
                            GivePowerup(reader.ReadUInt16());
                            Remove();
                            break;
                    }
                }

                #endregion

    }
}
