/*
 * Adds up vibration strength from overlapping rumbles that each fade linearly. Rumble takes a
 * record from a fixed pool of 50 and adds its amount to CurrentRumble. UpdateRumble drains every
 * active record by falloff times elapsed, takes the same amount off CurrentRumble, and returns
 * spent records to the pool.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PrireBex.Game
{
    public class RumbleManager
    {
        protected class RumbleQueueRecord
        {
            public float RumbleAmount;
            public float RumbleFalloff;
        }

        protected RumbleQueueRecord[] RumbleRecords;
        protected Queue<RumbleQueueRecord> FreeRumbleRecords;

        public float CurrentRumble { get; protected set; }

        public RumbleManager()
        {
            RumbleRecords = new RumbleQueueRecord[50];
            FreeRumbleRecords = new Queue<RumbleQueueRecord>();
            for (int i = 0; i < RumbleRecords.Length; i++)
            {
                RumbleRecords[i] = new RumbleQueueRecord();
                FreeRumbleRecords.Enqueue(RumbleRecords[i]);
            }
        }

        public void Rumble(float amount, float falloff)
        {
            //ignore blank rumbles
            if ((amount == 0) || (falloff == 0)) return;

            if (FreeRumbleRecords.Count == 0) throw new Exception("Overran rumble buffer!");

            RumbleQueueRecord record = FreeRumbleRecords.Dequeue();

            record.RumbleAmount = amount;
            record.RumbleFalloff = falloff;

            CurrentRumble += amount;
        }

        public void UpdateRumble(float elapsed)
        {
            for (int i = 0; i < RumbleRecords.Length; i++)
            {
                RumbleQueueRecord record = RumbleRecords[i];

                // For example, amount 1.0 with falloff 2.0 and elapsed 0.25 removes 0.5 per
                // update, so the rumble ends after two updates.
                if (record.RumbleAmount > 0)
                {
                    float rumble = record.RumbleFalloff * elapsed;
                    // The clamp keeps the last step from taking more off CurrentRumble than this
                    // record added to it.
                    if (rumble > record.RumbleAmount) rumble = record.RumbleAmount;

                    CurrentRumble -= rumble;
                    record.RumbleAmount -= rumble;

                    if (record.RumbleAmount <= 0)
                    {
                        FreeRumbleRecords.Enqueue(record);
                    }
                }
            }
        }
    }
}
