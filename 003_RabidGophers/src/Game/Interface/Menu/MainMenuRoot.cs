/*
 * Builds the top-level menu of four text items (Games, Options, Credits, Exit), stacked 60 units
 * apart at x=180, with the first three switching the menu set to another screen. In trial mode
 * Exit pushes a buy-screen overlay instead of quitting, with B exiting and Y starting a purchase.
 * The overlay texture is loaded only in trial mode, so the Exit handler relies on LoadResources
 * having run in that same mode. Draw removes any active overlay once the game is no longer in
 * trial mode.
 */
using PrireBex.Game;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Interface.Menu
{
    class MainMenuRoot : MainMenuBaseScreen
    {
        /// <summary>
        /// Loaded only in trial mode and stays null otherwise.
        /// </summary>
        Texture2D TrialBuyScreen;

        #region Constructor

        public MainMenuRoot(GameModule module, MainMenu set)
            : base(module, set) { }

        #endregion

        #region Loading Resources, Init., Activation/Deactivation, Input, Update, and Draw

        /// <summary>
        /// Loads screen resources.
        /// </summary>
        public override void LoadResources()
        {
            base.LoadResources();
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                TrialBuyScreen = ParentModule.Content.Load<Texture2D>(PrireBex.ResourcePool.Game, "Textures\\Interface\\buy_screen");
        }

        /// <summary>
        /// Initializes screen elements.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Title = "Menu";
            ShowButtons = true;

            ScalingTextItem games = new ScalingTextItem("Games");
            games.Center = new Vector2(180, 230);
            // ChangeScreen is given a screen type, and the set switches to its screen of that
            // type.
            games.OnUse = () => { Set.ChangeScreen(typeof(MainMenuGames)); };
            Items.Add(games);

            ScalingTextItem options = new ScalingTextItem("Options");
            options.Center = new Vector2(180, 290);
            options.OnUse = () => { Set.ChangeScreen(typeof(MainMenuOptions)); };
            Items.Add(options);

            ScalingTextItem credits = new ScalingTextItem("Credits");
            credits.Center = new Vector2(180, 350);
            credits.OnUse = () => { Set.ChangeScreen(typeof(CreditsScreen)); };
            Items.Add(credits);

            ScalingTextItem exit = new ScalingTextItem("Exit");
            exit.Center = new Vector2(180, 410);
            exit.OnUse = () =>
                {
                    if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        ButtonBindingCollection bindings = new ButtonBindingCollection();
                        // B quits and Y calls PurchaseGame; A is passed to PushOverlay on its own
                        // rather than bound here.
                        bindings.CreateBinding(ButtonType.B, () => { ParentModule.ParentGame.Exit(); }, null);
                        bindings.CreateBinding(ButtonType.Y, () => { GameModule.MasterPlayer.PurchaseGame(); }, null);

                        ParentModule.ImageOverlayManager.PushOverlay(TrialBuyScreen, ButtonType.A, bindings, false);
                    }
                    else
                        ParentModule.ParentGame.Exit();
                };
            Items.Add(exit);
        }

        /// <summary>
        /// Activates this screen (if it isn't already).
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // Storage prompts are allowed again each time the root menu becomes active.
            PrireBex.GlobalStorageManager.CanPromptForStorage = true;
        }

        /// <summary>
        /// Updates this object.
        /// </summary>
        /// <param name="elapsed">The amount of time elapsed since the last update.</param>
        public override void Update(float elapsed)
        {
            base.Update(elapsed);
        }

        /// <summary>
        /// Draws all screen elements.
        /// </summary>
        public override void Draw()
        {
            // When trial mode has ended, such as after a purchase made from the overlay, the buy
            // screen is popped on the next draw.
            if (ParentModule.ImageOverlayManager.IsOverlayActive && !Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                ParentModule.ImageOverlayManager.PopOverlay();
            
            base.Draw();
        }

        #endregion
    }
}
