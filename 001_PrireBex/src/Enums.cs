namespace PrireBex
{
    public enum ResourcePool
    {
        Menu,
        Level,
        Shared,
        Game,
        Audio,
        Temporary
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
        YesNo=1,
        OKCancel=2,
        OK=3,
    }

    public enum GameModuleEvent
    {
        ConnectionAccepted=10000,
    }

}
