/*
 * Game entry type that, after the base content loads, makes a new BoatModule built on this game
 * the active game.
 */
using Microsoft.Xna.Framework;
using PrireBex;
using BoatControl.Game.Logic;

namespace BoatControl.Game
{
    public class BoatGame : DreamscapeGame
    {
        public BoatGame()
        {
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            SetActiveGame(new BoatModule(this));
        }
    }
}
