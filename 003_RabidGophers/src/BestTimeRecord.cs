/*
 * Serializable record of one best time: a gamer tag, a float time and a Live flag, all public
 * fields.
 */
using System;

namespace RabidGophers
{
    [Serializable()]
    public class BestTimeRecord
    {
        public string GamerTag;
        public float Time;
        public bool Live;


        public BestTimeRecord()
        {

        }

        public BestTimeRecord(string tag, float time, bool live)
        {
            this.GamerTag = tag;
            this.Time = time;
            this.Live = live;
        }
    }
}
