using System;
using System.Collections.Generic;
using System.Linq;

namespace PrireBex.Game.Entities.Management
{
    /// <summary>
    /// A set of entity type definitions which are constant through execution and between systems; used for network and level data. 
    /// Do not attempt to remove entity types or types from this library
    /// </summary>
    public static class EntityTypeLibrary
    {
        /// <summary>
        /// Maps string names to the ushort EntityType ids
        /// </summary>
        public static Dictionary<string, ushort> EntityTypeLookup = new Dictionary<string, ushort>();

        /// <summary>
        /// Obtains the list of keys in the EntityTypeLookup
        /// </summary>
        public static string[] GetKeys()
        {
            string[] keys = new string[EntityTypeLookup.Keys.Count];
            int i = 0;
            foreach (string str in EntityTypeLookup.Keys)
            {
                keys[i] = str;
                i++;
            }
            return keys;
        }

        /// <summary>
        /// Creates a lookup value for some entity type; linking a name again to the same type (every
        /// new GameModule adds the default plugin) changes nothing
        /// </summary>
        /// <param name="eName">The name of the type</param>
        /// <param name="eType">The EntityType identifier of the type</param>
        public static void CreateLookup(String eName, ushort eType)
        {
            if (EntityTypeLookup.ContainsKey(eName) && EntityTypeLookup[eName] != eType) throw new Exception("EntityType already linked to this name!");
            EntityTypeLookup[eName] = eType;
        }

        /// <summary>
        /// Removes a lookup value for some entity type
        /// </summary>
        /// <param name="eName">The name of the lookup to destroy</param>
        public static void DestroyLookup(String eName)
        {
            EntityTypeLookup.Remove(eName);
        }

        /// <summary>
        /// Gets the entity type associated with a specified name
        /// </summary>
        /// <param name="eName">The name of the entity type to get</param>
        /// <returns>The EntityType identifier of the type</returns>
        public static ushort GetType(string eName)
        {
            return EntityTypeLookup[eName];
        }
    }
}
