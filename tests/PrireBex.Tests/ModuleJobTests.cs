/*
 * Tests the module's jobs in nested groups: switching game logic, menu screens and their sounds,
 * item lists, message boxes, tweens through the animator, scheduled tasks, button tags in text,
 * scrolling text, and mission loading. Most tests build their own test game and step it frame by
 * frame. The shared helpers run frames for a span of game time or until a condition holds, under a
 * real-time limit. Other helpers feed a pad state into a player's input and read a private sound
 * instance through reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PrireBex.Animation;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Game.Level;
using PrireBex.Game.Logic;
using PrireBex.Game.Spawn;
using PrireBex.Menu;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>
    /// The module's jobs, one group each. The helpers step a test game by game time or until a condition
    /// holds, and make the pad input a caller hands the engine.
    /// </summary>
    public class ModuleJobTests
    {
        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        private static void RunFor(TestGame game, float seconds)
        {
            // The target is set in game time, so the loop can overrun by up to one frame, and zero
            // seconds runs no frames.
            float end = game.TotalElapsedGameTime + seconds;
            while (game.TotalElapsedGameTime < end)
                game.Frames(1);
        }

        /// <summary>Runs frames until the condition holds; fails after a minute.</summary>
        private static void RunUntil(TestGame game, Func<bool> condition)
        {
            // A real-time stopwatch rather than game time bounds the wait, so a condition that
            // never holds fails after 60 s instead of hanging the run.
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is checked before each frame, so one that already holds runs no
                // frames.
                Assert.True(clock.Elapsed.TotalSeconds < 60, "condition not met within 60 s");
                game.Frames(1);
            }
        }

        /// <summary>Updates the input from a pad on which only the given buttons are down.</summary>
        private static PlayerInput Press(PlayerInput input, params Buttons[] buttons)
        {
            // Sticks and triggers are zero and only the listed buttons are down, so each call
            // replaces the whole pad state and releases any earlier button.
            input.Update(new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, buttons));
            return input;
        }

        /// <summary>The state of the sound instance kept in a private field of the owner's base class (null while none was played).</summary>
        private static SoundState? StateOf(object owner, string field)
        {
            // Looks only at the direct base class of the runtime type, which is ScreenSet for
            // TestMenu and Screen for RootScreen. A missing field makes GetField return null and
            // GetValue throw.
            var instance = (SoundEffectInstance)owner.GetType().BaseType.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
            // Null when the field is null, which the test reads as nothing played yet.
            return instance?.State;
        }

        public class LogicSwitching
        {
            /// <summary>A game logic that counts the calls the module makes; Activate waits for its gate.</summary>
            private sealed class CountingLogic : ILogic
            {
                /// <summary>
                /// Created open so Activate returns at once; a test closes it to hold a logic in
                /// its activation.
                /// </summary>
                public readonly ManualResetEventSlim Gate = new ManualResetEventSlim(true);
                /// <summary>
                /// Volatile because Activate must run off the test thread: otherwise the closed
                /// gate would block ChangeLogic forever.
                /// </summary>
                public volatile int Activated, DeActivated, Updates, Draws;

                public void Activate() { Gate.Wait(); Activated++; }
                public void DeActivate() { DeActivated++; }
                public void Update(float elapsed) { Updates++; }
                public void Draw() { Draws++; }
            }

            [Fact]
            public void ModuleRunsTheLogicItSwitchedToAndIgnoresASwitchWhileOneIsLoading()
            {
                var first = new CountingLogic();
                var second = new CountingLogic();
                var third = new CountingLogic();
                // The second logic's activation is held until the test opens its gate.
                second.Gate.Reset();

                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    GameModule module = game.ActiveModule;

                    module.ChangeLogic(first);
                    // Loading ends only when the new logic's Activate has returned.
                    RunUntil(game, () => !module.IsLoadingActive);
                    game.Frames(2);
                    Assert.Equal(1, first.Activated);
                    // At least two, not exactly two, because RunUntil may have run extra frames.
                    Assert.True(first.Updates >= 2 && first.Draws >= 2);

                    // The second logic's activation is held, so the module stays loading and refuses the third.
                    module.ChangeLogic(second);
                    Assert.True(module.IsLoadingActive);
                    module.ChangeLogic(third);
                    // Opening the gate lets the second logic's Activate finish, which ends the
                    // loading.
                    second.Gate.Set();
                    RunUntil(game, () => !module.IsLoadingActive);

                    int firstUpdates = first.Updates;
                    game.Frames(2);
                    Assert.Equal(1, first.DeActivated);
                    // The first logic gets no more updates once the module has switched away from
                    // it.
                    Assert.Equal(firstUpdates, first.Updates);
                    Assert.Equal(1, second.Activated);
                    Assert.True(second.Updates >= 2);
                    // The switch made during loading was dropped, not queued.
                    Assert.Equal(0, third.Activated);

                    // Switching to no logic deactivates the current one at once.
                    module.ChangeLogic(null);
                    Assert.False(module.IsLoadingActive);
                    Assert.Equal(1, second.DeActivated);
                }
            }
        }

        public class Menus
        {
            private sealed class TestMenu : ScreenSet
            {
                public TestMenu(GameModule module, TransitionEffectEnum effect = TransitionEffectEnum.Fade) : base(module)
                {
                    // Fade is the default effect, and some tests pass None to change screens
                    // instantly.
                    TransitionEffect = effect;
                }

                public override void SetupScreens()
                {
                    AddScreen(new RootScreen(ParentModule, this));
                    AddScreen(new OptionsScreen(ParentModule, this));
                }
            }

            /// <summary>
            /// Counts activations; OptionsScreen derives from it so both screens can be cast to it,
            /// while GetScreen still tells them apart by exact type.
            /// </summary>
            private class RootScreen : Screen
            {
                public int Activations;
                public RootScreen(GameModule module, ScreenSet set) : base(module, set) { }
                public override void Initialize() { }
                public override void Activate() { Activations++; }
            }

            private sealed class OptionsScreen : RootScreen
            {
                public OptionsScreen(GameModule module, ScreenSet set) : base(module, set) { }
            }

            private sealed class TestItem : Item
            {
                public override void LoadResources(ResourceManager content) { }
                public override void Draw(SpriteBatch sb) { }
            }

            [Fact]
            public void ChangingScreenFadesToItAndBGoesBackToThePreviousScreen()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    var menu = new TestMenu(game.ActiveModule);
                    var root = (RootScreen)menu.GetScreen(typeof(RootScreen));
                    var options = (RootScreen)menu.GetScreen(typeof(OptionsScreen));
                    // The set counts as settled once neither a fade in nor a fade out is running.
                    Func<bool> settled = () => !menu.IsFadingIn && !menu.IsFadingOut;

                    menu.ChangeScreen(typeof(RootScreen));
                    RunUntil(game, settled);
                    menu.ChangeScreen(typeof(OptionsScreen));
                    // Changing to another screen starts the fade at once.
                    Assert.True(menu.IsFadingIn);

                    // B is ignored while the set fades.
                    menu.HandleInput(Press(new PlayerInput(), Buttons.B));
                    RunUntil(game, settled);
                    // Once the fade settles, only the options screen is active, and it remembers
                    // the root as the screen it came from.
                    Assert.Same(options, menu.ActiveScreens.Single());
                    Assert.Same(root, options.PreviousScreen);
                    Assert.Equal(1, options.Activations);

                    menu.HandleInput(Press(new PlayerInput(), Buttons.B));
                    RunUntil(game, settled);
                    Assert.Same(root, menu.ActiveScreens.Single());
                    // Two activations, because the root was also activated by the first
                    // ChangeScreen; after settling, the overlay is left fully transparent.
                    Assert.Equal(2, root.Activations);
                    Assert.Equal(Color.TransparentBlack, menu.OverlayColor);
                }
            }

            [Fact]
            public void WithoutFadeTheTargetScreenStaysActive()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    var menu = new TestMenu(game.ActiveModule, ScreenSet.TransitionEffectEnum.None);
                    Screen root = menu.GetScreen(typeof(RootScreen));
                    Screen options = menu.GetScreen(typeof(OptionsScreen));

                    // First screen of the set, then the same screen again, then another.
                    menu.ChangeScreen(typeof(RootScreen));
                    Assert.Same(root, menu.ActiveScreens.Single());
                    // Changing to the screen that is already active leaves it as the single active
                    // screen.
                    menu.ChangeScreen(typeof(RootScreen), false);
                    Assert.Same(root, menu.ActiveScreens.Single());
                    menu.ChangeScreen(typeof(OptionsScreen));
                    Assert.Same(options, menu.ActiveScreens.Single());
                }
            }

            [Fact]
            public void MenuSoundsPlayAgainAfterTheirLastPlayEnded()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    var menu = new TestMenu(game.ActiveModule, ScreenSet.TransitionEffectEnum.None);
                    var root = (RootScreen)menu.GetScreen(typeof(RootScreen));
                    // Each item has an OnUse so that A uses the selected one.
                    root.Items.Add(new TestItem { OnUse = () => { } });
                    root.Items.Add(new TestItem { OnUse = () => { } });
                    // The same silent sound is loaded into the back, selection-change and use
                    // slots.
                    menu.LoadBackSound("TestData\\Silence");
                    root.LoadSelectionChangedSound("TestData\\Silence");
                    root.LoadUseSound("TestData\\Silence");
                    menu.ChangeScreen(typeof(RootScreen));

                    // Each round: back to the root screen (which resets its selection), down one item, use it.
                    for (int round = 0; round < 2; round++)
                    {
                        menu.ChangeScreen(typeof(OptionsScreen));
                        menu.HandleInput(Press(new PlayerInput(), Buttons.B));
                        root.Items.ChangeSelection(1);
                        menu.HandleInput(Press(new PlayerInput(), Buttons.A));
                        Assert.Equal(SoundState.Playing, StateOf(menu, "BackSoundEffectInstance"));
                        Assert.Equal(SoundState.Playing, StateOf(root, "SelectionChangeSoundEffectInstance"));
                        Assert.Equal(SoundState.Playing, StateOf(root, "UseSoundEffectInstance"));
                        // All three instances must stop before the next round starts.
                        RunUntil(game, () => StateOf(menu, "BackSoundEffectInstance") == SoundState.Stopped
                            && StateOf(root, "SelectionChangeSoundEffectInstance") == SoundState.Stopped
                            && StateOf(root, "UseSoundEffectInstance") == SoundState.Stopped);
                    }
                }
            }

            [Fact]
            public void RemovingAnItemKeepsTheSelectionOnAnItemInTheList()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    var list = new ItemList(game.ActiveModule);
                    Item a = new TestItem(), b = new TestItem(), c = new TestItem();
                    list.Add(a);
                    list.Add(b);
                    list.Add(c);

                    // An item before the selected one.
                    list.Select(c);
                    list.Remove(a);
                    // Removing an item before the selection shifts the index down, so the
                    // selection stays on c.
                    Assert.Same(c, list[list.SelectedIndex]);

                    // The selected item at index zero.
                    list.Select(b);
                    list.RemoveAt(0);
                    // Removing the selected item at index zero moves the selection to the item
                    // that takes its place and marks that item selected.
                    Assert.Same(c, list[list.SelectedIndex]);
                    Assert.True(c.IsSelected);
                }
            }
        }

        public class MessageBoxes
        {
            /// <summary>
            /// The pad cannot be pressed in a test, so the answer is put in the player's input and handed to
            /// MessageBox.Update, where the module's input path ends.
            /// </summary>
            private static void Answer(Player p, Buttons button)
            {
                Press(p.Input, button);
                // An elapsed time of zero lets the box read the input without moving its own
                // timing on.
                PrireBex.MessageBox.Update(0f);
            }

            [Fact]
            public void ShownBoxPausesTheModuleAndPassesTheAnswerToItsDelegate()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    GameModule module = game.ActiveModule;
                    // Player one may take frames to appear, so the test waits for it.
                    RunUntil(game, () => module.Players.GetPlayer(PlayerIndex.One) != null);
                    Player p = module.Players.GetPlayer(PlayerIndex.One);
                    var answers = new List<MessageBoxResponse>();

                    PrireBex.MessageBox.Show(p, "Overwrite the saved game?", MessageBoxButtonLayout.YesNo, answers.Add);
                    Assert.True(PrireBex.MessageBox.IsVisible);
                    Assert.True(module.IsGamePaused);
                    RunFor(game, 0.3f);
                    Answer(p, Buttons.B);
                    // B on a Yes/No box answers No.
                    Assert.Equal(new[] { MessageBoxResponse.No }, answers);
                    // The B answer does not reach the game behind the box.
                    Assert.False(p.Input.ButtonB.IsNewlyPressed);
                    RunFor(game, 0.3f);
                    Assert.False(PrireBex.MessageBox.IsVisible);
                    // Another 0.3 s of game time after the answer and the box is hidden and the
                    // module resumes.
                    Assert.False(module.IsGamePaused);

                    // A box with only OK does not take B.
                    answers.Clear();
                    PrireBex.MessageBox.Show(p, "Saved.", MessageBoxButtonLayout.OK, answers.Add);
                    RunFor(game, 0.3f);
                    Answer(p, Buttons.B);
                    // The OK box ignores B, and only A gives Ok.
                    Assert.Empty(answers);
                    Answer(p, Buttons.A);
                    Assert.Equal(new[] { MessageBoxResponse.Ok }, answers);
                    RunFor(game, 0.3f);

                    // Nor does a registered player's B answer to a box any player may answer.
                    answers.Clear();
                    // With no player given, the registered player's B still answers Cancel and is
                    // consumed.
                    PrireBex.MessageBox.Show(null, "Start over?", MessageBoxButtonLayout.OKCancel, answers.Add);
                    RunFor(game, 0.3f);
                    Answer(p, Buttons.B);
                    Assert.False(p.Input.ButtonB.IsNewlyPressed);
                    Assert.Equal(new[] { MessageBoxResponse.Cancel }, answers);
                }
            }
        }

        public class Tweening
        {
            /// <summary>A caller's animatable object that keeps the values the animator sets.</summary>
            private sealed class Tweened : IAnimatable
            {
                public float Value;
                public Vector2 Position;
                /// <summary>
                /// Both start at the opposite extreme, so the first float Animate sets both of
                /// them.
                /// </summary>
                public float Lowest = float.MaxValue, Highest = float.MinValue;

                /// <summary>
                /// The member names the animator is allowed to set.
                /// </summary>
                public string[] AnimatableFields { get { return new[] { "Value", "Position" }; } }

                public void Animate(string property, float value)
                {
                    Value = value;
                    Lowest = Math.Min(Lowest, value);
                    Highest = Math.Max(Highest, value);
                }

                public void Animate(string property, Vector2 value) { Position = value; }
                /// <summary>
                /// Vector3 and Vector4 tweens throw, so these tests only use float and Vector2
                /// forms.
                /// </summary>
                public void Animate(string property, Vector3 value) { throw new NotImplementedException(); }
                public void Animate(string property, Vector4 value) { throw new NotImplementedException(); }
            }

            [Fact]
            public void EachAnimateFormReachesItsEndValueAndRunsItsFinishedDelegate()
            {
                var plain = new Tweened();
                var withDelegate = new Tweened();
                var fromCurrent = new Tweened { Value = 4f };
                int finished = 0;

                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    Animator animator = game.ActiveModule.Animator;

                    animator.Animate(plain, "Value", 0f, 10f, 0.2f);
                    animator.Animate(withDelegate, "Position", Vector2.Zero, new Vector2(3f, 4f), 0.2f, () => finished++);
                    // This form starts from the object's current value of 4, and Lowest staying at
                    // 4 or above shows it never tweened from 0.
                    animator.Animate(fromCurrent, "Value", 10f, 0.2f, () => finished++, null, false);
                    RunFor(game, 0.3f);

                    Assert.Equal(10f, plain.Value);
                    Assert.Equal(new Vector2(3f, 4f), withDelegate.Position);
                    Assert.Equal(10f, fromCurrent.Value);
                    Assert.True(fromCurrent.Lowest >= 4f);
                    // Two, because only the Vector2 tween and the current-value tween pass a
                    // finished delegate.
                    Assert.Equal(2, finished);
                }
            }

            [Fact]
            public void CurveShapesTheTweenBetweenItsEnds()
            {
                var overshoot = new Curve();
                overshoot.Keys.Add(new CurveKey(0f, 0f));
                // The curve peaks at 2 halfway and ends at 1, so the tween overshoots past 10
                // before settling on it.
                overshoot.Keys.Add(new CurveKey(0.5f, 2f));
                overshoot.Keys.Add(new CurveKey(1f, 1f));
                var tweened = new Tweened();

                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    game.ActiveModule.Animator.Animate(tweened, "Value", 0f, 10f, 0.5f, null, overshoot);
                    RunFor(game, 0.6f);

                    Assert.True(tweened.Highest > 10f);
                    Assert.Equal(10f, tweened.Value);
                }
            }

            [Fact]
            public void CancellingAllButImportantKeepsTheImportantTween()
            {
                var important = new Tweened();
                var ordinary = new Tweened();

                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    Animator animator = game.ActiveModule.Animator;
                    animator.Animate(important, "Value", 0f, 10f, 0.2f, null, null, true);
                    animator.Animate(ordinary, "Value", 0f, 10f, 0.2f, null, null, false);
                    // Cancelling with false keeps tweens marked important, so only the ordinary
                    // one stops.
                    animator.CancelAllAnimations(false);
                    RunFor(game, 0.3f);

                    Assert.Equal(10f, important.Value);
                    Assert.Equal(0f, ordinary.Value);
                }
            }

            [Fact]
            public void AnimateWithEveryInstanceInUseIsRefusedAndTheRunningOneGoesOn()
            {
                var running = new Tweened();
                var refused = new Tweened();
                // A standalone animator with one instance, updated by hand without a game.
                var animator = new Animator(1);

                animator.Animate(running, "Value", 0f, 10f, 0.2f);
                // A refused Animate returns 0 and leaves the running tween alone.
                Assert.Equal(0u, animator.Animate(refused, "Value", 0f, 10f, 0.2f));
                animator.Update(0.3f);

                Assert.Equal(10f, running.Value);
                Assert.Equal(0f, refused.Value);
            }
        }

        public class TaskScheduling
        {
            /// <summary>A module whose task scheduler keeps running important tasks while the game is paused.</summary>
            private sealed class EffectPauseModule : TestModule
            {
                public EffectPauseModule(IDreamscapeGame game) : base(game)
                {
                    // With this set, important tasks keep running while the game is paused.
                    AllowEffectPause = true;
                }
            }

            [Fact]
            public void ScheduledTaskRunsOnceAfterItsDelayAndACancelledOneNever()
            {
                int ran = 0, cancelledRan = 0;

                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    TaskScheduler scheduler = game.ActiveModule.TaskScheduler;
                    scheduler.ScheduleTask(0.5f, () => ran++);
                    // A task is cancelled through the handle ScheduleTask returned.
                    scheduler.CancelTask(scheduler.ScheduleTask(0.2f, () => cancelledRan++));

                    game.Frames(1);
                    // One frame is too short for the 0.5 s delay.
                    Assert.Equal(0, ran);
                    RunFor(game, 0.6f);
                    Assert.Equal(1, ran);
                    RunFor(game, 0.2f);
                    // A task that has run does not run again.
                    Assert.Equal(1, ran);
                    Assert.Equal(0, cancelledRan);
                }
            }

            [Fact]
            public void PausedModuleRunsOnlyImportantTasksUntilResumed()
            {
                int important = 0, ordinary = 0;

                using (var game = new TestGame(g => new EffectPauseModule(g)))
                {
                    game.Frames(1);
                    GameModule module = game.ActiveModule;
                    // The third argument marks the task important, so it still runs while the
                    // module is paused.
                    module.TaskScheduler.ScheduleTask(0.2f, () => important++, true);
                    module.TaskScheduler.ScheduleTask(0.2f, () => ordinary++, false);

                    module.PauseGame(null);
                    RunFor(game, 0.3f);
                    Assert.Equal(1, important);
                    Assert.Equal(0, ordinary);

                    module.ResumeGame(null);
                    RunFor(game, 0.3f);
                    // The ordinary task was held during the pause and runs once the module has
                    // resumed.
                    Assert.Equal(1, ordinary);
                }
            }

            [Fact]
            public void TaskWithNoDelayRunsOnTheNextUpdate()
            {
                int ran = 0;

                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    // A delay of zero makes the task run on the next update.
                    game.ActiveModule.TaskScheduler.ScheduleTask(0f, () => ran++);
                    RunFor(game, 0.1f);
                    Assert.Equal(1, ran);
                }
            }
        }

        public class ButtonGlyphText
        {
            /// <summary>
            /// Size of the off-screen target that each render draws into.
            /// </summary>
            private const int Width = 256, Height = 64;

            /// <summary>Draws into an off-screen target and returns the drawn rows, cropped to what was drawn.</summary>
            private static Color[][] Render(GraphicsDevice device, Action<SpriteBatch> draw)
            {
                var pixels = new Color[Width * Height];
                using (var target = new RenderTarget2D(device, Width, Height))
                using (var batch = new SpriteBatch(device))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Transparent);
                    batch.Begin();
                    draw(batch);
                    batch.End();
                    // The back buffer is restored before GetData reads the target.
                    device.SetRenderTarget(null);
                    target.GetData(pixels);
                }

                // Cropping to the box of pixels with nonzero alpha makes the comparison ignore
                // placement. Index 300 lies at x = 44, y = 1 for a 256-wide target. If nothing was
                // drawn, Min throws on the empty list.
                var drawn = Enumerable.Range(0, pixels.Length).Where(i => pixels[i].A != 0).ToList();
                int left = drawn.Min(i => i % Width), right = drawn.Max(i => i % Width);
                int top = drawn.Min(i => i / Width), bottom = drawn.Max(i => i / Width);
                return Enumerable.Range(top, bottom - top + 1)
                    .Select(y => pixels.Skip(y * Width + left).Take(right - left + 1).ToArray())
                    .ToArray();
            }

            [Fact]
            public void ButtonTagBecomesTheButtonFontGlyphWithSpaceLeftForIt()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    ResourceManager content = game.ActiveModule.Content;
                    SpriteFont font = content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\System");
                    SpriteFont buttons = content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\default_button_font");
                    var text = new TextObject();
                    text.Initialize(font, buttons);

                    text.Text = "[A] Continue";
                    // The tag becomes as many spaces as fit the glyph's width in the text font,
                    // rounded; the text also gains a trailing space.
                    int spaces = (int)Math.Round(buttons.MeasureString("'").X / font.MeasureString(" ").X);
                    Assert.Equal(new string(' ', spaces) + " Continue ", text.Text);

                    // [A] is drawn as the A glyph ("'") of the button font.
                    text.Text = "[A]";
                    text.DrawShadow = false;
                    text.Position = new Vector2(8f, 8f);
                    Color[][] drawnTag = Render(game.GraphicsDevice, sb => text.Draw(sb, Color.White));
                    Color[][] glyph = Render(game.GraphicsDevice, sb => sb.DrawString(buttons, "'", new Vector2(8f, 8f), Color.White));
                    // The cropped pixel rows of the tag and of the plain glyph must match exactly.
                    Assert.Equal(glyph, drawnTag);
                }
            }
        }

        public class ScrollingText
        {
            /// <summary>A text module that tells whether any two of its living texts overlap.</summary>
            private sealed class CheckedTextModule : ScrollingTextModule
            {
                public CheckedTextModule(IDreamscapeGame game, SpriteFont font) : base(game, font, 5, false) { }

                public bool AnyOverlap
                {
                    get
                    {
                        // Only living texts are compared, each pair both ways.
                        var alive = TextItems.Where(t => t.IsAlive).ToList();
                        return alive.Any(t => alive.Any(o => o != t && o.Bounds.Intersects(t.Bounds)));
                    }
                }
            }

            [Fact]
            public void TextPostedIntoATooSmallGapMovesClearOfBothTexts()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    SpriteFont font = game.ActiveModule.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\System");
                    var texts = new CheckedTextModule(game, font);
                    // One text's height, used to set the gaps below.
                    float height = font.MeasureString("+10").Y;

                    // Two texts with a gap of half a text's height, and a third posted into the gap.
                    texts.PostText("+10", Color.White, new Vector2(100f, 100f));
                    texts.PostText("+10", Color.White, new Vector2(100f, 100f + height * 1.5f));
                    // Posted three quarters of a height down, this text would overlap both others
                    // unless the module moves it.
                    texts.PostText("+10", Color.White, new Vector2(100f, 100f + height * 0.75f));
                    Assert.False(texts.AnyOverlap);
                }
            }
        }

        public class MissionLoading
        {
            [Fact]
            public void MissionFromContentSetsGravityLoadsItsSheetAndPlacesItsEntities()
            {
                using (var game = new TestGame(g => new TestModule(g)))
                {
                    game.Frames(1);
                    GameModule module = game.ActiveModule;
                    Mission mission = module.Content.Load<Mission>(ResourcePool.Level, "TestData\\Mission");
                    mission.Load(module);

                    // Gravity, the settings, the single sprite sheet and the first block's source
                    // rectangle all come from the mission's test data.
                    Assert.Equal(new Vector2(0f, 300f), module.PhysicsSimulator.Gravity);
                    Assert.Equal(new[] { 7, 9 }, mission.MissionSettings);
                    Assert.Single(mission.Level.Resources.ActiveSpriteSheets);
                    Assert.Equal(new Rectangle(0, 0, 2, 2), mission.Level.Layout.LayoutBlocks[0].SourceRectangle);
                    var spawn = Assert.Single(module.EntityManager.ActiveEntities.OfType<PlayerSpawnPoint>());
                    Assert.Equal((byte)2, spawn.Team);
                    Assert.Equal(new Guid("8f3c2a1e-5b7d-4c9a-9e2f-6a1b3c4d5e6f"), spawn.EditorGUID);
                    // Looking the spawn point up by its editor GUID returns that same instance.
                    Assert.Same(spawn, module.EntityManager.GetEntity(spawn.EditorGUID));
                }
            }
        }
    }
}
