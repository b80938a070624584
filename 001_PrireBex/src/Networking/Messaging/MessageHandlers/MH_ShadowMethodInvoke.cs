/*
 * Reads a packet of 16-bit shadow id and method-name string pairs until the reader is exhausted,
 * and asks the shadow manager to run each named method locally in packet order.
 */
using Microsoft.Xna.Framework.Net;
using PrireBex.Game;
using PrireBex.Networking.Sync;

namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_ShadowMethodInvoke : NetworkMessageHandler
    {
        private GameModule ParentGame;

        public MH_ShadowMethodInvoke(GameModule pg)
            : base((ushort)SystemMessageTypes.ShadowMethodInvoke)
        {
            ParentGame = pg;
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            while (reader.Position != reader.Length)
            {
                ushort id = reader.ReadUInt16();
                string method = reader.ReadString();
                // Unlike the shadow message handler, no id check happens here, so unknown ids are
                // left to the shadow manager.
                ParentGame.ShadowManager.ExecuteLocalShadowMethod(id, method);
            }
        }
    }
}
