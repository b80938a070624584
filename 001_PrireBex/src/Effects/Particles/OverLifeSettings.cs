/*
 * Curves a particle follows over its life, sampled by Particle.Update at the life ratio 0..1.
 * Width, Height, Velocity, MotionRandom and the four tints multiply the particle's start value;
 * Weight and Spin are added to it. The defaults (1 and 0) therefore keep the start values.
 */
namespace PrireBex.Effects.Particles
{
    /// <summary>
    /// A collection of settings used for values over life.
    /// </summary>
    public class OverLifeSettings
    {
        public LinearProperty BlueTint;
        public LinearProperty GreenTint;
        public LinearProperty Height;
        public LinearProperty MotionRandom;
        public LinearProperty Opacity;
        public LinearProperty RedTint;
        public LinearProperty Spin;
        public LinearProperty Velocity;
        public LinearProperty Weight;
        public LinearProperty Width;

        /// <summary>
        /// Sets every curve to one point that leaves the particle's start value unchanged.
        /// </summary>
        public void InitializeDefaultValues()
        {
            BlueTint = new LinearProperty(1.0f, "Blue Tint", 0.0f, 1.0f);
            GreenTint = new LinearProperty(1.0f, "Green Tint", 0.0f, 1.0f);
            Height = new LinearProperty(1.0f, "Height", 0.0f, 10.0f);
            MotionRandom = new LinearProperty(1.0f, "Motion Random", 0.0f, 10.0f);
            Opacity = new LinearProperty(1.0f, "Opacity", 0.0f, 1.0f);
            RedTint = new LinearProperty(1.0f, "Red Tint", 0.0f, 1.0f);
            Spin = new LinearProperty(0.0f, "Spin", -10.0f, 10.0f);
            Velocity = new LinearProperty(1.0f, "Velocity", 0.0f, 10.0f);
            Weight = new LinearProperty(0.0f, "Weight", -1000.0f, 1000.0f);
            Width = new LinearProperty(1.0f, "Width", 0.0f, 10.0f);
        }
    }
}
