/*
 * Rebuilds an EmitterShape from compiled content, filling the instance it is given or a new one
 * when that is null.
 */
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Effects.Particles
{
    public class EmitterShapeReader: ContentTypeReader<EmitterShape>
    {
        protected override EmitterShape Read(ContentReader input, EmitterShape existingInstance)
        {
            if(existingInstance==null) existingInstance=new EmitterShape();
            // Values must be read in the order they were written: offset, list of possible
            // offsets, size, then shape type.
            existingInstance.Offset = input.ReadVector2();
            existingInstance.PossibleOffsets = input.ReadObject<System.Collections.Generic.List<Microsoft.Xna.Framework.Vector2>>();
            existingInstance.Size = input.ReadVector2();
            existingInstance.Type = input.ReadObject<EmitterShape.EmitterShapeType>();
            return existingInstance;
        }
    }
}
