/*
 * Applies incoming sync data to local shadow copies of objects. The packet holds records, and each
 * record is a ushort length that counts itself, a ushort shadow ID, then that shadow's data.
 * Records for unknown IDs, or for objects that cannot sync, are skipped. A malformed length stops
 * reading the rest of the packet.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using PrireBex.Game;
using PrireBex.Game.Entities;
using PrireBex.Networking.Sync;

namespace PrireBex.Networking.Messaging.MessageHandlers
{
    public class MH_ShadowSyncRequest : NetworkMessageHandler
    {
        private GameModule ParentGame;
        /// <summary>
        /// Start of the record being read; dataSize is measured from here and includes its own two
        /// bytes.
        /// </summary>
        int ReadStartPosition = 0;

        public MH_ShadowSyncRequest(GameModule pg) : base((ushort)SystemMessageTypes.ShadowSyncRequest)
        {
            ParentGame = pg;
        }

        public override void HandleIncomingMessage(PacketReader reader)
        {
            while (reader.Length - reader.Position >= sizeof(ushort) * 2) 
            {
                ReadStartPosition = reader.Position;
                ushort dataSize = reader.ReadUInt16();
                int expectedCompletionPosition = ReadStartPosition + dataSize;
                if (dataSize == 0) break;
                // A record needs room for at least its length and its ID. For example, a record
                // starting at 10 with dataSize 12 ends at 22, which leaves 8 bytes for the shadow.
                if (dataSize < sizeof(ushort) * 2 || expectedCompletionPosition > reader.Length)
                {
                    reader.Position = reader.Length;
                    break;
                }
                
                ushort shadowID = reader.ReadUInt16();

                if (!ParentGame.ShadowManager.ActiveShadows.ContainsKey(shadowID))
                {
                    reader.Position = ReadStartPosition + dataSize;
                    continue;
                }

                INetworkShadowSyncObject sso = ParentGame.ShadowManager.ActiveShadows[shadowID];
                if (sso == null)
                {
                    reader.Position = expectedCompletionPosition;
                    continue;
                }
                sso.ReadNetworkSync(reader);

                // Forcing the position to the record end keeps later records aligned even if
                // ReadNetworkSync read too much or too little.
                if (reader.Position != expectedCompletionPosition)
                    reader.Position = expectedCompletionPosition;
            }
        }
    }
}
