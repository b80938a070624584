/*
 * Carries the sync handshake: GamerID names the sender, and IsResponse marks a reply. Both fields
 * go as a byte then a bool.
 */
namespace PrireBex.Networking.Messaging.Messages
{
    using PrireBex.Networking.Messaging;
    using Microsoft.Xna.Framework.Net;

    public class NM_InitialDataRequest : NetworkMessage
    {
        public byte GamerID;
        public bool IsResponse;

        public NM_InitialDataRequest() : base((ushort)SystemMessageTypes.InitialDataRequest)
        {
        }

        public override void Read(PacketReader reader)
        {
            // GameModule locks this same object while setting fields and sending it, so reads and
            // writes cannot interleave with those updates.
            lock (this)
            {
                this.GamerID = reader.ReadByte();
                this.IsResponse = reader.ReadBoolean();
            }
        }

        public override void Write(PacketWriter writer)
        {
            lock (this)
            {
                writer.Write(this.GamerID);
                writer.Write(this.IsResponse);
            }
        }
    }
}
