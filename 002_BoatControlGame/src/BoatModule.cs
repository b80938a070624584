/*
 * Runs the game's top-level flow. It owns the main menu, the scene logic and the end-of-game
 * popup, and each frame it decides which of them gets input and drawing. Play counts as paused
 * while the pause menu, the popup or a pending collision is up. A background thread started in the
 * constructor loads the best-scores table first, then saves it whenever it has changed, and
 * otherwise shows a one-time trial prompt and advances the network score share. The prompt's
 * answer sets a flag that Update later turns into a marketplace visit or an error box once the
 * Guide has closed.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Drawing.Sprites;
using PrireBex.Game;
using PrireBex.Game.Logic;
using PrireBex.Menu;
using PrireBex.Physics;
using BoatControl.Game.Logic;
using BoatControl.Game.Menu;
namespace BoatControl.Game
{
    class BoatModule : GameModule
    {
        /// <summary>
        /// Runs for as long as GlobalStorageManager.IsRunning is true; it is started at the end of
        /// the constructor and is not joined here.
        /// </summary>
        Thread ScoreShareThread;

        MainMenu Menu;

        SceneLogic SceneLogic;

        public EndGamePopup EndGamePopup;

        /// <summary>
        /// Gets whether the game is paused.
        /// </summary>
        public override bool IsGamePaused
        {
            // Any one of four conditions pauses play, so a collision awaiting resolution in
            // SceneLogic counts as a pause even with no menu visible; Update relies on this to
            // ignore Start presses at that time.
            get
            {
                return base.IsGamePaused || (IsMenuActive && Menu.ActiveScreens[0] == Menu.PauseMenu) || EndGamePopup.IsActive
                    || SceneLogic.IsCollisionPending;
            }
            protected set
            {
                base.IsGamePaused = value;
            }
        }

        /// <summary>
        /// Gets whether or not input should be ignored.
        /// </summary>
        public bool IgnoreInput
        {
            get
            {
                // True while the system Guide or the library's own message box is on screen, so
                // the menu does not react to presses meant for those overlays.
                return Guide.IsVisible || PrireBex.MessageBox.IsVisible;
            }
        }        

        /// <summary>
        /// Set by HandleTrialPrompt when the player chooses to buy, and cleared in Update once the
        /// Guide has closed and either the marketplace or an error box has been requested.
        /// </summary>
        bool IsPurchasePending;

        /// <summary>
        /// Keeps the background thread from showing the trial message box more than once per run;
        /// in the full version it is never set, and the check simply repeats on each pass.
        /// </summary>
        bool HasPromptedForTimeSync = false;

        public bool IsMenuActive
        {
            get;
            private set;
        }

        public ControllerSensitivity Sensitivity = ControllerSensitivity.Medium;

        /// <summary>
        /// Creates a new instance of BoatModule.
        /// </summary>
        public BoatModule(IDreamscapeGame game) : base(game)
        {
            PrireBex.Settings.Environment.GameName = "Dockem"; // Set the name of the game.

            // Storage prompts stay off until MainMenuRoot.Activate turns them on.
            GlobalStorageManager.CanPromptForStorage = false;

            Player.MasterOnlyControllerMessage = true; // Display the Guide reaction text.
            Player.CanPrompt = false;

            // With automatic selection off, Update picks the master player by scanning for the
            // first connected gamepad.
            AutoSelectMasterPlayer = false;

            EffectManager.ParticleManager.LoadParticleResources(Content.Load<DynamicSpriteSheet>(ResourcePool.Fonts,
                "Textures\\Particles\\ParticlesSpriteSheet"));

            SceneLogic = new SceneLogic(this);
            EndGamePopup = new EndGamePopup(this);

            Menu = new MainMenu(this); // Create the menu.
            Menu.ActiveScreens[0].Activate();
            IsMenuActive = true;

            AllowEffectPause = true;

            // Each pass of the loop does one thing, in priority order: load the table if IsLoaded
            // is false, else save it if ReportScore has flagged a change, else run the prompt
            // check and the share update.
            ScoreShareThread = new Thread(() =>
            {
                Thread.CurrentThread.SetProcessorAffinity(5);

                Stopwatch sw = new Stopwatch();

                while (GlobalStorageManager.IsRunning)
                {
                    if (!BestScoresManager.IsLoaded)
                    {
                        BestScoresManager.LoadScores();
                    }
                    else if (BestScoresManager.IsSaveRequired)
                    {
                        BestScoresManager.SaveScores();
                    }
                    else
                    {
                        // Seconds since the previous pass through this branch. The stopwatch has
                        // not been started before the first pass, so that pass gets 0. Time spent
                        // on load or save passes is included, because the watch is reset only
                        // here. For example, 45000 ticks at a frequency of 3000000 give 0.015 s.
                        float elapsed = (float)sw.ElapsedTicks / (float)Stopwatch.Frequency;
                        sw.Reset();
                        sw.Start();

                        // The box is shown on the master player's controller, so this waits until
                        // a master player exists and the Guide is closed.
                        if (!Guide.IsVisible && !HasPromptedForTimeSync && MasterPlayer != null)
                        {
                            if (Guide.IsTrialMode)
                            {
                                // Button index 1 is the purchase choice, which HandleTrialPrompt
                                // reads when the box closes.
                                Guide.BeginShowMessageBox(
                                MasterPlayer.LocalPlayerIndex,
                                "Trial Mode",
                                "You are currently playing in Trial Mode. With the full version you are able to compete with other users for the best scores over Xbox LIVE!",
                                new string[]
                                {
                                    "Continue Playing",
                                    "Purchase Full Version"
                                },
                                0, MessageBoxIcon.Warning, // Continue to highlight, and make it a warning message type.
                                HandleTrialPrompt, // Method called on result.
                                null); // No state.

                                HasPromptedForTimeSync = true;
                            }
                        }

                        BestScoresNetworkShare.Update(elapsed);
                    }
                }
            });
            ScoreShareThread.Start();
        }

        /// <summary>
        /// Called to initialize the PhysicsSimulator object.
        /// </summary>
        public override void InitializePhysics()
        {
            PhysicsSimulator = new PhysicsSimulator();
        }

        /// <summary>
        /// Called when the game is loaded.
        /// </summary>
        public override void LoadGame()
        {
        }

        /// <summary>
        /// Unloads content.
        /// </summary>
        public override void UnloadGame()
        {
            base.UnloadGame();
        }

        /// <summary>
        /// Returns to the main menu, and shows an optional pause menu.
        /// </summary>
        /// <param name="pauseMenuVisible">Whether the pause menu should be visible.</param>
        public void ReturnToMenu(bool pauseMenuVisible)
        {
            ShowMenu();

            Menu.PauseMenu.IsVisible = pauseMenuVisible;

            // With no previous screen recorded, the menu falls back to the root screen; otherwise
            // it returns to the screen that led to the current one.
            if (Menu.ActiveScreens[0].PreviousScreen == null)
            {
                Menu.ChangeScreen(typeof(MainMenuRoot), false, true);
            }
            else
            {
                Menu.ChangeScreen(Menu.ActiveScreens[0].PreviousScreen.GetType(), false);
            }

            Menu.PlayBackSound();

            // With the logic cleared, HideMenu will not hide the menu again until StartGame sets a
            // logic.
            ChangeLogic(null);

            ImageOverlayManager.EnableBackground = true;
        }

        /// <summary>
        /// Displays the menu.
        /// </summary>
        public void ShowMenu()
        {
            IsMenuActive = true;
        }

        /// <summary>
        /// Hides the menu.
        /// </summary>
        public void HideMenu()
        {
            if (CurrentLogic != null) // Make sure we actually have something to return to.
                IsMenuActive = false;
        }

        /// <summary>
        /// The logic must be set before HideMenu, because HideMenu's CurrentLogic check would
        /// otherwise keep the menu visible. Afterwards the menu is switched to PauseScreen while it
        /// is hidden.
        /// </summary>
        public void StartGame()
        {
            ImageOverlayManager.EnableBackground = false;

            ChangeLogic(SceneLogic);

            HideMenu();
            Menu.ChangeScreen(typeof(PauseScreen));
        }

        internal void RestartLogic()
        {
            SceneLogic.Reset();
        }

        /// <summary>
        /// Updates the system.
        /// </summary>
        /// <param name="elapsed">The time elapsed since the last update.</param>
        public override void Update(float elapsed)
        {
            // Update the player.
            if (IsMenuActive && !IgnoreInput)
            {
                // Menu input and animation are frozen while an image overlay is changing or
                // showing.
                if (!ImageOverlayManager.IsChangeActive && !ImageOverlayManager.IsOverlayActive)
                {
                    Menu.HandleInput(MasterPlayerInput);
                    Menu.Update(elapsed);
                }
            }

            else
            {
                // Reached when the menu is hidden or input is ignored; Start opens the menu only
                // when nothing is pausing play.
                if (MasterPlayerInput.ButtonStart.IsNewlyPressed && !IsGamePaused)
                {
                    IsMenuActive = true;
                }
            }

            if (!Guide.IsVisible)
            {
                // With nobody signed in, the game goes back to the intro screen unless the menu is
                // fading or already there. ReturnToMenu runs first only if play was in progress.
                if (Gamer.SignedInGamers.Count == 0)
                {
                    if (!Menu.IsFadingIn && !Menu.IsFadingOut && Menu.ActiveScreens[0] != Menu.IntroScreen)
                    {
                        if (!IsMenuActive)
                            ReturnToMenu(false);

                        Menu.ChangeScreen(typeof(IntroScreen), false, true);
                    }
                }
                else if (!(MasterPlayer != null && MasterPlayer.Input.IsControllerConnected))
                {
                    // The master player is missing or unplugged, so the first connected pad from
                    // One to Four becomes the master, reusing its Player if one exists. For
                    // example, with pad One unplugged and pad Two connected, a Player for Two is
                    // created if needed and made master.
                    bool found = false;
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        GamePadState gps = GamePad.GetState(i);
                        if (gps.IsConnected)
                        {
                            Player player = Players.GetPlayer(i);
                            if (player == null)
                            {
                                player = new Player(this);
                                player.SetPlayerIndex(i);
                                Players.Add(player);
                            }

                            SetMasterPlayer(player);
                            found = true;
                            break;
                        }
                    }

                    // No pad is connected at all, so the same return to the intro screen is
                    // applied.
                    if (!found)
                    {
                        if (!Menu.IsFadingIn && !Menu.IsFadingOut && Menu.ActiveScreens[0] != Menu.IntroScreen)
                        {
                            if (!IsMenuActive)
                                ReturnToMenu(false);

                            Menu.ChangeScreen(typeof(IntroScreen), false, true);
                        }
                    }
                }
                if (EndGamePopup.IsActive || EndGamePopup.IsFading)
                    EndGamePopup.Update(elapsed);
            }

            base.Update(elapsed);

            // Runs after base.Update, and only while the game is still in trial and the Guide is
            // closed. If the game has been bought in the meantime, the flag stays set but no
            // longer has any effect.
            if (IsPurchasePending && Guide.IsTrialMode && !Guide.IsVisible)
            {
                IsPurchasePending = false;

                SignedInGamer masterGamer = Gamer.SignedInGamers[MasterPlayer.LocalPlayerIndex];
                // Shows an error box instead of the marketplace when the master gamer is not
                // signed in, not on LIVE, or lacks the purchase privilege.
                if (masterGamer == null || !masterGamer.IsSignedInToLive || !masterGamer.Privileges.AllowPurchaseContent)
                {
                    Guide.BeginShowMessageBox(
                        MasterPlayer.LocalPlayerIndex,
                        "Invalid Account for Purchase",
                        "Your current account is not allowed to purchase online games. Make sure you are signed into Xbox LIVE and that your parental controls have downloadable content enabled.",
                        new string[]
                        {
                            "Ok"
                        },
                        0, MessageBoxIcon.Error,
                        null,
                        null); // No state.
                }
                else
                    Guide.ShowMarketplace(MasterPlayer.LocalPlayerIndex);
            }
        }

        /// <summary>
        /// Handles the result of the trial prompt, and flags a purchase prompt if one was requested.
        /// </summary>
        /// <param name="result">The result of the message box.</param>
        public void HandleTrialPrompt(IAsyncResult result)
        {
            // A null result means the box was dismissed without a choice; index 0 is Continue
            // Playing.
            int? res = Guide.EndShowMessageBox(result);

            if (res.HasValue)
            {
                if (res.Value == 1) // Player selected purchase option - 1.
                {
                    IsPurchasePending = true;
                }
            }
        }

        /// <summary>
        /// Renders the system.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            // Menu, overlay and popup share one sprite batch begun after base.Draw, so they appear
            // over whatever it renders, with the popup drawn last.
            ParentGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
            if (IsMenuActive)
            {
                Menu.Draw();
                ImageOverlayManager.Draw();
            }

            if (EndGamePopup.IsActive)
                EndGamePopup.Draw();

            ParentGame.SpriteBatch.End();
        }
    }
}
