/*
 * Base of the plugins a DeviceFactory asks for devices: a plugin registers its device type names
 * with DeviceTypeLibrary and creates a device for each type it handles, null for any other.
 */
namespace PrireBex.Game.Objects.Devices.Management
{
    public abstract class DeviceFactoryPlugin
    {
        // Methods
        public abstract Device CreateDevice(GameModule game, ushort t);
        public abstract void RegisterDeviceTypes();
        public abstract void UnRegisterDeviceTypes();


        protected DeviceFactoryPlugin() { }
    }
}
