using System;
using System.ComponentModel;
using System.Globalization;

namespace PrineNex.Common.Internal.Drawing {
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	
	/// <summary>
	/// A type converter which converts types into strings
	/// </summary>
	internal abstract class StringTypeConverter : TypeConverter {
		/// <summary>
		/// Checks to see whether or not the given source type can be converted to a string
		/// </summary>
		/// <param name="context">the type descriptor context to use while converting</param>
		/// <param name="sourceType">the type object to convert from - only string objects are supported</param>
		/// <returns>true if a conversion from string is supported, false if not</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			// Only string is accepted as a source; each subclass parses it in ConvertFrom.
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts this class to a string object
		/// </summary>
		/// <param name="context">the type descriptor context</param>
		/// <param name="culture">the culture info to use while converting</param>
		/// <param name="value">the object to convert</param>
		/// <param name="destinationType">the type to convert to - only string objects are supported</param>
		/// <returns>a contents of this class in string form</returns>
		public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType) {
			if (destinationType == typeof(string)) {
				// Writing uses the value's own ToString and ignores the culture passed in. A null
				// value throws here.
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
    }

    /// <summary>
    /// Type converter for the HSLColor type
    /// </summary>
    internal class HSLColorConverter : StringTypeConverter {
		/// <summary>
		/// Converts an HSLColor in string form to an HSLColor
		/// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			// Non-string values go to the base class, which throws for unsupported sources. Parse
			// errors from HSLColor.Parse reach the caller unchanged.
			if (!(value is string)) return base.ConvertFrom(context, culture, value);

			return HSLColor.Parse((string)value);
		}
	}

    /// <summary>
    /// Type converter for the HSBColor type
    /// </summary>
	internal class HSBColorConverter : StringTypeConverter {
		/// <summary>
		/// Converts an HSBColor in string form to an HSBColor
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			if (!(value is string)) return base.ConvertFrom(context, culture, value);

			return HSBColor.Parse((string)value);
		}
	}

    /// <summary>
    /// Type converter for the GenericColor type
    /// </summary>
	internal class GenericColorConverter : StringTypeConverter {
		/// <summary>
		/// Converts a GenericColor in string form to a GenericColor
		/// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			if (!(value is string)) return base.ConvertFrom(context, culture, value);

			return GenericColor.Parse((string)value);
		}
	}
}
