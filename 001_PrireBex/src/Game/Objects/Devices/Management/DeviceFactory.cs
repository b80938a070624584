/*
 * Creates devices from a numeric type by asking each registered plugin in the order it was added.
 * The first non-null result wins, and a type no plugin handles throws. Adding or removing a plugin
 * also has it register or unregister its device types.
 */
using System;
using System.Collections.Generic;

namespace PrireBex.Game.Objects.Devices.Management
{
    public class DeviceFactory
    {
        public List<DeviceFactoryPlugin> Plugins { get; private set; }
        
        public void AddPlugin(DeviceFactoryPlugin plugin)
        {
            Plugins.Add(plugin);
            plugin.RegisterDeviceTypes();
        }

        public void RemovePlugin(DeviceFactoryPlugin plugin)
        {
            Plugins.Remove(plugin);
            plugin.UnRegisterDeviceTypes();
        }

        public GameModule ParentModule { get; private set; }

        public DeviceFactory(GameModule gm)
        {
            Plugins = new List<DeviceFactoryPlugin>();
            ParentModule = gm;
        }

        public Device CreateDevice(ushort device_type)
        {
            Device dev = null;
            for (int i = 0; i < Plugins.Count; i++)
            {
                // A null result passes the request on to the next plugin.
                dev = Plugins[i].CreateDevice(ParentModule, device_type);
                if (dev != null)
                    return dev;
            }

            throw new Exception("Device type not handled by plugins!");
        }

    }
}
