/*
 * Draws an on-screen debug overlay and routes keyboard input to the in-game console. Update
 * samples the keyboard once per call and compares it with the previous sample. A tilde press
 * toggles the console only on the frame the key goes down, and every other frame hands the pressed
 * keys to the console. Draw counts frames into a once-per-second rate and shows memory, entity,
 * network and physics figures while the active module has a network session. It then adds the
 * frame rate, the optional title-safe overlay and the console, all inside one SpriteBatch
 * Begin/End pair.
 */
using System;
using PrireBex.Diagnostics.Console;
using PrireBex.Effects.Particles;
using PrireBex.Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PrireBex.Diagnostics
{
    public class DiagnosticsManager : SystemComponent
    {
        private SpriteBatch SpriteBatch;
        private SpriteFont SystemFont;
        private Texture2D TitleSafeOverlay;
        /// <summary>
        /// Gates the frame-rate readout; it starts on and nothing in this class changes it.
        /// </summary>
        private bool m_show_fps = true;

        /// <summary>
        /// Frame-rate bookkeeping for Draw: the count for the last completed second, the count so
        /// far in the current second, and the time accumulated toward that second.
        /// </summary>
        private int m_last_frame_count = 0;
        private int m_current_frame_count = 0;
        private float m_draw_time_elapsed = 0;


        public ConsoleObject ConsoleObject;

        public bool ShowTitleSafeOverlay = false;

        /// <summary>
        /// Both start with no keys down, so a key already held when the game starts registers as a
        /// fresh press on the first Update.
        /// </summary>
        private KeyboardState PreviousKeyboardState = new KeyboardState();
        private KeyboardState CurrentKeyboardState = new KeyboardState();

        public DiagnosticsManager(IDreamscapeGame game)
            : base(game)
        {
            TitleSafeOverlay = game.ResourceManager.Load<Texture2D>(ResourcePool.Shared, "Textures\\Interface\\title_safe_overlay");

            SystemFont = game.ResourceManager.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\System");

            SpriteBatch = game.SpriteBatch;

            // The console shares the system font loaded above, so the font load must come first.
            ConsoleObject = new ConsoleObject(game, SystemFont);
        }

        public override void Update(float elapsed)
        {
            PreviousKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();

            // Tilde toggles only when it was up in the previous sample and is down now, so holding
            // it does not repeat. On the toggling frame no other keys are forwarded.
            if (!PreviousKeyboardState.IsKeyDown(Keys.OemTilde) && CurrentKeyboardState.IsKeyDown(Keys.OemTilde))
                ConsoleObject.ToggleConsole();
            else
                ConsoleObject.HandlePressedKeys(CurrentKeyboardState.IsKeyDown(Keys.LeftShift) || CurrentKeyboardState.IsKeyDown(Keys.RightShift),
                                           PreviousKeyboardState,
                                           CurrentKeyboardState.GetPressedKeys());
        }

        public void Draw(float elapsed)
        {
            // At a steady 0.016 s per frame, the total after 63 calls is 1.008, so 63 becomes the
            // shown rate and 0.008 carries over; subtracting rather than zeroing keeps that
            // remainder.
            m_draw_time_elapsed += elapsed;
            m_current_frame_count++;

            if (m_draw_time_elapsed >= 1)
            {
                m_last_frame_count = m_current_frame_count;
                m_current_frame_count = 0;
                m_draw_time_elapsed -= 1;
            }

            SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            if (this.ParentGame.ActiveModule != null)
            {
                if (ParentGame.ActiveModule.NetworkManager.ActiveSession != null)
                {
                    // GetTotalMemory returns bytes and the factor converts them to decimal
                    // megabytes: 52,428,800 bytes shows as 52.43MB after rounding to two places.
                    SpriteBatch.DrawString(SystemFont, String.Format("GC Memory: {0}MB", Math.Round(GC.GetTotalMemory(false) * 0.000001f, 2)), new Vector2(70, 420), Color.Red);
                    SpriteBatch.DrawString(SystemFont, String.Format("Entity Count: {0}", ParentGame.ActiveModule.EntityManager.ActiveEntities.Count), new Vector2(70, 440), Color.Red);
                    SpriteBatch.DrawString(SystemFont, String.Format("Shadow Count: {0}", ParentGame.ActiveModule.ShadowManager.ActiveShadows.Count), new Vector2(70, 460), Color.Red);
                    SpriteBatch.DrawString(SystemFont, String.Format("Particle Count: {0}", ParticleFactory.ActiveParticles), new Vector2(70, 480), Color.Red);
                    SpriteBatch.DrawString(SystemFont, String.Format("Bytes Per Second Sent: {0}", ParentGame.ActiveModule.NetworkManager.ActiveSession.BytesPerSecondSent), new Vector2(70, 500), Color.Red);
                    SpriteBatch.DrawString(SystemFont, String.Format("Bytes Per Second Received: {0}", ParentGame.ActiveModule.NetworkManager.ActiveSession.BytesPerSecondReceived), new Vector2(70, 520), Color.Red);
                    SpriteBatch.DrawString(SystemFont, String.Format("Bytes Per Second Total: {0}", ParentGame.ActiveModule.NetworkManager.ActiveSession.BytesPerSecondReceived + ParentGame.ActiveModule.NetworkManager.ActiveSession.BytesPerSecondSent), new Vector2(70, 540), Color.Red);

                    if (ParentGame.ActiveModule.PhysicsSimulator != null)
                    {
                        // The first frame with a simulator only switches its diagnostics on and
                        // draws no physics lines; the counts and phase timings are drawn from the
                        // next frame on.
                        if (!ParentGame.ActiveModule.PhysicsSimulator.EnableDiagnostics)
                            ParentGame.ActiveModule.PhysicsSimulator.EnableDiagnostics = true;
                        else
                        {
                            SpriteBatch.DrawString(SystemFont, String.Format("Bodies: {0} - Geometry: {1}", ParentGame.ActiveModule.PhysicsSimulator.BodyList.Count, ParentGame.ActiveModule.PhysicsSimulator.GeomList.Count), new Vector2(70, 600), Color.Red);
                            SpriteBatch.DrawString(SystemFont, String.Format("Broad Phase Collision: {0}", ParentGame.ActiveModule.PhysicsSimulator.broadPhaseCollisionTime), new Vector2(70, 620), Color.Red);
                            SpriteBatch.DrawString(SystemFont, String.Format("Narrow Phase Collision: {0}", ParentGame.ActiveModule.PhysicsSimulator.narrowPhaseCollisionTime), new Vector2(70, 640), Color.Red);
                            SpriteBatch.DrawString(SystemFont, String.Format("Update Positions: {0}", ParentGame.ActiveModule.PhysicsSimulator.updatePositionsTime), new Vector2(70, 660), Color.Red);
                        }
                    }
                }

                if (m_show_fps)
                {
                    string frames = m_last_frame_count.ToString();

                    // Right-aligns the rate by taking the text's measured width plus a 70 pixel
                    // margin from the viewport width.
                    SpriteBatch.DrawString(SystemFont, frames, new Vector2(ParentGame.GraphicsDevice.Viewport.Width - SystemFont.MeasureString(frames).X - 70, 660), Color.Red);
                }
            }

            if (ShowTitleSafeOverlay)
            {
                SpriteBatch.Draw(TitleSafeOverlay, Vector2.Zero, Color.White);
            }

            // Deferred mode draws in call order, so the console, drawn after the overlay in the
            // same batch, appears on top of it.
            ConsoleObject.Draw();

            SpriteBatch.End();
        }

        public override void Dispose()
        {
            // Only the font reference is dropped; the textures and the shared batch are left as
            // they are.
            SystemFont = null;
        }
    }
}
