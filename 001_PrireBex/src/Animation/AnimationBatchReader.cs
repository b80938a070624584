/*
 * Deserializes an animation batch from compiled content. It fills a supplied instance when the
 * content pipeline passes one, otherwise a new one, then reads its instruction list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Animation
{
    /// <summary>
    ///   Defines a reader for an animation batch object
    /// </summary>
    public class AnimationBatchReader : ContentTypeReader<AnimationBatch>
    {
        protected override AnimationBatch Read(ContentReader input, AnimationBatch existingInstance)
        {
            if (existingInstance == null)
                existingInstance = new AnimationBatch();

            existingInstance.Instructions = input.ReadObject<List<AnimationBatchInstruction>>();

            return existingInstance;
        }
    }
}
