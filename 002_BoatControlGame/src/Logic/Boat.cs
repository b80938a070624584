/*
 * Simulates each boat frame by frame and holds the island blocks it can hit. Spawn sets a boat up.
 * Update then advances it along the waypoints of its BoatPath, eases its heading toward the
 * desired rotation, moves it by its per-frame velocity and reflects it off the play-area edges.
 * The CheckCollision overloads test against another boat or a world block. They raise proximity
 * alerts, which Update expires after half a second, and confirm hits through IntersectPixels using
 * each side's WorldTransform. WorldManager loads two islands and draws them in a background pass
 * and a foreground pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrireBex;
using PrireBex.Effects.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using BoatControl.Game;

namespace BoatControl.Game.Logic
{
    /// <summary>
    /// Spawn resets all per-boat state, so one instance can be spawned again after use.
    /// </summary>
    class Boat
    {
        // public, changed from outside logic
        public bool IsActive;
        public bool IsDockBound;
        public bool IsAutoPilot;
        public bool IsOnScreen;

        #region Matrices and Vectors
        // back reference
        protected BoatManager Manager;
        
        // transforms
        private bool m_transform_dirty = true;
        private Matrix m_world_transform;

        /// <summary>
        /// Maps collision-mask pixels to world space: shifts them so a quarter of BoatOrigin is the
        /// pivot, rotates by Rotation, scales by four and moves to Position. The result is cached
        /// until Update sets the dirty flag, so several collision tests in one frame share one
        /// build.
        /// </summary>
        public Matrix WorldTransform
        {
            get
            {
                if (m_transform_dirty)
                {
                    m_world_transform =
                        Matrix.CreateTranslation(new Vector3(-Definition.BoatOrigin * 0.25f, 0.0f)) *
                        Matrix.CreateRotationZ(Rotation) *
                        Matrix.CreateScale(4f) *
                        Matrix.CreateTranslation(new Vector3(Position, 0));
                    m_transform_dirty = false;
                }

                return m_world_transform;
            }
        }

        /// <summary>
        /// Unit vector toward the current target; m_velocity is this direction times
        /// Definition.Speed and is added whole on each Update, so it is a distance per frame.
        /// </summary>
        protected Vector2 m_desired_direction;
        protected Vector2 m_position;
        protected Vector2 m_velocity;
        public Vector2 Position { get { return m_position; } }
        public Vector2 Velocity { get { return m_velocity; } }
        #endregion

        #region Rotation
        public ParticleEffectInstance WakeEffect;
        public int RotationFrame {
            get { return m_rotationFrame; }
            private set { m_rotationFrame = value; }
        }
        public float Rotation {
            get { return m_rotation; }
            private set { m_rotation = value; }
        }
        public float DesiredRotation {
            get { return m_desired_rotation; }
            private set { m_desired_rotation = value; }
        }
        private int m_rotationFrame;
        private float m_rotation;
        private float m_desired_rotation;
        #endregion

        #region Definition and Path
        public BoatDefinition Definition {
            get { return m_def; }
            protected set { m_def = value; }
        }
        private BoatDefinition m_def;
        public BoatPath Path = new BoatPath();

        /// <summary>
        /// Setting CurrentWaypoint to -1 with FindNewWaypoint true makes the next
        /// SelectNextWaypoint pick index 0 once the path has points; until then the test -1 &lt;
        /// WaypointCount - 1 fails and the boat keeps its velocity.
        /// </summary>
        public void ClearPath()
        {
            Path.Clear();
            CurrentWaypoint = -1;
            IsDockBound = false;
            FindNewWaypoint = true;
        }

        /// <summary>
        /// Advances only while a later waypoint exists; at the last one nothing changes,
        /// FindNewWaypoint stays true and the boat carries on with its last velocity until an edge
        /// bounces it.
        /// </summary>
        public void SelectNextWaypoint()
        {
            if (CurrentWaypoint < Path.WaypointCount - 1)
            {
                CurrentWaypoint++;
                // Velocity is re-aimed at once, while Rotation only follows DesiredRotation over
                // later frames, so the hull image can lag the actual course.
                m_desired_direction = Vector2.Normalize(Path.Waypoints[CurrentWaypoint] - m_position);
                DesiredRotation = (float)Math.Atan2(m_desired_direction.Y, m_desired_direction.X);
                m_velocity.X = m_desired_direction.X * Definition.Speed;
                m_velocity.Y = m_desired_direction.Y * Definition.Speed;
                FindNewWaypoint = false;
            }
        }

        public bool FindNewWaypoint {
            get { return m_find_waypoint; }
            private set { m_find_waypoint = value; }
        }
        public int CurrentWaypoint {
            get { return m_current_waypoint; }
            private set { m_current_waypoint = value; }
        }
        private bool m_find_waypoint;
        private int m_current_waypoint;
        #endregion

        #region Alerts and Collision
        public bool IsAlertActive {
            get { return m_alert_active; }
            private set { m_alert_active = value; }
        }
        public float AlertDuration {
            get { return m_alert_duration; }
            private set { m_alert_duration = value; }
        }
        private bool m_alert_active = false;
        private float m_alert_duration = 0f;

        public void RaiseProximityAlert()
        {
            IsAlertActive = true;
            AlertDuration = 0f;
        }

        public Boat(BoatManager manager)
        {
            Manager = manager;
        }

        /// <summary>
        /// Example: radii 20 and 30 give a collisionSpace of 50; both boats get an alert below 62.5
        /// apart, and the costly pixel test runs only below 50. The alert is raised on both boats,
        /// so each pair needs testing only once.
        /// </summary>
        public bool CheckCollision(Boat b2)
        {
            // step 1: proximity test for fast, early reject
            float distance = Vector2.Distance(m_position, b2.Position);
            float collisionSpace = (Definition.CollisionRadius + b2.Definition.CollisionRadius);
            if (distance < collisionSpace * Constants.C_BOAT_WARNING_RADIUS_MULTIPLE)
            {
                RaiseProximityAlert();
                b2.RaiseProximityAlert();
                
                // step 2: actual intersection test
                if (distance < collisionSpace)
                {
                    if (IntersectPixels(
                        WorldTransform, Definition.CollisionSize.X, Definition.CollisionSize.Y, ref Definition.CollisionData,
                        b2.WorldTransform, b2.Definition.CollisionSize.X, b2.Definition.CollisionSize.Y, ref b2.Definition.CollisionData))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Approximates the block by its bounding rectangles: clamping Position into a rectangle
        /// finds its nearest point, and the boat counts as touching when that point lies within its
        /// CollisionRadius.
        /// </summary>
        public bool CheckCollision(WorldBlock wb)
        {
            // handcrafted approximation for simplicity
            Vector2 closest = Vector2.Zero;

            // step 1. test for alarms
            if (wb.HasAlarms)
            {
                // An alarm point counts when it lies within 45 plus the boat's radius, e.g. 65 for
                // radius 20.
                float collision_range = Constants.C_BOAT_LAND_WARNING_RADIUS + Definition.CollisionRadius;

                closest.X = MathHelper.Clamp(Position.X, wb.WorldAlarmBounds.X, wb.WorldAlarmBounds.Right);
                closest.Y = MathHelper.Clamp(Position.Y, wb.WorldAlarmBounds.Y, wb.WorldAlarmBounds.Bottom);

                if (Vector2.Distance(closest, Position) < Definition.CollisionRadius)
                {
                    for (int i = 0, ii = wb.WorldAlarms.Length; i < ii; i++)
                    {
                        if (Vector2.Distance(wb.WorldAlarms[i], Position) < collision_range)
                        {
                            closest.X = wb.WorldAlarms[i].X - Position.X;
                            closest.Y = wb.WorldAlarms[i].Y - Position.Y;
                            closest.Normalize();

                            // closest now holds the unit direction to the alarm point; a dot
                            // product above 0.7 with the heading means the point lies within
                            // roughly 45 degrees ahead, so hazards behind or beside the boat raise
                            // no alert. The loop stops at the first match, since one alert is
                            // enough.
                            if (Vector2.Dot(closest, m_desired_direction) > Constants.C_BOAT_LAND_WARNING_DOT_MIN)
                            {
                                RaiseProximityAlert();
                                break;
                            }
                        }
                    }
                }
            }

            // step 2: collision is next priority
            if (wb.HasCollision)
            {
                // Runs even when an alarm fired, so an alert never hides a hit; closest is
                // overwritten here.
                closest.X = MathHelper.Clamp(Position.X, wb.WorldCollisionBounds.X, wb.WorldCollisionBounds.Right);
                closest.Y = MathHelper.Clamp(Position.Y, wb.WorldCollisionBounds.Y, wb.WorldCollisionBounds.Bottom);

                if (Vector2.Distance(closest, Position) < Definition.CollisionRadius)
                {
                    if (IntersectPixels(
                        WorldTransform, Definition.CollisionSize.X, Definition.CollisionSize.Y, ref Definition.CollisionData,
                        wb.WorldTransform, wb.WorldCollisionBounds.Width, wb.WorldCollisionBounds.Height, ref wb.CollisionData))
                    {
                        return true;
                    }
                }
            }

            // no collision detected
            return false;
        }

        /// <summary>
        /// Walks every pixel of mask A, maps it into B's pixel grid and returns true at the first
        /// pair where both masks are set; pixels that land outside B are skipped. Masks are
        /// row-major with index x + y * width. The cost is up to widthA * heightA steps.
        /// </summary>
        public static bool IntersectPixels(
            Matrix transformA, int widthA, int heightA, ref bool[] dataA,
            Matrix transformB, int widthB, int heightB, ref bool[] dataB)
        {
            // Combining A's transform with the inverse of B's turns A pixel coordinates into B
            // pixel coordinates. Because the mapping is affine, one step vector per axis replaces
            // a full transform per pixel. Example: with equal transforms the steps are (1,0) and
            // (0,1), and A pixel (3,2) maps to B pixel (3,2).
            Matrix transformAToB = transformA * Matrix.Invert(transformB);
            Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, transformAToB);
            Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, transformAToB);

            Vector2 yPosInB = Vector2.Transform(Vector2.Zero, transformAToB);
            for (int yA = 0; yA < heightA; yA++)
            {
                Vector2 posInB = yPosInB;
                for (int xA = 0; xA < widthA; xA++)
                {
                    // Rounds to the nearest B pixel, so a sample within half a pixel of an edge
                    // still maps inside.
                    int xB = (int)Math.Round(posInB.X);
                    int yB = (int)Math.Round(posInB.Y);
                    
                    if (0 <= xB && xB < widthB &&
                        0 <= yB && yB < heightB)
                    {
                        if (dataA[xA + yA * widthA] && dataB[xB + yB * widthB])
                        {
                            return true;
                        }
                    }

                    posInB += stepX;
                }
                yPosInB += stepY;
            }

            return false;
        }
        #endregion

        #region Spawn, Update and Draw
        /// <summary>
        /// Expects a unit-length direction: velocity is direction times def.Speed without
        /// normalising, so a longer vector gives a faster boat.
        /// </summary>
        public void Spawn(BoatDefinition def, Vector2 position, Vector2 direction)
        {
            Definition = def;

            IsAutoPilot =
                IsOnScreen =
                IsAlertActive =
                IsDockBound = false;

            ClearPath();

            m_position = position;

            // Rotation starts equal to DesiredRotation, so the boat does not turn on its first
            // frame.
            DesiredRotation = (float)Math.Atan2(direction.Y, direction.X);
            Rotation = DesiredRotation;
            CalculateRotationFrame();

            m_velocity = Vector2.Zero;
            m_velocity.X = direction.X * def.Speed;
            m_velocity.Y = direction.Y * def.Speed;

            Definition.SpawnSound.Play();
            IsActive = true;
        }

        /// <summary>
        /// Brings Rotation into 0 to 2π with a single wrap, e.g. -0.5 becomes about 5.78. It then
        /// turns the angle into a sprite frame index by dividing by a fixed step and rounding.
        /// </summary>
        private void CalculateRotationFrame()
        {
            if (Rotation < 0)
                Rotation += MathHelper.TwoPi;
            else if (Rotation > MathHelper.TwoPi)
                Rotation -= MathHelper.TwoPi;

            RotationFrame = (int)Math.Round(Rotation / Constants.C_BOAT_ROTATION_PER_FRAME);
        }

        /// <summary>
        /// elapsed only drives the alert timer; movement and turning advance a fixed amount per
        /// call.
        /// </summary>
        public void Update(float elapsed)
        {
            // step 1: control behaviour and waypoints
            if (CurrentWaypoint != -1 && Path.WaypointCount > CurrentWaypoint)
            {
                // A waypoint counts as reached once it is within one frame's travel,
                // Definition.Speed, so the next one is selected in this same call, before a step
                // that would pass it.
                float distance = Vector2.Distance(m_position, Path.Waypoints[CurrentWaypoint]);

                // reached next waypoint
                if (distance <= Definition.Speed)
                    FindNewWaypoint = true;
            }

            if (FindNewWaypoint)
                SelectNextWaypoint();

            // step 2: update rotation frame
            if (Rotation != DesiredRotation)
            {
                // The amount passed to TurnToFace is 3% of the wrapped gap, e.g. 0.03 for a 1 rad
                // gap, so a large turn starts fast and slows as the heading closes in.
                float delta = Math.Abs(DreamMath.WrapAngle(DesiredRotation - Rotation));

                // less drastic change for shortest distances, it makes no sense to spin at high speeds for small changes
                Rotation = DreamMath.TurnToFace(Rotation, DesiredRotation, delta * 0.03f);

                CalculateRotationFrame();
            }

            // step 3: update particle system and movement
            WakeEffect.RotationOffset = Rotation;
            WakeEffect.Position = Position;

            // movement (velocity includes the speed factor)
            m_position.X += m_velocity.X;
            m_position.Y += m_velocity.Y;

            // step 4: collision detection for world bounds
            if ((m_position.X < Constants.C_RETICLE_BOUNDS_LEFT && m_velocity.X < 0f) || (m_position.X > Constants.C_RETICLE_BOUNDS_RIGHT && m_velocity.X > 0f))
            {
                // Reflects only while the boat is past the margin and still moving outward, so a
                // boat outside the edge flips once instead of every frame; BoatPath clamps path
                // points to the same limits.
                m_velocity.X = -m_velocity.X;
                MatchDirectionToVelocity();
            }

            if ((m_position.Y < Constants.C_RETICLE_BOUNDS_TOP && m_velocity.Y < 0f) || (m_position.Y > Constants.C_RETICLE_BOUNDS_BOTTOM && m_velocity.Y > 0f))
            {
                m_velocity.Y = -m_velocity.Y;
                MatchDirectionToVelocity();
            }

            // clean up
            if (IsAlertActive)
            {
                // RaiseProximityAlert resets the timer, so an alert stays on until 0.5 s after the
                // last raise.
                AlertDuration += elapsed;
                if (AlertDuration >= Constants.C_BOAT_ALERT_DURATION)
                    IsAlertActive = false;
            }

            // Position and Rotation may have changed, so WorldTransform must rebuild on its next
            // read.
            m_transform_dirty = true;
        }

        /// <summary>
        /// Turns the hull toward the reflected course; velocity is re-aimed at a waypoint only when
        /// SelectNextWaypoint next succeeds.
        /// </summary>
        private void MatchDirectionToVelocity()
        {
            m_desired_direction = m_velocity;
            m_desired_direction.Normalize();
            DesiredRotation = (float)Math.Atan2(m_desired_direction.Y, m_desired_direction.X);
        }
        #endregion
    }

    /// <summary>
    /// Owns the list of island blocks and draws them through the module's SpriteBatch.
    /// </summary>
    class WorldManager
    {
        public List<WorldBlock> Blocks;
        private BoatModule ParentModule;

        public WorldManager(BoatModule module)
        {
            Blocks = new List<WorldBlock>();
            ParentModule = module;

            // Each block gets a scene texture, a separate collision texture from the collision
            // pool, a world position, two flags and a list of points.
            Blocks.Add(WorldBlock.Create(
                 module.Content.Load<Texture2D>(ResourcePool.Scene, @"Textures\Scene\small_island"),
                 module.Content.Load<Texture2D>(ResourcePool.Collision, @"Textures\Scene\small_island_collision"),
                 new Vector2(370, 238), true, false, new Vector2(459, 277), new Vector2(423, 265)));

            Blocks.Add(WorldBlock.Create(
                 module.Content.Load<Texture2D>(ResourcePool.Scene, @"Textures\Scene\big_island"),
                 module.Content.Load<Texture2D>(ResourcePool.Collision, @"Textures\Scene\big_island_collision"),
                 new Vector2(621, 257), true, false, new Vector2(767, 400), new Vector2(701, 358), new Vector2(647, 399), new Vector2(639, 365), new Vector2(674, 327), new Vector2(701, 307), new Vector2(762, 306), new Vector2(892, 315), new Vector2(842, 336), new Vector2(792, 377)));
        }

        /// <summary>
        /// Draws only blocks not marked as foreground, and DrawForeground draws the rest, so other
        /// sprites can be drawn between the two passes.
        /// </summary>
        public void DrawBackground()
        {
            foreach (WorldBlock wb in Blocks)
            {
                if (wb.IsForeground)
                    continue;

                wb.Draw(ParentModule.SpriteBatch);
            }
        }

        public void DrawForeground()
        {
            foreach (WorldBlock wb in Blocks)
            {
                if (!wb.IsForeground)
                    continue;

                wb.Draw(ParentModule.SpriteBatch);
            }
        }


    }
}
