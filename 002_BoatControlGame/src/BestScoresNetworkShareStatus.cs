using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Game;

namespace BoatControl.Game
{
    enum BestScoresNetworkShareStatus
    {
        Idle, // We aren't doing anything.
        Connecting, // We are connecting to another xbox.
        Sharing, // We are sending our high scores.
        Receiving, // We are receiving high scores.
    }
}
