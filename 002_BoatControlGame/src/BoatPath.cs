/*
 * Stores one boat's drawn waypoints in a fixed array, clamping each point to the play area and
 * dropping points closer to the previous one than the resolution. Boat reads Waypoints up to
 * WaypointCount and calls Clear when its path is reset.
 */
using Microsoft.Xna.Framework;

namespace BoatControl.Game
{
    class BoatPath
    {
        private const int MAX_WAYPOINTS = 100;
        private const int BOUNDARY_WAYPOINTS = 2;
        private const float WAYPOINT_RESOLUTION = 20f;

        public bool IsFull
        {
            get { return WaypointCount >= MAX_WAYPOINTS; }
        }

        public int WaypointCount { get; private set; }
        /// <summary>
        /// The two slots beyond MAX_WAYPOINTS take forced points, which skip the IsFull check.
        /// </summary>
        public Vector2[] Waypoints = new Vector2[MAX_WAYPOINTS + BOUNDARY_WAYPOINTS];

        public BoatPath()
        {
            for (int i = 0; i < Waypoints.Length; i++)
                Waypoints[i] = Vector2.Zero;
        }

        /// <summary>
        /// Only the count is reset; old points stay in the array but are never read past
        /// WaypointCount.
        /// </summary>
        public void Clear()
        {
            WaypointCount = 0;
        }

        public void RecordPosition(Vector2 point)
        {
            RecordPosition(point, false);
        }

        public void RecordPosition(Vector2 point, bool force)
        {
            if (!force && IsFull)
                return;

            // keep point within world bounds
            if (point.X < Constants.C_RETICLE_BOUNDS_LEFT)
                point.X = Constants.C_RETICLE_BOUNDS_LEFT;
            else if (point.X > Constants.C_RETICLE_BOUNDS_RIGHT)
                point.X = Constants.C_RETICLE_BOUNDS_RIGHT;

            if (point.Y < Constants.C_RETICLE_BOUNDS_TOP)
                point.Y = Constants.C_RETICLE_BOUNDS_TOP;
            else if (point.Y > Constants.C_RETICLE_BOUNDS_BOTTOM)
                point.Y = Constants.C_RETICLE_BOUNDS_BOTTOM;

            if (WaypointCount == 0)
            {
                Waypoints[0] = point;
            }
            else
            {
                Vector2 last = Waypoints[WaypointCount - 1];

                // avoid cluttering path with too small waypoints
                if (!force && Vector2.Distance(last, point) < WAYPOINT_RESOLUTION)
                    return;

                Waypoints[WaypointCount] = point;
            }

            WaypointCount++;
        }
    }
}
