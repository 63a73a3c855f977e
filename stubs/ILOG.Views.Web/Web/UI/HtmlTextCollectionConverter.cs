// Stand-in for the ILOG web framework's HtmlTextCollectionConverter (no served package provides it):
// turns a collection property into HTML text (one tag per item) for the view state, and fills the
// property's collection from such text again.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web.UI;
using ILOG.Views.Internal;

namespace ILOG.Views.Web.UI
{
    /// <summary>
    /// Converts a collection to the HTML text of its items and back. Converting back needs the
    /// context's instance and property: the text refills the collection the property holds.
    /// </summary>
    public class HtmlTextCollectionConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            ICollection items = value as ICollection;
            if (destinationType != typeof(string) || items == null)
                return base.ConvertTo(context, culture, value, destinationType);
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (HtmlTextWriter writer = new HtmlTextWriter(text))
            {
                foreach (object item in items)
                    PropertyDescriptorUtil.WriteItem(writer, item, item.GetType().FullName);
            }
            return text.ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            if (context == null || context.Instance == null || context.PropertyDescriptor == null)
                throw new NotSupportedException("The collection to fill is given by the context's instance and property.");
            IList list = (IList)context.PropertyDescriptor.GetValue(context.Instance);
            PropertyInfo indexer = list.GetType().GetProperty("Item", new Type[] { typeof(int) });
            Type itemType = indexer != null ? indexer.PropertyType : typeof(object);
            list.Clear();
            foreach (object item in PropertyDescriptorUtil.ReadItems(text, itemType))
                list.Add(item);
            return list;
        }
    }
}
