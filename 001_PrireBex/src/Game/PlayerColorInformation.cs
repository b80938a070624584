/*
 * A named player colour: one entry of Player.PlayerColors, the team colour of a player's avatars.
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Game
{
    public class PlayerColorInformation
    {
        public string Name { get; private set; }

        public Color Color { get; private set; }

        public PlayerColorInformation(string name, Color color)
        {
            Name = name;
            Color = color;
        }
    }
}
