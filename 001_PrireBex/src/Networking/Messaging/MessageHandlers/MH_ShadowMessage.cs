/*
 * Applies a packet of shadow updates by reading 16-bit ids back to back and letting each matching
 * active shadow read its own payload from the same reader.
 */
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Networking.Sync;

namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_ShadowMessage : NetworkMessageHandler
    {
        private GameModule ParentGame;

        public MH_ShadowMessage(GameModule pg)
            : base((ushort)SystemMessageTypes.ShadowMessage)
        {
            ParentGame = pg;
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            // Each record is an id followed by a payload whose length only the shadow object
            // knows, so records must be consumed strictly in order.
            while (reader.Position != reader.Length)
            {
                ushort id = reader.ReadUInt16();
                if (!ParentGame.ShadowManager.ActiveShadows.ContainsKey(id))
                {
                    // An unknown id stops processing of the rest of the packet, because its
                    // payload size cannot be known and the following bytes cannot be located.
                    return;
                }
                else
                {
                    INetworkShadowSyncObject obj = ParentGame.ShadowManager.ActiveShadows[id];
                    obj.ReadNetworkMessage(reader);
                }
            }
        }
    }
}
