/*
 * Numeric codes that tag network messages by category, grouped into ranges for system and module
 * messages, events, and player, entity and shadow-sync traffic.
 */
namespace PrireBex.Networking.Messaging
{
    public enum SystemMessageTypes
    {
        /// <summary>
        /// The values are explicit, so reordering members never changes a code.
        /// </summary>
        SystemMessage = 1,
        GameModuleMessage = 2,

        SystemEvent = 10,
        GameModuleEvent = 11,

        PlayerInput = 25,
        ShadowSyncRequest = 26,
        CreateEntity = 27,
        ShadowMethodInvoke = 29,
        ShadowMessage = 30,
        UnlockAwards = 31,
        PlayerScoreChange = 32,
        InitialDataRequest = 33,
        PlayerSettings = 34,
        RequestEntityInitialSync = 35,
    }
}
