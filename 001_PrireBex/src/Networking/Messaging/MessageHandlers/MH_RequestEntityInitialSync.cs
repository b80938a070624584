/*
 * Handles the request for an entity's initial sync. It reads the requested entity ID into one
 * reused message object and looks the entity up locally. If the entity is found, it forces a full
 * sync of it; unknown IDs are ignored.
 */
using PrireBex.Game;
using Microsoft.Xna.Framework.Net;
using PrireBex.Networking.Messaging.Messages;

namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_RequestEntityInitialSync : NetworkMessageHandler
    {
        GameModule ParentModule;
        NM_RequestEntityInitialSync Message;

        public MH_RequestEntityInitialSync(GameModule pg)
            : base((ushort)SystemMessageTypes.RequestEntityInitialSync)
        {
            ParentModule = pg;
            Message = new NM_RequestEntityInitialSync();
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            // The message object is shared across calls, so reading it and acting on it happen
            // under one lock.
            lock (Message)
            {
                Message.Read(reader);
                Game.Entities.Entity e = ParentModule.EntityManager.GetLocalEntity(Message.ID);
                if (e != null)
                {
                    e.ForceFullSync();
                }
            }
        }
    }
}
