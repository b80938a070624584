/*
 * Carries a single 16-bit ID under the RequestEntityInitialSync message type. Write stores it as a
 * ushort, and Read takes it back with ReadUInt16, so both sides stay two bytes wide.
 */
namespace PrireBex.Networking.Messaging.Messages
{
    using PrireBex.Networking.Messaging;
    using Microsoft.Xna.Framework.Net;

    public class NM_RequestEntityInitialSync : NetworkMessage
    {
        public ushort ID { get; set; }

        public NM_RequestEntityInitialSync() : base((ushort)SystemMessageTypes.RequestEntityInitialSync)
        {
        }

        public override void Read(PacketReader reader)
        {
            this.ID = reader.ReadUInt16();
        }

        public override void Write(PacketWriter writer)
        {
            writer.Write(this.ID);
        }
    }
}
