namespace PrineNex.Common.Util
{
	using System.Text;
	using Microsoft.Win32;
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Globalization;
	using System.Runtime.CompilerServices;
	using System.Resources;

	using PrineNex.Common.Resources;


	public class PrettyTimeSpanConverter : TypeConverter
    {
		
		// ctor:
		public PrettyTimeSpanConverter()
		{
		}
	
		// Methods:
		//  *** Method ConvertFrom/ConvertTo: worker & overrides
		//  *** Method CanConvertFrom/CanConvertTo: overrides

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
				return ParsePrettyTimeSpan((string)value, culture);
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
				// if we got a valid object:

				if (value is TimeSpan)
				{
					return PrettyTimeSpan((TimeSpan) value, culture);
				}
			}

            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// Accepts forms such as "2 days 03:00:00". Spaces are removed and the day word becomes the
        /// TimeSpan day separator, giving "2.03:00:00". A trailing separator, as in "2days", is
        /// dropped to leave "2", which parses as days. Without a day word, standard TimeSpan
        /// parsing applies. The plural word is checked first because the singular may be contained
        /// in it.
        /// </summary>
        public static TimeSpan ParsePrettyTimeSpan(string s, CultureInfo info)
        {
            if (info == null)
            {
                info = CultureInfo.CurrentCulture;
            }

            string days = IQResourceManager.StringResources.GetString("days");
			string oneday = IQResourceManager.StringResources.GetString("day");
            string timespan = info.DateTimeFormat.TimeSeparator;

            s = s.Trim();
            s = s.Replace(" ", "");

			if (s.IndexOf(days) == -1) 
			{
				if (s.IndexOf(oneday) == -1) 
				{
					// no day text in string, so return standard timespan
					return TimeSpan.Parse(s);
				}
				else 
				{
					// replace the day text with the day separator
					s = s.Replace(oneday, ".");
				}
			} 
			else 
			{
				// replace the day text with the day separator
				s = s.Replace(days, ".");
			}

			if (s.EndsWith(".")) 
			{
				s = s.Replace(".", "");
			}

			return TimeSpan.Parse(s);
        }

        /// <summary>
        /// Always writes days with the singular word for 0 or 1. The hh:mm:ss part, using
        /// colons as separators, is added only when it is not zero. Milliseconds are never
        /// shown.
        /// </summary>
        public static string PrettyTimeSpan(TimeSpan ts, CultureInfo info)
        {

            if (info == null)
            {
                info = CultureInfo.CurrentCulture;
            }

            StringBuilder s = new StringBuilder();

            int days = ts.Days;
            if (days == 1 || days == 0)
            {
                string sday = IQResourceManager.StringResources.GetString("day");

                s.Append(days);
                s.Append(" ");
                s.Append(sday);
            }
            else
            {
				string sdays = IQResourceManager.StringResources.GetString("days");

                s.Append(days);
                s.Append(" ");
                s.Append(sdays);
            }

            double seconds = ts.Seconds;
            if (ts.Hours != 0 || ts.Minutes != 0 || seconds != 0)
            {
                s.Append(" ");
                string timespan = ":";
                s.AppendFormat("{0:00}", ts.Hours);
                s.Append(timespan);
                s.AppendFormat("{0:00}", ts.Minutes);
                s.Append(timespan);
				s.AppendFormat("{0:00}", seconds);
            }

            return s.ToString();
        }



	}
}
