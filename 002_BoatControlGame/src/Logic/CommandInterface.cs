/*
 * Turns left-stick, trigger and A-button input into a reticle that selects the nearest boat and
 * draws a route from it to its port. It also draws the score panel, path dots, selectors,
 * collision warnings and arrows for off-screen boats. SceneLogic builds it, calls Update on each
 * unpaused frame, and calls DrawBackground and DrawForeground inside an open sprite batch.
 * Pressing A locks the reticle onto the selected boat. Moving the stick then unlocks it, and on
 * each later frame the reticle is recorded into the boat's path until it reaches the boat's port.
 * Score changes arrive through the ScoreManager event, which restarts a short grow-and-fade copy
 * of the number.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using PrireBex;
using PrireBex.Animation;

namespace BoatControl.Game.Logic
{
    internal class CommandInterface
    {
        // Constants
        private const float C_SELECTOR_FRAME_DURATION = 0.05f;
        /// <summary>
        /// ScoreAnimationPosition advances by elapsed * 2, so the score animation goes from 0 to 1
        /// in half a unit of elapsed time.
        /// </summary>
        private const float C_SCORE_ANIMATION_SPEED = 2;
        /// <summary>
        /// The overlay copy of the score grows from 1x to this scale while it fades out.
        /// </summary>
        private const float C_SCORE_ANIMATION_END_SCALE = 5.0f;
        /// <summary>
        /// The resting score text is drawn at half alpha, so it stays fainter than the start of the
        /// animated copy.
        /// </summary>
        private const float C_SCORE_BASE_ALPHA = 0.5f;
        
        /// <summary>
        /// Pooled arrow that points from the screen edge toward a boat that is still off screen.
        /// IsActive marks the slot as in use.
        /// </summary>
        private class IncomingBoatIndicator
        {
            public bool IsActive;
            public Vector2 Position;
            public float Rotation;
            public Boat TargetBoat;
        }


        private BoatModule ParentModule;
        private SceneLogic ParentLogic;

        private SpriteFont Font_18;
        private SpriteFont Font_24;
        private Texture2D ScoreBackground;




        /// <summary>
        /// IsCreatingPath is true from an A press until the path completes or A is released.
        /// IsFollowingBoat keeps the reticle on the boat until the stick moves.
        /// </summary>
        private bool IsCreatingPath;
        private bool IsFollowingBoat;
        /// <summary>
        /// NearestBoat is refreshed only while no path is being drawn. SelectedBoat is the boat
        /// whose port is highlighted.
        /// </summary>
        private Boat NearestBoat;
        private Boat SelectedBoat;

        private Curve2D SmoothCurve = new Curve2D();

        private Texture2D PathDotTexture;
        private Vector2 PathDotOrigin;



        public Texture2D ReticleTexture; 
        public Vector2 ReticleOrigin;
        public Vector2 ReticlePosition;

        // Boat Indicator
        private Texture2D IncomingBoatTexture;
        private Vector2 IncomingBoatOrigin;
        /// <summary>
        /// Fixed pool of 10 slots filled in the constructor. When every slot is busy, further
        /// incoming boats get no arrow.
        /// </summary>
        private IncomingBoatIndicator[] IncomingBoatIndicators;

        /// <summary>
        /// Recomputed on each DrawBackground call from the alert state of the boats that are not on
        /// autopilot.
        /// </summary>
        public bool IsWarningActive = false;

        /// <summary>
        /// Both counters step every 0.05 of elapsed time. WarningFrame cycles 0 to 6 and
        /// SelectorFrame cycles 0 to 4.
        /// </summary>
        private int WarningFrame = 0;
        private float WarningFrameDuration = C_SELECTOR_FRAME_DURATION;
        private int SelectorFrame = 0;
        private float SelectorFrameDuration = C_SELECTOR_FRAME_DURATION;

        private SoundEffect PathCompleteSound;
        public SoundEffect CollisionWarningSound;
        /// <summary>
        /// Created on the first frame a warning is shown, then stopped and resumed instead of being
        /// played again.
        /// </summary>
        public SoundEffectInstance CollisionWarningSoundInstance;

        private bool IsScoreAnimating = false;
        private float ScoreAnimationPosition = 0;
        /// <summary>
        /// Fixed screen coordinates for the score number and the panel behind it.
        /// </summary>
        private Vector2 ScoreNumberPosition = new Vector2(1090, 93);
        private Vector2 ScoreBackgroundPosition = new Vector2(890, 60);
        private string ScoreString;
        private Vector2 ScoreOrigin;
        private Color ScoreDrawColor = new Color(new Vector4(1f, 1f, 1f, C_SCORE_BASE_ALPHA));


        /// <summary>
        /// Linear scan that returns the first inactive slot, or null when all 10 are active.
        /// </summary>
        private IncomingBoatIndicator GetFreeIndicator()
        {
            foreach (IncomingBoatIndicator indicator in IncomingBoatIndicators)
            {
                if (!indicator.IsActive)
                    return indicator;
            }

            return null;
        }

        /// <summary>
        /// Places the arrow at the boat's position clamped to the screen bounds, so it sits on the
        /// nearest edge. The rotation is the angle from that clamped point to the boat. For
        /// example, a boat 50 units past the right bound at a Y within bounds gives direction (50,
        /// 0) and rotation 0, pointing right.
        /// </summary>
        public void RegisterIncomingBoat(Boat b)
        {
            var freeIndicator = GetFreeIndicator();

            if (freeIndicator != null)
            {
                freeIndicator.TargetBoat = b;
                freeIndicator.Position = Vector2.Zero;

                freeIndicator.Position.X = MathHelper.Clamp(freeIndicator.TargetBoat.Position.X, Constants.C_SCREEN_BOUND_LEFT, Constants.C_SCREEN_BOUND_RIGHT);
                freeIndicator.Position.Y = MathHelper.Clamp(freeIndicator.TargetBoat.Position.Y, Constants.C_SCREEN_BOUND_TOP, Constants.C_SCREEN_BOUND_BOTTOM);

                var direction = Vector2.Zero;
                direction.X = b.Position.X - freeIndicator.Position.X;
                direction.Y = b.Position.Y - freeIndicator.Position.Y;

                // For a boat already inside the bounds the direction is (0, 0), and Atan2 returns
                // 0.
                freeIndicator.Rotation = (float)Math.Atan2(direction.Y, direction.X);
                freeIndicator.IsActive = true;
            }
        }

        /// <summary>
        /// ScoreManager must already exist on the logic, because the event subscription happens
        /// here. Reset runs last because it measures text with Font_24, which must be loaded first.
        /// </summary>
        public CommandInterface(BoatModule module, SceneLogic logic)
        {
            ParentModule = module;
            ParentLogic = logic;
            ParentLogic.ScoreManager.OnScoreChanged += new ScoreManager.ScoreChangedDelegate(ScoreManager_OnScoreChanged);

            IncomingBoatIndicators = new IncomingBoatIndicator[10];
            for (int x = 0; x < 10; x++)
                IncomingBoatIndicators[x] = new IncomingBoatIndicator();

            Font_18 = ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\Pericles_18");
            Font_24 = ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\Pericles_24");

            ScoreBackground = ParentModule.Content.Load<Texture2D>(ResourcePool.Interface, "Textures\\Interface\\Game\\score_panel");
            ReticleTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Interface, "Textures\\Interface\\reticle");
            ReticleOrigin = new Vector2(ReticleTexture.Width * 0.5f, ReticleTexture.Height * 0.5f);

            PathDotTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Interface, "Textures\\Interface\\route_dot");
            PathDotOrigin = new Vector2(PathDotTexture.Width * 0.5f, PathDotTexture.Height * 0.5f);

            IncomingBoatTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Interface, "Textures\\Interface\\incoming_indicator");
            // The origin is the texture's right-middle point, so that point sits on the clamped
            // position and the arrow pivots around it when rotated.
            IncomingBoatOrigin = new Vector2(IncomingBoatTexture.Width, IncomingBoatTexture.Height * 0.5f);
            PathCompleteSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.Interface, "Sounds\\Effects\\correct_dock");
            CollisionWarningSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.Interface, "Sounds\\Effects\\collision_warning");
            Reset();
        }

        /// <summary>
        /// Half the measured size centers the number on ScoreNumberPosition. A score of 0, as after
        /// a reset, updates the text without starting the animation.
        /// </summary>
        private void ScoreManager_OnScoreChanged(ushort score)
        {
            ScoreString = score.ToString();
            ScoreOrigin = Font_24.MeasureString(ScoreString) * 0.5f;
            
            if(score > 0)
            {
                IsScoreAnimating = true;
                ScoreAnimationPosition = 0;
            }
        }


        /// <summary>
        /// Runs from the constructor and from SceneLogic.Reset. It puts the reticle at (540, 400),
        /// drops any selection and frees every indicator slot.
        /// </summary>
        public void Reset()
        {
            IsScoreAnimating = false;
            ScoreString = "0";
            ScoreOrigin = Font_24.MeasureString(ScoreString) * 0.5f;

            ReticlePosition = new Vector2(540, 400);
            ReleaseBoat(false);

            foreach (IncomingBoatIndicator indicator in IncomingBoatIndicators)
                indicator.IsActive = false;
        }

        /// <summary>
        /// Runs in order: reticle movement, boat selection, A-button handling, then the frame and
        /// score animation timers. The selection step must run before the button step, which reads
        /// NearestBoat.
        /// </summary>
        public void Update(float elapsed)
        {
            if (PrireBex.Game.GameModule.MasterPlayerInput.StickLeft.StickOrientation != Vector2.Zero)
            {
                // Distance is the base speed for the current mode times elapsed, then times the
                // trigger modifier if either trigger is held, then times the sensitivity modifier.
                // For example, base speed S at elapsed 0.016 gives 0.016 * S before the modifiers.
                float movementDistance = (IsCreatingPath ? Constants.C_RETICLE_SPEED_PATHING : Constants.C_RETICLE_SPEED_NORMAL) * elapsed;

                if (PrireBex.Game.GameModule.MasterPlayerInput.Triggers.Right.IsPressed || PrireBex.Game.GameModule.MasterPlayerInput.Triggers.Left.IsPressed)
                    movementDistance *= Constants.C_RETICLE_SPEED_MODIFIER;

                // A sensitivity value outside these three cases leaves the distance unchanged.
                switch (ParentModule.Sensitivity)
                {
                    case ControllerSensitivity.High:
                        movementDistance *= Constants.C_SENSITIVITY_MODIFIER_HIGH;
                        break;

                    case ControllerSensitivity.Medium:
                        movementDistance *= Constants.C_SENSITIVITY_MODIFIER_MEDIUM;
                        break;

                    case ControllerSensitivity.Low:
                        movementDistance *= Constants.C_SENSITIVITY_MODIFIER_LOW;
                        break;
                }


                ReticlePosition.X += PrireBex.Game.GameModule.MasterPlayerInput.StickLeft.StickOrientation.X * movementDistance;
                // Subtracted because stick up is positive Y while screen Y grows downward.
                ReticlePosition.Y -= PrireBex.Game.GameModule.MasterPlayerInput.StickLeft.StickOrientation.Y * movementDistance;

                // Mask Reticle to display
                if (ReticlePosition.X < Constants.C_RETICLE_BOUNDS_LEFT)
                    ReticlePosition.X = Constants.C_RETICLE_BOUNDS_LEFT;

                else if (ReticlePosition.X > Constants.C_RETICLE_BOUNDS_RIGHT)
                    ReticlePosition.X = Constants.C_RETICLE_BOUNDS_RIGHT;

                // X and Y are clamped separately, so the reticle can slide along an edge.
                if (ReticlePosition.Y < Constants.C_RETICLE_BOUNDS_TOP)
                    ReticlePosition.Y = Constants.C_RETICLE_BOUNDS_TOP;

                else if (ReticlePosition.Y > Constants.C_RETICLE_BOUNDS_BOTTOM)
                    ReticlePosition.Y = Constants.C_RETICLE_BOUNDS_BOTTOM;


                // Releasing follow boat
                if (IsFollowingBoat)
                {
                    // Moving the stick while locked on the boat clears the boat's old path.
                    // IsCreatingPath stays true, so the recording branch below starts filling the
                    // new route on later frames.
                    IsFollowingBoat = false;
                    SelectedBoat.ClearPath();
                }
            }
            else
            {
                if (IsFollowingBoat)
                {
                    // With no stick input, a locked reticle tracks the boat as it moves.
                    ReticlePosition = SelectedBoat.Position;

                }
            }

            // Select the boat nearest to the reticle
            if (!IsCreatingPath)
            {
                // Selection is frozen while a path is being drawn, so the route stays tied to the
                // boat it started on.
                NearestBoat = ParentLogic.BoatManager.GetNearestBoat(ReticlePosition);

                if (NearestBoat == null)
                {
                    // No nearby boats so release any currently held boat
                    ReleaseBoat(false);
                }
                else
                {
                    float dist = Vector2.Distance(NearestBoat.Position, ReticlePosition);

                    // Only a boat within its own SelectionRadius is selected. Switching boats
                    // releases the previous one first, so one port at most is highlighted.
                    if (dist < NearestBoat.Definition.SelectionRadius)
                    {
                        // Select the new boat
                        if (SelectedBoat != NearestBoat)
                        {
                            ReleaseBoat(false);
                            SelectedBoat = NearestBoat;
                            SelectedBoat.Definition.Port.IsSelected = true;
                        }
                    }
                    else
                    {
                        // No boat close enough so release boat
                        ReleaseBoat(false);
                    }
                }
            }


            // Handle button presses
            if (PrireBex.Game.GameModule.MasterPlayerInput.ButtonA.IsNewlyPressed)
            {
                // Automatically select the boat if you switch modes
                if (SelectedBoat == null && NearestBoat != null)
                {
                    // A press with nothing selected snaps to the nearest boat even when it lies
                    // outside its selection radius.
                    ReticlePosition = NearestBoat.Position;
                    SelectedBoat = NearestBoat;
                    SelectedBoat.Definition.Port.IsSelected = true;
                }


                if (SelectedBoat != null)
                {
                    // Path mode starts locked on the boat, so no waypoints are recorded until the
                    // stick moves.
                    IsCreatingPath = true;
                    IsFollowingBoat = true;
                }
            }
            else if (IsCreatingPath && (SelectedBoat != null) && !IsFollowingBoat)
            {
                // Hands the reticle position to the boat's path on every frame while the route is
                // being drawn.
                SelectedBoat.Path.RecordPosition(ReticlePosition);
                Port dockPort = SelectedBoat.Definition.Port;
                float distanceToPort = Vector2.Distance(ReticlePosition, dockPort.Location);

                // The route completes when the reticle is inside the port's Size radius and the
                // path holds at least two waypoints.
                if (distanceToPort < dockPort.Size && SelectedBoat.Path.WaypointCount >= 2)
                {
                    Vector2 pathEndPoint = SelectedBoat.Path.Waypoints[SelectedBoat.Path.WaypointCount - 1];
                    float distanceToPoint = Vector2.Distance(pathEndPoint, dockPort.Location);

                    // Add an additional mid point to correct for rotation angles
                    if (distanceToPoint >= 20)
                    {
                        // When the last waypoint is 20 or more units from the port, one extra
                        // point is added 20 units from it toward the port. For example, an
                        // endpoint 50 units away gets a point 20 units along that line, 30 short
                        // of the port. Normalize is never applied to a zero vector here, because
                        // the distance is at least 20.
                        Vector2 rotationAdjustment = Vector2.Zero;
                        rotationAdjustment.X = dockPort.Location.X - pathEndPoint.X;
                        rotationAdjustment.Y = dockPort.Location.Y - pathEndPoint.Y;

                        rotationAdjustment.Normalize();
                        rotationAdjustment.X *= 20;
                        rotationAdjustment.Y *= 20;

                        rotationAdjustment.X += pathEndPoint.X;
                        rotationAdjustment.Y += pathEndPoint.Y;

                        SelectedBoat.Path.RecordPosition(rotationAdjustment, true);
                    }

                    // Feedback plays before the release, while SelectedBoat is still set. The boat
                    // is then marked as dock-bound, which changes how its path and marker are
                    // drawn.
                    PathCompleteSound.Play();
                    SelectedBoat.Definition.Port.PlayDockAnimation();
                    SelectedBoat.IsDockBound = true;

                    ReleaseBoat(true);
                }
            }

            if (PrireBex.Game.GameModule.MasterPlayerInput.ButtonA.IsNewlyReleased)
            {
                // Letting go of A ends path mode whether or not the port was reached.
                ReleaseBoat(IsCreatingPath);
            }

            // Update Animations
            SelectorFrameDuration -= elapsed;

            // The timer resets to the full duration rather than carrying the overrun, so each
            // Update advances at most one frame.
            if (SelectorFrameDuration <= 0)
            {
                SelectorFrame++;

                // Selector frames 0 to 4 come from the boat's selector sheet. The warning frames
                // are drawn as sheet frames 6 to 12, and frame 5 is the dock marker.
                if (SelectorFrame > 4) SelectorFrame = 0;
                SelectorFrameDuration = C_SELECTOR_FRAME_DURATION;
            }

            // Update warning frame
            WarningFrameDuration -= elapsed;

            if (WarningFrameDuration <= 0)
            {
                WarningFrame++;

                if (WarningFrame > 6) WarningFrame = 0;
                WarningFrameDuration = C_SELECTOR_FRAME_DURATION;
            }

            // Set up score animation forward
            if (IsScoreAnimating)
            {
                // Stops once the position reaches 1. DrawBackground reads the position as the
                // interpolation factor.
                ScoreAnimationPosition += elapsed * C_SCORE_ANIMATION_SPEED;

                if(ScoreAnimationPosition >= 1)
                {
                    IsScoreAnimating = false;
                }
            }
        }

        /// <summary>
        /// Clears both mode flags and removes the port highlight. It is called on any deselection,
        /// path completion or A release.
        /// </summary>
        private void ReleaseBoat(bool smooth)
        {
            IsCreatingPath = false;
            IsFollowingBoat = false;

            if (SelectedBoat != null)
            {
                SelectedBoat.Definition.Port.IsSelected = false;
                SelectedBoat = null;
            }
        }

        /// <summary>
        /// Must run inside an open sprite batch. It draws the score panel (hidden while an image
        /// overlay is up), remaining path dots, warning or dock markers, the selector and the
        /// ports, and it drives the warning sound.
        /// </summary>
        public void DrawBackground()
        {
            if (!ParentModule.ImageOverlayManager.IsOverlayActive)
            {
                // Draw the boat informational overlay
                ParentModule.SpriteBatch.Draw(ScoreBackground, ScoreBackgroundPosition, null, Color.White);
                // The resting number is drawn first, and the animated copy is drawn over it.
                ParentModule.SpriteBatch.DrawString(Font_24, ScoreString, ScoreNumberPosition, ScoreDrawColor, 0, ScoreOrigin, 1, SpriteEffects.None, 1);

                // Perform score animation
                if (IsScoreAnimating)
                {
                    // At position 0.5 the copy is drawn at scale 3 and alpha 0.5. At position 1 it
                    // is at scale 5 and fully transparent.
                    float scale = MathHelper.Lerp(1, C_SCORE_ANIMATION_END_SCALE, ScoreAnimationPosition);
                    float alpha = MathHelper.Lerp(1, 0, ScoreAnimationPosition);

                    Color drawColor = new Color(new Vector4(1f, 1f, 1f, alpha));
                    ParentModule.SpriteBatch.DrawString(Font_24, ScoreString, ScoreNumberPosition, drawColor, 0, ScoreOrigin, scale, SpriteEffects.None, 1);
                }
            }

            // Check for alert boats
            IsWarningActive = false;
            // Autopilot boats are skipped entirely: they get no path dots, no warning and no dock
            // marker.
            foreach (Boat b in ParentLogic.BoatManager.ActiveBoats)
            {
                // Automation does not draw a warning 
                if (b.IsAutoPilot) 
                    continue;

                // Draw the remaining path
                else if (b.CurrentWaypoint != -1 && b.CurrentWaypoint < b.Path.WaypointCount - 1)
                {
                    // Color priority: a dock-bound route uses its port's color, the route being
                    // drawn now is white, and any other route uses the default path color.
                    Color lineColor = Constants.C_BOAT_PATH_COLOR;
                    if (b.IsDockBound)
                        lineColor = b.Definition.Port.Color;
                    else if (IsCreatingPath && SelectedBoat == b)
                        lineColor = Color.White;

                    // Dots run from the current waypoint through the last one inclusive. For
                    // example, with 5 waypoints and current waypoint 2, dots are drawn at 2, 3 and
                    // 4.
                    int length = b.Path.WaypointCount - 1;
                    for (int x = b.CurrentWaypoint; x <= length; x++)
                    {
                        ParentModule.SpriteBatch.Draw(PathDotTexture, b.Path.Waypoints[x], null, lineColor, 0, PathDotOrigin, 1, SpriteEffects.None, 1);
                    }
                }


                if (b.IsAlertActive)
                {
                    IsWarningActive = true;
                    // The warning frame is centered on the boat using the frame's own size rather
                    // than SelectorOrigin.
                    Rectangle sourceFrame = b.Definition.SelectorSheet.SourceRectangle(6 + WarningFrame);

                    ParentModule.SpriteBatch.Draw(b.Definition.SelectorSheet.Texture, b.Position, sourceFrame, Color.White, 0, new Vector2(sourceFrame.Width * 0.5f, sourceFrame.Height * 0.5f), 1, SpriteEffects.None, 1);
                }
                else
                {
                    // Draw the docked slip marker - only if they are not currently selected
                    if (b.IsDockBound && b != SelectedBoat)
                    {
                        // Use the dock color
                        ParentModule.SpriteBatch.Draw(b.Definition.SelectorSheet.Texture, b.Position, b.Definition.SelectorSheet.SourceRectangle(5), b.Definition.Port.Color, 0, b.Definition.SelectorOrigin, 1, SpriteEffects.None, 1);
                    }
                }
            }

            // The warning sound stops while the game is paused. Otherwise it starts once and is
            // resumed whenever it has stopped, so it keeps sounding while any warning is active.
            if (IsWarningActive)
            {
                if (ParentModule.IsGamePaused)
                {
                    if (CollisionWarningSoundInstance != null && CollisionWarningSoundInstance.State == SoundState.Playing)
                        CollisionWarningSoundInstance.Stop();
                }
                else
                {
                    if (CollisionWarningSoundInstance == null)
                        CollisionWarningSoundInstance = CollisionWarningSound.Play(1, 0, 0, false);
                    else if (CollisionWarningSoundInstance.State == SoundState.Stopped)
                        CollisionWarningSoundInstance.Resume();
                }
            }
            
                
            // Drawn after the path dots and markers, so it appears over them.
            if (SelectedBoat != null)
            {
                ParentModule.SpriteBatch.Draw(SelectedBoat.Definition.SelectorSheet.Texture, SelectedBoat.Position, SelectedBoat.Definition.SelectorSheet.SourceRectangle(SelectorFrame), Color.White, 0, SelectedBoat.Definition.SelectorOrigin, 1, SpriteEffects.None, 1);
            }
            
            // Draw the boat marina and ports
            foreach (Port port in ParentLogic.BoatManager.Ports)
            {
                port.Draw(ParentModule.SpriteBatch);
            }
        }

        /// <summary>
        /// Draws the arrows for off-screen boats first, then the reticle on top of them.
        /// </summary>
        public void DrawForeground()
        {
            // Draw incoming boats
            Color indicatorColor = new Color(255, 255, 255, (int)DreamMath.Pulsate(ParentModule.ParentGame.TotalElapsedGameTime, 10.0f, 100, 255));

            // The pulsating alpha is computed once per frame and shared by every arrow.
            foreach (IncomingBoatIndicator indicator in IncomingBoatIndicators)
            {
                if (!indicator.IsActive)
                    continue;

                // Recomputed every frame because the target boat keeps moving.
                indicator.Position = Vector2.Zero;

                indicator.Position.X = MathHelper.Clamp(indicator.TargetBoat.Position.X, Constants.C_SCREEN_BOUND_LEFT, Constants.C_SCREEN_BOUND_RIGHT);
                indicator.Position.Y = MathHelper.Clamp(indicator.TargetBoat.Position.Y, Constants.C_SCREEN_BOUND_TOP, Constants.C_SCREEN_BOUND_BOTTOM);

                var direction = Vector2.Zero;
                direction.X = indicator.TargetBoat.Position.X - indicator.Position.X;
                direction.Y = indicator.TargetBoat.Position.Y - indicator.Position.Y;


                indicator.Rotation = (float)Math.Atan2(direction.Y, direction.X);

                // Once the boat is inside the reticle bounds, its slot is freed and the boat is
                // flagged as on screen. No arrow is drawn for it that frame.
                if (indicator.TargetBoat.Position.X >= Constants.C_RETICLE_BOUNDS_LEFT && indicator.TargetBoat.Position.X <= Constants.C_RETICLE_BOUNDS_RIGHT && indicator.TargetBoat.Position.Y >= Constants.C_RETICLE_BOUNDS_TOP && indicator.TargetBoat.Position.Y <= Constants.C_RETICLE_BOUNDS_BOTTOM)
                {
                    indicator.IsActive = false;
                    indicator.TargetBoat.IsOnScreen = true;

                    continue;
                }


                ParentModule.SpriteBatch.Draw(IncomingBoatTexture, indicator.Position, null, indicatorColor, indicator.Rotation, IncomingBoatOrigin, 1, SpriteEffects.None, 1);
            }

            // Draw the reticle
            if (!ParentModule.ImageOverlayManager.IsOverlayActive)
            {
                // The rotation argument is the total game time, so the reticle spins continuously.
                ParentModule.SpriteBatch.Draw(ReticleTexture, ReticlePosition, null, Color.White, ParentModule.ParentGame.TotalElapsedGameTime, ReticleOrigin, 1, SpriteEffects.None, 1);
            }
        }
    }
}
