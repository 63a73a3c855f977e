/*
 * Stores a single name for a navigation member; the constructor accepts null or empty names.
 */
using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    public class NavigationInfoAttribute : System.Attribute
    {
        public NavigationInfoAttribute(string name)
        {
            Name = name;
        }
        public string Name { get; private set; }
    }
}
