using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using BoatControl.Game;
using BoatControl.Game.Logic;
using BoatControl.Game.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PrireBex.Game;
using Xunit;

namespace PrireBex.Tests.BoatControlGame
{
    /// <summary>
    /// Starts the boat game in a test game, steps it, and hands its code the pad input a player would.
    /// </summary>
    internal static class Play
    {
        /// <summary>
        /// Starts BoatGame's module, saving into the given folder (a new one if none), with no best scores
        /// loaded, and runs it until the signed-in profile's player exists. A disposed module ends
        /// GlobalStorageManager.IsRunning, which the score thread and the storage worker loop on: the last
        /// module's are waited out, and what they left queued or claimed is dropped, so that none saves
        /// into the next test, and it is set again.
        /// </summary>
        public static TestGame Start(string saveDir = null)
        {
            GlobalStorageManager.IsRunning = false;
            if (Last != null) ((Thread)Get(Last, "ScoreShareThread")).Join();
            ((Thread)Static("AsyncStorageThread"))?.Join();
            object queue = Static("PendingStorageRequests");
            queue.GetType().GetMethod("Clear").Invoke(queue, null);
            GlobalStorageManager.IsContainerOutstanding = false;
            GlobalStorageManager.IsContainerAsync = false;
            Environment.SetEnvironmentVariable("SAVE_DIR", saveDir ?? NewSaveDir());
            BestScoresManager.BestScores = null;
            typeof(BestScoresManager).GetProperty("IsLoaded").SetValue(null, false);
            GlobalStorageManager.IsRunning = true;
            GameModule.SetMasterPlayer(null);
            var game = new TestGame(g => new BoatModule(g));
            Until(game, () => game.ActiveModule != null && GameModule.MasterPlayer != null);
            Last = Module(game);
            return game;
        }

        private static BoatModule Last;

        private static object Static(string name)
        {
            return typeof(GlobalStorageManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        public static string NewSaveDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "BoatControlGame.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static BoatModule Module(TestGame game) { return (BoatModule)game.ActiveModule; }

        public static MainMenu Menu(TestGame game) { return (MainMenu)Get(Module(game), "Menu"); }

        public static SceneLogic Scene(TestGame game) { return (SceneLogic)Get(Module(game), "SceneLogic"); }

        /// <summary>Reads a field the game keeps to itself.</summary>
        public static object Get(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
        public static void Until(TestGame game, Func<bool> condition, double seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "condition not met within " + seconds + " s");
                game.Frames(1);
            }
        }

        /// <summary>Runs frames until the menu has finished fading.</summary>
        public static void Settle(TestGame game)
        {
            MainMenu menu = Menu(game);
            game.Frames(1);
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
            game.Frames(1);
            Pad(GameModule.MasterPlayerInput, Vector2.Zero);
        }

        /// <summary>Goes past the title to the main menu, as A on the title does.</summary>
        public static void ToMainMenu(TestGame game)
        {
            Menu(game).ChangeScreen(typeof(MainMenuRoot));
            Settle(game);
        }

        /// <summary>Starts a round from the main menu and dismisses the instructions.</summary>
        public static SceneLogic StartRound(TestGame game)
        {
            BoatModule module = Module(game);
            ToMainMenu(game);
            module.StartGame();
            Until(game, () => !module.IsLoadingActive && Get(module, "CurrentLogic") != null);
            game.Frames(1);
            Pad(GameModule.MasterPlayerInput, Vector2.Zero, Buttons.A);
            module.ImageOverlayManager.Update(0f);
            Until(game, () => !module.ImageOverlayManager.IsOverlayActive);
            return Scene(game);
        }
    }
}
