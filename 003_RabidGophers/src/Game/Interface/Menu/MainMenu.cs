/*
 * Builds the game's menu as a set of screens and lets the pause screen take over input.
 * SetupScreens registers the root, pause, options, intro, game-selection and credits screens and
 * makes the intro screen the first active one. Reset later restores that starting state. While the
 * pause screen is at the front of the active list, HandleInput skips the normal screen handling
 * and calls the module directly.
 */
using System;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Interface.Menu
{
    /// <summary>
    /// Represents the main menu
    /// </summary>
    class MainMenu : ScreenSet
    {
        #region Attributes
        /// <summary>
        /// Gets the pause menu
        /// </summary>
        public PauseScreen PauseMenu { get; private set; }

        /// <summary>
        /// Gets the intro screen
        /// </summary>
        public IntroScreen IntroScreen { get; private set; }
        #endregion

        #region Constructors
        public MainMenu(GameModule module)
            : base(module)
        {
        }
        #endregion

        #region Methods
        public void Reset()
        {
            // Clearing first leaves the intro screen as the only active screen, whatever stack was
            // open before.
            ActiveScreens.Clear();
            ActiveScreens.Add(GetScreen(typeof(IntroScreen)));

            // Every registered screen loses its PreviousScreen link, so back links from the
            // earlier visit don't survive the reset.
            foreach (Type t in Screens.Keys)
                Screens[t].PreviousScreen = null;
        }

        public override void SetupScreens()
        {
            AddScreen(new MainMenuRoot(ParentModule, this));
            
            PauseMenu = new PauseScreen(ParentModule, this);
            AddScreen(PauseMenu);
            
            AddScreen(new MainMenuOptions(ParentModule, this));
            IntroScreen = new IntroScreen(ParentModule, this);
            AddScreen(IntroScreen);

            AddScreen(new MainMenuGames(ParentModule, this));
            AddScreen(new CreditsScreen(ParentModule, this));

            ActiveScreens.Add(IntroScreen);

            // Load menu sounds
            LoadBackSound("Sounds\\GUI\\back");
        }

        public override void HandleInput(PlayerInput inputState)
        {
            // Index 0 requires a non-empty list; SetupScreens and Reset each leave one screen in
            // it. B, Start and A all hide the pause menu, Y calls ReturnToMenu(true), and input is
            // ignored entirely while the module's IgnoreInput is set.
            if (ActiveScreens[0] == PauseMenu && !(ParentModule as RabidGophersModule).IgnoreInput)
            {
                if (inputState.ButtonB.IsNewlyPressed || inputState.ButtonStart.IsNewlyPressed || inputState.ButtonA.IsNewlyPressed)
                    (ParentModule as RabidGophersModule).HideMenu();

                if (inputState.ButtonY.IsNewlyPressed)
                    (ParentModule as RabidGophersModule).ReturnToMenu(true);
            }
            else
                base.HandleInput(inputState);
        }
        #endregion
    }
}
