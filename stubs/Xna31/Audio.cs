/*
 * Stands in for XNA 3.1's SoundEffect.Play(volume, pitch, pan, loop), which returned the playing
 * SoundEffectInstance (MonoGame's Play returns bool and has no loop flag).
 */
namespace Microsoft.Xna.Framework.Audio
{
    public static class Xna31AudioExtensions
    {
        extension(SoundEffect soundEffect)
        {
            /// <summary>
            /// Plays a new instance and returns it. Volume 0..1 (relative to SoundEffect.MasterVolume),
            /// pitch -1..1 (an octave down or up), pan -1..1 (left to right). Volume and pan outside
            /// their ranges, which MonoGame refuses, are clamped.
            /// </summary>
            public SoundEffectInstance Play(float volume, float pitch, float pan, bool loop)
            {
                var instance = soundEffect.CreateInstance();
                instance.Volume = MathHelper.Clamp(volume, 0f, 1f);
                instance.Pitch = pitch;
                instance.Pan = MathHelper.Clamp(pan, -1f, 1f);
                instance.IsLooped = loop;
                instance.Play();
                return instance;
            }
        }
    }
}
