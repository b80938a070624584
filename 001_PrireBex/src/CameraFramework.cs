/*
 * Shared screen-shake state. ShakeCamera starts a shake, and UpdateCameraFramework, run each
 * frame, eases ShakeOffset between random points. The range and speed of those points shrink as
 * intensity falls from 1 to 0, and at the end the offset is eased back to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace PrireBex
{
    public static class CameraFramework
    {

        // Camera Shake variables.

        #region CameraShakeVariables

        private static bool IsShakeActive;
        /// <summary>
        /// Endpoints of the current ease; ShakeOffset lies between them at CurrentShakeLerp.
        /// </summary>
        private static Vector2 LastShakePosition;
        private static Vector2 NextShakePosition;
        private static float CurrentShakeLerp;
        private static float ShakeLerpPerSecond;
        private static float ShakeIntensity;
        private static float ShakeFallOff;
        private static float Magnitude;
        private static float Frequency;
        public static Vector2 ShakeOffset { get; private set; }

        #endregion

        // Camera Shake Function. Call to shake the camera. 
        // Call this function whenever you need the screen to 
        // be shaken and with how much intensity and the screens
        // frequency of intensity.

        public static void ShakeCamera(float duration, float magnitude, float freq)
        {
            // Restarts from the centre; a lerp of 1 makes the first update pick a new point at
            // once.
            ShakeOffset = Vector2.Zero;

            CurrentShakeLerp = 1f;
            // Intensity drops by ShakeFallOff per unit of elapsed, so it reaches 0 after duration.
            // A duration of 0 gives infinity, and the shake ends on the first update.
            ShakeFallOff = 1f / duration;

            Magnitude = magnitude;

            Frequency = freq;

            ShakeIntensity = 1f;

            IsShakeActive = true;
        }

        // Update external camera framework variables (Camera Shake)
        // This update function must be called in the drawing and update section of your game
        // outside of the regular camera class.

        public static void UpdateCameraFramework(float elapsed)
        {

            // CAMERA SHAKE

            #region CameraShake

            if (IsShakeActive)
            {
                // Once intensity is spent, the ease is re-aimed from the current offset to zero,
                // and the else-if branch below finishes it.
                if (ShakeIntensity <= 0)
                {
                    if (ShakeOffset != Vector2.Zero)
                    {
                        LastShakePosition = ShakeOffset;
                        NextShakePosition = Vector2.Zero;
                        CurrentShakeLerp = 0;
                    }

                    IsShakeActive = false;
                }
                else
                {
                    if (CurrentShakeLerp >= 1)
                    {
                        // For example, Magnitude 10 at intensity 0.5 gives a range of 5, so X
                        // falls in -5..5 and Y in -5..0; Y never goes positive.
                        var shakeOffsetRange = Magnitude * ShakeIntensity;

                        LastShakePosition = ShakeOffset;

                        NextShakePosition = new Vector2(DreamRandom.Float(-shakeOffsetRange, shakeOffsetRange),
                                                      DreamRandom.Float(-shakeOffsetRange, 0));

                        CurrentShakeLerp = 0;

                        // Lower intensity also slows the ease, so the swings get both smaller and
                        // slower.
                        ShakeLerpPerSecond = Frequency * ShakeIntensity;
                    }

                    CurrentShakeLerp = Math.Min(1, CurrentShakeLerp + (ShakeLerpPerSecond * elapsed));

                    ShakeOffset = Vector2.Lerp(LastShakePosition, NextShakePosition, CurrentShakeLerp);
                }

                ShakeIntensity = Math.Max(0, ShakeIntensity - (ShakeFallOff * elapsed));
            }
            else if (ShakeOffset != Vector2.Zero)
            {
                // Uses the last rate set during the shake; once the lerp reaches 1, ShakeOffset
                // stays at zero.
                CurrentShakeLerp = Math.Min(1, CurrentShakeLerp + (ShakeLerpPerSecond * elapsed));

                ShakeOffset = Vector2.Lerp(LastShakePosition, NextShakePosition, CurrentShakeLerp);
            }

            #endregion

        }

    }

}
