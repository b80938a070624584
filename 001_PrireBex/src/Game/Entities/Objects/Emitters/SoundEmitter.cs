/*
 * Editor-placeable entity that plays a sound effect at a position. Assigning EffectPath loads the
 * effect and starts it at once with the current Volume and LoopEffect. Update replays it whenever
 * it stops while looping is on, removes the entity when it stops otherwise, and keeps the playing
 * volume matched to Volume. Both Remove and reassignment dispose the current instance first.
 */
using System;
using System.Collections.Generic;
using PrireBex.Game.Entities;
using PrireBex.Game.Entities.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Game.Entities.Objects.Emitters
{
    /// <summary>
    /// This class handles sound emitting functions.
    /// </summary>
    public class SoundEmitter : Entity
    {
        private string m_effect_path = String.Empty;
        
        private Texture2D SoundEmitterTexture;
        /// <summary>
        /// Null when no effect is set or loading failed; each use checks for null first.
        /// </summary>
        private SoundEffectInstance ActiveEffectInstance;
        
        [EntityFieldSave()]
        public string EffectPath
        {
            get
            {
                return m_effect_path;
            }
            // LoopEffect and Volume are read at the moment of assignment, so they must be set
            // before EffectPath to shape the first playback.
            set
            {
                if (ActiveEffectInstance != null)
                {
                    ActiveEffectInstance.Dispose();
                    ActiveEffectInstance = null;
                }

                if (String.IsNullOrEmpty(value))
                    m_effect_path = String.Empty;
                else
                {
                    try
                    {
                        // Play with the volume, zero pitch and zero pan returns the instance that
                        // is kept for later volume changes and disposal.
                        ActiveEffectInstance = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game, value).Play(Volume, 0, 0, LoopEffect);
                        m_effect_path = value;
                    }
                    catch
                    {
                        // On any load or play failure the property is reassigned to empty, which
                        // takes the empty branch above and leaves no path stored.
                        EffectPath = string.Empty;
                    }
                }
            }
        }

        [EntityFieldSave()]
        public bool LoopEffect
        {
            get;
            set;
        }

        [EntityFieldSave()]
        public float Volume
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        /// <param name="gm"></param>
        /// <param name="p"></param>
        /// <param name="t"></param>
        public SoundEmitter(GameModule gm, Player p, ushort t)
            : base(gm, p, t)
        {
            SoundEmitterTexture = gm.Content.Load<Texture2D>(ResourcePool.Shared, "Textures\\Objects\\icon_soundemitter");

            LoopEffect = true;
            Volume = 1;

            LockPositionToSimulation = true;
        }
        
        /// <summary>
        /// Initializes the Physics and Collision data for this object. Sound emitters
        /// do not have physics or collision.
        /// </summary>
        protected override void InitializePhysicsAndCollision()
        {
            OrientationObject = new StaticEntityOrientation();
        }

        public override void Update(float elapsed)
        {
            if (ActiveEffectInstance != null)
            {
                // Any state other than Playing, including Paused, counts as finished here.
                if (ActiveEffectInstance.State != SoundState.Playing)
                {
                    if (LoopEffect)
                    {
                        ActiveEffectInstance.Dispose();
                        // A looping sound that stopped is restarted as a fresh instance loaded
                        // from the stored path, after the old one is disposed.
                        ActiveEffectInstance = ParentModule.Content.Load<SoundEffect>(ResourcePool.Game, m_effect_path).Play(Volume, 
                                                                                                                             0, 
                                                                                                                             0, 
                                                                                                                             LoopEffect);

                    }
                    else //Remove this instance.
                    {
                        this.Remove();
                    }
                }
                else if (ActiveEffectInstance.Volume != Volume)
                    ActiveEffectInstance.Volume = Volume;
            }
        }

        /// <summary>
        /// Draws the Sound Emitter Icon.
        /// </summary>
        public override void Draw()
        {
            // The icon is drawn only in the editor, centred on the position at layer depth 1.
            if (Settings.Environment.IsEditor)
            {
                ParentModule.SpriteBatch.Draw(SoundEmitterTexture,
                            SimulationPosition,
                            null,
                            Color.White,
                            0,
                            new Vector2(SoundEmitterTexture.Width / 2, SoundEmitterTexture.Height / 2),
                            1f,
                            SpriteEffects.None,
                            1);
            }

        }

        public override RectangleF CreateBoundsRectangleF()
        {
            // The bounds are a fixed 50 by 50 box centred on the position: at (100, 200) the box
            // spans (75, 175) to (125, 225).
            return new RectangleF(this.SimulationPosition.X - 25, this.SimulationPosition.Y - 25, 50, 50);
        }

        public override void Remove()
        {
            if (ActiveEffectInstance != null)
            {
                ActiveEffectInstance.Dispose();
                ActiveEffectInstance = null;
            }

            // The field is cleared directly rather than through the setter, so no new load is
            // attempted.
            m_effect_path = string.Empty;

            base.Remove();
        }
    }
}
