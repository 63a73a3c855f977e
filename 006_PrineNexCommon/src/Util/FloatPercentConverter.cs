/*
 * Converts between float fractions and percent text for property editing. Strings are parsed with
 * ParsePercent, and double or float values are written as whole percentages in the given or
 * current culture; other types are left to TypeConverter.
 */
namespace PrineNex.Common.Util
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Globalization;
	using System.Runtime.CompilerServices;

	public class FloatPercentConverter: TypeConverter
	{

		public FloatPercentConverter()
		{
		}
		
		// Methods:
		//  *** Method ConvertFrom: worker & overrides
		//  *** Method CanConvertFrom: overrides
		//  *** Method CanConvertTo: overrides
		//  *** Method ConvertTo: worker & overrides

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// we can convert from strings:
			if (sourceType == typeof(System.String))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// we can convert to strings:
			if (destinationType == typeof(System.String))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is System.String)
			{
				return ParsePercent((string)value, culture);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			
			// we can convert to strings:
			if (destinationType == typeof(System.String))
			{
				if ((value is double) || (value is float))
				{
					if (culture == null)
					{
						culture = CultureInfo.CurrentCulture;
					}
					// p0 multiplies by 100 and rounds to no decimals using the culture's percent
					// pattern; for example, 0.456 shows as 46 with the percent sign.
					return String.Format(culture,"{0:p0}", value);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public static float ParsePercent(string s, CultureInfo info)
		{
			if (info == null)
			{
				info = CultureInfo.CurrentCulture;
			}

			// Spaces and the culture's percent symbol are stripped before parsing, then the number
			// is divided by 100, so 45 % becomes 0.45. Text that is still not a number makes
			// double.Parse throw.
			s = s.Trim();
			s = s.Replace(" ", "");
			s = s.Replace(info.NumberFormat.PercentSymbol, "");

			return (float)(double.Parse(s, info) / 100d);
		}
	}
}
