/*
 * Rebuilds a ParticleType from compiled XNA content by reading its properties from the
 * ContentReader in one fixed sequence. Most of the values are LinearProperty objects, plus the
 * Name string, an OverLifeSettings object, a texture path and the Additive flag. The stored
 * texture path is cut down to its bare file name, so a saved value such as "Textures\Spark.png"
 * becomes "Spark".
 */
using Microsoft.Xna.Framework.Content;
using System.IO;

namespace PrireBex.Effects.Particles
{
    public class ParticleTypeReader : ContentTypeReader<ParticleType>
    {
        /// <summary>
        /// Fills existingInstance in place when the content pipeline supplies one and otherwise
        /// builds a new ParticleType; either way that same object is returned.
        /// </summary>
        protected override ParticleType Read(ContentReader input, ParticleType existingInstance)
        {
            // A null instance means no object was supplied, so a fresh one is created before any
            // field is assigned.
            if (existingInstance == null)
            {
                existingInstance = new ParticleType();
            }

            // Each read takes the next value from the stream, so this order must match the order
            // the content was written in. Swapping two lines would put values into the wrong
            // properties or misread the stream.
            existingInstance.BlueTint = input.ReadObject<LinearProperty>();
            existingInstance.BlueTintVariation = input.ReadObject<LinearProperty>();
            existingInstance.EmissionAngle = input.ReadObject<LinearProperty>();
            existingInstance.EmissionRange = input.ReadObject<LinearProperty>();
            existingInstance.GreenTint = input.ReadObject<LinearProperty>();
            existingInstance.GreenTintVariation = input.ReadObject<LinearProperty>();
            existingInstance.Height = input.ReadObject<LinearProperty>();
            existingInstance.HeightVariation = input.ReadObject<LinearProperty>();
            existingInstance.Life = input.ReadObject<LinearProperty>();
            existingInstance.LifeVariation = input.ReadObject<LinearProperty>();
            existingInstance.MotionRandom = input.ReadObject<LinearProperty>();
            existingInstance.MotionRandomVariation = input.ReadObject<LinearProperty>();
            existingInstance.Name = input.ReadString();
            existingInstance.Opacity = input.ReadObject<LinearProperty>();
            existingInstance.OpacityVariation = input.ReadObject<LinearProperty>();
            existingInstance.OverLifeSettings = input.ReadObject<OverLifeSettings>();
            existingInstance.Quantity = input.ReadObject<LinearProperty>();
            existingInstance.QuantityVariation = input.ReadObject<LinearProperty>();
            existingInstance.RedTint = input.ReadObject<LinearProperty>();
            existingInstance.RedTintVariation = input.ReadObject<LinearProperty>();
            existingInstance.Spin = input.ReadObject<LinearProperty>();
            existingInstance.SpinVariation = input.ReadObject<LinearProperty>();
            // Names saved on Windows separate folders with a backslash, which Path does not split here.
            existingInstance.TextureName = Path.GetFileNameWithoutExtension(input.ReadString().Replace('\\', '/'));
            existingInstance.Velocity = input.ReadObject<LinearProperty>();
            existingInstance.VelocityVariation = input.ReadObject<LinearProperty>();
            existingInstance.Weight = input.ReadObject<LinearProperty>();
            existingInstance.WeightVariation = input.ReadObject<LinearProperty>();
            existingInstance.Width = input.ReadObject<LinearProperty>();
            existingInstance.WidthVariation = input.ReadObject<LinearProperty>();
            // Additive is the last value read, and it is read as a plain boolean rather than as an
            // object.
            existingInstance.Additive = input.ReadBoolean();

            return existingInstance;
        }
    }
}
