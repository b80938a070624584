/*
 * Stands in for XNA 3.1's GamerServicesComponent, which ran the Xbox gamer services and reported
 * the profiles signed in on the console. Here one local profile is signed in on PlayerIndex.One
 * (gamertag from the environment variable GAMERTAG, else "Player1"): it is in
 * Gamer.SignedInGamers from this component's construction, and SignedIn is raised for it on the
 * component's first update. The component also stands in for the Xbox 360 controller: it
 * attaches one SDL virtual game controller and sets it from the keyboard every update (key map
 * in stubs/README.md), so GamePad.GetState(PlayerIndex.One) sees a connected pad.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        private readonly VirtualGamePad GamePad = new VirtualGamePad();
        private bool HasRaisedSignIn = false;

        public GamerServicesComponent(Game game)
            : base(game)
        {
            if (Gamer.SignedInGamers.Count == 0)
            {
                var gamertag = Environment.GetEnvironmentVariable("GAMERTAG");
                Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.One, string.IsNullOrEmpty(gamertag) ? "Player1" : gamertag));
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (!HasRaisedSignIn)
            {
                HasRaisedSignIn = true;
                foreach (var gamer in Gamer.SignedInGamers)
                    gamer.RaiseSignedIn();
            }

            GamePad.Update(Keyboard.GetState());

            base.Update(gameTime);
        }
    }
}
