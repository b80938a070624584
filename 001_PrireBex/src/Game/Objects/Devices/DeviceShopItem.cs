using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Game.Objects.Devices
{
	/// <summary>
	/// This class holds the information required to purchase a device from a vendor.
	/// </summary>
	/// <remarks>Struct is read in automatically by content pipeline so no content processs class is required.</remarks>
	public struct DeviceShopItem
	{
		/// <summary>
		/// The name of the device.
		/// </summary>
		public string Name;

		/// <summary>
		/// The description used to promote the device, and explain what it does.
		/// </summary>
		public string Description;

		/// <summary>
		/// The unique instance type ID of the device.
		/// </summary>
		[ContentSerializer(Optional=true)]
		public ushort DeviceID;

		/// <seealso cref="DeviceID"/>
		[ContentSerializer(Optional = true)]
		public string DeviceLookupName
		{
			set
			{
				if (!string.IsNullOrEmpty(value))
					DeviceID = Management.DeviceTypeLibrary.GetType(value);
			}
		}

		/// <summary>
		/// The path to the dve file that represents this device.
		/// </summary>
		public string DeviceIcon;
		
		/// <summary>
		/// The price, in dream credits, of the device.
		/// </summary>
		public ushort Price;

		/// <summary>
		/// The amount this item will charge.  This could be defined as seconds, uses, whatever
		/// depending on what the device it is.
		/// </summary>
		public float Amount;

		/// <summary>
		/// If true, this item is allowed to be purchased in trial mode.
		/// If false, it is not.
		/// </summary>
		[ContentSerializer(Optional=true)]
		public bool AllowInTrial;
	}

	/// <summary>
	/// This class serves to read the binary shop item into an object at runtime.
	/// </summary>
	/// <seealso cref="DeviceShopItem"/>
	public class DeviceShopItemReader : ContentTypeReader<DeviceShopItem>
	{
		protected override DeviceShopItem Read(ContentReader input, DeviceShopItem existingInstance)
		{
			DeviceShopItem p = new DeviceShopItem();
			p.Name = input.ReadString();
			p.Description = input.ReadString();

			p.DeviceID = input.ReadUInt16();
			if (p.DeviceID == 0)
				p.DeviceLookupName = input.ReadString();

			p.DeviceIcon = input.ReadString();
			p.Price = input.ReadUInt16();
			p.Amount = input.ReadSingle();
			p.AllowInTrial = input.ReadBoolean();

			return p;
		}
	}
}
