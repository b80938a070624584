/*
 * Plays the game's music with volume fades. PlaySong either starts a song from silence and fades
 * it up, or, if something is already playing, queues the new song and fades the current one down.
 * Update moves the volume each frame between zero and the settings' music volume; at zero it stops
 * playback and starts the queued song.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using PrireBex;
using PrireBex.Settings;

namespace RabidGophers.Game
{
    static class SongManager
    {
        /// <summary>
        /// Volume change per unit of elapsed; going from 0 to a music volume of 1 takes 2 units.
        /// </summary>
        private const float C_FADE_SPEED  = 0.5f;

        #region Song Resources

        public static Song MenuSong;

        #endregion

        private static Song QueuedSong;
        private static Boolean IsFading;
        private static float Fade;

        public static void LoadResources(ResourceManager content)
        {
            MenuSong = content.Load<Song>(ResourcePool.RabidGophers, "Sounds\\Music\\Corncob");
        }

        public static void PlaySong(Song s)
        {
            // Asking for the song already playing does nothing, so no fade restarts.
            if (MediaPlayer.State == MediaState.Playing && MediaPlayer.Queue.ActiveSong == s) return;

            if (MediaPlayer.State == MediaState.Playing)
            {
                QueuedSong = s;
                IsFading = true;
                // A negative fade lowers the volume; if the song queued here is null, playback
                // just stops at zero, which is how EndSong works.
                Fade = -C_FADE_SPEED;
            }
            else if (s != null)
            {
                IsFading = true;
                Fade = C_FADE_SPEED;

                MediaPlayer.Volume = 0f;
                MediaPlayer.Play(s);
                MediaPlayer.IsRepeating = true;
            }
        }

        public static void EndSong()
        {
            PlaySong(null);
        }

        public static void Update(float elapsed)
        {
            if (IsFading)
            {
                float NewVolume = MathHelper.Clamp(MediaPlayer.Volume + (Fade * elapsed), 0f, PrireBex.Settings.Game.MusicVolume);
                MediaPlayer.Volume = NewVolume;
                // At zero the queued song starts and fades up; with none queued, the fade ends in
                // silence.
                if (NewVolume == 0f)
                {
                    if (MediaPlayer.State == MediaState.Playing) MediaPlayer.Stop();
                    if (QueuedSong != null)
                    {
                        Fade = C_FADE_SPEED;
                        MediaPlayer.Play(QueuedSong);
                        MediaPlayer.IsRepeating = true;
                    }
                    else
                    {
                        IsFading = false;
                    }
                }
                else
                    if (NewVolume == PrireBex.Settings.Game.MusicVolume) IsFading = false;
            }
        }
    }
}
