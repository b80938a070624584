/*
 * Base for network message handlers: each one handles the message type given to its constructor
 * and reads that message's body from the packet. MessageManager.AddMessageHandler sets Manager.
 */
using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking.Messaging
{
    public abstract class NetworkMessageHandler
    {
        public ushort HandledMessageID { get; private set; }

        /// <summary>The manager this handler is registered with.</summary>
        public MessageManager Manager { get; set; }

        public NetworkMessageHandler(ushort handledMessageID)
        {
            this.HandledMessageID = handledMessageID;
        }

        /// <summary>
        /// Reads the message body; the reader stands just after the 16-bit message type.
        /// </summary>
        public abstract void HandleIncomingMessage(PacketReader reader);
    }
}
