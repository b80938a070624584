/*
 * Reads one scenery block from compiled content and fills the existing instance when one is given.
 * Values are read in a fixed order that must match how the content was written: placement order,
 * sprite effects, origin, position, rotation, scale, sheet index, parallax strength, animation
 * batch and image name.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Animation;

namespace PrireBex.Game.Level.Layout
{
    public class LevelLayoutBlockReader : ContentTypeReader<LevelLayoutBlock>
    {
        protected override LevelLayoutBlock Read(ContentReader input, LevelLayoutBlock existingInstance)
        {
            if (existingInstance == null) existingInstance = new LevelLayoutBlock();

            existingInstance.Order = input.ReadObject<LevelLayoutBlock.BlockLocationType>();
            existingInstance.Effect = input.ReadObject<SpriteEffects>();
            existingInstance.Origin = input.ReadVector2();
            existingInstance.Position = input.ReadVector2();
            existingInstance.Rotation = input.ReadSingle();
            existingInstance.Scale = input.ReadVector2();
            // The sheet index is stored as a single byte, so at most 256 sheets can be referenced.
            existingInstance.SourceSheet = input.ReadByte();
            existingInstance.ParallaxStrength = input.ReadVector2();
            existingInstance.AnimationBatch = input.ReadObject<AnimationBatch>();
            existingInstance.SourceImage = input.ReadString();

            return existingInstance;
        }
    }
}
