/*
 * Formats TimeSpan values with a pattern language made of letter runs. Lower-case d, h, m, s and l
 * print days, hours, minutes, seconds and milliseconds; upper-case D, H, M, S and L print the
 * matching unit text; a preceding # drops a run that carries no information. Format expands
 * one-letter names into full patterns and resolves the culture, then HandleSpecialFormats scans
 * the pattern and hands each run and its length to FormatTimeSpanToken. Unit words come from the
 * string resources by the keys in the DAYS to MILLISECONDS tables. Arguments that are not TimeSpan
 * values are formatted through IFormattable.
 */
using System;
using System.Globalization;
using System.Text;

using PrineNex.Common.Resources;

namespace PrineNex.Common.Util
{
	/// <summary>
	/// An IFormatProvider, ICustomFormatter for handling TimeSpan objects
	/// with an extended format.
	/// </summary>
	public class ExtendedTimeSpanFormatInfo : IFormatProvider, ICustomFormatter
	{
       // Singleton instance
        #region Singleton Instance
        
        private static readonly ExtendedTimeSpanFormatInfo Instance = new ExtendedTimeSpanFormatInfo(null);
        
        #endregion Singleton Instance

		// Predefined formats by name
        #region Predefined formats

		private static readonly string TOKENS = "dhmslDHMSL";
        /// <summary>
        /// Index 0 holds the short form, 1 the singular and 2 the plural. FormatTimeSpanToken picks
        /// index count - 2 after raising a run of 3 to 4 for plural values.
        /// </summary>
        private static readonly string[] DAYS = new string[] { "shortDays", "day", "days" };
		private static readonly string[] HOURS = new string[] { "shortHours", "hour", "hours" };
		private static readonly string[] MINUTES = new string[] { "shortMinutes", "minute", "minutes" };
		private static readonly string[] SECONDS = new string[] { "shortSeconds", "second", "seconds" };
		private static readonly string[] MILLISECONDS = new string[] { "shortMilliseconds", "millisecond", "milliseconds" };
		#endregion Predefined formats

		// delegate
		private CultureInfo _delegate;

		// ctor:
		private ExtendedTimeSpanFormatInfo(CultureInfo culture)
		{
			_delegate = culture;
		}

		/// <summary>
		/// Return an instance of ExtendedTimeSpanFormatInfo.
		/// </summary>
		/// <param name="provider">An format provider used to obtaint, possibly indirectly, a
		/// ExtendedTimeSpanFormatInfo instance.</param>
		/// <returns>An ExtendedTimeSpanFormatInfo</returns>
		public static ExtendedTimeSpanFormatInfo GetInstance(IFormatProvider provider)
		{
			if (provider != null)
			{
				// A provider that already supplies an instance gets that instance back, and a
				// CultureInfo gets a fresh wrapper. Anything else, including null, gets the shared
				// instance, whose culture is CurrentCulture at each use.
				object info = provider.GetFormat(typeof(ExtendedTimeSpanFormatInfo));
				if (info != null)
				{
                    return (ExtendedTimeSpanFormatInfo)info;
				}
                else if (provider is CultureInfo)
                {
                    return new ExtendedTimeSpanFormatInfo(provider as CultureInfo);
                }
			}
			return Instance;
		}

		/// <summary>
		/// Returns an object that implements the requested service.
		/// </summary>
		/// <param name="formatType">The type of format object to return.</param>
		/// <returns>An object that implements ICustomFormatter, ExtendedTimeSpanFormatInfo or
		/// delegate's IFormatProvider.GetFormat.
		/// </returns>
		public virtual object GetFormat(Type formatType)
		{
			// we support our format interface, our type and delegate
			if (formatType == typeof(ICustomFormatter) || formatType == typeof(ExtendedTimeSpanFormatInfo))
			{
				return this;
			}
            else if (formatType == typeof(CultureInfo))
            {
                return CultureInfo;
            }

			// Other format services, such as NumberFormatInfo, are answered by the wrapped
			// culture.
			return this.CultureInfo.GetFormat(formatType);
		}

        // Private Properties
        #region Private Properties

        private CultureInfo CultureInfo
		{
			get 
			{
				if (_delegate != null)
				{
					return _delegate;
				}
				return CultureInfo.CurrentCulture;
			}
		}

        #endregion Private Properties

		/// <summary>
		/// Expands an predefined singlke character format to a full featured
		/// format expression.
		/// </summary>
		/// <param name="format">Format expression as a single character.</param>
		/// <param name="formatProvider">Not used.</param>
		/// <returns>A full featured format expression.</returns>
		private static string ExpandPredefinedFormat(char format, ExtendedTimeSpanFormatInfo formatProvider)
		{
			switch (format)
			{
				case 'd':       // short date
					return "d DD"; 
				case 'D':       // long date
					return "d DDD";
				case 't':       // short time
					return "hh:mm";
				case 'T':       // long time
					return "hh:mm:ss";
				case 'm':       // days, hours, minutes and seconds
					return "d DDD hhHHmmMMssSS";
				case 'f':       // fixed format 
					return "dd:hh:mm:ss";
				case 'F':       // full days and time
					return "d DDD hh HHH mm MMM ss SSS";
				case 'g':
					return "#d#D#DD#D#h#HH#m#MM";
				case 'G':
					return "#d#D#DDD#D#h#HH#m#MM#s";
				// Any other letter is returned unchanged as a one-letter pattern; for example, h
				// alone prints just the hours.
				default:
					return format.ToString();
			}
		}

		private static string FormatTimeSpanToken(CultureInfo culture, TimeSpan duration, char token,
			int count, bool removeNonSignificant)
		{
			// Run length sets zero padding: 2 gives 00, 3 gives 000 and 4 gives 0000, while a
			// single letter uses default formatting. Runs longer than 4 get no padding but are
			// still capped to 3 for the unit lookups.
			string pad = "";
			switch (count)
			{
				case 2:
					pad = "00";
					break;
				case 3:
					pad = "000";
					break;
				case 4:
					pad = "0000";
					break;
			}
			if (count > 3) count = 3;

			switch (token)
			{
				case 'd': // days
					if (!removeNonSignificant || duration.Days != 0)
					{
						return duration.Days.ToString(pad);
					}
					break;
				case 'h': // hours
					// With #, hours still print as zero when days are present and some smaller
					// unit is non-zero. For example, 1 day 0 h 5 m prints 0 hours, so the gap is
					// kept.
					if (!removeNonSignificant || duration.Hours != 0 || ((duration.Days != 0) &&
						(duration.Minutes != 0 || duration.Seconds != 0 || duration.Milliseconds != 0)))
					{
						return duration.Hours.ToString(pad);
					}
					break;
				case 'm': // minutes
					// The same rule applies one level down: a zero minute is kept between a
					// non-zero day or hour and non-zero seconds or milliseconds.
					if (!removeNonSignificant || duration.Minutes != 0 || 
						((duration.Days != 0 || duration.Hours != 0) &&
						 (duration.Seconds != 0 || duration.Milliseconds != 0)))
					{
						return duration.Minutes.ToString(pad);
					}
					break;
				case 's':
					if (!removeNonSignificant || duration.Seconds != 0 ||
						(duration.Milliseconds != 0 && (duration.Days != 0 || duration.Hours != 0
						|| duration.Minutes != 0)))
					{
						return duration.Seconds.ToString(pad);
					}
					break;

				case 'l': // milliseconds
					if (!removeNonSignificant || duration.Milliseconds != 0)
					{
						return duration.Milliseconds.ToString(pad);
					}
					break;

				case 'D': // day unit
					{
						if (removeNonSignificant && duration.Days == 0)
						{
							return null;
						}
						// A run of 3 becomes 4 when the value exceeds 1, so DDD with 2 days uses
						// DAYS[2]. A run of 2 uses the short text, and a single D yields a space.
						if (duration.Days > 1 && count == 3)
						{
							count++;
						}
                        if (count == 1) return " ";
						return IQResourceManager.StringResources.GetString(DAYS[count - 2]);
					}
				case 'H': // hour unit
					{
						if (removeNonSignificant && duration.Hours == 0)
						{
							// The hour unit is hidden only when its value would also be hidden:
							// when there are no days before it, or nothing non-zero after it.
							if (duration.Days == 0 || (duration.Minutes == 0
								&& duration.Seconds == 0 && duration.Milliseconds == 0))
							{
								return null;
							}
						}
						if (duration.Hours > 1 && count == 3) 
						{
							count++;
						}
						// A single H yields the culture's time separator, so hhHmm gives 02:05 for
						// 2 h 5 m in a culture that uses colons.
						if (count == 1) return culture.DateTimeFormat.TimeSeparator;
						return IQResourceManager.StringResources.GetString(HOURS[count - 2]);			
					}
				case 'M': // minute unit
					{
						if (removeNonSignificant && duration.Minutes == 0)
						{
							if (duration.Days == 0 && duration.Hours == 0 || 
								(duration.Seconds == 0 && duration.Milliseconds == 0))
							{
								return null;
							}
						}
						if (duration.Minutes > 1 && count == 3) 
						{
							count++;
						}
						if (count == 1) return culture.DateTimeFormat.TimeSeparator;
						return IQResourceManager.StringResources.GetString(MINUTES[count - 2]);			
					}
				case 'S': // second unit
					{
						if (removeNonSignificant && duration.Seconds == 0)
						{
							if (duration.Milliseconds == 0 || (duration.Days == 0
								&& duration.Hours == 0 && duration.Minutes == 0))
							{
								return null;
							}
						}
						if (duration.Seconds > 1 && count == 3) 
						{
							count++;
						}
						if (count == 1) return culture.DateTimeFormat.TimeSeparator;
						return IQResourceManager.StringResources.GetString(SECONDS[count - 2]);			
					}
				case 'L': // millisecond unit
					{
						if (removeNonSignificant && duration.Milliseconds == 0)
						{
                            return null;
						}
						if (duration.Milliseconds > 1 && count == 3)
						{
							count ++;
						}
						if (count == 1) return "";
						return IQResourceManager.StringResources.GetString(MILLISECONDS[count - 2]);
					}
				default:
					return null;
			}
			return null;
		}

		private string HandleSpecialFormats(string format, TimeSpan duration, CultureInfo culture)
		{
			int index = 0;
			StringBuilder result = new StringBuilder(64);
			bool removeNonSignificant = false;
			int tokenLength = 0;
			char currentChar = '\0';
			
			while (index < format.Length)
			{
				char ch = format[index++];
				// A run ends at the first different character; the run is flushed then, before
				// that character is itself examined.
				if (tokenLength != 0)
				{
					if (currentChar == ch)
					{
						tokenLength++;
						continue;
					}
					
					string value = FormatTimeSpanToken(culture, duration, currentChar,
						tokenLength, removeNonSignificant);
					
					if (value != null)
					{
						result.Append(value);
					}

					// The # flag is cleared after every flushed run, so it covers only the run
					// that follows it; this is why g marks each of its runs separately.
					removeNonSignificant = false;
					tokenLength = 0;
				}
				if (TOKENS.IndexOf(ch) != -1)
				{
					currentChar = ch;
					tokenLength = 1;
				}
				else
				{
					if (ch == '#')
					{
						removeNonSignificant = true;
					}
					else
					{
						result.Append(ch);
					}
				}
			}
			
			// take care of leftovers
			if (tokenLength != 0)
			{
				// A run at the very end of the pattern has no following character to trigger its
				// flush.
				string value = FormatTimeSpanToken(culture, duration, currentChar,
					tokenLength, removeNonSignificant);
				if (value != null)
				{
					result.Append(value);
				}
			}

			if (result.Length == 0)
			{
				// Reached when every run was dropped, for example TimeSpan.Zero with g, so 0 is
				// returned instead of empty text.
				return "0";
			}
			return result.ToString();
		}

		public virtual string Format(string format, object arg, IFormatProvider provider)
		{
			// if no TimeSpan argument, let's return whatever we were passed:
			if ((arg is TimeSpan) == false)
			{
				IFormattable formattable = arg as IFormattable;
				if (formattable != null)
				{
					// Arguments that are not TimeSpan values use this instance's culture, not the
					// one from the provider.
					return formattable.ToString(format, this.CultureInfo);
				}
				return string.Format("{0}", arg);
			}

			if (format == null || format.Length == 0)
			{
				// A null or empty format means G, and one-letter formats are then expanded, so the
				// default output uses the G pattern.
				format = "G";
			}
			if (format.Length == 1)
			{
				//  single character format string: use provider sensitive format
				format = ExpandPredefinedFormat(format[0], null);
			}

			// obtain a CultureInfo form the supplied IFormatProvider.
			CultureInfo info = (provider is System.Globalization.CultureInfo ? provider as System.Globalization.CultureInfo
                : (provider != null ? (provider.GetFormat(typeof(CultureInfo)) as System.Globalization.CultureInfo) : null));

			if (info == null)
			{
				info = CultureInfo.CurrentCulture;
			}

			// For example, pattern m (d DDD hhHHmmMMssSS) with 1 day 2 h 5 m gives 1, a space, the
			// day text, then 02, the short hours text, 05, the short minutes text, 00 and the
			// short seconds text.
			return HandleSpecialFormats(format, (TimeSpan) arg, info);
		}

	}
}
