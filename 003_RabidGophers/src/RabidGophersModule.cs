/*
 * Hosts the three gopher game modes behind a main menu and runs the per-frame flow around them.
 * The constructor sets framework options, loads resources and builds one logic object per mode,
 * which StartGame and ReturnToMenu switch between through ChangeLogic. Update first advances
 * best-times loading, saving and sharing. It then routes input to the time dialog, the menu or the
 * Start button, watches sign-in and controller state, and finally follows up a purchase chosen in
 * the trial prompt. Draw layers the dialog and menu over the base scene.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Game.Logic;
using PrireBex.Drawing.Sprites;
using PrireBex.Physics;
using RabidGophers.Game;
using RabidGophers.Game.Components;
using RabidGophers.Game.Interface;
using RabidGophers.Game.Interface.Menu;
using RabidGophers.Game.Logic;
using RabidGophers.Game.Logic.GopherWack;
using RabidGophers.Game.Logic.GopherBombs;
using RabidGophers.Game.Logic.GopherSnipe;

namespace RabidGophers
{
    class RabidGophersModule : GameModule
    {
        /// <summary>
        /// One logic instance per mode is created in the constructor and reused on every StartGame.
        /// </summary>
        RabidGophers.Game.Logic.GopherWack.Logic GopherWack;
        RabidGophers.Game.Logic.GopherBombs.Logic GopherBombs;
        RabidGophers.Game.Logic.GopherSnipe.Logic GopherSniper;

        /// <summary>
        /// Game Menus
        /// </summary>
        MainMenu Menu;
        /// <summary>
        /// HandleTrialPrompt sets this when the purchase button is chosen, and Update consumes it
        /// once the guide has closed.
        /// </summary>
        bool IsPurchasePending;

        TimeDisplay m_timeDialog;
        Timer m_timer;
        bool m_isMenuActive;

        /// <summary>
        /// This keeps the trial prompt to at most one showing per module instance.
        /// </summary>
        bool HasPromptedForTimeSync = false;

        /// <summary>
        /// Overriding the pause to support the menu!
        /// </summary>
        public override bool IsGamePaused
        {
            get
            {
                // The game also counts as paused while the menu is open on the pause screen, which
                // StartGame makes the active screen.
                return base.IsGamePaused || (IsMenuActive && Menu.ActiveScreens[0] == Menu.PauseMenu);
            }
            protected set
            {
                base.IsGamePaused = value;
            }
        }

        public bool IgnoreInput
        {
            get
            {
                if (Guide.IsVisible || PrireBex.MessageBox.IsVisible)
                    return true;
                return false;
            }
        }

        public TimeDisplay TimeDialog
        {
            get { return m_timeDialog; }
            private set { m_timeDialog = value; }
        }
        public Timer Timer
        {
            get { return m_timer; }
            private set { m_timer = value; }
        }
        public bool IsMenuActive
        {
            get { return m_isMenuActive; }
            private set { m_isMenuActive = value; }
        }

        public ControllerSensitivity Sensitivity = ControllerSensitivity.Medium;



        public RabidGophersModule(IDreamscapeGame game)
            : base(game)
        {
            PrireBex.Settings.Game.EnableNetworkSharing = true;
            AutoSelectMasterPlayer = false;
            PrireBex.Settings.Environment.GameName = "RabidGophers";
            GlobalStorageManager.CanPromptForStorage = false;

            Player.MasterOnlyControllerMessage = true;
            Player.CanPrompt = false;

            GopherWack = new RabidGophers.Game.Logic.GopherWack.Logic(this);
            GopherBombs = new RabidGophers.Game.Logic.GopherBombs.Logic(this);
            GopherSniper = new RabidGophers.Game.Logic.GopherSnipe.Logic(this);

            TimeDialog = new TimeDisplay(this);
            this.Timer = new Timer(this.Content.Load<Texture2D>(ResourcePool.Shared, "Textures\\Interface\\timer"), this.Content.Load<SpriteFont>(ResourcePool.Shared, "Fonts\\Pericles_14"));
            this.Timer.Position = new Vector2(1000, 92);

            // Load the gopher collision data
            Texture2D map = Content.Load<Texture2D>(ResourcePool.GameInstance, "Textures\\Entities\\RabidGopher\\gopher_collision");
            Gopher.LoadCollisionData(map);

            // Load the game songs
            SongManager.LoadResources(Content);

            // Load up the particle manager
            base.AllowEffectPause = true;
            EffectManager.ParticleManager.LoadParticleResources(Content.Load<DynamicSpriteSheet>(ResourcePool.Shared, "Textures\\Particles\\ParticlesSpriteSheet"));

            // Create the menu, plus make it show up!
            Menu = new MainMenu(this);
            Menu.ActiveScreens[0].Activate();

            IsMenuActive = true;
        }


        public override void InitializePhysics()
        {
            PhysicsSimulator = new PhysicsSimulator();
        }

        /// <summary>
        /// Load default game data, safe to call multiple times.
        /// </summary>
        public override void LoadGame()
        {
            RenderManager = new SplitScreenRenderManager(this);
        }



        public override void UnloadGame()
        {
            base.UnloadGame();
        }

        public void ClearGameResources()
        {
            Animator.CancelAllAnimations(false);
            TaskScheduler.CancelAllTasks(false);
            this.EffectManager.ParticleManager.Cleanup();
            EffectManager.ClearGenericEffects();

            EntityManager.RemoveAllEntities(true);
            EntityFactory.ClearRecycleBin();

            ShadowManager.Clean();
            SoundManager.Clear();

            // Only the game-instance pool is unloaded, so resources in the shared pool survive a
            // return to the menu.
            Content.Unload(ResourcePool.GameInstance);
        }



        public void ReturnToMenu(bool pauseMenuVisible)
        {
            ShowMenu();
            Menu.PauseMenu.IsVisible = pauseMenuVisible;

            // Go back one screen from the current one, or to the menu root when there is none to
            // go back to.
            if (Menu.ActiveScreens[0].PreviousScreen == null)
				Menu.ChangeScreen(typeof(MainMenuRoot), false, true);
            else Menu.ChangeScreen(Menu.ActiveScreens[0].PreviousScreen.GetType(), false);

            Menu.PlayBackSound();
            // With no logic set, HideMenu cannot close the menu until StartGame sets a mode again.
            ChangeLogic(null);
            ImageOverlayManager.EnableBackground = true;
        }
        public void ShowMenu()
        {
            IsMenuActive = true;
            SongManager.PlaySong(SongManager.MenuSong);
        }
        public void HideMenu()
        {
            // The menu closes only while a game mode is running, so it never hides with nothing
            // behind it.
            if (CurrentLogic != null)
            {
                IsMenuActive = false;
                SongManager.EndSong();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="type"></param>
        public void StartGame(RabidGophersGameType type)
        {
            ImageOverlayManager.EnableBackground = false;
            // Types without a case keep the current logic; HideMenu then closes the menu only if
            // some mode was already running.
            switch (type)
            {
                case RabidGophersGameType.GopherWack:
                    ChangeLogic(GopherWack);
                    break;
                case RabidGophersGameType.GopherBombs:
                    ChangeLogic(GopherBombs);
                    break;
                case RabidGophersGameType.GopherSnipe:
                    ChangeLogic(GopherSniper);
                    break;
            }

            HideMenu();
            // The pause screen is left active, so when the menu next opens during play it opens
            // paused, as IsGamePaused checks.
            Menu.ChangeScreen(typeof(PauseScreen));
        }
        /// <summary>
        /// Call this only while a RabidGophersLogic is running; otherwise the cast gives null and
        /// the Reset call throws.
        /// </summary>
        public void RestartLogic()
        {
            (CurrentLogic as RabidGophersLogic).Reset(true);
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="elapsed"></param>
        public override void Update(float elapsed)
        {
            // The best-times steps exclude each other within a frame. Loading runs until IsLoaded
            // is set, saving runs while a save is pending, and only when neither applies are the
            // trial prompt and network sharing handled.
            if (!BestTimesManager.IsLoaded)
                BestTimesManager.LoadTimes();

            else
                if (BestTimesManager.IsSaveRequired)
                    BestTimesManager.SaveTimes();

                else
                {
                    // In trial mode, the master player is told once about the full version, and
                    // the callback records whether a purchase was chosen.
                    if (!Guide.IsVisible && !HasPromptedForTimeSync && MasterPlayer != null)
                    {
                        if (Guide.IsTrialMode)
                        {
                            Guide.BeginShowMessageBox(MasterPlayer.LocalPlayerIndex, "Trial Mode", "You are currently playing in Trial Mode. With the full version you are able to compete with other users for the best times over Xbox LIVE!",
                                new string[] { "Continue Playing", "Purchase Full Version" }, 0, MessageBoxIcon.Warning, HandleTrialPrompt, null);
                            HasPromptedForTimeSync = true;
                        }
                    }
                    BestTimesNetworkShare.Update(elapsed);
                }

            // Input goes to one target per frame: the active time dialog first, then the menu when
            // nothing overlays it, and otherwise a fresh Start press during play opens the menu.
            if (TimeDialog.IsActive)
            {
                TimeDialog.Update(elapsed);
            }

            else if (IsMenuActive && !IgnoreInput)
            {
                // Menu input and animation wait while an image overlay is changing or showing.
                if (!ImageOverlayManager.IsChangeActive && !ImageOverlayManager.IsOverlayActive)
                {
                    Menu.HandleInput(MasterPlayerInput);
                    Menu.Update(elapsed);
                }
            }

            else if (MasterPlayerInput.ButtonStart.IsNewlyPressed)
            {
                // With the pause screen active, opening the menu here makes IsGamePaused true.
                if (!IsGamePaused)
                    IsMenuActive = true;
            }

            if (!Guide.IsVisible)
            {
                /* Gets the amount of signed in gamers
                 * if that amount == 0 and there's no screen animations and no introscreen visible
                 * return to the menu if needed and show the intro screen
                 */
                if (Gamer.SignedInGamers.Count == 0)
                {
                    // With nobody signed in, once no menu fade is running, play returns to the
                    // menu and moves on to the intro screen, unless that screen is already
                    // showing.
                    if (!Menu.IsFadingIn && !Menu.IsFadingOut && Menu.ActiveScreens[0] != Menu.IntroScreen)
                    {
                        if (!IsMenuActive)
                            ReturnToMenu(false);

                        Menu.ChangeScreen(typeof(IntroScreen), false, true);
                    }
                }
                else
                    if (MasterPlayer != null && !MasterPlayer.Input.IsControllerConnected)
                    {
                        bool found = false;
                        // A lost master controller is replaced by the first connected pad from One
                        // to Four, creating a Player for that index if none exists.
                        for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                        {
                            GamePadState gamePad = GamePad.GetState(i);
                            if (gamePad.IsConnected)
                            {
                                Player p = Players.GetPlayer(i);
                                if (p == null)
                                {
                                    p = new Player(this);
                                    p.SetPlayerIndex(i);
                                    Players.Add(p);
                                }

                                SetMasterPlayer(p);
                                found = true;
                                break;
                            }
                        }

                        // With no pad connected, fall back to the intro screen in the same way as
                        // when nobody is signed in.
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
            }

            SongManager.Update(elapsed);

            base.Update(elapsed);

            // This waits until the guide has closed, so the marketplace or error box does not open
            // over the trial prompt. The flag is cleared first, so one choice leads to one
            // attempt.
            if (IsPurchasePending && Guide.IsTrialMode && !Guide.IsVisible)
            {
                IsPurchasePending = false;

                SignedInGamer gamer = Gamer.SignedInGamers[MasterPlayer.LocalPlayerIndex];

                // Purchasing needs a gamer signed in to Xbox LIVE whose privileges allow buying
                // content; otherwise an error box explains this instead of opening the
                // marketplace.
                if (gamer == null ||
                    !gamer.IsSignedInToLive ||
                    !gamer.Privileges.AllowPurchaseContent)
                {
                    Guide.BeginShowMessageBox(MasterPlayer.LocalPlayerIndex, "Invalid Account for Purchase", "Your current account is not allowed to purchase online games. Make sure you are signed into Xbox LIVE and that your parental controls have downloadable content enabled.",
                        new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
                }
                else Guide.ShowMarketplace(MasterPlayer.LocalPlayerIndex);
            }
        }

        public void HandleTrialPrompt(IAsyncResult result)
        {
            int? amount = Guide.EndShowMessageBox(result);

            // Button index 1 is the Purchase Full Version choice; a dismissed box returns no value
            // and leaves the flag unset.
            if (amount.HasValue && amount.Value == 1)
                IsPurchasePending = true;
        }

        public override void Draw()
        {
            base.Draw();

            // One sprite batch covers both overlays, so they draw after, and therefore over,
            // whatever base.Draw rendered.
            ParentGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

            if (TimeDialog.IsActive)
            {
                TimeDialog.Draw();
            }

            if (IsMenuActive)
            {
                Menu.Draw();
                ImageOverlayManager.Draw();
            }
            ParentGame.SpriteBatch.End();
        }
    }
}
