/*
 * Root menu screen with four scaled text items stacked 60 units apart. Each item's action either
 * starts play through the module or switches the menu set to another screen.
 */
using Microsoft.Xna.Framework.GamerServices;
using PrireBex;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;

namespace BoatControl.Game.Menu
{
    class MainMenuRoot : MainMenuBaseScreen
    {
        public MainMenuRoot(GameModule module, MainMenu set)
            : base(module, set)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            ShowButtons = true;

            ScalingTextItem startGame = new ScalingTextItem("Play Game");
            startGame.Center = new Vector2(260, 230);
            startGame.OnUse = () =>
            {
                ((BoatModule)ParentModule).StartGame();
            };
            Items.Add(startGame);

            ScalingTextItem options = new ScalingTextItem("Options");
            options.Center = new Vector2(260, 290f);
            options.OnUse = () =>
            {
                Set.ChangeScreen(typeof(MainMenuOptions));
            };
            Items.Add(options);

            ScalingTextItem credits = new ScalingTextItem("Credits");
            credits.Center = new Vector2(260, 350);
            credits.OnUse = () =>
            {
                Set.ChangeScreen(typeof(CreditsScreen));
            };
            Items.Add(credits);

            ScalingTextItem exit = new ScalingTextItem("Exit");
            exit.Center = new Vector2(260, 410);
            // Exit branches on licence: trial players see BuyScreen, and full players see
            // AdScreen, which itself quits on A.
            exit.OnUse = () =>
            {
                if (Guide.IsTrialMode)
                    Set.ChangeScreen(typeof(BuyScreen));
                else
                    Set.ChangeScreen(typeof(AdScreen));
            };
            Items.Add(exit);
        }

        public override void Activate()
        {
            base.Activate();

            // Storage prompts, disabled in the BoatModule constructor, become allowed once this
            // screen has been activated.
            GlobalStorageManager.CanPromptForStorage = true;
        }
    }
}
