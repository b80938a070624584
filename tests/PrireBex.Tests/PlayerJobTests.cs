/*
 * Checks the engine's per-player services through a running TestGame. It covers award unlocking
 * and its announcement to the owning module, award and setting files under a player's storage
 * container, game settings saved through the storage thread, storage callbacks that release their
 * container or throw, and rumble fading. The constructor points SAVE_DIR at a fresh temporary
 * folder and fills the static Player.DefaultAwardList before any game starts. Dispose puts trial
 * mode back on, clears the list and deletes the folder, because these values are static and
 * shared. xUnit builds a new instance for each test, so every test writes under its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using PrireBex.Game;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>
    /// The players' jobs as a game uses them: awards, per-player settings kept in the player's
    /// storage container, and rumble on the player's pad.
    /// </summary>
    public class PlayerJobTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps the folder unique to this instance.
        /// </summary>
        private readonly string SaveDir = Path.Combine(Path.GetTempPath(), "prirebex-players-" + Guid.NewGuid().ToString("N"));

        public PlayerJobTests()
        {
            // Storage is located through SAVE_DIR, so every file checked below lies under SaveDir.
            System.Environment.SetEnvironmentVariable("SAVE_DIR", SaveDir);
            // The game's part: its awards are listed before any player exists.
            Player.DefaultAwardList.Clear();
            Player.DefaultAwardList.Add(Award.Create(1, "First", "Won once"));
            Player.DefaultAwardList.Add(Award.Create(2, "Second", "Won twice"));
            Player.DefaultAwardList.Add(Award.Create(3, "Third", "Won thrice"));
        }

        public void Dispose()
        {
            // Trial mode is put back for later tests because one test here turns it off.
            Guide.SimulateTrialMode = true;
            Player.DefaultAwardList.Clear();
            System.Environment.SetEnvironmentVariable("SAVE_DIR", null);
            if (Directory.Exists(SaveDir)) Directory.Delete(SaveDir, true);
        }

        /// <summary>A module that keeps the awards the engine announces for its own players.</summary>
        private sealed class AwardModule : TestModule
        {
            public readonly List<ushort> Announced = new List<ushort>();

            public AwardModule(IDreamscapeGame game) : base(game) { }

            protected override void OnAwardUnlocked(Player p, Award achv)
            {
                // Only awards of this module's own players are kept, so Announced lists exactly
                // what this game announced.
                if (p.ParentModule == this) Announced.Add(achv.ID);
            }
        }

        /// <summary>Runs a game until its signed-in player has chosen storage and loaded its data.</summary>
        private static Player StartPlayer(TestGame game)
        {
            // CanSaveData confirms that four frames were enough before any test saves.
            game.Frames(4);
            var p = game.ActiveModule.Players.GetPlayer(PlayerIndex.One);
            Assert.True(p.CanSaveData);
            return p;
        }

        private string AwardsFile(Player p)
        {
            // A player's container folder joins the game name and the player name with an
            // underscore; TestModule sets that game name to PrireBexTests.
            return Path.Combine(SaveDir, PrireBex.Settings.Environment.GameName + "_" + p.Name, "awards_cache.dat");
        }

        [Fact]
        public void AwardUnlockedInTrialIsAnnouncedButNotSavedWithAWarning()
        {
            AwardModule module = null;
            using (var game = new TestGame(g => module = new AwardModule(g)))
            {
                var p = StartPlayer(game);
                Assert.False(MessageBox.IsVisible);

                // Neither a repeated unlock nor an id missing from DefaultAwardList may announce
                // anything more, so award 1 appears exactly once.
                p.UnlockAward(1);
                p.UnlockAward(1);
                p.UnlockAward(7);

                Assert.True(p.Awards[0].Unlocked);
                Assert.Equal(new ushort[] { 1 }, module.Announced);
                // In trial mode the save is refused, so the player sees a message and no awards
                // file is written.
                Assert.True(MessageBox.IsVisible);
                Assert.False(File.Exists(AwardsFile(p)));
            }
        }

        [Fact]
        public void AwardsAndSettingsAreSavedPerPlayerAndLoadedNextTime()
        {
            // Saving needs the full game; Dispose turns trial mode back on afterwards.
            Guide.SimulateTrialMode = false;
            string file;
            using (var game = new TestGame(g => new AwardModule(g)))
            {
                var p = StartPlayer(game);
                p.UnlockAward(2);
                p.SetSetting(3, 42);
                file = AwardsFile(p);
                Assert.True(File.Exists(file));
            }

            AwardModule module = null;
            using (var game = new TestGame(g => module = new AwardModule(g)))
            {
                var p = StartPlayer(game);

                // The second game reads the file the first one wrote: award 2 is unlocked, award 1
                // is not, setting 3 holds 42, and loading announces nothing.
                Assert.False(p.Awards[0].Unlocked);
                Assert.True(p.Awards[1].Unlocked);
                Assert.Equal(42, p.Settings[3]);
                Assert.Empty(module.Announced);
            }

            // A file cut short by a stray byte keeps the awards before it, and later saves still go through.
            using (var f = File.Open(file, FileMode.Append)) f.WriteByte(3);
            // The appended byte follows the valid data; loading still keeps award 2, and the save
            // after unlocking award 3 leaves the file at four bytes.
            using (var game = new TestGame(g => new AwardModule(g)))
            {
                var p = StartPlayer(game);
                Assert.True(p.Awards[1].Unlocked);
                p.UnlockAward(3);
                Assert.Equal(4, new FileInfo(file).Length);
            }
        }

        [Fact]
        public void GameSettingsAreSavedInTheGamesContainer()
        {
            // Game settings live in a container named after the game alone, not under a player.
            var file = Path.Combine(SaveDir, "PrireBexTests", "settings_cache.dat");
            using (var game = new TestGame(g => new TestModule(g)))
            {
                // The game loads and saves them from its update, through the storage thread.
                Action<Func<bool>> runUntil = done =>
                {
                    // Up to 100 frames with 20 ms pauses, about two seconds, give the storage
                    // thread time to finish before done is checked one last time.
                    for (int i = 0; i < 100 && !done(); i++)
                    {
                        game.Frames(1);
                        System.Threading.Thread.Sleep(20);
                    }
                    Assert.True(done());
                };
                runUntil(() => PrireBex.Settings.Game.IsLoaded);

                PrireBex.Settings.Game.EnableGore = false;
                runUntil(() => !PrireBex.Settings.Game.IsSaveRequired);
                // Byte 9 of the saved settings holds EnableGore, 0 when it is off and 1 when it is
                // on.
                Assert.Equal(0, File.ReadAllBytes(file)[9]);

                PrireBex.Settings.Game.EnableGore = true;
                runUntil(() => !PrireBex.Settings.Game.IsSaveRequired);
                Assert.Equal(1, File.ReadAllBytes(file)[9]);
            }
        }

        [Fact]
        public void StorageCallbacksMayReleaseTheirContainerOrFail()
        {
            using (var game = new TestGame(g => new TestModule(g)))
            {
                // Storage requests wait until the manager reports it can save, for at most 100
                // frames.
                for (int i = 0; i < 100 && !GlobalStorageManager.CanSaveData; i++) game.Frames(1);

                // The first callback holds the batch until the second has joined it, then releases
                // its container as the summary asks.
                var joined = new System.Threading.ManualResetEventSlim();
                bool? heldInSecond = null;
                // joined is set on the test thread once the second request is queued; the 2000 ms
                // cap bounds the wait in case it is not.
                GlobalStorageManager.GetContainerAsync("Batch", c => { joined.Wait(2000); GlobalStorageManager.ReleaseContainer(c); });
                // IsContainerOutstanding is read inside the second callback, and the test expects
                // true, so the container stays held for the batch after the first callback
                // releases it.
                GlobalStorageManager.GetContainerAsync("Batch", c => heldInSecond = GlobalStorageManager.IsContainerOutstanding);
                joined.Set();

                // A callback that fails leaves storage to the requests after it.
                bool served = false;
                // Throwing from a callback must not stop storage: the request queued after it
                // still runs and sets served.
                GlobalStorageManager.GetContainerAsync("Batch", c => { throw new IOException("Device removed"); });
                GlobalStorageManager.GetContainerAsync("Batch", c => served = true);

                // The callbacks run off the test thread, so the test polls for about two seconds
                // before checking both flags.
                for (int i = 0; i < 100 && !served; i++) System.Threading.Thread.Sleep(20);
                Assert.True(heldInSecond);
                Assert.True(served);
            }
        }

        [Fact]
        public void RumbleFadesOutOnThePlayersPad()
        {
            using (var game = new TestGame(g => new TestModule(g)))
            {
                var p = StartPlayer(game);

                // Rumbles add up: 0.5 + 0.25 gives 0.75.
                p.RumbleManager.Rumble(0.5f, 1000f);
                p.RumbleManager.Rumble(0.25f, 1000f);
                Assert.Equal(0.75f, p.RumbleManager.CurrentRumble, 4);

                // Two frames of the running game are expected to fade the rumble out completely.
                game.Frames(2);
                Assert.Equal(0f, p.RumbleManager.CurrentRumble, 4);
            }
        }

        [Fact]
        public void RumbleIgnoresBlankRumblesAndHoldsFiftyAtOnce()
        {
            // A RumbleManager built on its own needs no game or pad.
            var rumble = new RumbleManager();
            // A zero strength or a zero duration adds nothing.
            rumble.Rumble(0f, 1f);
            rumble.Rumble(1f, 0f);
            Assert.Equal(0f, rumble.CurrentRumble);

            // Each update takes at most what a rumble added.
            rumble.Rumble(1f, 2f);
            // A rumble of strength 1 and time 2 falls to 0.5 after an update of 0.25.
            rumble.UpdateRumble(0.25f);
            Assert.Equal(0.5f, rumble.CurrentRumble, 4);
            // A long update stops the rumble at zero and does not take it below.
            rumble.UpdateRumble(10f);
            Assert.Equal(0f, rumble.CurrentRumble, 4);

            // Fifty rumbles fill it, and the fifty-first throws.
            for (int i = 0; i < 50; i++) rumble.Rumble(0.01f, 1f);
            Assert.Throws<Exception>(() => rumble.Rumble(0.01f, 1f));
        }
    }
}
