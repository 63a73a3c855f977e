/*
 * Maps directory entries onto objects of type T by pairing properties of T with ADProperty
 * attributes. Callers register pairs with AddMapping. MapEntry then creates a new T and, for each
 * attribute in an AdEntry that has a registered pair, writes the attribute's first value into the
 * property. Lookups are linear scans over the mapping dictionary, in both directions.
 */
using System.Linq;
using System.Reflection;

namespace PrineNex.Common.Windows.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Security.Principal;
    using PrineNex.Common.Reflection;

    public class AdObjectMapping<T> where T : class, new()
    {
        Dictionary<PropertyInfo, ADProperty> mapping { get; set; }

        public AdObjectMapping()
        {
            mapping = new Dictionary<PropertyInfo, ADProperty>();
        }

        public void AddMapping(Expression<Func<T, object>> propertyExpr, ADProperty adProp)
        {
            PropertyInfo pi = ObjectInfo.GetPropertyInfo(propertyExpr);
            // Dictionary.Add throws ArgumentException if the same property is mapped twice.
            mapping.Add(pi, adProp);
        }

        public PropertyInfo GetPropertyInfo(ADProperty adProp)
        {
            foreach (var entry in mapping)
            {
                // ADProperty does not override equality, so this compares references and only
                // matches the instance that was passed to AddMapping.
                if (entry.Value == adProp)
                    return entry.Key;
            }

            return null;
        }

        public PropertyInfo GetPropertyInfo(string propName)
        {
            foreach (var entry in mapping)
            {
                // Matches the AD attribute name ignoring case, so the key "givenname" finds a
                // property mapped to ADProperty.FIRSTNAME ("givenName").
                if (entry.Value.ToString().ToLower() == propName.ToLower())
                    return entry.Key;
            }

            return null;
        }

        public ADProperty[] GetAllAdProperties()
        {
           return mapping.Values.ToArray();
        }

        public ADProperty GetAdProperty(PropertyInfo propInfo)
        {
            if (mapping.ContainsKey(propInfo))
            {
                return mapping[propInfo];
            }

            return null;
        }

        public ADProperty GetAdProperty(Expression<Func<T, object>> propertyExpr)
        {
            PropertyInfo propInfo = ObjectInfo.GetPropertyInfo(propertyExpr);
            if (propInfo == null)
                return null;

            return GetAdProperty(propInfo);
        }

        public ADProperty GetAdProperty(string propName)
        {
            foreach (var entry in mapping)
            {
                // Matches the CLR property name of T exactly, including case, not the attribute
                // name.
                if (entry.Key.Name == propName)
                    return entry.Value;
            }

            return null;
        }

        public T MapEntry(AdEntry entry)
        {
            T mappedEntry = new T();

            foreach (var kvp in entry.GetAllEntries())
            {
                // Get every single property available
                PropertyInfo pi = GetPropertyInfo(kvp.Key);
                // Attributes without a registered property are skipped.
                if (pi == null)
                    continue;
                ADProperty prop = GetAdProperty(pi);
                object val = null;

                // Only the first value is used; a null or empty list leaves val null, which
                // SetValue then writes into the property.
                if (kvp.Value != null && kvp.Value.Count > 0)
                {
                    val = kvp.Value[0];
                }
                // GUIDs arrive as byte arrays and become either a Guid or its string form,
                // depending on the target property's type.
                if (prop == ADProperty.GUID && (pi.PropertyType == typeof (Guid)))
                {
                    val = new Guid((byte[]) val);
                }
                if (prop == ADProperty.GUID && (pi.PropertyType == typeof(string)))
                {
                    val = (new Guid((byte[])val)).ToString();
                }
                if (prop == ADProperty.SID)
                {
                    // The binary SID is read from offset 0 and stored in its string form, such as
                    // "S-1-5-...".
                    SecurityIdentifier sid = new SecurityIdentifier((byte[]) val, 0);
                    if (sid != null)
                    {
                        val = sid.ToString();
                    }
                }

                pi.SetValue(mappedEntry, val);
            }


            return mappedEntry;
        }

    }
}
