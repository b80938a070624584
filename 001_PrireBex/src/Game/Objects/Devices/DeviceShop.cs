/*
 * Holds a shop's list of device items for sale and lets the XNA content pipeline build it from
 * compiled game content, where DeviceShopReader reads the whole list as one object.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Game.Objects.Devices
{
    /// <summary>
    /// This class represents a Shop with a series of device items for sale.
    /// </summary>
    public class DeviceShop
    {
        /// <summary>
        /// This field is the list of device shop items available for purchase.
        /// </summary>
        public List<DeviceShopItem> SaleItems = new List<DeviceShopItem>();
    }

    /// <summary>
    /// This class is Microsoft.Xna.Framework custom content type reader.
    /// </summary>
    public class DeviceShopReader : ContentTypeReader<DeviceShop>
    {
        protected override DeviceShop Read(ContentReader input, DeviceShop existingInstance)
        {
            // existingInstance is ignored; a new shop is always returned, with its list taken from
            // the content stream.
            return new DeviceShop()
            {
                SaleItems = input.ReadObject<List<DeviceShopItem>>()
            };
        }
    }
}
