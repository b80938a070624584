/*
 * Engine-wide enums: resource pools, message box answers and button layouts, and a module event
 * code starting at 10000.
 */
namespace PrireBex
{
    public enum ResourcePool
    {
        /// <summary>
        /// There are only six distinct values, 0 to 5, and each alias below equals one of them.
        /// Aliases therefore compare equal to their target, and a switch cannot list an alias
        /// beside its target.
        /// </summary>
        Menu,
        Level,
        Shared,
        Game,
        Audio,
        Temporary,

        // Pool names the games use, each mapped to the engine pool of the same purpose.
        Global = Shared,
        GLOBAL = Shared,
        Universal = Shared,
        Persistent = Shared,
        Interface = Shared,
        INTERFACE = Shared,
        Fonts = Shared,
        FONTS = Shared,
        CURVES = Shared,
        Engine = Shared,
        NoObject = Shared,
        RabidGophers = Shared,
        RabidGophers2 = Shared,
        ROOT = Menu,
        PLAYER_1 = Menu,
        Textures = Menu,
        Scene = Level,
        Collision = Level,
        GameContent = Game,
        SOUND_EFFECTS = Audio,
        // Unloaded after every round (RabidGophersModule.ClearGameResources).
        GameInstance = Temporary,
        InternalSave = Temporary,
        LOCAL = Temporary
    }

    public enum MessageBoxResponse
    {
        None,
        Cancel,
        Ok,
        No,
        Yes
    }

    public enum MessageBoxButtonLayout
    {
        /// <summary>
        /// Numbering starts at 1, so a default layout value of 0 matches no member.
        /// </summary>
        YesNo=1,
        OKCancel=2,
        OK=3,
    }

    public enum GameModuleEvent
    {
        ConnectionAccepted=10000,
    }

}
