/*
 * Device resource kinds; None is 0, the default value.
 */
namespace PrireBex.Game.Objects.Devices
{
    public enum DeviceResourceType
    {
        None = 0,
        Unit = 1,
        Time = 2
    }
}
