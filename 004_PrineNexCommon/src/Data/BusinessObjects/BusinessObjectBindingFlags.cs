/*
 * Supplies fixed BindingFlags combinations for reflection over business objects, so field lookups
 * such as those in BusinessObject.ConvertTo and Clone share one set of flags.
 */
using System.Reflection;

namespace PrineNex.Common.Data.BusinessObjects
{
    public static class BusinessObjectBindingFlags
    {
        /// <summary>
        /// Public is left out, so only non-public instance fields match, and GetFields with these
        /// flags does not return private fields declared on base types.
        /// </summary>
        public static BindingFlags InstanceFields
        {
            get { return BindingFlags.Instance | BindingFlags.NonPublic; }
        }

        public static BindingFlags StaticFields
        {
            get { return BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic; }
        }

        public static BindingFlags InstanceProperties
        {
            get { return BindingFlags.Instance | BindingFlags.Public; }
        }

        public static BindingFlags InstanceEvents
        {
            get { return BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic; }
        }

        public static BindingFlags InstanceMethods
        {
            get { return BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic; }
        }

        public static BindingFlags StaticMethods
        {
            get { return BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic; }
        }

    }
}
