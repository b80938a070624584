/*
 * Content reader that rebuilds a LinearProperty from an XNB stream, filling the supplied instance
 * or a new one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Linq;

namespace PrireBex.Effects.Particles
{
    /// <summary>
    /// Reader: loads LinearProperty from XNB files.
    /// </summary>
    public class LinearPropertyReader : ContentTypeReader<LinearProperty>
    {
        protected override LinearProperty Read(ContentReader input, LinearProperty existingInstance)
        {
            if (existingInstance == null)
                existingInstance = new LinearProperty();

            // Fields must be read in the exact order they were written, since the stream holds no
            // field names; one swap misreads every field after it.
            existingInstance.BoundsLower = input.ReadSingle();
            existingInstance.BoundsUpper = input.ReadSingle();
            existingInstance.Description = input.ReadString();
            existingInstance.Values = input.ReadObject<System.Collections.Generic.List<Vector2>>();

            return existingInstance;
        }
    }
}
