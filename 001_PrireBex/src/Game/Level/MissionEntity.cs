/*
 * One entity placed in a mission: the entity type to request from the EntityFactory, the GUID the
 * editor gave it and the property/field values that override the entity's defaults.
 */
using System;
using System.Collections.Generic;

namespace PrireBex.Game.Level
{
    public class MissionEntity
    {
        public ushort Type;
        public Guid EditorGUID;
        public List<MissionEntityProperty> Properties;
    }
}
