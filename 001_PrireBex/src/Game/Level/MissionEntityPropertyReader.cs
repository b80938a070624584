/*
 * Reads one mission entity property from compiled content: the member name, the IsProperty,
 * IsField and LocalOnly flags, then the value as a polymorphic object. The fields must be read in
 * the same order they were written.
 */
using Microsoft.Xna.Framework.Content;

namespace PrireBex.Game.Level
{
    public class MissionEntityPropertyReader : ContentTypeReader<MissionEntityProperty>
    {
        protected override MissionEntityProperty Read(ContentReader input, MissionEntityProperty existingInstance)
        {
            if (existingInstance == null) existingInstance = new MissionEntityProperty();
            existingInstance.Name = input.ReadString();
            existingInstance.IsProperty = input.ReadBoolean();
            existingInstance.IsField = input.ReadBoolean();
            existingInstance.LocalOnly = input.ReadBoolean();
            existingInstance.Value = input.ReadObject<object>();

            return existingInstance;
        }
    }
}
