// Stand-in for the ILOG framework's PropertyDescriptorUtil (no served package provides it): writes
// the items of a collection property as HTML tags, one per item with its changed properties as
// attributes, and reads such text back into objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;

namespace ILOG.Views.Internal
{
    /// <summary>
    /// Writes and reads the items of collection properties as HTML text.
    /// </summary>
    public static class PropertyDescriptorUtil
    {
        private static readonly Regex TagPattern =
            new Regex("<([^\\s/>]+)((?:\\s+[^\\s=/>]+=\"[^\"]*\")*)\\s*/?>", RegexOptions.Compiled);
        private static readonly Regex AttributePattern =
            new Regex("([^\\s=]+)=\"([^\"]*)\"", RegexOptions.Compiled);

        /// <summary>
        /// Writes the items of the collection property <paramref name="propertyName"/> of
        /// <paramref name="component"/>, as the inner content of the component's tag. The tag prefix
        /// of each item type is asked of the page's reference manager when the component is sited;
        /// otherwise an item's tag is the full name of its type.
        /// </summary>
        public static void WriteCollection(HtmlTextWriter output, object component, string propertyName)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(component)[propertyName];
            ICollection items = property.GetValue(component) as ICollection;
            if (items == null)
                return;
            IWebFormReferenceManager references = null;
            IComponent sited = component as IComponent;
            if (sited != null && sited.Site != null)
                references = sited.Site.GetService(typeof(IWebFormReferenceManager)) as IWebFormReferenceManager;
            foreach (object item in items)
            {
                string prefix = references != null ? references.GetTagPrefix(item.GetType()) : null;
                string tag = string.IsNullOrEmpty(prefix) ? item.GetType().FullName : prefix + ":" + item.GetType().Name;
                WriteItem(output, item, tag);
                output.WriteLine();
            }
        }

        /// <summary>
        /// Writes one item as a self-closed tag whose attributes are the item's properties that
        /// differ from their defaults and convert to and from text.
        /// </summary>
        internal static void WriteItem(HtmlTextWriter output, object item, string tag)
        {
            output.WriteBeginTag(tag);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
            {
                if (!IsWritten(property, item))
                    continue;
                string text = property.Converter.ConvertToString(null, CultureInfo.InvariantCulture, property.GetValue(item));
                output.WriteAttribute(property.Name, text, true);
            }
            output.Write(HtmlTextWriter.SelfClosingTagEnd);
        }

        private static bool IsWritten(PropertyDescriptor property, object item)
        {
            if (property.IsReadOnly || !property.IsBrowsable)
                return false;
            if (property.SerializationVisibility == DesignerSerializationVisibility.Hidden)
                return false;
            TypeConverter converter = property.Converter;
            if (!converter.CanConvertTo(typeof(string)) || !converter.CanConvertFrom(typeof(string)))
                return false;
            return property.ShouldSerializeValue(item);
        }

        /// <summary>
        /// Reads the tags of <paramref name="text"/> back into new items; each tag names the item type,
        /// by its full name or by prefix and name, which must be <paramref name="itemType"/> or derive from it.
        /// </summary>
        internal static List<object> ReadItems(string text, Type itemType)
        {
            List<object> items = new List<object>();
            foreach (Match tag in TagPattern.Matches(text))
            {
                Type type = FindType(tag.Groups[1].Value, itemType);
                object item = Activator.CreateInstance(type);
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
                foreach (Match attribute in AttributePattern.Matches(tag.Groups[2].Value))
                {
                    PropertyDescriptor property = properties[attribute.Groups[1].Value];
                    if (property == null)
                        throw new FormatException("'" + type.FullName + "' has no property '" + attribute.Groups[1].Value + "'.");
                    string value = HttpUtility.HtmlDecode(attribute.Groups[2].Value);
                    property.SetValue(item, property.Converter.ConvertFromString(null, CultureInfo.InvariantCulture, value));
                }
                items.Add(item);
            }
            return items;
        }

        private static Type FindType(string tagName, Type itemType)
        {
            int colon = tagName.IndexOf(':');
            string name = colon >= 0 ? tagName.Substring(colon + 1) : tagName;
            bool fullName = colon < 0 && name.IndexOf('.') >= 0;
            Type known = itemType.Assembly.GetType(fullName ? name : itemType.Namespace + "." + name);
            if (known != null && itemType.IsAssignableFrom(known))
                return known;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || !itemType.IsAssignableFrom(type))
                        continue;
                    if (fullName ? type.FullName == name : type.Name == name)
                        return type;
                }
            }
            throw new FormatException("No type '" + tagName + "' of " + itemType.FullName + " is loaded.");
        }
    }
}
