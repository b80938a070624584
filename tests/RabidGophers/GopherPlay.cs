using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PrireBex.Game;
using RabidGophers;
using RabidGophers.Game.Interface.Menu;
using RabidGophers.Game.Logic;
using Xunit;

namespace PrireBex.Tests.RabidGophers
{
    /// <summary>
    /// Starts the gopher game in a test game, steps it, and hands its code the pad input a player would.
    /// </summary>
    internal static class Play
    {
        /// <summary>
        /// Starts RabidGophersModule, saving into the given folder (a new one if none), with no best
        /// times loaded, and runs it until the signed-in profile's player exists. A disposed module
        /// stops the storage worker for the process: the old worker is waited out, so that only one
        /// serves the queue, what it left queued or claimed is dropped, and storage is let run again.
        /// </summary>
        public static TestGame Start(string saveDir = null)
        {
            GlobalStorageManager.IsRunning = false;
            ((System.Threading.Thread)Field(typeof(GlobalStorageManager), "AsyncStorageThread").GetValue(null))?.Join();
            object queue = Field(typeof(GlobalStorageManager), "PendingStorageRequests").GetValue(null);
            queue.GetType().GetMethod("Clear").Invoke(queue, null);
            GlobalStorageManager.IsContainerOutstanding = false;
            GlobalStorageManager.IsContainerAsync = false;
            Environment.SetEnvironmentVariable("SAVE_DIR", saveDir ?? NewSaveDir());
            SetStatic(typeof(BestTimesManager), "BestTimes", null);
            typeof(BestTimesManager).GetProperty("IsLoaded").SetValue(null, false);
            GlobalStorageManager.IsRunning = true;
            GameModule.SetMasterPlayer(null);
            var game = new TestGame(g => new RabidGophersModule(g));
            Until(game, () => game.ActiveModule != null && GameModule.MasterPlayer != null);
            return game;
        }

        public static string NewSaveDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "RabidGophers.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static RabidGophersModule Module(TestGame game) { return (RabidGophersModule)game.ActiveModule; }

        public static MainMenu Menu(TestGame game) { return (MainMenu)Get(Module(game), "Menu"); }

        /// <summary>Reads a field the game keeps to itself.</summary>
        public static object Get(object owner, string name)
        {
            return Field(owner.GetType(), name).GetValue(owner);
        }

        /// <summary>Sets a field the game keeps to itself.</summary>
        public static void Set(object owner, string name, object value)
        {
            Field(owner.GetType(), name).SetValue(owner, value);
        }

        public static void SetStatic(Type type, string name, object value)
        {
            Field(type, name).SetValue(null, value);
        }

        private static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(type.Name, name);
        }

        private static readonly MethodInfo RunUiThreadWork = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// Runs frames as Game.Run does: RunOneFrame alone leaves undone the work other threads queue
        /// for the UI thread, such as the textures a round's loading thread loads.
        /// </summary>
        public static void Frames(TestGame game, int count)
        {
            for (int i = 0; i < count; i++)
            {
                game.Frames(1);
                RunUiThreadWork.Invoke(null, null);
            }
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
        public static void Until(TestGame game, Func<bool> condition, double seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "condition not met within " + seconds + " s");
                Frames(game, 1);
            }
        }

        /// <summary>Runs frames until the menu has finished fading.</summary>
        public static void Settle(TestGame game)
        {
            MainMenu menu = Menu(game);
            Frames(game, 1);
            Until(game, () => !menu.IsFadingIn && !menu.IsFadingOut);
        }

        /// <summary>Puts the pad state into the input, as the next update of a player would.</summary>
        public static PlayerInput Pad(PlayerInput input, Vector2 leftStick, params Buttons[] buttons)
        {
            input.Update(new GamePadState(leftStick, Vector2.Zero, 0f, 0f, buttons));
            return input;
        }

        /// <summary>The master presses the buttons for one frame; the module reads them before the pad does.</summary>
        public static void Press(TestGame game, params Buttons[] buttons)
        {
            Pad(GameModule.MasterPlayerInput, Vector2.Zero, buttons);
            Frames(game, 1);
            Pad(GameModule.MasterPlayerInput, Vector2.Zero);
        }

        /// <summary>Goes past the title to the root menu, as A on the title does.</summary>
        public static void ToMainMenu(TestGame game)
        {
            Menu(game).ChangeScreen(typeof(MainMenuRoot));
            Settle(game);
        }

        /// <summary>Starts a round of the game from the root menu and dismisses its instructions with A.</summary>
        public static T StartRound<T>(TestGame game, RabidGophersGameType type)
        {
            RabidGophersModule module = Module(game);
            ToMainMenu(game);
            module.StartGame(type);
            Until(game, () => !module.IsLoadingActive);
            Frames(game, 1);
            Assert.True(module.ImageOverlayManager.IsOverlayActive);
            Pad(GameModule.MasterPlayerInput, Vector2.Zero, Buttons.A);
            module.ImageOverlayManager.Update(0f);
            Until(game, () => !module.ImageOverlayManager.IsOverlayActive);
            return (T)Get(module, "CurrentLogic");
        }

        /// <summary>The master presses the buttons (or triggers) and the round takes one short step.</summary>
        public static void Step(RabidGophersLogic logic, float leftTrigger, float rightTrigger, params Buttons[] buttons)
        {
            GameModule.MasterPlayerInput.Update(new GamePadState(Vector2.Zero, Vector2.Zero, leftTrigger, rightTrigger, buttons));
            logic.Update(1 / 60f);
        }
    }
}
