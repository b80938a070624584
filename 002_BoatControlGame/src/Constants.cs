using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex;
using PrireBex.Extensions;
using PrireBex.Game;
using Microsoft.Xna.Framework.Storage;

namespace BoatControl.Game
{
    /// <summary>
    /// This class stores high-level constant values
    /// </summary>
    static class Constants
    {
        //Points to earn for each boat safely docked
        public const ushort C_SCORE_PER_BOAT_DOCKED = 1;

        //Limit for the score before the game will end in trial mode
        public const ushort C_SCORE_MAX_TRIAL = 12;


        //Maximum number of waypoints a boat is allowed to have
        public const int C_BOAT_PATH_MAX_WAYPOINTS = 100;

        //Minimum distance a new waypoint must be from the previous one
        public const int C_BOAT_PATH_MIN_DISTANCE = 20;

        //Number of waypoints autopilot adds to the end of a boats path (port and docking point)
        public const int C_BOAT_DOCK_PATH_POINTS = 2;

        //Amount, in radians, that a boat turns between two frames of its sprite sheet
        public const float C_BOAT_ROTATION_PER_FRAME = 0.07570103f;


        //Length of time a boat's alert animation lasts in seconds
        public const float C_BOAT_ALERT_DURATION = 0.5f; //in seconds

        //Radius multiple at which the game will give a boat an indicator
        public const float C_BOAT_WARNING_RADIUS_MULTIPLE = 1.25f;

        //Range a boat must be within a land mass to trigger a warning
        public const float C_BOAT_LAND_WARNING_RADIUS = 45f;

        //Minimum dot product between a boat's heading and a land mass to trigger a warning
        public const float C_BOAT_LAND_WARNING_DOT_MIN = 0.7f;


        //Length of time the spawn manager waits between boats in seconds
        public const float C_BOAT_SPAWN_DELAY = 12.0f;

        //Random component of boat spawn delay: up to a quarter of the delay is added
        public const float C_BOAT_SPAWN_RANDOM = 0.25f;

        //Rate a boat's spawn delay accelerates
        public const float C_BOAT_SPAWN_ACCEL = 0.004f;

        //Minimum spawning delay regardless of boat count
        public const float C_BOAT_SPAWN_MIN = 4f;


        //Delay added to the next spawn for each boat still at sea
        public const float C_BOAT_SPAWN_UNDOCKED_DELAY = 0.05f;

        //Chance that the spawn delay will be shortened
        public const float C_BOAT_QUICKSPAWN_PROBABILITY = 0.1f;

        //Chance that the next boat follows in a quick burst
        public const float C_BOAT_DOUBLESPAWN_PROBABILITY = 0.05f;


        //Maximum number of boats allowed at any time
        public const int C_BOAT_MAX_BOATS = 20;


        //Speed of the reticle in its normal control mode
        public const float C_RETICLE_SPEED_NORMAL = 600;

        //Speed of the reticle when manipulating a boat path
        public const float C_RETICLE_SPEED_PATHING = 250;

        //Multiplier set on the reticle while a trigger is held
        public const float C_RETICLE_SPEED_MODIFIER = 2.0f;


        //Sensitivity modifiers (stored values are multiplied by the sensitivity setting) 
        public const float C_SENSITIVITY_MODIFIER_HIGH = 1.25f;
        public const float C_SENSITIVITY_MODIFIER_MEDIUM = 1.0f;
        public const float C_SENSITIVITY_MODIFIER_LOW = 0.75f;


        //Bounds that hold the incoming boat indicators on screen
        public const int C_SCREEN_BOUND_LEFT = 100;
        public const int C_SCREEN_BOUND_RIGHT = 1180;

        public const int C_SCREEN_BOUND_TOP = 50;
        public const int C_SCREEN_BOUND_BOTTOM = 670;


        //Bounds on the reticle's renderable area
        public const int C_RETICLE_BOUNDS_LEFT = 50;
        public const int C_RETICLE_BOUNDS_RIGHT = 1230;

        public const int C_RETICLE_BOUNDS_TOP = 35;
        public const int C_RETICLE_BOUNDS_BOTTOM = 685;


        //Determines the color at which boats with autopilot on should be drawn
        public static Color C_BOAT_AUTOPILOT_COLOR = new Color((byte)255, (byte)255, (byte)255, (byte)150);

        //Determines the color at which boat paths are drawn
        public static Color C_BOAT_PATH_COLOR = new Color((byte)255, (byte)255, (byte)255, (byte)225);
    }
}
