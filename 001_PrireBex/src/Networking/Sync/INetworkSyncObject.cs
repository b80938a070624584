/*
 * Contract for objects whose state is written to and read from XNA network packets, with flags
 * saying whether syncing is needed.
 */
using Microsoft.Xna.Framework.Net;

namespace PrireBex.Networking.Sync
{
    public interface INetworkSyncObject
    {
        bool RequiresNetworkSync { get; }

        bool IsSyncImportant { get; }

        void ReadNetworkMessage(PacketReader reader);

        void WriteNetworkSync(PacketWriter writer);

        void ReadNetworkSync(PacketReader reader);
    }
}
