/*
 * One value a mission sets on an entity by reflection: Name is the member's name, and IsProperty
 * or IsField says which kind of member it is. LocalOnly values are not applied again when a
 * networked entity is created from its editor GUID.
 */
namespace PrireBex.Game.Level
{
    public class MissionEntityProperty
    {
        public string Name;
        public object Value;
        public bool IsProperty;
        public bool IsField;
        public bool LocalOnly;
    }
}
