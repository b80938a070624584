/*
 * Keeps one process-wide map from device names to numeric type IDs: CreateLookup fills it, GetType
 * reads it and DestroyLookup removes entries, so a name maps to one ID while several names may
 * share an ID.
 */
using System;
using System.Collections.Generic;

namespace PrireBex.Game.Objects.Devices.Management
{
	/// <summary>
	/// Handles device type conversion; Intended for use with Files only.
	/// </summary>
	public static class DeviceTypeLibrary
	{
		private static Dictionary<string, ushort> DeviceTypeLookup = new Dictionary<string, ushort>();

		/// <summary>
		/// Adds a new look-up entry linking the device name to its type.
		/// </summary>
		public static void CreateLookup(string dName, ushort dType)
		{
			// A duplicate name throws instead of overwriting, so a name must be removed with
			// DestroyLookup before it can be linked again.
			if(DeviceTypeLookup.ContainsKey(dName)) throw new Exception("DeviceType already linked to this name!");
			DeviceTypeLookup.Add(dName, dType);
		}
		/// <summary>
		/// Removes the device name association. Does nothing if it doesn't already exist.
		/// </summary>
		public static void DestroyLookup(string dName)
		{
			DeviceTypeLookup.Remove(dName);
		}
		/// <summary>
		/// Resolves the type that was created for this lookup name.
		/// </summary>
		public static ushort GetType(string dName)
		{
			// A name that was never registered throws KeyNotFoundException from the indexer; it
			// does not return a default ID.
			return DeviceTypeLookup[dName];
		}
	}
}
