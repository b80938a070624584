/*
 * Draws a full-screen water texture through the Water shader, with time, wave strength, wind and
 * ripple size supplied on each call. The constructor loads the effect from the GLOBAL pool and
 * caches its parameter handles once, so Render only sets values and draws. Render opens and closes
 * its own SpriteBatch, so callers must end any open batch first, as IntroScreen does.
 */
using BoatControl.Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;
using PrireBex;

namespace BoatControl.Game.Effects
{
    public class RenderWaterEffect
    {
        private GameModule ParentModule = null;

        Effect WaterShader;
        EffectParameter Time;
        EffectParameter RippleSize;
        EffectParameter WaveStrength;
        EffectParameter WindDirection;
        EffectParameter RefractionTexture;

        public RenderWaterEffect(GameModule m)
        {
            ParentModule = m;

            WaterShader = ParentModule.Content.Load<Effect>(ResourcePool.GLOBAL, "Shaders\\Water");
            Time = WaterShader.Parameters["Time"];
            RippleSize = WaterShader.Parameters["RippleSize"];
            WaveStrength = WaterShader.Parameters["WaveStrength"];
            WindDirection = WaterShader.Parameters["WindDirection"];
            RefractionTexture = WaterShader.Parameters["RefractionTexture"];
        }

        public void Render(Texture2D waterTexture, Texture2D rippleTexture, float elapsedTime, float waveStrength, float rippleSize, Vector2 windDirection)
        {
            Time.SetValue(elapsedTime);
            WaveStrength.SetValue(waveStrength);
            WindDirection.SetValue(windDirection);
            RefractionTexture.SetValue(rippleTexture);
            RippleSize.SetValue(rippleSize);

            // Immediate sort mode applies the batch's render states here rather than at End, so
            // the shader pass begun after it is what the single Draw below is rendered with.
            ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            WaterShader.Begin();
            WaterShader.CurrentTechnique.Passes[0].Begin();

            ParentModule.SpriteBatch.Draw(waterTexture, Vector2.Zero, Color.White);
            
            WaterShader.CurrentTechnique.Passes[0].End();
            WaterShader.End();
            ParentModule.SpriteBatch.End();
        }
    }
}
