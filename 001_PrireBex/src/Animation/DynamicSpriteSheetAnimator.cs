/*
 * Plays a range of frames from a DynamicSpriteSheet by counting down a per-frame timer in Update
 * and stepping the current frame toward the end frame. Play sets the range, the loop flag and the
 * finish callback. Callers then read Texture and FrameRectangle when drawing. The animator starts
 * stopped, so Update does nothing until Play is called.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing.Sprites;

namespace PrireBex.Animation
{
    public class DynamicSpriteSheetAnimator
    {
        public delegate void AnimationFinished();

        //Public Variables
        public AnimationFinished OnAnimationFinished;

        DynamicSpriteSheet SpriteSheet;

        float TimeToNextFrame;
        int AnimationStartFrame;
        int AnimationEndFrame;
        int CurrentFrameIndex;

        /// <summary>
        /// Seconds per frame, 1/24 s by default; SetFPS takes its argument in seconds per frame too.
        /// </summary>
        float SecondsPerFrame = 1.0f / 24.0f;
        public void SetFPS(float secondsPerFrame)
        {
            SecondsPerFrame = secondsPerFrame;
            // Clamps the running countdown so a shorter frame time takes effect at once instead of
            // after the old, longer wait.
            if (TimeToNextFrame > SecondsPerFrame) TimeToNextFrame = SecondsPerFrame;
        }

        public Texture2D Texture
        {
            get 
            { 
                return SpriteSheet.Texture;
            }
        }

        public Rectangle FrameRectangle
        {
            get
            {
                return SpriteSheet.SourceRectangle(CurrentFrameIndex);
            }
        }

        public Rectangle GetOffsetFrame(int offset)
        {
            offset += CurrentFrameIndex;
            // Wraps past the end back into the range: with start 4, end 7, current 6 and offset 3,
            // the sum 9 becomes 9 - 7 - 1 + 4 = 5 (frames 7, 4, 5).
            if (offset > AnimationEndFrame) offset = offset - AnimationEndFrame - 1 + AnimationStartFrame;
            return SpriteSheet.SourceRectangle(offset);
        }

        public bool IsStopped { get; set; }
        public bool Loop { get; private set; }

        public DynamicSpriteSheetAnimator(DynamicSpriteSheet sheet)
        {
            this.SpriteSheet = sheet;
            IsStopped = true;
        }

        /// <summary>
        /// Instantly change which frame the sprite is on. Will not interrupt the animation if
        /// it is playing.
        /// </summary>
        /// <param name="frameName">The string name of the frame index for the sprite</param>
        public void GoToFrame(string frameName)
        {
            GoToFrame(SpriteSheet.GetIndex(frameName));
        }

        /// <summary>
        /// Instantly change which frame the sprite is on. Will not interrupt the animation if
        /// it is playing.
        /// </summary>
        /// <param name="frame">The index value corresponding to the frame to go to.</param>
        public void GoToFrame(int frame)
        {
            // Only the current index changes; the range, timer and stopped state are kept.
            CurrentFrameIndex = frame;
        }

        /// <summary>
        /// Play an animation from the specified startFrame to the specified endFrame.
        /// </summary>
        /// <param name="endFrame">The end frame for the animation</param>
        public void Play(int startFrame, int endFrame, bool loop) { Play(startFrame, endFrame, loop, null); }
        public void Play(string startFrame, string endFrame, bool loop) { Play(startFrame, endFrame, loop, null); }

        /// <summary>
        /// Play an animation from the specified startFrame to the specified endFrame.
        /// </summary>
        /// <param name="endFrame">The end frame for the animation</param>
        /// <param name="animFinishedEvent">An event to execute when the animation finishes.</param>
        public void Play(string startFrame, string endFrame, bool loop, AnimationFinished animFinishedEvent)
        {
            Play(SpriteSheet.GetIndex(startFrame), SpriteSheet.GetIndex(endFrame), loop, animFinishedEvent);
        }

        public void Play(int startFrame, int endFrame, bool loop, AnimationFinished animFinishedEvent)
        {
            IsStopped = false;
            this.Loop = loop;
            AnimationStartFrame = startFrame;
            AnimationEndFrame = endFrame;
            CurrentFrameIndex = startFrame;
            TimeToNextFrame = SecondsPerFrame;
            // Passing null clears any callback set by an earlier Play.
            this.OnAnimationFinished = animFinishedEvent;
        }

        public void Update(float elapsed)
        {
            if (IsStopped) return;

            TimeToNextFrame -= elapsed;

            if (TimeToNextFrame <= 0)
            {
                // Frames step up or down toward the end frame, and when start equals end the index
                // never moves. On reaching the end, the callback runs whether the animation loops
                // or stops, so a looping animation fires it every cycle.
                if (CurrentFrameIndex == AnimationEndFrame)
                {
                    if (Loop) CurrentFrameIndex = AnimationStartFrame;
                    else IsStopped = true;

                    if (OnAnimationFinished != null)
                        OnAnimationFinished();
                }
                else if (AnimationEndFrame > AnimationStartFrame) CurrentFrameIndex++;
                else if (AnimationStartFrame > AnimationEndFrame) CurrentFrameIndex--;

                // Adding instead of resetting keeps leftover time. With a frame time of 0.04 and
                // 0.05 elapsed, the countdown goes to -0.01 and then 0.03. Only one frame advances
                // per Update, even when elapsed covers several frames.
                TimeToNextFrame += SecondsPerFrame;
            }
        }
    }
}
