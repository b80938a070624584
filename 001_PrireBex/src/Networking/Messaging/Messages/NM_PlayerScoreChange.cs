/*
 * Network message carrying one player's score, money and kill changes, sent in a fixed order as a
 * byte, two Int32 values and an Int16, 11 bytes in total. Read must consume fields in the order
 * Write emits them.
 */
using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking.Messaging.Messages
{
    public class NM_PlayerScoreChange : NetworkMessage
    {
        public byte GamerID;
        public int ScoreChange;
        public int MoneyChange;
        public short KillsChange;


        /// <summary>
        /// True if any change is nonzero, ignoring GamerID: a score and money of 0 with a kills
        /// change of 1 gives true.
        /// </summary>
        public bool HasData { get { return !(ScoreChange == 0 && MoneyChange == 0) || KillsChange != 0; } }

        public void Reset()
        {
            // GamerID is kept, so the message can be refilled for the same player.
            ScoreChange = 0;
            MoneyChange = 0;
            KillsChange = 0;
        }

        public NM_PlayerScoreChange()
            : base((ushort)SystemMessageTypes.PlayerScoreChange)
        {

        }

        public override void Read(PacketReader reader)
        {
            GamerID = reader.ReadByte();
            ScoreChange = reader.ReadInt32();
            MoneyChange = reader.ReadInt32();
            KillsChange = reader.ReadInt16();
        }

        public override void Write(PacketWriter writer)
        {
            writer.Write(GamerID);
            writer.Write(ScoreChange);
            writer.Write(MoneyChange);
            writer.Write(KillsChange);
        }

    }
}
