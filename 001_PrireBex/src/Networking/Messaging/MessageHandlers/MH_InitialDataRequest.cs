/*
 * Receives the initial data sync handshake. Each packet is decoded into a reused
 * NM_InitialDataRequest, and its GamerID is matched against the session's remote gamers. The
 * matching gamer goes to HandleInitialDataSyncRequest, which sends local data and replies when the
 * message is not already a response.
 */
namespace PrireBex.Networking.Messaging.MessageHandlers
{
    using PrireBex;
    using PrireBex.Game;
    using PrireBex.Networking.Messaging;
    using PrireBex.Networking.Messaging.Messages;
    using Microsoft.Xna.Framework.Net;

    public class MH_InitialDataRequest : NetworkMessageHandler
    {
        private GameModule ParentGame;
        private NM_InitialDataRequest Message;

        public MH_InitialDataRequest(GameModule pg) : base((ushort)SystemMessageTypes.InitialDataRequest)
        {
            this.ParentGame = pg;
            this.Message = new NM_InitialDataRequest();
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            this.Message.Read(reader);
            // Only remote gamers are searched, so an Id that is local or no longer in the session
            // is dropped without any action.
            foreach (NetworkGamer gamer in this.ParentGame.NetworkManager.ActiveSession.RemoteGamers)
            {
                if (gamer.Id == this.Message.GamerID)
                {
                    this.ParentGame.HandleInitialDataSyncRequest(gamer, this.Message.IsResponse);
                    // Stopping at the first match runs the sync at most once per packet.
                    break;
                }
            }
        }
    }
}
