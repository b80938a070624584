/*
 * Tests of the boat game that drive it as a player would, through the Play helpers: each test
 * starts a TestGame, steps frames, sets pad states on a PlayerInput and reads non-public members
 * by name with Play.Get. They follow the title, main menu, options, credits and exit screens, and
 * the round itself: reticle movement, routing a boat into its port, collisions with the
 * end-of-game popup, and pausing. Many checks call a manager's Update directly with a chosen
 * number of seconds, so that timers run out without waiting frames. Some state is static and
 * carries from test to test (GameModule's master player, BestScoresManager,
 * Guide.SimulateTrialMode), and one test checks the in-process NetworkSession's list of open
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BoatControl.Game;
using BoatControl.Game.Logic;
using BoatControl.Game.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Menu;
using Xunit;

namespace PrireBex.Tests.BoatControlGame
{
    /// <summary>
    /// Each job of the boat game, reached through BoatModule as a player reaches it.
    /// </summary>
    public class BoatJobTests
    {
        [Fact]
        public void TitleFollowsTheLogoAndAOnItMakesThePadTheMasterAndOpensTheMainMenu()
        {
            using (TestGame game = Play.Start())
            {
                MainMenu menu = Play.Menu(game);
                Player player = GameModule.MasterPlayer;
                Assert.Same(menu.IntroScreen, menu.ActiveScreens[0]);

                // A during the logo sequence is not taken.
                Play.Press(game, Buttons.A);
                Assert.Same(menu.IntroScreen, menu.ActiveScreens[0]);

                // Waits until the logo sequence has reached the start screen and its texture is
                // fully opaque (alpha 255), the point after which A is taken.
                Play.Until(game, () => Play.Get(menu.IntroScreen, "IntroState").ToString() == "StartScreen"
                    && ((Color)Play.Get(menu.IntroScreen, "TextureDrawColor")).A == 255);
                // Clearing the master player lets the check below show that A on this pad makes
                // its player the master again.
                GameModule.SetMasterPlayer(null);
                Play.Pad(player.Input, Vector2.Zero, Buttons.A);
                game.Frames(1);
                Assert.Same(player, GameModule.MasterPlayer);
                Play.Settle(game);
                Assert.IsType<MainMenuRoot>(menu.ActiveScreens[0]);
            }
        }

        [Fact]
        public void MainMenuMovesWithTheStickTakesAAndGoesBackToTheTitleWithB()
        {
            using (TestGame game = Play.Start())
            {
                MainMenu menu = Play.Menu(game);
                Play.ToMainMenu(game);
                Screen root = menu.ActiveScreens[0];
                Assert.Equal(0, root.Items.SelectedIndex);

                // A stick pushed down (Y of -1) moves the selection one item down, from 0 to 1.
                Play.Pad(GameModule.MasterPlayerInput, new Vector2(0, -1));
                game.Frames(1);
                Assert.Equal(1, root.Items.SelectedIndex);
                Play.Press(game, Buttons.A);
                Play.Settle(game);
                Assert.IsType<MainMenuOptions>(menu.ActiveScreens[0]);

                Play.Press(game, Buttons.B);
                Play.Settle(game);
                Assert.Same(root, menu.ActiveScreens[0]);
                Play.Press(game, Buttons.B);
                Play.Settle(game);
                Assert.Same(menu.IntroScreen, menu.ActiveScreens[0]);
            }
        }

        [Fact]
        public void PlayGameShowsTheInstructionsThenBoatsComeFasterAndTheReticleFollowsTheStick()
        {
            using (TestGame game = Play.Start())
            {
                BoatModule module = Play.Module(game);
                Play.ToMainMenu(game);
                Play.Press(game, Buttons.A);
                // CurrentLogic is non-public and read by name; it is set once loading has finished
                // and a round's logic exists.
                Play.Until(game, () => !module.IsLoadingActive && Play.Get(module, "CurrentLogic") != null);
                game.Frames(1);
                Assert.False(module.IsMenuActive);
                Assert.True(module.ImageOverlayManager.IsOverlayActive);
                // A is set on the pad and the overlay manager is updated once with no elapsed
                // time, so that the press dismisses the instructions.
                Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero, Buttons.A);
                module.ImageOverlayManager.Update(0f);
                Play.Until(game, () => !module.ImageOverlayManager.IsOverlayActive);

                // The first boat comes at once; later ones come from off the screen, more often, down to every 4 s.
                SceneLogic scene = Play.Scene(game);
                Boat first = Assert.Single(scene.BoatManager.ActiveBoats);
                float delay = (float)Play.Get(scene.BoatManager, "SpawnDelay");
                // Sixty seconds in one step spawn a second boat, which must start off the screen,
                // and must shorten the spawn delay.
                scene.BoatManager.Update(60f);
                Assert.False(scene.BoatManager.ActiveBoats.Single(b => b != first).IsOnScreen);
                Assert.True((float)Play.Get(scene.BoatManager, "SpawnDelay") < delay);
                // Ten more minutes have to bring the delay down to its floor of 4 s and no lower.
                scene.BoatManager.Update(600f);
                Assert.Equal(4f, (float)Play.Get(scene.BoatManager, "SpawnDelay"));

                // The left stick moves the reticle 600 px/s, doubled by a trigger and scaled by the sensitivity.
                CommandInterface ci = scene.CommandInterface;
                PlayerInput input = GameModule.MasterPlayerInput;
                // Pushes the stick fully right for 0.1 s and returns how far the reticle moved in
                // X. At 600 px/s that is 60 px; a full trigger doubles it to 120; the expected 45
                // and 75 imply sensitivity factors of 0.75 for Low and 1.25 for High.
                float Step(ControllerSensitivity sensitivity, float trigger)
                {
                    module.Sensitivity = sensitivity;
                    float x = ci.ReticlePosition.X;
                    input.Update(new GamePadState(new Vector2(1, 0), Vector2.Zero, 0f, trigger, new Buttons[0]));
                    ci.Update(0.1f);
                    float moved = ci.ReticlePosition.X - x;
                    // Putting the reticle back means every call measures from the same starting X.
                    ci.ReticlePosition.X = x;
                    return moved;
                }
                Assert.Equal(60f, Step(ControllerSensitivity.Medium, 0f), 3);
                Assert.Equal(120f, Step(ControllerSensitivity.Medium, 1f), 3);
                Assert.Equal(45f, Step(ControllerSensitivity.Low, 0f), 3);
                Assert.Equal(75f, Step(ControllerSensitivity.High, 0f), 3);

                // Moving from one boat straight onto another lights the other's port alone.
                var definitions = (List<BoatDefinition>)Play.Get(scene.BoatManager, "ActiveDefinitions");
                Boat[] near = scene.BoatManager.ActiveBoats.Take(2).ToArray();
                for (int i = 0; i < 2; i++)
                {
                    // Two boats are placed 30 px apart on the same row and heading right, close
                    // enough that the reticle moves straight from one onto the other.
                    near[i].Spawn(definitions[i], new Vector2(300 + 30 * i, 600), Vector2.UnitX);
                    near[i].IsOnScreen = true;
                }
                // With the stick at rest, only the reticle positions set below move it.
                Play.Pad(input, Vector2.Zero);
                foreach (Boat boat in near)
                {
                    ci.ReticlePosition = boat.Position;
                    ci.Update(1 / 60f);
                }
                Assert.False(definitions[0].Port.IsSelected);
                Assert.True(definitions[1].Port.IsSelected);
            }
        }

        [Fact]
        public void AHeldDrawsTheNearestBoatsRouteAndARouteIntoItsPortDocksItForAPoint()
        {
            using (TestGame game = Play.Start())
            {
                SceneLogic scene = Play.StartRound(game);
                game.Frames(1);
                Boat boat = scene.BoatManager.ActiveBoats[0];
                Port port = boat.Definition.Port;
                // The boat is put 120 px back from its own port and pointed into it, so a straight
                // route along the port's direction reaches the port.
                boat.Spawn(boat.Definition, port.Location - port.Direction * 120, port.Direction);
                boat.IsOnScreen = true;

                // A takes the nearest boat wherever the reticle is; the reticle jumps to it.
                CommandInterface ci = scene.CommandInterface;
                PlayerInput input = GameModule.MasterPlayerInput;
                // A is pressed with the stick at rest, so the reticle can only reach the boat by
                // jumping to it.
                Play.Pad(input, Vector2.Zero, Buttons.A);
                ci.Update(1 / 60f);
                Assert.Equal(boat.Position, ci.ReticlePosition);

                // Held, the stick draws the route; reaching the boat's own port ends it there.
                Vector2 stick = new Vector2(port.Direction.X, -port.Direction.Y);
                // At most 120 frames (2 s at 1/60 s each); the loop stops as soon as the route
                // ends in the port.
                for (int i = 0; i < 120 && !boat.IsDockBound; i++)
                {
                    Play.Pad(input, stick, Buttons.A);
                    ci.Update(1 / 60f);
                }
                Assert.True(boat.IsDockBound);
                // The route's last waypoint must lie within the port's Size of the port's
                // location.
                Assert.True(Vector2.Distance(boat.Path.Waypoints[boat.Path.WaypointCount - 1], port.Location) < port.Size);

                // Up to 1000 frames are given for the boat to follow its route and dock; the
                // docking gives exactly one point.
                for (int i = 0; i < 1000 && scene.ScoreManager.Points == 0; i++)
                    scene.BoatManager.Update(1 / 60f);
                Assert.Equal(1, scene.ScoreManager.Points);
                Assert.True(boat.IsAutoPilot);
            }
        }

        [Fact]
        public void AHitFreezesPlayThenThePopupReportsTheScoreAndRetriesWithAOrGoesToTheMenuWithY()
        {
            using (TestGame game = Play.Start())
            {
                BoatModule module = Play.Module(game);
                SceneLogic scene = Play.StartRound(game);
                Play.Until(game, () => BestScoresManager.IsLoaded);
                PlayerInput input = GameModule.MasterPlayerInput;

                // Each call respawns the first boat at a fixed spot, chosen so that the next
                // BoatManager update reports a collision, as the assertion after it checks. Play
                // then stays frozen: after 4.9 s the boat has not moved and the popup is not shown
                // yet, while 0.2 s more (5.1 s in all) must bring the popup up.
                void HitTheSmallIsland()
                {
                    scene.BoatManager.Update(1 / 60f);
                    Boat boat = scene.BoatManager.ActiveBoats[0];
                    boat.Spawn(boat.Definition, new Vector2(441, 271), Vector2.UnitX);
                    scene.BoatManager.Update(1 / 60f);
                    Assert.True(scene.IsCollisionPending);
                    Assert.True(module.IsGamePaused);
                    Vector2 at = boat.Position;
                    scene.Update(4.9f);
                    Assert.Equal(at, boat.Position);
                    Assert.False(module.EndGamePopup.IsActive);
                    scene.Update(0.2f);
                    Assert.True(module.EndGamePopup.IsActive);
                    module.EndGamePopup.Update(1f);
                }

                // Two points are awarded before the collision, so the best score recorded for the
                // master player has to be 2.
                scene.ScoreManager.AwardBoatDocked();
                scene.ScoreManager.AwardBoatDocked();
                HitTheSmallIsland();
                BestScoreRecord best = Assert.Single(BestScoresManager.BestScores);
                Assert.Equal(GameModule.MasterPlayer.Name, best.GamerTag);
                Assert.Equal(2, best.Score);

                Play.Pad(input, Vector2.Zero, Buttons.A);
                // With A held, one popup update at zero elapsed time starts a new round: the
                // points go back to 0 and there are no boats. The 1 s update after it must close
                // the popup.
                module.EndGamePopup.Update(0f);
                Assert.Equal(0, scene.ScoreManager.Points);
                Assert.Empty(scene.BoatManager.ActiveBoats);
                module.EndGamePopup.Update(1f);
                Assert.False(module.EndGamePopup.IsActive);

                HitTheSmallIsland();
                // On the second collision Y is held instead, which has to leave the round
                // (CurrentLogic null) and return to the main menu.
                Play.Pad(input, Vector2.Zero, Buttons.Y);
                module.EndGamePopup.Update(0f);
                Assert.True(module.IsMenuActive);
                Assert.Null(Play.Get(module, "CurrentLogic"));
                Play.Settle(game);
                Assert.IsType<MainMenuRoot>(Play.Menu(game).ActiveScreens[0]);
            }
        }

        [Fact]
        public void StartPausesPlayAAndBAndStartResumeItAndYQuitsToTheMenu()
        {
            using (TestGame game = Play.Start())
            {
                BoatModule module = Play.Module(game);
                MainMenu menu = Play.Menu(game);
                SceneLogic scene = Play.StartRound(game);
                Play.Settle(game);
                Assert.False(module.IsGamePaused);

                // A boat warns of a collision as play is paused, before the warning has ever sounded.
                scene.BoatManager.ActiveBoats[0].RaiseProximityAlert();

                // Each pass pauses with Start and resumes with a different button, checking that
                // A, B and Start all resume.
                foreach (Buttons resume in new[] { Buttons.A, Buttons.B, Buttons.Start })
                {
                    Play.Press(game, Buttons.Start);
                    Assert.True(module.IsMenuActive);
                    Assert.True(module.IsGamePaused);
                    Assert.Same(menu.PauseMenu, menu.ActiveScreens[0]);
                    Play.Press(game, resume);
                    Assert.False(module.IsMenuActive);
                    Assert.False(module.IsGamePaused);
                }

                // Start and then Y on the pause menu must quit to the main menu and clear the
                // round's logic.
                Play.Press(game, Buttons.Start);
                Play.Press(game, Buttons.Y);
                Play.Settle(game);
                Assert.True(module.IsMenuActive);
                Assert.IsType<MainMenuRoot>(menu.ActiveScreens[0]);
                Assert.Null(Play.Get(module, "CurrentLogic"));
            }
        }

        [Fact]
        public void AScoreShareServerThatIsCreatedOnlyAfterTheShareWentIdleIsClosedNotKept()
        {
            // Counts the PlayerMatch sessions in the open list, the sessions that have not ended.
            int Open() { return NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, 4, null, null, null)).Count; }
            int open = Open();
            Assert.Equal(BestScoresNetworkShareStatus.Idle, BestScoresNetworkShare.Status);
            // Create adds the hosted session to the open list before the callback gets it. A
            // hosted session leaves that list only when its host's Dispose removes it, so the
            // unchanged count shows that the callback disposed the session it received while the
            // share was idle.
            NetworkSession.BeginCreate(NetworkSessionType.PlayerMatch, 4, 31, BestScoresNetworkShare.EndCreateShareServer, null);
            Assert.Equal(open, Open());
        }

        [Fact]
        public void OptionsSaveTheSoundVolumeWithTheGameSettingsAndSetTheSensitivityOfPlay()
        {
            // A fresh save directory for this test, so that the settings file checked below can
            // only come from this run.
            string save = Play.NewSaveDir();
            using (TestGame game = Play.Start(save))
            {
                BoatModule module = Play.Module(game);
                MainMenu menu = Play.Menu(game);
                Play.ToMainMenu(game);
                Play.Until(game, () => PrireBex.Settings.Game.IsLoaded);
                PrireBex.Settings.Game.SoundVolume = 0.5f;
                module.Sensitivity = ControllerSensitivity.Low;
                menu.ChangeScreen(typeof(MainMenuOptions));
                Play.Settle(game);

                // One frame of the stick pushed right raises the volume by one step, from 0.5 to
                // 0.6.
                Play.Pad(GameModule.MasterPlayerInput, new Vector2(1, 0));
                game.Frames(1);
                Assert.Equal(0.6f, PrireBex.Settings.Game.SoundVolume);
                // Storage containers are folders named after the title under the save root, so the
                // settings file is looked for in the Dockem folder of this test's directory.
                string settings = Path.Combine(save, "Dockem", "settings_cache.dat");
                // Waits until the settings have been saved and the file exists.
                Play.Until(game, () => !PrireBex.Settings.Game.IsSaveRequired && File.Exists(settings));
                // The saved volume is read back as a 4-byte float at byte offset 5 of the file.
                Assert.Equal(0.6f, BitConverter.ToSingle(File.ReadAllBytes(settings), 5));

                // Down moves to the sensitivity item, and right raises it one level, from Low to
                // Medium.
                Play.Pad(GameModule.MasterPlayerInput, new Vector2(0, -1));
                game.Frames(1);
                Play.Pad(GameModule.MasterPlayerInput, new Vector2(1, 0));
                game.Frames(1);
                Assert.Equal(ControllerSensitivity.Medium, module.Sensitivity);
            }
        }

        [Fact]
        public void CreditsSlideTheirPairsAcrossAndGoBackByThemselvesOrWithB()
        {
            using (TestGame game = Play.Start())
            {
                BoatModule module = Play.Module(game);
                MainMenu menu = Play.Menu(game);
                Play.ToMainMenu(game);
                Screen root = menu.ActiveScreens[0];
                menu.ChangeScreen(typeof(CreditsScreen));
                Play.Settle(game);
                var credits = (CreditsScreen)menu.ActiveScreens[0];
                var strings = (string[])Play.Get(credits, "CreditsStrings");
                // At least one credit string must contain a line break.
                Assert.Contains(strings, s => s.Contains('\n'));

                Play.Until(game, () => (bool)Play.Get(credits, "IsTextAnimationActive"));
                Assert.Equal(strings[0], Play.Get(credits, "CurrentTitleString"));
                Assert.Equal(strings[1], Play.Get(credits, "CurrentNameString"));
                // The credits are shown in title-and-name pairs, so there are strings.Length / 2
                // of them. Each pair gets 4.1 s of animation, and after the last pair the screen
                // has to return to the main menu by itself.
                for (int pair = 0; pair < strings.Length / 2; pair++)
                {
                    module.Animator.Update(4.1f);
                    credits.Update(0f);
                }
                Play.Settle(game);
                Assert.Same(root, menu.ActiveScreens[0]);

                menu.ChangeScreen(typeof(CreditsScreen));
                Play.Settle(game);
                // The second visit is left early with B, which must return to the same root
                // screen.
                Play.Press(game, Buttons.B);
                Play.Settle(game);
                Assert.Same(root, menu.ActiveScreens[0]);
            }
        }

        [Fact]
        public void ExitShowsTheBuyScreenInTrialOrTheAdScreenWhenPaidWhereAQuits()
        {
            foreach (bool trial in new[] { true, false })
            {
                // Run once in trial mode, where Exit leads to the buy screen, and once paid, where
                // it leads to the ad screen.
                Guide.SimulateTrialMode = trial;
                try
                {
                    using (TestGame game = Play.Start())
                    {
                        MainMenu menu = Play.Menu(game);
                        Play.ToMainMenu(game);
                        // Item 3 of the main menu is the one that leads to these exit screens.
                        menu.ActiveScreens[0].Items.Select(3);
                        Play.Press(game, Buttons.A);
                        Play.Settle(game);
                        Assert.IsType(trial ? typeof(BuyScreen) : typeof(AdScreen), menu.ActiveScreens[0]);

                        // The Game's non-public _shouldExit field is read by reflection to see
                        // whether A on the exit screen asked the game to exit.
                        FieldInfo exiting = typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", BindingFlags.Instance | BindingFlags.NonPublic);
                        Assert.False((bool)exiting.GetValue(game));
                        // The pad state that Play.Pad returns is passed straight to the screen's
                        // HandleInput, with no frame in between.
                        menu.ActiveScreens[0].HandleInput(Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero, Buttons.A));
                        Assert.True((bool)exiting.GetValue(game));
                    }
                }
                finally
                {
                    // Turns trial mode back on even when an assertion has failed, so the tests
                    // that follow start in trial mode.
                    Guide.SimulateTrialMode = true;
                }
            }
        }
    }
}
