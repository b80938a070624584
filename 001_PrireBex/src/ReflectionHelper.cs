/*
 * Looks up public members of an object's run-time type by name. GetValue tries a property first
 * and falls back to a field, and GetMethods lists the names of all public methods.
 * DreamReflectAttribute marks properties and fields with a RequireClone flag.
 */
using System;
using System.Reflection;

namespace PrireBex {
    /// <summary>
    /// A helper class for using Reflection on run-time types.
    /// Dreamscape uses reflection for taking user input, to dynamically get
    /// objects' fields and properties but requiring no external source to link to 
    /// object's members.
    /// </summary>
    /// <remarks>
    /// Reflection usage can be intensive, because it needs to access the object at run-time
    /// which may require JIT calls.
    /// </remarks>
    /// <seealso cref="DreamReflectAttribute"/>
    public static class ReflectionHelper {
        /// <summary>
        /// Gets the run-time value of a particular object's field or property
        /// </summary>
        /// <param name="obj">The object to access</param>
        /// <param name="propertyField">The name of the member to lookup on the object</param>
        /// <returns>The value of the member, or a null if none exist</returns>
        public static object GetValue(object obj, string propertyField) {
            Type t = obj.GetType();
            // Both lookups are case-sensitive and see only public members, and a null obj throws
            // at GetType. Null comes back both when no member matches and when the member's value
            // is null, so callers cannot tell the two apart.
            PropertyInfo prop = t.GetProperty(propertyField);

            if(prop==null) {
                FieldInfo field = t.GetField(propertyField);
                if(field==null) return null;
                else return field.GetValue(obj);
            }
            else return prop.GetValue(obj, null);
        }

        /// <summary>
        /// Gets a list of methods for a particular object
        /// </summary>
        /// <param name="obj">The object to access</param>
        /// <returns>A string array of the methods</returns>
        public static string[] GetMethods(object obj) {
            Type t = obj.GetType();
            // The array includes inherited public methods and property accessors with get_ and
            // set_ names. An overloaded method appears once per overload.
            MethodInfo[] methods = t.GetMethods();

            string[] strings = new string[methods.Length];
            for(int i = 0; i<strings.Length; i++) {
                strings[i]=methods[i].Name;
            }

            return strings;
        }
    }

    /// <summary>
    /// Can be placed only on properties and fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DreamReflectAttribute : Attribute {
        /// <summary>
        /// Determines if the access to the tagged property or field requires
        /// a clone when being accessed to prevent accidental or unneeded changes.
        /// </summary>
        public bool RequireClone = false;
    }
}
