/*
 * Base for network messages: each one carries a fixed type ID and serializes itself through
 * matching Read and Write overrides.
 */
using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking.Messaging
{
    public abstract class NetworkMessage
    {
        public ushort MessageType { get; private set; }

        public NetworkMessage(ushort type)
        {
            this.MessageType = type;
        }

        public abstract void Read(PacketReader reader);
        public abstract void Write(PacketWriter writer);
    }
}
