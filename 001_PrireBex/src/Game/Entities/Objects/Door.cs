/*
 * A door that opens when an allowed entity touches it and can close itself after a delay. Opening
 * and closing play instructions from the door's AnimationBatch, chosen by DoorOpenAnimation and
 * DoorCloseAnimation. The state moves from Closed to Openning, Open, Closing and back to Closed.
 * When AutoClose is set, each finished open animation schedules CloseDoor on the module's
 * TaskScheduler. Network shadows never start either animation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PrireBex.Animation;
using PrireBex.Game.Level.Layout;
using PrireBex.Drawing;
using PrireBex.Physics;
using PrireBex.Physics.Collisions;

namespace PrireBex.Game.Entities.Objects
{
    public class Door : RigidDecoration
    {
        protected DoorState CurrentDoorState = DoorState.Closed;
        /// <summary>
        /// Zero means no auto-close task is pending; the ID is kept so the task can be cancelled.
        /// </summary>
        uint AutoCloseTaskID = 0;

        [EntityFieldSave]
        public DoorFlags CurrentDoorSettings { get; set; }

        [EntityFieldSave]
        public byte DoorOpenAnimation { get; set; }

        [EntityFieldSave]
        public byte DoorCloseAnimation { get; set; }

        /// <summary>
        /// Passed straight to the task scheduler as the delay before CloseDoor runs.
        /// </summary>
        [EntityFieldSave]
        public float AutoCloseDelay = 5.0f;

        [EntityFieldSave]
        public byte AllowedTeam { get; set; }

        [EntityFieldSave]
        public System.Type AllowedType { get; set; }

        public Door(GameModule gm, Player p, ushort t) : base(gm, p, t) 
        {
            // New doors auto-close and have no team or type filter.
            this.CurrentDoorSettings = DoorFlags.AutoClose;
        }

        protected override bool OnCollision(Geom g1, Geom g2, ContactList cList)
        {
            // Takes the entity on the body that is not this door; a body without an entity is
            // ignored.
            Entity collidingEntity = g1.Body == this.CollisionBody ? g2.Body.SourceEntity : g1.Body.SourceEntity;
            if (collidingEntity == null) return true;

            // With both TeamSpecific and TypeSpecific set, the entity must pass both checks.
            if ((CurrentDoorSettings & DoorFlags.TeamSpecific) == DoorFlags.TeamSpecific)
            {
                if (this.AllowedTeam != collidingEntity.ControllingPlayer.Team) return true;
            }

            if ((CurrentDoorSettings & DoorFlags.TypeSpecific) == DoorFlags.TypeSpecific)
            {
                // This is an exact type match, so a subclass of AllowedType does not open the
                // door.
                if (collidingEntity.GetType() != this.AllowedType) return true;
            }

            OpenDoor();

            return true;
        }

        public void OpenDoor()
        {
            if (this.AnimationBatch == null) return;
            if (this.IsNetworkShadow) return;
            
            // Open and Openning are left untouched, so repeated collisions while the door is
            // opening or open do nothing.
            switch(CurrentDoorState)
            {
                case DoorState.Closed:
                    // The finished callback marks the door Open and, with AutoClose set, stores
                    // the task ID so that CloseDoor or Remove can cancel it.
                    AnimationBatch.ExecuteInstruction(this, AnimationBatch.Instructions[this.DoorOpenAnimation], delegate() {
                        this.CurrentDoorState = DoorState.Open;
                        if((CurrentDoorSettings & DoorFlags.AutoClose) == DoorFlags.AutoClose)
                        {
                            this.AutoCloseTaskID = ParentModule.TaskScheduler.ScheduleTask(this.AutoCloseDelay, this.CloseDoor, false);
                        }
                    });
                    CurrentDoorState = DoorState.Openning;
                    break;

                // A door that is partly closed is stopped and reversed from where it stands,
                // rather than restarting from closed.
                case DoorState.Closing:
                    AnimationBatch.EndAllAnimations();
                    AnimationBatch.ExecuteInstructionFromCurrentState(this, AnimationBatch.Instructions[this.DoorOpenAnimation], delegate() {
                        this.CurrentDoorState = DoorState.Open;
                        if((CurrentDoorSettings & DoorFlags.AutoClose) == DoorFlags.AutoClose)
                        {
                            this.AutoCloseTaskID = ParentModule.TaskScheduler.ScheduleTask(this.AutoCloseDelay, this.CloseDoor, false);
                        }
                    });
                    CurrentDoorState = DoorState.Openning;
                    break;
            }
        }

        public void CloseDoor()
        {
            if (this.AnimationBatch == null) return;
            if (this.IsNetworkShadow) return;
            // Any pending auto-close is cancelled first, whatever the current state.
            if (this.AutoCloseTaskID != 0) this.ParentModule.TaskScheduler.CancelTask(this.AutoCloseTaskID);

            // Closed and Closing are ignored.
            switch (CurrentDoorState)
            {
                case DoorState.Open:
                    AnimationBatch.ExecuteInstruction(this, AnimationBatch.Instructions[this.DoorCloseAnimation], delegate() {
                        this.CurrentDoorState = DoorState.Closed;
                    });
                    CurrentDoorState = DoorState.Closing;
                    break;

                // An opening door is stopped and reversed from its current pose.
                case DoorState.Openning:
                    AnimationBatch.EndAllAnimations();
                    AnimationBatch.ExecuteInstructionFromCurrentState(this, AnimationBatch.Instructions[this.DoorCloseAnimation], delegate()
                    {
                        this.CurrentDoorState = DoorState.Closed;
                    });
                    CurrentDoorState = DoorState.Closing;
                    break;
            }
        }

        /// <summary>
        /// Readies a recycled door to open again, closed and with no close pending.
        /// </summary>
        public override void ReCondition(Player p)
        {
            base.ReCondition(p);
            CurrentDoorState = DoorState.Closed;
            AutoCloseTaskID = 0;
        }

        public override void Remove()
        {
            // Cancels the pending close so the scheduler does not call CloseDoor on a removed
            // door.
            if (this.AutoCloseTaskID != 0) this.ParentModule.TaskScheduler.CancelTask(this.AutoCloseTaskID);
            base.Remove();
        }
    }
}
