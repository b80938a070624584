/*
 * Handles a player-settings packet by reading it and replacing the Settings of the player whose
 * gamer ID matches. Unknown IDs are ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Networking.Messaging.Messages;
namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_PlayerSettings : NetworkMessageHandler
    {
        private GameModule ParentGame;
        /// <summary>
        /// Reused for every packet and overwritten by each Read, so Settings is taken from it right
        /// away.
        /// </summary>
        private NM_PlayerSettings Message;
        public MH_PlayerSettings(GameModule pg)
            : base((ushort)SystemMessageTypes.PlayerSettings)
        {
            ParentGame = pg;
            Message = new NM_PlayerSettings();
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            Message.Read(reader);
            Player p = ParentGame.Players.GetPlayer(Message.GamerID);
            if (p != null) p.Settings = Message.Settings;
        }
    }
}
