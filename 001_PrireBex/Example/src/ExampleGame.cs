/*
 * The engine's example host: a DreamscapeGame that turns on the diagnostics (FPS overlay and the
 * developer console on ~) and runs one ExampleModule.
 */
using PrireBex;

namespace PrireBex.Example
{
    public class ExampleGame : DreamscapeGame
    {
        protected override void LoadContent()
        {
            base.LoadContent();

            // Diagnostics need the SpriteBatch that base.LoadContent makes.
            InitializeDiagnostics();
            SetActiveGame(new ExampleModule(this));
        }

        static void Main(string[] args)
        {
            using (ExampleGame game = new ExampleGame())
            {
                game.Run();
            }
        }
    }
}
