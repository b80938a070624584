/*
 * Reads one mission entity from compiled content: a ushort type, a 16-byte editor GUID and a
 * nested list of properties. It fills the existing instance when one is given. The fields must be
 * read in the same order they were written.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using PrireBex.Animation;

namespace PrireBex.Game.Level
{
    public class MissionEntityReader : ContentTypeReader<MissionEntity>
    {
        protected override MissionEntity Read(ContentReader input, MissionEntity existingInstance)
        {
            if (existingInstance == null) existingInstance = new MissionEntity();
            existingInstance.Type = input.ReadUInt16();
            existingInstance.EditorGUID = new Guid(input.ReadBytes(16));
            existingInstance.Properties = input.ReadObject<List<MissionEntityProperty>>();

            return existingInstance;
        }
    }
}
