/*
 * Serializes a gamer's byte id and a list of integer settings for the network. The wire layout is
 * the id byte, then a count byte, then that many Int32 values, and Read consumes them in exactly
 * the order Write emits them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PrireBex.Game;

namespace PrireBex.Networking.Messaging.Messages
{
    /// <summary>
    /// A network message carrying a player's settings.
    /// </summary>
    public class NM_PlayerSettings : NetworkMessage
    {
        public byte GamerID;
        public int[] Settings;

        public NM_PlayerSettings() : base((ushort)SystemMessageTypes.PlayerSettings) { }

        public override void Read(PacketReader reader)
        {
            GamerID = reader.ReadByte();
            byte count = reader.ReadByte();
            Settings = new int[count];
            for (int i = 0; i < count; i++)
            {
                Settings[i] = reader.ReadInt32();
            }
        }

        public override void Write(PacketWriter writer)
        {
            writer.Write(GamerID);
            // The length is sent as a single byte, so the count it carries runs from 0 to 255.
            // Settings must be assigned before Write is called.
            writer.Write((byte)Settings.Length);
            for (int i = 0; i < Settings.Length; i++)
            {
                writer.Write(Settings[i]);
            }
        }
    }
}
