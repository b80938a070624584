/*
 * Network message describing an entity to create. It sends an Int16 gamer ID, two UInt16 IDs and a
 * Boolean, then a presence flag followed by the 16 Guid bytes only when the Guid is not empty.
 * Read mirrors Write field for field, so any change to one must be matched in the other.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking.Messaging.Messages
{
    public class NM_CreateEntity : NetworkMessage
    {
        private short gamerID;
        /// <summary>
        /// Gets or sets the GamerID of the given creator of the entity.
        /// </summary>
        public short GamerID { get { return gamerID; } set { gamerID = value; } }

        private ushort shadowID;
        /// <summary>
        /// Gets or sets the NetworkedEntity-based ID # of the Entity to Create.
        /// </summary>
        public ushort ShadowID { get { return shadowID; } set { shadowID = value; } }

        private ushort entityType;
        /// <summary>
        /// Gets or sets the type of entity to create, as a ushort ID.
        /// </summary>
        public ushort EntityType { get { return entityType; } set { entityType = value; } }

        private bool implement;
        /// <summary>
        /// Gets or sets whether the receiving client should "Implement" the new entity yet.
        /// </summary>
        public bool Implement { get { return implement; } set { implement = value; } }

        private Guid editorGUID;
        /// <summary>
        /// Gets or sets the Guid of the entity to create, or Guid.Empty if it has none.
        /// </summary>
        public Guid EditorGUID {         
            get { return editorGUID; }
            set { editorGUID = value; }
        }

        public NM_CreateEntity() : base((ushort)SystemMessageTypes.CreateEntity) { }

        public override void Read(Microsoft.Xna.Framework.Net.PacketReader reader)
        {
            GamerID = reader.ReadInt16();
            ShadowID = reader.ReadUInt16();
            EntityType = reader.ReadUInt16();
            Implement = reader.ReadBoolean();

            // The flag says whether 16 Guid bytes follow; when it is false the Guid is set back to
            // Guid.Empty.
            if(reader.ReadBoolean())
                EditorGUID = new Guid(reader.ReadBytes(16));
            else EditorGUID = Guid.Empty;
        }

        public override void Write(Microsoft.Xna.Framework.Net.PacketWriter writer)
        {
            // Write holds the lock on the message while writing; Read takes no lock.
            lock (this)
            {
                writer.Write(GamerID);
                writer.Write(ShadowID);
                writer.Write(EntityType);
                writer.Write(Implement);

                // Without a Guid the message is 8 bytes (2+2+2+1 plus the flag); with one it is
                // 24.
                if (EditorGUID != Guid.Empty)
                {
                    writer.Write(true);
                    // ToByteArray writes the same 16-byte layout that the Guid(byte[]) constructor
                    // in Read expects.
                    writer.Write(EditorGUID.ToByteArray());
                }
                else writer.Write(false);
            }
        }

    }
}
