/*
 * Exercises the boat game's rules through a module started by Play: a boat docks and scores only
 * when it is dock-bound at its own port, collisions follow pixel masks and a near miss raises an
 * alert, the best-score table keeps its order and cap and survives a restart through the save
 * folder, and a trial round stops at twelve points. Most tests start a game, enter a round with
 * Play.StartRound and then drive BoatManager or ScoreManager directly with fixed 1/60 s steps
 * rather than through frames, so outcomes don't hang on timing. BestScoresManager is static, so
 * each test sets or reloads it before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoatControl.Game;
using BoatControl.Game.Logic;
using BoatControl.Game.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PrireBex.Game;
using Xunit;

namespace PrireBex.Tests.BoatControlGame
{
    /// <summary>
    /// The rules the boat game's jobs rest on: docking, collisions, best scores and the trial.
    /// </summary>
    public class BoatRuleTests
    {
        [Fact]
        public void OnlyABoatRoutedToItsOwnPortDocksThenItSailsInAndLeavesThePlay()
        {
            using (TestGame game = Play.Start())
            {
                SceneLogic scene = Play.StartRound(game);
                // One frame after the instructions close before ActiveBoats[0] is read; the test
                // relies on a boat being active by then.
                game.Frames(1);
                Boat boat = scene.BoatManager.ActiveBoats[0];
                Port port = boat.Definition.Port;

                // Respawning the boat at its own port's location and heading puts it in the dock,
                // yet without IsDockBound the update must award nothing and leave the boat to the
                // player.
                boat.Spawn(boat.Definition, port.Location, port.Direction);
                scene.BoatManager.Update(1 / 60f);
                Assert.Equal(0, scene.ScoreManager.Points);
                Assert.False(boat.IsAutoPilot);

                // Same placement, now flagged dock-bound: one update awards exactly one point and
                // hands the boat to the autopilot.
                boat.Spawn(boat.Definition, port.Location, port.Direction);
                boat.IsDockBound = true;
                scene.BoatManager.Update(1 / 60f);
                Assert.Equal(1, scene.ScoreManager.Points);
                Assert.True(boat.IsAutoPilot);
                // Up to 1000 steps of 1/60 s, about 16.7 s of game time, for the autopilot to sail
                // it in; the loop ends once the boat is inactive, and it must then be gone from
                // ActiveBoats without a second point.
                for (int i = 0; i < 1000 && boat.IsActive; i++)
                    scene.BoatManager.Update(1 / 60f);
                Assert.DoesNotContain(boat, scene.BoatManager.ActiveBoats);
                Assert.Equal(1, scene.ScoreManager.Points);
            }
        }

        [Fact]
        public void BoatsHitWhereTheirPixelMasksMeetNotWhereTheirCirclesDo()
        {
            // Two fully solid 2x2 masks. Offset by (1.4, 1.4) the second square's corner lies
            // inside the first's area, so solid pixels meet; offset 2.6 in x it starts past the
            // first's last column, so none do.
            bool[] mask = { true, true, true, true };
            Assert.True(Boat.IntersectPixels(Matrix.Identity, 2, 2, ref mask, Matrix.CreateTranslation(1.4f, 1.4f, 0), 2, 2, ref mask));
            Assert.False(Boat.IntersectPixels(Matrix.Identity, 2, 2, ref mask, Matrix.CreateTranslation(2.6f, 0, 0), 2, 2, ref mask));

            using (TestGame game = Play.Start())
            {
                SceneLogic scene = Play.StartRound(game);
                game.Frames(1);
                BoatManager manager = scene.BoatManager;
                BoatDefinition def = manager.ActiveBoats[0].Definition;
                // Local helper: a new Boat of the round's manager, spawned with the first active
                // boat's definition at the given point and heading.
                Boat At(float x, float y, Vector2 heading)
                {
                    var boat = new Boat(manager);
                    boat.Spawn(def, new Vector2(x, y), heading);
                    return boat;
                }

                // On the small island's solid pixels, or within its bounds on open water.
                WorldBlock island = scene.WorldManager.Blocks[0];
                // The coordinates fit the first world block: (441, 271) must land on solid island
                // pixels, (372, 240) within its bounds but on water.
                Assert.True(At(441, 271, Vector2.UnitX).CheckCollision(island));
                Assert.False(At(372, 240, Vector2.UnitY).CheckCollision(island));

                // Boat on boat, and side by side within their radii: a near miss only warns.
                Boat a = At(200, 600, Vector2.UnitX);
                // Ten units apart on the same heading their masks overlap, so CheckCollision
                // reports a hit.
                Assert.True(a.CheckCollision(At(210, 600, Vector2.UnitX)));
                // A new boat a, so the near-miss case starts from a boat that has not collided.
                a = At(200, 600, Vector2.UnitX);
                // 1.9 radii apart is inside the two boats' combined radii but not touching, so no
                // hit is expected while both raise their alert.
                Boat b = At(200, 600 + def.CollisionRadius * 1.9f, Vector2.UnitX);
                Assert.False(a.CheckCollision(b));
                Assert.True(a.IsAlertActive && b.IsAlertActive);
            }
        }

        [Fact]
        public void BestScoresKeepTheFiftyHighestFirstAndIgnoreZeroesAndRepeats()
        {
            // An empty list replaces whatever a save or an earlier test left, so the ranking below
            // starts clean.
            BestScoresManager.BestScores = new List<BestScoreRecord>();
            // Zero is refused. Entries sort highest first; d's 7 differs from c's in tag and
            // fourth argument and is kept after c, while repeating c's exact report is refused.
            Assert.False(BestScoresManager.ReportScore("a", 0, false, 1));
            Assert.True(BestScoresManager.ReportScore("a", 5, false, 1));
            Assert.True(BestScoresManager.ReportScore("b", 9, false, 2));
            Assert.True(BestScoresManager.ReportScore("c", 7, false, 3));
            Assert.True(BestScoresManager.ReportScore("d", 7, false, 4));
            Assert.False(BestScoresManager.ReportScore("c", 7, false, 3));
            Assert.Equal(new[] { "b", "c", "d", "a" }, BestScoresManager.BestScores.Select(r => r.GamerTag));

            // Sixty more scores 10..69 bring the list to 64; capped at C_MAX_RECORDS it keeps 69
            // down to 20, so 9, 7, 7, 5 and 10..19 drop off.
            for (int i = 0; i < 60; i++)
                BestScoresManager.ReportScore("x", (ushort)(10 + i), false, 100 + i);
            Assert.Equal(BestScoresManager.C_MAX_RECORDS, BestScoresManager.BestScores.Count);
            Assert.Equal(69, BestScoresManager.BestScores[0].Score);
            Assert.Equal(20, BestScoresManager.BestScores[49].Score);
            // Once the table is full, a score equal to the lowest kept one (20) does not get in.
            Assert.False(BestScoresManager.ReportScore("e", 20, false, 5));
        }

        [Fact]
        public void BestScoresAreSavedToTheStorageContainerAndShownOnTheMenuAfterARestart()
        {
            // Both games share this folder, so the second start reads what the first saved.
            string save = Play.NewSaveDir();
            string name;
            List<BestScoreRecord> saved;
            using (TestGame game = Play.Start(save))
            {
                name = GameModule.MasterPlayer.Name;
                Play.ToMainMenu(game);
                // Loading completes over frames after the menu appears, so the table is read only
                // once IsLoaded holds; a new folder gives an empty one.
                Play.Until(game, () => BestScoresManager.IsLoaded);
                Assert.Empty(BestScoresManager.BestScores);
                // Twenty scores, 100 down to 81; index 3 carries the signed-in player's name, so
                // rank 4 with 97 is the master's row.
                for (int i = 0; i < 20; i++)
                    BestScoresManager.ReportScore(i == 3 ? name : "Gamer" + i, (ushort)(100 - i), false, i);
                saved = BestScoresManager.BestScores.ToList();
                // Waits for the pending save to be written before the game is disposed; the file
                // must then exist under the save folder.
                Play.Until(game, () => !BestScoresManager.IsSaveRequired);
            }
            Assert.True(File.Exists(Path.Combine(save, "Dockem", "times_cache.dat")));

            // Play.Start clears BestScores and IsLoaded, so the table seen here can only come from
            // the file.
            using (TestGame game = Play.Start(save))
            {
                Play.ToMainMenu(game);
                Play.Until(game, () => BestScoresManager.IsLoaded);
                Assert.Equal(saved.Select(r => (r.GamerTag, r.Score)), BestScoresManager.BestScores.Select(r => (r.GamerTag, r.Score)));

                // The table lists them as "rank. gamertag", the master's row as the highlight compares it,
                // and the right stick scrolls it while rows are left below the fifteen shown.
                MainMenuRoot root = (MainMenuRoot)Play.Menu(game).ActiveScreens[0];
                // One frame lets the root screen fill BestScoreLines from the loaded table.
                game.Frames(1);
                var lines = (Array)Play.Get(root, "BestScoreLines");
                Assert.Equal("4. " + name, Play.Get(lines.GetValue(3), "GamerTag"));
                Assert.Equal("97", Play.Get(lines.GetValue(3), "Score"));
                // Eight steps of right stick down, 0.11 s each; twenty rows with fifteen shown
                // leave five to scroll, so the offset is expected at 5, not 8.
                for (int i = 0; i < 8; i++)
                {
                    GameModule.MasterPlayerInput.Update(new GamePadState(Vector2.Zero, new Vector2(0, -1), 0f, 0f, new Buttons[0]));
                    root.HandleInput(GameModule.MasterPlayerInput);
                    root.Update(0.11f);
                }
                Assert.Equal(5, Play.Get(root, "ScoreLineOffset"));
            }
        }

        [Fact]
        public void InTrialTheRoundEndsAtTwelveDockedBoatsWhereXOffersThePurchaseAndTheGameStaysUnpaid()
        {
            // Same round twice: in trial the twelfth point must open EndGamePopup, in the full
            // game it must not.
            foreach (bool trial in new[] { true, false })
            {
                Guide.SimulateTrialMode = trial;
                try
                {
                    using (TestGame game = Play.Start())
                    {
                        BoatModule module = Play.Module(game);
                        SceneLogic scene = Play.StartRound(game);
                        game.Frames(1);
                        // Eleven direct awards plus the docking below make twelve points.
                        for (int i = 0; i < 11; i++)
                            scene.ScoreManager.AwardBoatDocked();
                        Boat boat = scene.BoatManager.ActiveBoats[0];
                        boat.Spawn(boat.Definition, boat.Definition.Port.Location, boat.Definition.Port.Direction);
                        boat.IsDockBound = true;
                        scene.BoatManager.Update(1 / 60f);
                        Assert.Equal(12, scene.ScoreManager.Points);
                        Assert.Equal(trial, module.EndGamePopup.IsActive);
                        if (!trial)
                            continue;

                        module.EndGamePopup.Update(1f);
                        // The purchase offer is seen only as a line containing "Purchase" on
                        // standard output, so Console.Out is captured while X is fed through the
                        // pad state and a zero-step popup update.
                        var console = new StringWriter();
                        TextWriter stdout = System.Console.Out;
                        System.Console.SetOut(console);
                        try
                        {
                            Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero, Buttons.X);
                            module.EndGamePopup.Update(0f);
                            game.Frames(2);
                        }
                        finally
                        {
                            System.Console.SetOut(stdout);
                        }
                        Assert.Contains("Purchase", console.ToString());
                        // After the offer, trial mode stays on and the popup stays open; the test
                        // never completes a purchase.
                        Assert.True(Guide.IsTrialMode);
                        Assert.True(module.EndGamePopup.IsActive);
                    }
                }
                finally
                {
                    // Put back to true after every pass, even when an assert fails, so later tests
                    // start in trial mode.
                    Guide.SimulateTrialMode = true;
                }
            }
        }
    }
}
