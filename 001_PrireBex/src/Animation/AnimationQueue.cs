using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PrireBex.Animation
{
    /// <summary>
    /// A synchronous queue of animations which should be reused to dereferenced animated objects
    /// </summary>
    public class AnimationQueue
    {
        /// <summary>
        /// Contains a list of animations which are not in use; Avoids dynamic allocation every time a new animation is spawned
        /// </summary>
        private Queue<AnimationInstance> FreeAnimations = new Queue<AnimationInstance>();

        /// <summary>
        /// Requests an animation from the free animation list
        /// </summary>
        /// <returns>The AnimationInstance free for reuse, or null when none is free</returns>
        public AnimationInstance RequestAnimation()
        {
            AnimationInstance animation;
            lock (this) FreeAnimations.TryDequeue(out animation);
            return animation;
        }

        /// <summary>
        /// Releases an animation for another client to use
        /// </summary>
        /// <param name="animation">The animation to be released</param>
        public void ReleaseAnimation(AnimationInstance animation)
        {
            lock (this) FreeAnimations.Enqueue(animation);
        }
    }
}
