/*
 * Tests the rules of the three gopher rounds and of the best-times table by driving the game
 * through the Play helpers and reading its private fields by reflection. Rounds are entered either
 * straight from the root menu or, for paid games, through the games list, with
 * Guide.SimulateTrialMode switched off and set back to true in a finally block. Each button press
 * is an empty step followed by a step holding the button, so the pad goes from up to down. Timed
 * effects such as deaths and explosions are finished by advancing the module's TaskScheduler by
 * hand.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrireBex.Drawing.Sprites;
using PrireBex.Game;
using RabidGophers;
using RabidGophers.Game.Interface.Menu;
using RabidGophers.Game.Logic;
using RabidGophers.Game.Logic.GopherBombs;
using Xunit;
using Bombs = RabidGophers.Game.Logic.GopherBombs.Logic;
using Snipe = RabidGophers.Game.Logic.GopherSnipe.Logic;
using Wack = RabidGophers.Game.Logic.GopherWack.Logic;

namespace PrireBex.Tests.RabidGophers
{
    /// <summary>
    /// The rules of the three games and of the best times.
    /// </summary>
    public class GopherRuleTests
    {
        [Fact]
        public void BestTimesKeepTheLongestRunsFirstAndOnlyTheTop15OfEachGame()
        {
            // Clears the static table, so this run starts with no times; this test does not go
            // through Play.Start.
            Play.SetStatic(typeof(BestTimesManager), "BestTimes", null);
            // The key (t*7)%20 is distinct for 1..20, so every time is reported once, out of
            // order: 20 first (key 0), then 3, 6, 9 and so on. After 15 reports the table is full,
            // and each later time (5, 8, 11, 14, 17) still beats the lowest kept, so all 20 return
            // true.
            foreach (int time in Enumerable.Range(1, 20).OrderBy(t => (t * 7) % 20))
                Assert.True(BestTimesManager.ReportTime(1, "Gopher", time, false));

            // Range(6, 15) is 6..20, so the table runs 20 down to 6 and times 1 to 5 have been
            // pushed out.
            Assert.Equal(Enumerable.Range(6, 15).Reverse().Select(t => (float)t),
                BestTimesManager.GetFastestTimesForLevel(1).Select(r => r.Time));
            // With the table full, 5.5 is below the lowest kept time of 6 and is refused.
            Assert.False(BestTimesManager.ReportTime(1, "Gopher", 5.5f, false));
            Assert.False(BestTimesManager.ReportTime(1, "Gopher", 0f, false));
            // A tie with the top time is still accepted, the table stays at 15 entries, and the
            // live entry goes first.
            Assert.True(BestTimesManager.ReportTime(1, "Gopher", 20f, true));
            Assert.Equal(15, BestTimesManager.GetFastestTimesForLevel(1).Length);
            Assert.True(BestTimesManager.GetFastestTimesForLevel(1)[0].Live);
            Assert.True(BestTimesManager.ReportTime(1, "Hamster", 20f, false));
            // The new Hamster 20 lands right behind the live Gopher 20.
            Assert.Equal(new[] { "Gopher", "Hamster" }, BestTimesManager.GetFastestTimesForLevel(1).Take(2).Select(r => r.GamerTag));
            // A level with no reports gives an empty array.
            Assert.Empty(BestTimesManager.GetFastestTimesForLevel(3));
        }

        [Fact]
        public void GopherBlastShootsTheGopherOfTheButtonPressedAndThreeWrongPressesJamTheGun()
        {
            using (TestGame game = Play.Start())
            {
                RabidGophersModule module = Play.Module(game);
                PrireBex.Settings.Game.EnableGore = true;
                Wack wack = Play.StartRound<Wack>(game, RabidGophersGameType.GopherWack);
                // A long spawn timer means these few steps should not raise gophers of their own.
                Play.Set(wack, "SpawnTimer", 100f);
                // Raises the gopher kept in the named field: active, fully up, and with a long
                // timer so it stays.
                Gopher Up(string button)
                {
                    var gopher = (Gopher)Play.Get(wack, button);
                    gopher.IsActive = true;
                    gopher.IsPopping = false;
                    gopher.Timer = 100f;
                    return gopher;
                }

                Gopher x = Up("ButtonX"), right = Up("ButtonR");
                Play.Step(wack, 0f, 0f, Buttons.X);
                // A full right trigger counts as the ButtonR press.
                Play.Step(wack, 0f, 1f);
                Assert.True(x.IsPaused && right.IsPaused);
                // The hit only pauses the gophers; they die once 0.2 s of scheduled work has run.
                module.TaskScheduler.Update(0.2f, false);
                Assert.True(x.IsDead && right.IsDead);
                Assert.Equal(0, (int)Play.Get(wack, "MissCount"));

                // None of these gophers is up, so each press is a miss.
                foreach (Buttons wrong in new[] { Buttons.A, Buttons.B, Buttons.Y })
                {
                    Play.Step(wack, 0f, 0f);
                    Play.Step(wack, 0f, 0f, wrong);
                }
                Assert.Equal(3, (int)Play.Get(wack, "MissCount"));
                Assert.True((bool)Play.Get(wack, "IsGunJammed"));
                Gopher a = Up("ButtonA");
                // With the gun jammed, even a press matching a raised gopher neither pauses it nor
                // kills it.
                Play.Step(wack, 0f, 0f);
                Play.Step(wack, 0f, 0f, Buttons.A);
                module.TaskScheduler.Update(0.2f, false);
                Assert.False(a.IsPaused || a.IsDead);
            }
        }

        /// <summary>Starts a paid game's round as a player does: from the games list.</summary>
        private static T StartPaid<T>(TestGame game, int item)
        {
            RabidGophersModule module = Play.Module(game);
            MainMenu menu = Play.Menu(game);
            Play.ToMainMenu(game);
            menu.ChangeScreen(typeof(MainMenuGames));
            Play.Settle(game);
            // item is the row in the games list; pressing A on it starts that game.
            menu.ActiveScreens[0].Items.Select(item);
            Play.Press(game, Buttons.A);
            Play.Until(game, () => !module.IsLoadingActive);
            Play.Frames(game, 1);
            Assert.False(module.IsMenuActive);
            // A is put into the pad, and the overlay is updated once by hand so it reads the
            // press.
            Play.Pad(GameModule.MasterPlayerInput, Vector2.Zero, Buttons.A);
            module.ImageOverlayManager.Update(0f);
            Play.Until(game, () => !module.ImageOverlayManager.IsOverlayActive);
            return Assert.IsType<T>(Play.Get(module, "CurrentLogic"));
        }

        [Fact]
        public void PaidGopherSniperAimsTheScopeWithTheStickAndShootsGophersInTheHeadBodyAndFeetZones()
        {
            // Paid games only start out of trial mode.
            Guide.SimulateTrialMode = false;
            try
            {
                using (TestGame game = Play.Start())
                {
                    PrireBex.Settings.Game.EnableGore = true;
                    Snipe snipe = StartPaid<Snipe>(game, 2);
                    Play.Set(snipe, "SpawnTimer", 100f);
                    object reticle = Play.Get(snipe, "Reticle");
                    var scope = (EffectParameter)Play.Get(Play.Get(snipe, "ScopeShader"), "Position");
                    var at = (Vector2)Play.Get(reticle, "m_position");
                    // The left stick is held fully right for one 0.1 s update.
                    GameModule.MasterPlayerInput.Update(new GamePadState(new Vector2(1, 0), Vector2.Zero, 0f, 0f, new Buttons[0]));
                    snipe.Update(0.1f);
                    Vector2 moved = (Vector2)Play.Get(reticle, "m_position");
                    Assert.True(moved.X > at.X);
                    // The scope shader's Position parameter must match the reticle.
                    Assert.Equal(moved, scope.GetValueVector2());

                    // Gopher 1 stands at (618, 573) at 0.9 scale; its hit map is 128 px square about its centre.
                    Gopher gopher = ((Gopher[])Play.Get(snipe, "Gophers"))[1];
                    var sheet = (DynamicSpriteSheet)Play.Get(snipe, "GopherSheet");
                    // Each y is a row of the 128 px hit map, placed at (y - 64) * 0.9 px from the
                    // centre: 30 gives -30.6, 64 gives 0, 100 gives +32.4. A y of 0 gives -57.6,
                    // where no frame is expected and the gopher must live.
                    foreach ((int y, string frame) in new[] { (30, "gopher_headshot1"), (64, "gopher_headshot2"), (100, "gopher_headshot3"), (0, null) })
                    {
                        gopher.Reset();
                        gopher.IsActive = true;
                        gopher.Timer = 100f;
                        // Puts the gopher at the start of its curve, where the offsets above were
                        // measured from.
                        gopher.Position = gopher.AnimationCurve.Evaluate(0f);
                        Play.Set(reticle, "m_position", gopher.Position + new Vector2(0, (y - 64) * 0.9f));
                        Play.Set(reticle, "Velocity", Vector2.Zero);
                        // A zero delay lets the shot fire on this pass.
                        Play.Set(snipe, "ShootDelay", 0f);
                        Play.Step(snipe, 0f, 0f);
                        Play.Step(snipe, 0f, 0f, Buttons.A);
                        Assert.Equal(frame != null, gopher.IsDead);
                        if (frame != null)
                            Assert.Equal(sheet.SourceRectangle(frame), gopher.Animator.FrameRectangle);
                    }
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void PaidGopherBombsArmsTheBombsInTheirOrderAWrongButtonDisarmsThemAllAndAFullSequenceBlowsThemUp()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                using (TestGame game = Play.Start())
                {
                    RabidGophersModule module = Play.Module(game);
                    Bombs bombs = StartPaid<Bombs>(game, 1);
                    var bomb = (Bomb[])Play.Get(bombs, "Bombs");
                    // Waits up to 300 steps, about 5 s at 1/60 s each, for the first bomb to come
                    // up.
                    for (int i = 0; i < 300 && !bomb[0].IsActive; i++)
                        Play.Step(bombs, 0f, 0f);
                    Assert.Equal(3, bomb.Count(b => b.IsActive));

                    // Turns a bomb's ActiveButton into the pad button of the same name.
                    Buttons Pad(int index) { return (Buttons)Enum.Parse(typeof(Buttons), bomb[index].ActiveButton.ToString()); }
                    void Press(Buttons button)
                    {
                        Play.Step(bombs, 0f, 0f);
                        Play.Step(bombs, 0f, 0f, button);
                    }

                    Press(Pad(0));
                    Assert.True(bomb[0].IsArmed);
                    // Any face button other than the one bomb 1 wants.
                    Press(new[] { Buttons.A, Buttons.B, Buttons.X, Buttons.Y }.First(b => b != Pad(1)));
                    Assert.False(bomb[0].IsArmed);
                    // A wrong press disarms all armed bombs and sends the input index back to the
                    // first bomb.
                    Assert.Equal(0, (int)Play.Get(bombs, "InputIndex"));

                    for (int i = 0; i < 3; i++)
                        Press(Pad(i));
                    Assert.True((bool)Play.Get(bombs, "IsExploding"));
                    // One second of scheduled work ends the explosion, clears the bombs and counts
                    // one finished sequence.
                    module.TaskScheduler.Update(1f, false);
                    Assert.DoesNotContain(bomb, b => b.IsActive);
                    Assert.Equal(1, (int)Play.Get(bombs, "CurrentSequenceCount"));
                    Assert.False((bool)Play.Get(bombs, "IsExploding"));
                }
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
