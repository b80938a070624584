/*
 * Keeps a player's devices in four lists, one per face button, and routes button input and
 * per-frame updates to the selected device of each list. A device is created through the parent
 * module's DeviceFactory the first time AddDevice, GiveResources or SetResources names its type.
 * It is then filed under the list that its Usage picks. BindPlayer hands the player to devices
 * already held and records it, so devices created later get the same player.
 */
namespace PrireBex.Game.Objects.Devices
{
    public class DeviceInventory
    {
        public GameModule ParentModule { get; private set; }

        /// <summary>
        /// Indexed by (byte)DeviceUsageType; only four slots exist, so a usage whose byte value
        /// falls outside 0–3 throws on access.
        /// </summary>
        protected DeviceList[] DeviceLibrary;

        public Player ControllingPlayer { get; private set; }

        public void BindPlayer(Player p)
        {
            for (int i = 0; i < DeviceLibrary.Length; i++)
            {
                var curList = DeviceLibrary[i];
                for (int k = 0; k < curList.Devices.Count; k++)
                {
                    curList.Devices[k].BindPlayer(p);
                }
            }
            this.ControllingPlayer = p;
        }

        public DeviceList GetDeviceList(DeviceUsageType usage)
        {
            return DeviceLibrary[(byte)usage];
        }

        public DeviceInventory(GameModule gm)
        {
            this.ParentModule = gm;
            InitializeLibrary();
        }

        private void InitializeLibrary()
        {
            this.DeviceLibrary = new DeviceList[4];

            this.DeviceLibrary[(byte)DeviceUsageType.ButtonA] =
                new DeviceList(DeviceList.DeviceListMode.PrimaryListSort);
            this.DeviceLibrary[(byte)DeviceUsageType.ButtonB] =
                new DeviceList(DeviceList.DeviceListMode.UsagePrioritySort);
            this.DeviceLibrary[(byte)DeviceUsageType.ButtonX] =
                new DeviceList(DeviceList.DeviceListMode.UsagePrioritySort);
            this.DeviceLibrary[(byte)DeviceUsageType.ButtonY] =
                new DeviceList(DeviceList.DeviceListMode.UsagePrioritySort);
        }

        #region Core Device Inventory Functions
        /// <summary>
        /// Returns the existing device when any list holds one, so repeated calls for a type give
        /// back the same device; only a new device is bound, filed and announced through
        /// OnDeviceCreated.
        /// </summary>
        public virtual Device AddDevice(ushort type)
        {
            var device = this.Search(type);
            if (device == null)
            {
                device = ParentModule.DeviceFactory.CreateDevice(type);
                // ControllingPlayer is null until BindPlayer has run, so a device created before
                // that is bound to null.
                device.BindPlayer(this.ControllingPlayer);
                DeviceLibrary[(byte)device.Usage].AddDevice(device);
                OnDeviceCreated(device);
            }
            return device;
        }

        /// <summary>
        /// Goes through AddDevice, so giving resources for a type the inventory lacks adds that
        /// device first.
        /// </summary>
        public virtual void GiveResources(ushort deviceType, float resources)
        {
            var device = AddDevice(deviceType);
            device.GiveResources(resources);
        }

        public virtual void SetResources(ushort deviceType, float resources)
        {
            var device = AddDevice(deviceType);
            device.SetResources(resources);
        }

        public virtual void OnDeviceCreated(Device d) { }

        public Device Search(ushort type)
        {
            // Lists are searched in index order and the first match wins; null means no list holds
            // the type.
            Device device = null;
            for (int i = 0; i < DeviceLibrary.Length; i++)
            {
                device = DeviceLibrary[i].FindDevice(type);
                if (device != null)
                    break;
            }
            return device;
        }

        public virtual void HandleInput(PlayerInput input, float elapsed)
        {
            // Tests IsPressed rather than IsNewlyPressed, so a held button calls Use on every
            // input pass; each button is checked on its own, so several devices can be used in one
            // pass.
            if (input.ButtonA.IsPressed && DeviceLibrary[(byte)DeviceUsageType.ButtonA].SelectedDevice != null)
                DeviceLibrary[(byte)DeviceUsageType.ButtonA].SelectedDevice.Use(elapsed, input);

            if (input.ButtonB.IsPressed && DeviceLibrary[(byte)DeviceUsageType.ButtonB].SelectedDevice != null)
                DeviceLibrary[(byte)DeviceUsageType.ButtonB].SelectedDevice.Use(elapsed, input);

            if (input.ButtonX.IsPressed && DeviceLibrary[(byte)DeviceUsageType.ButtonX].SelectedDevice != null)
                DeviceLibrary[(byte)DeviceUsageType.ButtonX].SelectedDevice.Use(elapsed, input);

            if (input.ButtonY.IsPressed && DeviceLibrary[(byte)DeviceUsageType.ButtonY].SelectedDevice != null)
                DeviceLibrary[(byte)DeviceUsageType.ButtonY].SelectedDevice.Use(elapsed, input);
        }

        public void Update(float elapsed)
        {
            // Only the selected device of each list is updated; the others get no Update call.
            for (int i = 0; i < DeviceLibrary.Length; i++)
            {
                var device = DeviceLibrary[i].SelectedDevice;
                if (device != null)
                    device.Update(elapsed);
            }
        }
        #endregion
    }
}
