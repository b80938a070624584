/*
 * Plays the gopher game end to end through RabidGophersModule with the Play helpers: starting a
 * game, pressing pad buttons, stepping frames and reading private members by name through
 * Play.Get. It covers the intro and root menu, the games list with its best times, and a
 * GopherWack round with pause, quit and results dialog. It also covers the options and their saved
 * settings, the credits, exit in and out of trial, and best times shared over the network or saved
 * to storage. Trial mode, settings, best times and the master player are static, so several tests
 * put back what they change, such as gore and trial mode. Test parallelization is off for the
 * assembly, so the tests run one at a time.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Menu;
using RabidGophers;
using RabidGophers.Game;
using RabidGophers.Game.Interface.Menu;
using RabidGophers.Game.Logic;
using Xunit;
using Wack = RabidGophers.Game.Logic.GopherWack.Logic;

namespace PrireBex.Tests.RabidGophers
{
    /// <summary>
    /// Each job of the gopher game, reached through RabidGophersModule as a player reaches it.
    /// </summary>
    public class GopherJobTests
    {
        /// <summary>Runs the code with the game's Guide messages caught; returns what it showed.</summary>
        private static string GuideMessages(Action action)
        {
            // Console.Out is swapped for a StringWriter while the action runs, and the finally
            // puts the old writer back even if the action throws; callers then search the captured
            // text for the purchase message.
            TextWriter console = System.Console.Out;
            var caught = new StringWriter();
            System.Console.SetOut(caught);
            try { action(); }
            finally { System.Console.SetOut(console); }
            return caught.ToString();
        }

        /// <summary>The master presses the buttons while an image overlay takes the input.</summary>
        private static void Overlay(RabidGophersModule module, params Buttons[] buttons)
        {
            // Releasing after the update makes the next press a new one rather than a held button;
            // Update(0f) lets the overlay read input without advancing its time.
            Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero, buttons);
            module.ImageOverlayManager.Update(0f);
            Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero);
        }

        [Fact]
        public void TheLogoEndsOnPressAWhereAMakesThePadTheMasterAndTheRootMenuPlaysTheSongAndOffersThePurchaseOnX()
        {
            using (TestGame game = Play.Start())
            {
                MainMenu menu = Play.Menu(game);
                Player player = GameModule.MasterPlayer;
                Assert.Same(menu.IntroScreen, menu.ActiveScreens[0]);

                // Waits until the intro has reached its start screen and faded fully in, at alpha
                // 255, before the song and input are checked.
                Play.Until(game, () => Play.Get(menu.IntroScreen, "IntroState").ToString() == "StartScreen"
                    && ((Color)Play.Get(menu.IntroScreen, "TextureDrawColor")).A == 255);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Same(SongManager.MenuSong, MediaPlayer.Queue.ActiveSong);
                // Clearing the master lets the A press make the player whose pad pressed it the
                // master.
                GameModule.SetMasterPlayer(null);
                Play.Pad(player.Input, Vector2.Zero, Buttons.A);
                Play.Frames(game, 1);
                Assert.Same(player, GameModule.MasterPlayer);
                Play.Settle(game);
                Screen root = menu.ActiveScreens[0];
                Assert.IsType<MainMenuRoot>(root);
                // The root menu's four labels are read from each item's private Text field.
                Assert.Equal(new[] { "Games", "Options", "Credits", "Exit" },
                    Enumerable.Range(0, 4).Select(i => (string)Play.Get(root.Items[i], "Text")));

                // In trial, X on the root menu tries a purchase; with no valid account the Guide
                // reports it and the game stays in trial.
                string shown = GuideMessages(() => Play.Press(game, Buttons.X));
                Assert.Contains("Invalid Account for Purchase", shown);
                Assert.True(Guide.IsTrialMode);
            }
        }

        [Fact]
        public void TheGamesListShowsTheTop15OfTheHighlightedGameAStartsGopherBlastAndInTrialTheOtherTwoShowTheirPromos()
        {
            using (TestGame game = Play.Start())
            {
                RabidGophersModule module = Play.Module(game);
                MainMenu menu = Play.Menu(game);
                Play.Until(game, () => BestTimesManager.IsLoaded);
                BestTimesManager.ReportTime((int)RabidGophersGameType.GopherWack, "Gopher", 62.5f, false);
                Play.ToMainMenu(game);
                menu.ChangeScreen(typeof(MainMenuGames));
                Play.Settle(game);
                Screen games = menu.ActiveScreens[0];
                // The first line of the list holds the fastest time of the highlighted game.
                object line = ((Array)Play.Get(games, "Lines")).GetValue(0);
                Assert.Equal("Gopher", Play.Get(line, "GamerTag"));
                // 62.5 seconds reads as 01:02:50: one minute, two seconds and fifty hundredths.
                Assert.Equal("01:02:50", Play.Get(line, "TimeString"));

                foreach (int promo in new[] { 1, 2 })
                {
                    // Highlighting game 1 or 2, which have no times, empties the top line; A then
                    // shows that game's promo overlay instead of starting a round, so CurrentLogic
                    // stays null.
                    games.Items.Select(promo);
                    Assert.Equal(string.Empty, Play.Get(line, "GamerTag"));
                    Play.Press(game, Buttons.A);
                    Play.Until(game, () => module.ImageOverlayManager.IsOverlayActive && !module.ImageOverlayManager.IsChangeActive);
                    Assert.Null(Play.Get(module, "CurrentLogic"));
                    // A on the promo tries the purchase, Start closes it, and the loop waits for
                    // the overlay to go before the next game.
                    string shown = GuideMessages(() => Overlay(module, Buttons.A));
                    Assert.Contains("Invalid Account for Purchase", shown);
                    Overlay(module, Buttons.Start);
                    Play.Until(game, () => !module.ImageOverlayManager.IsOverlayActive);
                }

                // Game 0 is GopherWack; A loads its round and leaves the menu.
                games.Items.Select(0);
                Play.Press(game, Buttons.A);
                Play.Until(game, () => !module.IsLoadingActive);
                Assert.IsType<Wack>(Play.Get(module, "CurrentLogic"));
                Assert.False(module.IsMenuActive);
            }
        }

        [Fact]
        public void GopherBlastPopsGophersEverFasterAndOneLeftUpJumpsAtTheHamsterAndEndsTheRunWithItsTimeAsTheScore()
        {
            using (TestGame game = Play.Start())
            {
                RabidGophersModule module = Play.Module(game);
                Play.Until(game, () => BestTimesManager.IsLoaded);
                Wack wack = Play.StartRound<Wack>(game, RabidGophersGameType.GopherWack);
                var gophers = (List<Gopher>)Play.Get(wack, "Gophers");
                // The starting spawn delay is kept to show that it shrinks once a gopher has come
                // up.
                float delay = (float)Play.Get(wack, "SpawnDelay");
                // Steps with no input, at most 600 times, until the first gopher shows.
                for (int i = 0; i < 600 && !gophers.Any(g => g.IsActive); i++)
                    Play.Step(wack, 0, 0);
                Gopher up = Assert.Single(gophers, g => g.IsActive);
                Assert.True((float)Play.Get(wack, "SpawnDelay") < delay);

                // No one hits the gopher, so it jumps at the hamster; the task scheduler is
                // advanced a sixtieth of a second per step so scheduled work, up to the results
                // dialog, keeps pace with the round.
                for (int i = 0; i < 1200 && !module.TimeDialog.IsActive; i++)
                {
                    Play.Step(wack, 0, 0);
                    module.TaskScheduler.Update(1 / 60f, false);
                }
                Assert.True(module.TimeDialog.IsActive);
                Assert.True((bool)Play.Get(Play.Get(wack, "Hamster"), "IsDead"));
                // The run's duration is recorded as the single best time for GopherWack, under the
                // master player's name.
                BestTimeRecord best = Assert.Single(BestTimesManager.GetFastestTimesForLevel((int)RabidGophersGameType.GopherWack));
                Assert.Equal(wack.Duration, best.Time);
                Assert.Equal(GameModule.MasterPlayer.Name, best.GamerTag);
                Assert.InRange(wack.Duration, 3f, 5f);
            }
        }

        [Fact]
        public void StartPausesTheRoundABAndStartResumeItAndYGoesBackToTheGamesListAndFreesTheRound()
        {
            using (TestGame game = Play.Start())
            {
                RabidGophersModule module = Play.Module(game);
                MainMenu menu = Play.Menu(game);
                Play.ToMainMenu(game);
                menu.ChangeScreen(typeof(MainMenuGames));
                Play.Settle(game);
                Play.Press(game, Buttons.A);
                Play.Until(game, () => !module.IsLoadingActive);
                Wack wack = (Wack)Play.Get(module, "CurrentLogic");
                // A dismisses the overlay shown as the round opens, and the loop waits for it to
                // go so the pad reaches the game.
                Overlay(module, Buttons.A);
                Play.Until(game, () => !module.ImageOverlayManager.IsOverlayActive);

                // Each of A, B and Start resumes from the pause menu; while paused, two frames
                // leave Duration unchanged.
                foreach (Buttons resume in new[] { Buttons.A, Buttons.B, Buttons.Start })
                {
                    Play.Press(game, Buttons.Start);
                    Assert.True(module.IsGamePaused);
                    Assert.Same(menu.PauseMenu, menu.ActiveScreens[0]);
                    float duration = wack.Duration;
                    Play.Frames(game, 2);
                    Assert.Equal(duration, wack.Duration);
                    Play.Press(game, resume);
                    Assert.False(module.IsGamePaused);
                    Assert.False(module.IsMenuActive);
                }

                // The sprite sheet's texture is kept now so its disposal can be checked once the
                // round is freed.
                Texture2D gophers = ((PrireBex.Drawing.Sprites.DynamicSpriteSheet)Play.Get(wack, "GopherSheet")).Texture;
                // Start pauses, and Y on the pause menu quits back to the games list.
                Play.Press(game, Buttons.Start);
                Play.Press(game, Buttons.Y);
                Play.Settle(game);
                Assert.True(module.IsMenuActive);
                Assert.IsType<MainMenuGames>(menu.ActiveScreens[0]);
                Assert.Null(Play.Get(module, "CurrentLogic"));
                Assert.True(gophers.IsDisposed);
            }
        }

        [Fact]
        public void TheHudTimerCountsTheRunAndTheResultsDialogRetriesWithAGoesToTheMenuWithYAndOffersThePurchaseOnX()
        {
            using (TestGame game = Play.Start())
            {
                RabidGophersModule module = Play.Module(game);
                Wack wack = Play.StartRound<Wack>(game, RabidGophersGameType.GopherWack);
                // Reset(false) zeroes the timer; an update of 1.25 seconds then shows as 00:01:25.
                wack.Reset(false);
                Assert.Equal("00:00:00", Play.Get(module.Timer, "TimeString"));
                wack.Update(1.25f);
                Assert.Equal("00:01:25", Play.Get(module.Timer, "TimeString"));

                PlayerInput input = GameModule.MasterPlayerInput;
                // Times of 14 and 15 seconds mark where X starts offering the purchase: only from
                // 15 seconds up.
                foreach (float time in new[] { 14f, 15f })
                {
                    module.TimeDialog.Show(time, RabidGophersGameType.GopherWack);
                    module.TimeDialog.Update(1f);
                    string shown = GuideMessages(() => { Play.Pad(input, Vector2.Zero, Buttons.X); module.TimeDialog.Update(0f); Play.Frames(game, 1); });
                    Assert.Equal(time >= 15f, shown.Contains("Invalid Account for Purchase"));
                    // A retries the round at once, putting Duration back to 0; one more second of
                    // update lets the dialog close.
                    Play.Pad(input, Vector2.Zero, Buttons.A);
                    module.TimeDialog.Update(0f);
                    Assert.Equal(0f, wack.Duration);
                    module.TimeDialog.Update(1f);
                    Assert.False(module.TimeDialog.IsActive);
                }

                // Y from the dialog goes back to the menu and frees the round.
                module.TimeDialog.Show(1f, RabidGophersGameType.GopherWack);
                module.TimeDialog.Update(1f);
                Play.Pad(input, Vector2.Zero, Buttons.Y);
                module.TimeDialog.Update(0f);
                Assert.True(module.IsMenuActive);
                Assert.Null(Play.Get(module, "CurrentLogic"));
            }
        }

        [Fact]
        public void OptionsKeepSoundMusicAndGoreInTheSavedSettingsButTheSensitivityOnlyForThisSession()
        {
            // A fresh save folder makes the settings start from nothing and lets the file be read
            // back on its own.
            string save = Play.NewSaveDir();
            using (TestGame game = Play.Start(save))
            {
                RabidGophersModule module = Play.Module(game);
                MainMenu menu = Play.Menu(game);
                Play.ToMainMenu(game);
                Play.Until(game, () => PrireBex.Settings.Game.IsLoaded);
                // Known starting values let each stick move be checked by its step of 0.1.
                PrireBex.Settings.Game.SoundVolume = 0.5f;
                PrireBex.Settings.Game.MusicVolume = 0.3f;
                PrireBex.Settings.Game.EnableGore = true;
                menu.ChangeScreen(typeof(MainMenuOptions));
                Play.Settle(game);

                // A move holds the stick for one frame and centres it for one, so each call counts
                // as a single step.
                void Move(Vector2 stick)
                {
                    Play.Pad(GameModule.MasterPlayerInput, stick);
                    Play.Frames(game, 1);
                    Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero);
                    Play.Frames(game, 1);
                }
                // Sideways moves change the highlighted option and stick-down moves step to the
                // next one, giving sound up to 0.6, music down to 0.2, sensitivity up to High and
                // gore off.
                Move(new Vector2(1, 0));
                Move(new Vector2(0, -1));
                Move(new Vector2(-1, 0));
                Move(new Vector2(0, -1));
                Move(new Vector2(1, 0));
                Move(new Vector2(0, -1));
                Move(new Vector2(-1, 0));
                Assert.Equal(0.6f, PrireBex.Settings.Game.SoundVolume);
                Assert.Equal(0.2f, PrireBex.Settings.Game.MusicVolume);
                Assert.Equal(ControllerSensitivity.High, module.Sensitivity);
                Assert.False(PrireBex.Settings.Game.EnableGore);

                // The saved file is eleven bytes, with music as a float at offset 1, sound at
                // offset 5 and gore at 9; sensitivity is not in it, as it lasts only for the
                // session.
                string settings = Path.Combine(save, "RabidGophers", "settings_cache.dat");
                Play.Until(game, () => !PrireBex.Settings.Game.IsSaveRequired && File.Exists(settings));
                byte[] saved = File.ReadAllBytes(settings);
                Assert.Equal(11, saved.Length);
                Assert.Equal(0.2f, BitConverter.ToSingle(saved, 1));
                Assert.Equal(0.6f, BitConverter.ToSingle(saved, 5));
                Assert.Equal(0, saved[9]);

                // An option losing an item before the chosen one keeps the chosen one.
                var sensitivity = (ScalingTextMenu)Play.Get(menu.ActiveScreens[0], "m_sensitivity");
                // Low comes before High, and the selection is expected to stay on High after Low
                // is removed.
                sensitivity.RemoveItem("Low");
                Assert.Equal("High", sensitivity.SelectedName);
            }
            // Gore is turned back on because settings are static and later tests read them.
            PrireBex.Settings.Game.EnableGore = true;
        }

        [Fact]
        public void CreditsSlideTheirPairsAcrossAndGoBackToTheRootMenu()
        {
            using (TestGame game = Play.Start())
            {
                RabidGophersModule module = Play.Module(game);
                MainMenu menu = Play.Menu(game);
                Play.ToMainMenu(game);
                Screen root = menu.ActiveScreens[0];
                // Item 2 of the root menu is Credits.
                root.Items.Select(2);
                Play.Press(game, Buttons.A);
                Play.Settle(game);
                var credits = (CreditsScreen)menu.ActiveScreens[0];
                var strings = (string[])Play.Get(credits, "CreditsStrings");
                // Credits come in title and name pairs, so the count is even.
                Assert.True(strings.Length % 2 == 0);

                Play.Until(game, () => (bool)Play.Get(credits, "IsTextAnimationActive"));
                Assert.Equal(strings[0], Play.Get(credits, "CurrentTitleString"));
                Assert.Equal(strings[1], Play.Get(credits, "CurrentNameString"));
                for (int pair = 0; pair < strings.Length / 2; pair++)
                {
                    // Each 4.1-second animator update is expected to carry one pair across; after
                    // as many updates as pairs, the screen returns to the root menu.
                    module.Animator.Update(4.1f);
                    credits.Update(0f);
                }
                Play.Settle(game);
                Assert.Same(root, menu.ActiveScreens[0]);
            }
        }

        [Fact]
        public void ExitShowsTheBuyScreenInTrialWhereYOffersThePurchaseAndBQuitsAndQuitsAtOnceWhenPaid()
        {
            // The framework keeps the exit request in a private field, and reading it shows
            // whether Exit was asked for.
            FieldInfo exiting = typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", BindingFlags.Instance | BindingFlags.NonPublic);
            // Both trial and paid play are run, and the finally puts trial mode back after each.
            foreach (bool trial in new[] { true, false })
            {
                Guide.SimulateTrialMode = trial;
                try
                {
                    using (TestGame game = Play.Start())
                    {
                        RabidGophersModule module = Play.Module(game);
                        Play.ToMainMenu(game);
                        Screen root = Play.Menu(game).ActiveScreens[0];
                        // Item 3 is Exit; its A press goes straight to the root screen with the
                        // pad state Play.Pad returns.
                        root.Items.Select(3);
                        root.HandleInput(Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero, Buttons.A));
                        // In trial, Exit opens the buy screen, where Y tries the purchase without
                        // quitting and B quits; in paid play the game quits at once.
                        if (trial)
                        {
                            Play.Until(game, () => module.ImageOverlayManager.IsOverlayActive && !module.ImageOverlayManager.IsChangeActive);
                            Assert.Contains("Invalid Account for Purchase", GuideMessages(() => { Overlay(module, Buttons.Y); Play.Frames(game, 1); }));
                            Assert.False((bool)exiting.GetValue(game));
                            Overlay(module, Buttons.B);
                        }
                        Assert.True((bool)exiting.GetValue(game));
                    }
                }
                finally
                {
                    Guide.SimulateTrialMode = true;
                }
            }
        }

        [Fact]
        public void TimesSharedByAnotherConsoleAreTakenAsLiveUpToTheEndOfThePacketAndForTheGamesLevelsOnly()
        {
            // BestTimes is cleared through reflection so only shared times are in the list.
            Play.SetStatic(typeof(BestTimesManager), "BestTimes", null);
            // A share is a level count, then for each level a count of times followed by each
            // time's gamer tag and seconds; it is written straight into the reader's stream and
            // rewound before reading.
            void Share(int levels, params object[] counts)
            {
                var reader = new PacketReader();
                var share = new BinaryWriter(reader.BaseStream);
                share.Write(levels);
                foreach (object o in counts)
                {
                    if (o is int count) share.Write(count);
                    else if (o is string gamer) share.Write(gamer);
                    else share.Write((float)o);
                }
                reader.Position = 0;
                BestTimesManager.ReadNetworkShare(reader);
            }

            // The counts promise a second time the packet does not hold.
            Share(4, 0, 0, 0, 2, "Peer", 30f);
            BestTimeRecord shared = Assert.Single(BestTimesManager.GetFastestTimesForLevel((int)RabidGophersGameType.GopherSnipe));
            Assert.Equal("Peer", shared.GamerTag);
            Assert.True(shared.Live);

            // A level the game does not have is not taken.
            Share(5, 0, 0, 0, 0, 1, "Peer", 20f);
            Assert.Empty(BestTimesManager.GetFastestTimesForLevel(4));
        }

        [Fact]
        public void BestTimesAreSavedToTheStorageContainerAndShownAfterARestart()
        {
            // A fresh save folder holds the times between two runs of the game.
            string save = Play.NewSaveDir();
            using (TestGame game = Play.Start(save))
            {
                Play.Until(game, () => BestTimesManager.IsLoaded);
                // The time is reported with the live flag set, and the game is run until
                // IsSaveRequired clears so the file is written before disposal.
                BestTimesManager.ReportTime((int)RabidGophersGameType.GopherSnipe, "Gopher", 42.25f, true);
                Play.Until(game, () => !BestTimesManager.IsSaveRequired);
            }
            Assert.True(File.Exists(Path.Combine(save, "RabidGophers", "times_cache.dat")));

            using (TestGame game = Play.Start(save))
            {
                MainMenu menu = Play.Menu(game);
                Play.Until(game, () => BestTimesManager.IsLoaded);
                Play.ToMainMenu(game);
                menu.ChangeScreen(typeof(MainMenuGames));
                Play.Settle(game);
                Screen games = menu.ActiveScreens[0];
                // The third game in the list shows GopherSnipe's times; 42.25 seconds reads
                // 00:42:25, and the live flag survives the restart.
                games.Items.Select(2);
                object line = ((Array)Play.Get(games, "Lines")).GetValue(0);
                Assert.Equal("Gopher", Play.Get(line, "GamerTag"));
                Assert.Equal("00:42:25", Play.Get(line, "TimeString"));
                Assert.True(BestTimesManager.GetFastestTimesForLevel((int)RabidGophersGameType.GopherSnipe)[0].Live);
            }
        }
    }
}
