/*
 * Sends a gamer's award unlocks as a byte ID, then an announcement flag, then ushort award IDs
 * that fill the rest of the packet.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking.Messaging.Messages
{
    public class NM_UnlockAwards : NetworkMessage
    {
        public byte GamerID;
        public List<ushort> AwardsToUnlock = new List<ushort>();
        public bool IgnoreAnnouncement;

        public NM_UnlockAwards() : base((ushort)SystemMessageTypes.UnlockAwards) { }

        public override void Read(PacketReader reader)
        {
            lock (this)
            {
                GamerID = reader.ReadByte();
                IgnoreAnnouncement = reader.ReadBoolean();
                // Everything after the header is read as awards, so this must be the last data in
                // the packet; Read adds to the list without clearing it.
                while (reader.Length - reader.Position >= sizeof(ushort)) 
                {
                    AwardsToUnlock.Add(reader.ReadUInt16());
                }
            }
        }

        public override void Write(PacketWriter writer)
        {
            lock (this)
            {
                writer.Write(GamerID);
                writer.Write(IgnoreAnnouncement);

                // Sending empties AwardsToUnlock, so writing the same instance a second time sends
                // no awards.
                while (AwardsToUnlock.Count > 0)
                {
                    writer.Write(AwardsToUnlock[0]);
                    AwardsToUnlock.RemoveAt(0);
                }
            }
        }
    }
}
