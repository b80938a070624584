/*
 * Writers for device shops; each writes the fields in the order its engine reader reads them.
 */
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using PrireBex.Game.Objects.Devices;

namespace PrireBex.ContentPipeline
{
    [ContentTypeWriter]
    public class DeviceShopWriter : EngineWriter<DeviceShop, DeviceShopReader>
    {
        protected override void Write(ContentWriter output, DeviceShop value)
        {
            output.WriteObject(value.SaleItems);
        }
    }

    [ContentTypeWriter]
    public class DeviceShopItemWriter : EngineWriter<DeviceShopItem, DeviceShopItemReader>
    {
        protected override void Write(ContentWriter output, DeviceShopItem value)
        {
            output.Write(value.Name);
            output.Write(value.Description);
            output.Write(value.DeviceID);
            // The reader takes a lookup name when the ID is 0. DeviceLookupName can only be set (it
            // resolves to DeviceID as the XML is read), so an unresolved item stores an empty name.
            if (value.DeviceID == 0)
                output.Write(string.Empty);
            output.Write(value.DeviceIcon);
            output.Write(value.Price);
            output.Write(value.Amount);
            output.Write(value.AllowInTrial);
        }
    }
}
