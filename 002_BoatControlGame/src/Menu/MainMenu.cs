using PrireBex.Menu;
using PrireBex.Game;
using Microsoft.Xna.Framework.GamerServices;

namespace BoatControl.Game.Menu
{
    /// <summary>
    /// Controls all menu screens and the main menu ScreenSet.
    /// </summary>
    internal class MainMenu : ScreenSet
    {
        /// <summary>
        /// Fetches the PauseScreen.
        /// </summary>
        public PauseScreen PauseMenu { get; private set; }
        public IntroScreen IntroScreen { get; private set; }

        /// <summary>
        /// Prepares the menu ScreenSet.
        /// </summary>
        /// <param name="module">The GameModule to which the ScreenSet belongs.</param>
        public MainMenu(GameModule module)
            : base(module)
        {
        }

        /// <summary>
        /// Resets the menu to present the IntroScreen.
        /// </summary>
        public void Reset()
        {
            ActiveScreens.Clear();
            ActiveScreens.Add(GetScreen(typeof(IntroScreen)));

            foreach (var type in Screens.Keys)
            {
                Screens[type].PreviousScreen = null;
            }
        }

        /// <summary>
        /// Applies all game screen systems.
        /// </summary>
        public override void SetupScreens()
        {
            MainMenuRoot mainRoot = new MainMenuRoot(ParentModule, this);
            AddScreen(mainRoot);

            PauseMenu = new PauseScreen(ParentModule, this);
            AddScreen(PauseMenu);

            MainMenuOptions options = new MainMenuOptions(ParentModule, this);
            AddScreen(options);

            IntroScreen = new IntroScreen(ParentModule, this);
            AddScreen(IntroScreen);

            CreditsScreen credits = new CreditsScreen(ParentModule, this);
            AddScreen(credits);

            if (Guide.IsTrialMode)
            {
                BuyScreen buyGame = new BuyScreen(ParentModule, this);
                AddScreen(buyGame);
            }
            
            AdScreen adScreen = new AdScreen(ParentModule, this);
            AddScreen(adScreen);

            ActiveScreens.Add(IntroScreen);

            LoadBackSound("Sounds\\GUI\\back");
        }

        /// <summary>
        /// Handles input for all screens.
        /// </summary>
        /// <param name="inputState">The input from a player who is currently in control.</param>
        public override void HandleInput(PlayerInput inputState)
        {
            if (ActiveScreens[0] == PauseMenu && !(ParentModule as BoatModule).IgnoreInput)
            {
                if (inputState.ButtonB.IsNewlyPressed || inputState.ButtonStart.IsNewlyPressed || inputState.ButtonA.IsNewlyPressed)
                    (ParentModule as BoatModule).HideMenu();

                if (inputState.ButtonY.IsNewlyPressed)
                    (ParentModule as BoatModule).ReturnToMenu(true);
            }
            else
                base.HandleInput(inputState);
        }
    }
}
