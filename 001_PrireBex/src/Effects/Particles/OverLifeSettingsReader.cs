/*
 * Content pipeline reader that fills an OverLifeSettings with ten LinearProperty values read one
 * after another from the content stream.
 */
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Effects.Particles
{
    /// <summary>
    /// Defines a reader for OverLifeSettings.
    /// </summary>
    public class OverLifeSettingsReader : ContentTypeReader<OverLifeSettings>
    {
        protected override OverLifeSettings Read(ContentReader input, OverLifeSettings existingInstance)
        {
            //Create a new instance if one doesn't exist.
            if (existingInstance == null)
                existingInstance = new OverLifeSettings();

            // The stream carries no field names, so these reads must stay in exactly the order the
            // matching writer used. Swapping two lines would, for example, load the green tint
            // into the blue one without any error.
            existingInstance.BlueTint = input.ReadObject<LinearProperty>();
            existingInstance.GreenTint = input.ReadObject<LinearProperty>();
            existingInstance.Height = input.ReadObject<LinearProperty>();
            existingInstance.MotionRandom = input.ReadObject<LinearProperty>();
            existingInstance.Opacity = input.ReadObject<LinearProperty>();
            existingInstance.RedTint = input.ReadObject<LinearProperty>();
            existingInstance.Spin = input.ReadObject<LinearProperty>();
            existingInstance.Velocity = input.ReadObject<LinearProperty>();
            existingInstance.Weight = input.ReadObject<LinearProperty>();
            existingInstance.Width = input.ReadObject<LinearProperty>();

            return existingInstance;
        }
    }
}
