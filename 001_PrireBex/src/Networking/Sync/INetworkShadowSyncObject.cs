/*
 * Adds a 16-bit shadow identifier, assigned through its setter, to the sync contract.
 */
namespace PrireBex.Networking.Sync
{
    public interface INetworkShadowSyncObject : INetworkSyncObject
    {
        ushort NetworkShadowID { get; }

        void SetNetworkShadowID(ushort id);
    }
}
