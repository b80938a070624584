/*
 * Plays sound effects whose volume and stereo pan follow their horizontal distance from one
 * listener point, which is the average position of all registered listening entities. Each sound
 * takes a slot from a fixed pool of 50 records. Slots are handed out from a queue of free slots
 * and given back when the sound stops playing. Update must be called every frame: it first
 * recomputes the listener, then rescales each playing sound and moves entity-bound sounds with
 * their entity. Clear puts every slot back in the free queue and forgets all listeners.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using PrireBex.Game;
using PrireBex.Extensions;
using PrireBex.Game.Entities;

namespace PrireBex.Sound
{
    public class SoundManager : IDisposable
    {
        /// <summary>
        /// Horizontal distance at which a sound reaches zero volume and full pan. Volume falls
        /// linearly from full at distance 0, so at 750 it is half.
        /// </summary>
        const float C_MAX_LISTEN_DISTANCE = 1500;
        protected GameModule ParentModule;

        /// <summary>
        /// Pool record for one tracked sound. Volume holds the caller's base volume, so each update
        /// rescales from it instead of compounding earlier attenuation.
        /// </summary>
        private class PositionalSoundInstance
        {
            public SoundEffectInstance SoundEffectInstance;
            public Entity SourceEntity;
            public Vector2 Position;
            public float Volume;
            public bool IsActive = false;
        }

        /// <summary>
        /// Every slot is created once in InitializePositionalSound and then reused, so at most 50
        /// sounds are tracked at a time.
        /// </summary>
        private PositionalSoundInstance[] PositionalSounds = new PositionalSoundInstance[50];
        /// <summary>
        /// Slots free to hand out. Playing a sound dequeues one, and only Clear and
        /// UpdatePositionalSounds put slots back.
        /// </summary>
        private Queue<PositionalSoundInstance> FreePositionalSounds = new Queue<PositionalSoundInstance>();

        private List<Entity> ListeningEntities = new List<Entity>();
        /// <summary>
        /// Cached listener point, refreshed by CalculateListener. It stays at the origin while
        /// nobody is registered.
        /// </summary>
        private Vector2 Listener = Vector2.Zero;
        
        public SoundManager(GameModule module){
            ParentModule = module;
            // The slots must exist before any PlayPositionalSound call dequeues one.
            InitializePositionalSound();
        }

        public void Clear()
        {
            ListeningEntities.Clear();
            // The queue is emptied first, so re-queuing all 50 slots below cannot leave any slot
            // in it twice.
            FreePositionalSounds.Clear();
            for (int pos_sound = 0; pos_sound < PositionalSounds.Length; pos_sound++)
            {
                PositionalSounds[pos_sound].IsActive = false;
                FreePositionalSounds.Enqueue(PositionalSounds[pos_sound]);
            }          
        }

        public void Dispose()
        {
            // Asks the module's content manager to unload the audio pool. The slots and the
            // instances they hold are left as they are.
            ParentModule.Content.Unload(ResourcePool.Audio);
            ListeningEntities.Clear();
        }

        private void InitializePositionalSound()
        {
            for (int pos_sound = 0; pos_sound < PositionalSounds.Length; pos_sound++)
            {
                PositionalSounds[pos_sound] = new PositionalSoundInstance();
                FreePositionalSounds.Enqueue(PositionalSounds[pos_sound]);
            }
        }

        /// <summary>
        /// Play a sound at a location.
        /// Set SoundInstance.Stop() to stop it. 
        /// And remove any references to it that you may have. :)
        /// </summary>
        /// <param name="effect">The SoundEffect to play.</param>
        /// <param name="position">The position the sound is coming from.</param>
        /// <param name="volume">0.0f - 1.0f</param>
        /// <param name="loop">true/false of whether the sound should loop.</param>
        /// <returns>The SoundEffectInstance that is playing.</returns>
        public SoundEffectInstance PlayPositionalSound(SoundEffect effect, Vector2 position, float volume, bool loop = false)
        {
            return PlayPositionalSound(effect, null, position, volume, loop);
        }

        /// <summary>
        /// Play a sound emitted by an Entity.
        /// Set SoundInstance.Stop() to stop it. 
        /// And remove any references to it that you may have. :)
        /// </summary>
        /// <param name="effect">The SoundEffect to play.</param>
        /// <param name="source">The source object of the sound.</param>
        /// <param name="volume">0.0f - 1.0f</param>
        /// <param name="loop">true/false of whether the sound should loop.</param>
        /// <returns>The SoundEffectInstance that is playing.</returns>
        public SoundEffectInstance PlayPositionalSound(SoundEffect effect, Entity source, float volume, bool loop = false)
        {
            // The start position is read from the entity now, and later updates follow the entity
            // as it moves.
            return PlayPositionalSound(effect, source, source.Position, volume, loop);
        }

        /// <summary>
        /// Play a sound at a position, emitted from an Entity.
        /// Set SoundInstance.Stop() to stop it. 
        /// And remove any references to it that you may have. :)
        /// </summary>
        /// <param name="effect">The SoundEffect.</param>
        /// <param name="source">The source of the sound.</param>
        /// <param name="position">The position the sound is coming from.</param>
        /// <param name="volume">0.0f- 1.0f</param>
        /// <param name="loop">true/false of whether the sound should loop.</param>
        /// <returns>The SoundEffectInstance that is playing.</returns>
        public SoundEffectInstance PlayPositionalSound(SoundEffect effect, Entity source, Vector2 position, float volume, bool loop)
        {
            // Only the X axis counts, for both loudness and pan. Example with the listener at X 0,
            // a sound at X -750 and volume 0.8: the distance is 750, active_vol is (1500 - 750) /
            // 1500 = 0.5, the played volume is 0.4 and the pan is -0.5, towards the left.
            float distance = Math.Abs(position.X - Listener.X);

            float active_vol = MathHelper.Clamp((C_MAX_LISTEN_DISTANCE - distance)/C_MAX_LISTEN_DISTANCE, 0.0f, 1.0f);
            float initial_vol = volume * active_vol;

            // Beyond 1500 units the ratios are clamped, so a sound at X 2000 plays fully right at
            // zero volume.
            float pan = MathHelper.Clamp((position.X - Listener.X) / C_MAX_LISTEN_DISTANCE, -1.0f, 1.0f);

            // Dequeue throws InvalidOperationException when all 50 slots are in use.
            PositionalSoundInstance pos_sound = FreePositionalSounds.Dequeue();
            pos_sound.SoundEffectInstance = effect.Play(initial_vol, 0.0f, pan, loop);
            pos_sound.SourceEntity = source;
            pos_sound.Position = position;
            // The unscaled volume is stored so that UpdatePositionalSounds can recompute
            // attenuation as the listener or the source moves.
            pos_sound.Volume = volume;
            pos_sound.IsActive = true;
            return pos_sound.SoundEffectInstance;
        }

        /// <summary>
        /// Play a sound at a location.
        /// Set SoundInstance.Stop() to stop it. 
        /// And remove any references to it that you may have. :)
        /// </summary>
        /// <param name="effect">The SoundEffectInstance to play.</param>
        /// <param name="position">The position the sound is coming from.</param>
        /// <param name="volume">0.0f - 1.0f</param>
        /// <param name="loop">true/false of whether the sound should loop.</param>
        public void PlayPositionalSound(SoundEffectInstance effect, Vector2 position, float volume, bool loop = false)
        {
            PlayPositionalSound(effect, null, position, volume, loop);
        }

        /// <summary>
        /// Play a sound emitted by an Entity.
        /// Set SoundInstance.Stop() to stop it. 
        /// And remove any references to it that you may have. :)
        /// </summary>
        /// <param name="effect">The SoundEffectInstance to play.</param>
        /// <param name="source">The source object of the sound.</param>
        /// <param name="volume">0.0f - 1.0f</param>
        /// <param name="loop">true/false of whether the sound should loop.</param>
        public void PlayPositionalSound(SoundEffectInstance effect, Entity source, float volume, bool loop = false)
        {
            PlayPositionalSound(effect, source, source.Position, volume, loop);
        }

        /// <summary>
        /// Play a sound at a position, emitted from an Entity.
        /// Set SoundInstance.Stop() to stop it. 
        /// And remove any references to it that you may have. :)
        /// </summary>
        /// <param name="effect">The SoundEffectInstance.</param>
        /// <param name="source">The source of the sound.</param>
        /// <param name="position">The position the sound is coming from.</param>
        /// <param name="volume">0.0f- 1.0f</param>
        /// <param name="loop">true/false of whether the sound should loop.</param>
        public void PlayPositionalSound(SoundEffectInstance effect, Entity source, Vector2 position, float volume, bool loop)
        {
            //We are already playing.
            if (effect.State == SoundState.Playing)
            {
                // An instance that is already playing is not given a second pool slot, so this
                // path tracks it at most once.
                return;
            }

            float distance = Math.Abs(position.X - Listener.X);
            
            float active_vol = MathHelper.Clamp((C_MAX_LISTEN_DISTANCE - distance) / C_MAX_LISTEN_DISTANCE, 0.0f, 1.0f);
            float initial_vol = volume * active_vol;

            float pan = MathHelper.Clamp((position.X - Listener.X) / C_MAX_LISTEN_DISTANCE, -1.0f, 1.0f);

            // The slot records the caller's own instance, so later updates drive that instance's
            // volume and pan; it starts with those of its new position, and loops as asked.
            PositionalSoundInstance pos_sound = FreePositionalSounds.Dequeue();
            pos_sound.SoundEffectInstance = effect;
            effect.Volume = initial_vol;
            effect.Pan = pan;
            effect.IsLooped = loop;
            // Paused and stopped instances are both started through Resume.
            if (pos_sound.SoundEffectInstance.State == SoundState.Paused
                || pos_sound.SoundEffectInstance.State == SoundState.Stopped)
                pos_sound.SoundEffectInstance.Resume();

            pos_sound.SourceEntity = source;
            pos_sound.Position = position;
            pos_sound.Volume = volume;
            pos_sound.IsActive = true;
        }

        //Called from Update() so positional sounds keep their position relative to the listener. :)
        private void UpdatePositionalSounds()
        {
            // Walks all 50 slots on each call. Inactive slots are skipped.
            for (int i = 0; i < PositionalSounds.Length; i++)
            {
                if(PositionalSounds[i].IsActive){
                    // Only playing sounds are rescaled. Paused, stopped or disposed ones fall to the
                    // else branch and lose their slot.
                    if (!PositionalSounds[i].SoundEffectInstance.IsDisposed && PositionalSounds[i].SoundEffectInstance.State == SoundState.Playing)
                    {
                        //Update position (if our sound has an associated entity, that is.
                        if (PositionalSounds[i].SourceEntity != null)
                            PositionalSounds[i].Position = PositionalSounds[i].SourceEntity.Position;

                        float distance = Math.Abs(PositionalSounds[i].Position.X - Listener.X);

                        float active_vol = MathHelper.Clamp((C_MAX_LISTEN_DISTANCE - distance ) / C_MAX_LISTEN_DISTANCE, 0.0f, 1.0f);
                        float initial_vol = PositionalSounds[i].Volume * active_vol;

                        float pan = MathHelper.Clamp((PositionalSounds[i].Position.X - Listener.X)/C_MAX_LISTEN_DISTANCE, -1.0f, 1.0f);

                        // Recomputed from the stored base Volume each frame, so a sound that comes
                        // back within 1500 units of the listener regains its volume.
                        PositionalSounds[i].SoundEffectInstance.Volume = initial_vol;
                        PositionalSounds[i].SoundEffectInstance.Pan = pan;
                    }
                    else //no need to update anymore
                    {
                        // Resetting the slot and re-queuing it makes it available to the next
                        // PlayPositionalSound. The SoundEffectInstance reference stays in the slot
                        // until the slot is reused.
                        PositionalSounds[i].SourceEntity = null;
                        PositionalSounds[i].Position = Vector2.Zero;
                        PositionalSounds[i].Volume = 1.0f;
                        PositionalSounds[i].IsActive = false;
                        FreePositionalSounds.Enqueue(PositionalSounds[i]);
                    }
                }
            }
        }

        public void RegisterListener(Entity e)
        {
            // Duplicates are allowed. An entity registered twice weighs twice in the average, and
            // UnRegisterListener removes only one occurrence.
            ListeningEntities.Add(e);
            CalculateListener();
        }

        public void UnRegisterListener(Entity e)
        {
            ListeningEntities.Remove(e);
            CalculateListener();
        }
        /// <summary>
        /// Derives the listener point: the origin with no listeners, the single listener's
        /// position, or the mean of all positions. For example, listeners at X 100 and X 500 give X
        /// 300.
        /// </summary>
        private void CalculateListener()
        {
            if (ListeningEntities.Count == 0)
                Listener = Vector2.Zero;
            else
                if (ListeningEntities.Count == 1)
                    Listener = ListeningEntities[0].Position;
                else
                {
                    //Average of all position sources into one "listener"
                    Listener = Vector2.Zero;
                    for (int i = 0; i < ListeningEntities.Count; i++)
                    {
                        Listener.X += ListeningEntities[i].Position.X;
                        Listener.Y += ListeningEntities[i].Position.Y;
                    }
                    Listener.X /= ListeningEntities.Count;
                    Listener.Y /= ListeningEntities.Count;
                }
        }

        public void Update(){
            // The listener is recomputed first, so this frame's sounds are measured against where
            // the listeners are now.
            CalculateListener();
            UpdatePositionalSounds();
        }
    }
}
