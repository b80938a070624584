/*
 * Keeps devices sorted by usage priority, then name, and tracks one selected device by index.
 * Selection steps forward or back and skips devices that aren't selectable. A change ends the old
 * device's use, calls OnSelect on the new one and raises OnDeviceChanged. Each added device gets a
 * callback: when a non-selectable device is used, that use ends and index 0 is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrireBex.Game.Objects.Devices
{
	public class DeviceList
	{
		public enum DeviceListMode
		{
			UsagePrioritySort,
			PrimaryListSort
		}

		public delegate void OnDeviceChangedDelegate(Device newDevice);
		public event OnDeviceChangedDelegate OnDeviceChanged;

		public DeviceListMode Mode { get; private set; }
		public List<Device> Devices { get; private set; }
		public Device SelectedDevice
		{
			get
			{
				return Devices.Count == 0 ? null : Devices[SelectedIndex];
			}
		}
		/// <summary>
		/// Index into Devices, held as a byte, so it spans positions 0 to 255.
		/// </summary>
		private byte SelectedIndex { get; set;}

		public DeviceList(DeviceListMode m)
		{
			Devices = new List<Device>();
			Mode = m;
		}

		public void AddDevice(Device d)
		{
			if (Mode == DeviceListMode.UsagePrioritySort)
			{
				Devices.Add(d);
				Devices.Sort(new Comparison<Device>(UsageSortMethod));
				d.OnUseDevice = OnUseDevice;
			}
			else if (Mode == DeviceListMode.PrimaryListSort)
			{
				// PrimaryListSort remembers the selected device before sorting so the index can
				// follow it; UsagePrioritySort leaves the index where it was.
				Device temp = SelectedDevice;
				Devices.Add(d);
				Devices.Sort(new Comparison<Device>(UsageSortMethod));
				d.OnUseDevice = OnUseDevice;
				
				if (temp == null)
					return;

				for (byte ii = 0; ii < Devices.Count; ii++ )
				{
					if (Devices[ii] == temp)
					{
						SelectedIndex = ii;  //Make sure the same device stays selected.
						break;
					}
				}
			}
		}

		private void OnUseDevice(Device d)
		{
			if (!d.Selectable)
			{
				d.EndUseDevice();
				SelectDevice(0);
			}
		}

		public void Remove(int index)
		{
			Devices.RemoveAt(index);

			if (SelectedIndex >= Devices.Count && Devices.Count > 0)
				SelectedIndex = (byte)(Devices.Count - 1); //Make sure if we remove a device at the end of the list that we are still able to select a device.
		}

		public Device FindDevice(int type)
		{
			for (int ii = 0; ii < Devices.Count; ii++)
			{
				if (Devices[ii].Type == type)
					return Devices[ii];
			}

			return null;
		}

		public bool SelectNextDevice()
		{
			return ChangeSelection(1);
		}

		public bool SelectPreviousDevice()
		{
			return ChangeSelection(-1);
		}

		public void SelectDevice(byte index)
		{
			if (SelectedDevice.InUse)
				SelectedDevice.EndUseDevice();
			SelectedIndex = index;
			SelectedDevice.OnSelect();
			if (OnDeviceChanged != null)
				OnDeviceChanged(SelectedDevice);
		}

		public bool ChangeSelection(short change)
		{
			return ChangeSelection(change, 0);
		}

		public bool ChangeSelection(short change, short collectedChange)
		{
			if (SelectedDevice.IsLocked)
				return false;

			// collectedChange adds up the steps already skipped; moving forward from index 1 past
			// a non-selectable index 2 retries with change 1 and collectedChange 1, aiming at
			// index 3.
			byte newIndex = (byte)DreamMath.WrapIndex(Devices.Count, SelectedIndex + change + collectedChange);

			// Reaching the current index again ends the search with no change and returns false.
			if (newIndex == SelectedIndex)
				return false;

			if (Devices[newIndex].Selectable)
			{
				if (SelectedDevice.InUse)
					SelectedDevice.EndUseDevice();

				SelectedIndex = newIndex;
				SelectedDevice.OnSelect();
	
				if (OnDeviceChanged != null)
					OnDeviceChanged(SelectedDevice);
				

				return true;
			}
			else
				return ChangeSelection(change, (short)(collectedChange + change));
		}

		public int UsageSortMethod(Device d1, Device d2)
		{
			if (d1.UsagePriority == d2.UsagePriority)
				return String.Compare(d1.Name, d2.Name);
			// Lower UsagePriority sorts first, and equal priorities fall back to name order via
			// String.Compare.
			return d1.UsagePriority - d2.UsagePriority;
		}
	}
}
