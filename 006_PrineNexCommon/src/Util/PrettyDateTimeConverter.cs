/*
 * Extends DateTimeConverter so that DateTime.MinValue and DateTime.MaxValue appear as the
 * localized notADate text, and that text, ignoring surrounding spaces, parses back to MinValue.
 * All other values use the base converter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Resources;

using PrineNex.Common.Resources;



namespace PrineNex.Common.Util
{
	public class PrettyDateTimeConverter : DateTimeConverter
	{
		// ctor:

		public PrettyDateTimeConverter()
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// we can convert to strings:
			if (destinationType == typeof(string))
			{
				// if we got a valid object:

				if (value is System.DateTime)
				{
					// The check applies only when converting to string; other target types pass
					// through even for these values.
					if ((DateTime)value == DateTime.MinValue || (DateTime)value == DateTime.MaxValue)
					{
                        return IQResourceManager.StringResources.GetString("notADate");
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// we can convert from strings:
			if (value is System.String)
			{
				if (((string)value).Trim() == IQResourceManager.StringResources.GetString("notADate"))
				{
					// MaxValue does not round-trip: both values come back as MinValue.
					return DateTime.MinValue;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
