/*
 * Tests the developer console from a host's side: a TestGame runs a PingModule, initializes
 * diagnostics, and lines are fed key by key into ConsoleObject.HandlePressedKeys ending with
 * Enter. Output is read back from the console's private StringBuffer, so each check sees the lines
 * commands posted. Commands run only while the console is toggled on; the tests cover RANDOM,
 * REFLECT with a path and flag, falling through to REFLECT on an unknown word, toggleparticles,
 * exit, and the FPS overlay drawn into a render target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrireBex.Diagnostics.Console;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>
    /// The developer console as a host joins it: InitializeDiagnostics, then lines typed into the
    /// console (HandlePressedKeys, which DiagnosticsManager feeds from the keyboard) run on Enter.
    /// </summary>
    public class ConsoleTests
    {
        /// <summary>A caller's module with one public parameterless method for REFLECT to call.</summary>
        public class PingModule : TestModule
        {
            /// <summary>
            /// Counts calls so the test can tell the console reached Ping through reflection.
            /// </summary>
            public int Pings;

            public PingModule(IDreamscapeGame game) : base(game) { }

            public void Ping() { Pings++; }
        }

        private static TestGame StartGame()
        {
            var game = new TestGame(g => new PingModule(g));
            // One frame so the module is active before InitializeDiagnostics.
            game.Frames(1);
            game.InitializeDiagnostics();
            return game;
        }

        /// <summary>Types the line key by key (shift for capitals and parentheses), then Enter.</summary>
        private static void Type(TestGame game, string line)
        {
            ConsoleObject console = game.DiagnosticsManager.ConsoleObject;
            foreach (char c in line)
            {
                // Space, period and slash map to their keys, parentheses to 9 and 0 (shifted
                // digits on a US layout), digits to D0..D9 and letters to A..Z; for example 'p'
                // gives Keys.A + 15 = Keys.P. Other characters fall into the letter arithmetic and
                // give unrelated keys.
                Keys key = c == ' ' ? Keys.Space : c == '.' ? Keys.OemPeriod : c == '/' ? Keys.OemQuestion
                    : c == '(' ? Keys.D9 : c == ')' ? Keys.D0 : char.IsDigit(c) ? Keys.D0 + (c - '0')
                    : Keys.A + (char.ToUpper(c) - 'A');
                // Shift is passed for capitals and parentheses; the keyboard state is empty and
                // the key comes as the third argument.
                console.HandlePressedKeys(char.IsUpper(c) || c == '(' || c == ')', new KeyboardState(), key);
            }
            // Enter submits the typed line.
            console.HandlePressedKeys(false, new KeyboardState(), Keys.Enter);
        }

        /// <summary>The console's output lines (what PrireBex.Console posted to it).</summary>
        private static List<string> Output(TestGame game)
        {
            // Returns the field's list itself, so output posted later shows up in it.
            return (List<string>)typeof(ConsoleObject).GetField("StringBuffer", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(game.DiagnosticsManager.ConsoleObject);
        }

        [Fact]
        public void TypedLinesRunOnlyWhileTheConsoleIsShown()
        {
            using (var game = StartGame())
            {
                // Typed while the console is hidden, so no output at all is expected.
                Type(game, "RANDOM 4 5");
                Assert.Empty(Output(game));

                game.DiagnosticsManager.ConsoleObject.ToggleConsole();
                Type(game, "RANDOM 4 5");
                // With bounds 4 and 5 the only expected result is 4.
                Assert.Equal(new[] { "4" }, Output(game));
            }
        }

        [Fact]
        public void EmptyLineRunsNothing()
        {
            using (var game = StartGame())
            {
                game.DiagnosticsManager.ConsoleObject.ToggleConsole();
                // Only spaces: nothing runs and not even an error is posted.
                Type(game, "   ");
                Assert.Empty(Output(game));
            }
        }

        [Fact]
        public void ReflectWalksThePathAndShowsTheFlaggedSection()
        {
            using (var game = StartGame())
            {
                game.DiagnosticsManager.ConsoleObject.ToggleConsole();
                // Lowercase command name; the path starts at the active module through
                // EffectManager to ParticleManager, and with /F the methods section must be
                // absent.
                Type(game, "reflect EffectManager.ParticleManager /F");

                string text = string.Concat(Output(game));
                Assert.Contains("Reflecting Object \"ParticleManager\"", text);
                Assert.Contains("  Enabled (Type: System.Boolean)", text);
                Assert.DoesNotContain("-- METHODS", text);
            }
        }

        [Fact]
        public void UnknownFirstWordFallsThroughToReflectAndCallsTheMethod()
        {
            using (var game = StartGame())
            {
                game.DiagnosticsManager.ConsoleObject.ToggleConsole();
                // Ping() is no command, so it falls through to REFLECT, which calls the module's
                // Ping once.
                Type(game, "Ping()");
                Assert.Equal(1, ((PingModule)game.ActiveModule).Pings);

                // A path whose last part doesn't exist reports the missing name.
                Type(game, "EffectManager.Missing");
                Assert.Contains("Could not find reference to: Missing", Output(game));
            }
        }

        [Fact]
        public void ToggleParticlesFlipsParticleProcessing()
        {
            using (var game = StartGame())
            {
                game.DiagnosticsManager.ConsoleObject.ToggleConsole();
                // Each toggleparticles flips Enabled; two in a row restore it.
                Type(game, "toggleparticles");
                Assert.False(game.ActiveModule.EffectManager.ParticleManager.Enabled);
                Type(game, "toggleparticles");
                Assert.True(game.ActiveModule.EffectManager.ParticleManager.Enabled);
            }
        }

        [Fact]
        public void ExitEndsTheGame()
        {
            using (var game = StartGame())
            {
                bool exiting = false;
                game.Exiting += (s, e) => exiting = true;
                game.DiagnosticsManager.ConsoleObject.ToggleConsole();
                Type(game, "exit");
                // Exit takes effect within a frame, so one runs before Exiting is checked.
                game.Frames(1);
                Assert.True(exiting);
            }
        }

        [Fact]
        public void FpsOverlayDrawsTheFrameCountInRed()
        {
            using (var game = StartGame())
            using (var target = new RenderTarget2D(game.GraphicsDevice, 1280, 720))
            {
                // Diagnostics are drawn into a black 1280x720 target with a one-second step.
                game.GraphicsDevice.SetRenderTarget(target);
                game.GraphicsDevice.Clear(Color.Black);
                game.DiagnosticsManager.Draw(1f);
                game.GraphicsDevice.SetRenderTarget(null);

                var pixels = new Color[1280 * 720];
                target.GetData(pixels);
                // Looks in rows 660 to 689 for any strongly red, low-green pixel; that band is
                // where the test expects the FPS text.
                Assert.Contains(pixels.Skip(660 * 1280).Take(30 * 1280), p => p.R > 128 && p.G < 64);
            }
        }
    }
}
