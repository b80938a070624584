/*
 * Holds one best-score entry (gamer tag, score, Live flag and tick count) as public fields, and is
 * marked serializable.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace BoatControl.Game
{
    [Serializable]
    public class BestScoreRecord
    {
        public string GamerTag;
        public ushort Score;
        public bool Live;
        public long Ticks;

        /// <summary>
        /// Leaves every field at its default: a null tag, a score of zero, false and zero ticks.
        /// </summary>
        public BestScoreRecord()
        {
        }

        public BestScoreRecord(string tag, ushort score, bool live, long ticks)
        {
            GamerTag = tag;
            Score = score;
            Live = live;
            Ticks = ticks;
        }
    }
}
