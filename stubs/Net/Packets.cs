/*
 * Stands in for XNA 3.1's PacketWriter and PacketReader: a BinaryWriter and a BinaryReader over a
 * memory buffer, with the packet's Length and a settable Position.
 */
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        /// <summary>
        /// The bytes written so far; the writer is emptied, as sending a packet does.
        /// </summary>
        internal byte[] TakeData()
        {
            var stream = (MemoryStream)BaseStream;
            var data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        /// <summary>
        /// Replaces the content with a received packet, positioned at its start.
        /// </summary>
        internal void Fill(byte[] data)
        {
            BaseStream.SetLength(0);
            BaseStream.Write(data, 0, data.Length);
            BaseStream.Position = 0;
        }
    }
}
