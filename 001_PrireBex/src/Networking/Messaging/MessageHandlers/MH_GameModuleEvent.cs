/*
 * Handles an incoming game-module event by reading a single UInt16 event code from the packet and
 * passing it to the GameModule given at construction.
 */
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;

namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_GameModuleEvent : NetworkMessageHandler
    {
        GameModule ParentGame;

        public MH_GameModuleEvent(GameModule pg) : base((ushort)SystemMessageTypes.GameModuleEvent) 
        {
            ParentGame = pg;
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            ParentGame.HandleGameEvent(reader.ReadUInt16());
        }
    }
}
