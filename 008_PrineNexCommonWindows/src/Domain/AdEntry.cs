/*
 * Holds one directory object as a map from attribute name to its list of values, filled from a
 * SearchResult or by hand and read back by name or by ADProperty. The ADProperty overloads only
 * turn the property into its name with ToString and delegate to the string overloads. Keys use the
 * dictionary's default comparer, so lookups are case-sensitive: a key stored as "displayname" is
 * not found by ADProperty.DISPLAYNAME, whose name is "displayName".
 */
namespace PrineNex.Common.Windows.Domain
{
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Security.Principal;

    public class AdEntry
    {
        private Dictionary<string, List<object>> entries;
        public static AdEntry FromSearchResult(SearchResult result)
        {
            AdEntry entry = new AdEntry();
            // Every value of every returned property is appended one at a time, so a multi-valued
            // attribute becomes one list holding all its values in result order.
            foreach (var propname in result.Properties.PropertyNames)
            {
                foreach (var propval in result.Properties[propname.ToString()])
                {
                    entry.AddPropertyValue(propname.ToString(), propval);
                }
            }
            return entry;
        }

        public AdEntry()
        {
            this.entries = new Dictionary<string, List<object>>();
        }

        public Dictionary<string, List<object>> GetAllEntries()
        {
            // Returns the live dictionary, so changes made by the caller alter this entry.
            return this.entries;
        }

        public void AddPropertyValue(string prop, object value)
        {
            // Appends to an existing list, whereas AddProperty replaces the whole list for the
            // key.
            if (this.entries.ContainsKey(prop))
            {
                this.entries[prop].Add(value);
            }
            else
            {
                this.entries.Add(prop, new List<object> { value });
            }
        }

        public void AddProperty(string prop, List<object> value)
        {
            if (this.entries.ContainsKey(prop))
            {
                this.entries[prop] = value;
            }
            else
            {
                this.entries.Add(prop, value);
            }
        }

        public void AddProperty(ADProperty prop, List<object> value)
        {
            string propName = prop.ToString();
            this.AddProperty(propName, value);
        }

        public List<object> GetValues(string keyName)
        {
            if (this.entries.ContainsKey(keyName))
            {
                return this.entries[keyName];
            }
            return null;
        }

        public List<object> GetValues(ADProperty prop)
        {
            string propName = prop.ToString();
            return this.GetValues(propName);
        }

        public object GetFirstValue(string keyName)
        {
            if (this.entries.ContainsKey(keyName))
            {
                if (this.entries[keyName].Count > 0)
                {
                    return this.entries[keyName][0];
                }
            }
            return null;
        }

        public object GetFirstValue(ADProperty prop)
        {
            string propName = prop.ToString();
            return this.GetFirstValue(propName);
        }

        public T GetFirstValue<T>(string keyName)
        {
            if (this.entries.ContainsKey(keyName))
            {
                if (this.entries[keyName].Count > 0)
                {
                    // A stored value of another type makes the cast throw InvalidCastException; a
                    // missing key or an empty list gives default(T).
                    return (T)this.entries[keyName][0];
                }
            }
            return default(T);
        }

        public T GetFirstValue<T>(ADProperty prop)
        {
            string propName = prop.ToString();
            return this.GetFirstValue<T>(propName);
        }
    }
}
