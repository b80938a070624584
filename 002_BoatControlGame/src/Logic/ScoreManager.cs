/*
 * Keeps the current score as an unsigned 16-bit count that goes up by one for each docked boat and
 * reports every change through OnScoreChanged.
 */
using Microsoft.Xna.Framework;
using PrireBex.Drawing;

namespace BoatControl.Game.Logic
{
    class ScoreManager
    {
        public delegate void ScoreChangedDelegate(ushort score);
        public event ScoreChangedDelegate OnScoreChanged;

        ushort m_points;
        public ushort Points
        {
            get { return m_points; }
            // Raises the event on every assignment, even when Reset sets a score that is already
            // zero.
            private set
            {
                m_points = value;
                if (OnScoreChanged != null)
                    OnScoreChanged(m_points);
            }
        }

        public void AwardBoatDocked()
        {
            Points += 1;
        }

        public void Reset()
        {
            Points = 0;
        }

        public void Update(float elapsed)
        {
        }
    }
}
