/*
 * Names the four face buttons that a controller device can be used through.
 */
namespace PrireBex.Game.Objects.Devices
{
    public enum DeviceUsageType
    {
        ButtonA,
        ButtonB,
        ButtonX,
        ButtonY
    }
}
