/*
 * Runs one round of the boat game. It builds and owns the world, boat, score, announcer and
 * command-interface parts, steps them each frame and draws them in layer order over a water
 * effect. A collision freezes play: Update stops stepping the parts while a marker animation runs,
 * and once the accumulated time reaches C_MAX_COLLISION_DURATION, EndGame shows the end-game popup
 * with the points. Activate and DeActivate both reset every part, and Activate also pushes the
 * instructions overlay.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using PrireBex;
using PrireBex.Game;
using PrireBex.Game.Logic;
using PrireBex.Drawing;
using PrireBex.Effects;
using BoatControl.Game.Effects;

namespace BoatControl.Game.Logic
{
    internal class SceneLogic : ILogic
    {
        // Constants
        private const byte C_MAX_COLLISION_DURATION = 5;
        
        
        protected BoatModule ParentModule;
        internal WorldManager WorldManager;
        internal BoatManager BoatManager;
        internal CommandInterface CommandInterface;
        internal ScrollingTextModule BoatAnnouncer;
        internal ScoreManager ScoreManager;

        private SoundEffect CollisionSound;
        private Texture2D InstructionsTexture;

        private Texture2D CollisionOverlayTexture;
        private Vector2 CollisionOverlayOrigin;

        // Effects
        private RenderWaterEffect WaterEffect;
        private Texture2D WaterTexture;
        private Texture2D WaterRefractionTexture;
        private Vector2 Wind = new Vector2(0.01f, 0.01f);
        private float WaveHeight = 0.2f;
        private float RippleSize = 3.0f;

        private float CollisionAnimationDuration;
        private Vector2 CollisionLocation;

        public bool IsCollisionPending = false;

        /// <summary>
        /// Only the first collision counts. Later calls while one is pending are ignored, so the
        /// sound plays once and the marker location stays fixed.
        /// </summary>
        public void HandleBoatCollision(Vector2 collisionPoint)
        {
            if (!IsCollisionPending)
            {
                // Trigger Collision
                CollisionAnimationDuration = 0;
                CollisionLocation = collisionPoint;
                CollisionSound.Play();

                IsCollisionPending = true;
            }
            
        }
        

        public SceneLogic(BoatModule module)
        {
            ParentModule = module;
            WorldManager = new WorldManager(ParentModule);

            CollisionSound = ParentModule.Content.Load<SoundEffect>(ResourcePool.Scene, "Sounds\\Effects\\collision");
            InstructionsTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Game\\instructions");

            CollisionOverlayTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Interface\\Game\\collision_marker");
            CollisionOverlayOrigin = new Vector2(CollisionOverlayTexture.Width * 0.5f, CollisionOverlayTexture.Height * 0.5f);

            // ScoreManager is created before CommandInterface, because the CommandInterface
            // constructor subscribes to its score-changed event.
            ScoreManager = new ScoreManager();
            CommandInterface = new CommandInterface(module, this);
            BoatAnnouncer = new ScrollingTextModule(ParentModule.ParentGame, ParentModule.Content.Load<SpriteFont>(ResourcePool.Interface, "Fonts\\Pericles_18"), 25, false);
            BoatManager = new BoatManager(module, this);

            WaterEffect = new RenderWaterEffect(module);
            WaterTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Scene\\water");
            WaterRefractionTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Scene, "Textures\\Scene\\water_bump");
        }

        public void Activate()
        {
            Reset();
            // The overlay is pushed after the reset, so cancelling animations and tasks does not
            // affect it.
            ParentModule.ImageOverlayManager.PushOverlay(InstructionsTexture, true);
        }

        public void DeActivate()
        {
            Reset();
        }

        /// <summary>
        /// Clears the pending collision before resetting the parts, then cancels running animations
        /// and tasks and clears particles and generic effects, so a new round starts empty.
        /// </summary>
        public void Reset()
        {
            IsCollisionPending = false;

            CommandInterface.Reset();
            BoatManager.Reset();
            ScoreManager.Reset();
            BoatAnnouncer.RecycleAllItems();
            ParentModule.Animator.CancelAllAnimations(false);
            ParentModule.TaskScheduler.CancelAllTasks(false);
            ParentModule.EffectManager.ParticleManager.Cleanup();
            ParentModule.EffectManager.ClearGenericEffects();
        }

        /// <summary>
        /// While a collision is pending, only the collision timer advances. Otherwise the parts
        /// update only when the game is not paused.
        /// </summary>
        public void Update(float elapsed)
        {
            // Game Is over during the collision animation
            if (IsCollisionPending)
            {
                CollisionAnimationDuration += elapsed;

                if (CollisionAnimationDuration >= C_MAX_COLLISION_DURATION)
                    EndGame();
            }
            else if(!ParentModule.IsGamePaused)
            {   
                // The game continues to update if there is no collision pending and the game is not paused
                BoatManager.Update(elapsed);
                // Runs after BoatManager.Update, so selection and path recording see this frame's
                // boat positions.
                CommandInterface.Update(elapsed);
                BoatAnnouncer.Update(elapsed);
                ScoreManager.Update(elapsed);
            }
        }

        public void Draw()
        {
            // Render the water on top of the frame buffer without the alpha blending from the sprite batch
            WaterEffect.Render(WaterTexture, WaterRefractionTexture, ParentModule.ParentGame.TotalElapsedGameTime, WaveHeight, RippleSize, Wind);

            // Deferred sorting draws in call order, so each later call below is layered over the
            // earlier ones.
            ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                ParentModule.EffectManager.Draw();
                CommandInterface.DrawBackground();
                WorldManager.DrawBackground();
                BoatManager.Draw();
                WorldManager.DrawForeground();
                BoatAnnouncer.Draw();
                CommandInterface.DrawForeground();

                if (IsCollisionPending)
                {
                    // The pulse repeats every 0.5 of elapsed time. For example, at 0.3 the scale
                    // is 0.6 and the inverse is 0.4: the inner marker draws at alpha 0.4 and scale
                    // 1.4, and the outer one at alpha 0.6 and scale 2.4.
                    float scale = (CollisionAnimationDuration * 2) % 1;
                    float invScale = (1 - scale);

                    Color drawColor = new Color(new Vector4(1, 1, 1, invScale));
                    ParentModule.SpriteBatch.Draw(CollisionOverlayTexture, CollisionLocation, null, drawColor, 0, CollisionOverlayOrigin, 1 + invScale, SpriteEffects.None, 1);

                    drawColor = new Color(new Vector4(1, 1, 1, scale));
                    ParentModule.SpriteBatch.Draw(CollisionOverlayTexture, CollisionLocation, null, drawColor, 0, CollisionOverlayOrigin, 2 + invScale, SpriteEffects.None, 1);
                }

            ParentModule.SpriteBatch.End();
        }

        /// <summary>
        /// Clearing the flag stops the collision timer from calling this again on later frames.
        /// </summary>
        internal void EndGame()
        {
            IsCollisionPending = false;
            ParentModule.EndGamePopup.Show(ScoreManager.Points);
        }         
    }
}
