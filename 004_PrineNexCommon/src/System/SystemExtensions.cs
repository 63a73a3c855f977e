/*
 * Extension helpers for types, dates, time spans, format strings, strings and URIs. Most of the
 * date helpers work through Truncate, which rebuilds a DateTime or TimeSpan with selected
 * components reset. The UTC add and subtract helpers convert to universal time and truncate to
 * whole minutes before doing the arithmetic. The remaining methods are independent utilities.
 */
using System;
using System.Linq;

using Microsoft.CSharp.RuntimeBinder;

namespace System {
	public static class SystemExtensions {
        #region type extensions
        public static bool IsNullable(this Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
        #endregion
		#region DateTime Extensions

		public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek) {
			// Adding 7 before the modulo keeps the result between 0 and 6. With a Wednesday and a
			// Monday start, diff is (7+2)%7 = 2. With a Sunday and a Monday start, diff is (7-1)%7
			// = 6, which goes back to the previous Monday.
			var diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;

            return dt.Date.AddDays(-diff);
		}

		public static DateTime StartOfMonth(this DateTime dt) {
			return new DateTime(dt.Year, dt.Month, 1);
		}

		public static DateTime StartOfYear(this DateTime dt) {
			return new DateTime(dt.Year, 1, 1);
		}

        public static String ToShortDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToShortDateString() + " " + dateTime.ToShortTimeString();
        }

        /// <summary>
        /// Millisecond has the value 0, and HasFlag of a zero flag is true for any value. Truncate
        /// therefore always clears milliseconds.
        /// </summary>
        [Flags]
        public enum TruncateSettings
        {
            Millisecond = 0,
            Second = 1,
            Minute = 2,
            Hour = 4,
            Day = 8,
            Month = 16,
            Year = 32
        }
        /// <summary>
        /// Cuts off the seconds and milliseconds, leaving 00.0
        /// </summary>
        public static DateTime Truncate(this DateTime dateTime)
        {
            // Second also clears milliseconds because of the zero-valued Millisecond flag. So
            // 10:15:42.500 becomes 10:15:00.000.
            return Truncate(dateTime, TruncateSettings.Second);
        }

        public static DateTime Truncate(this DateTime dateTime, TruncateSettings settings)
        {
            int year = dateTime.Year;
            int month = dateTime.Month;
            int day = dateTime.Day;

            int hours = dateTime.Hour;
            int minutes = dateTime.Minute;
            int seconds = dateTime.Second;
            int milliseconds = dateTime.Millisecond;

            if (settings.HasFlag(TruncateSettings.Millisecond))
            {
                milliseconds = 0;
            }
            if (settings.HasFlag(TruncateSettings.Second))
            {
                seconds = 0;
            }
            if (settings.HasFlag(TruncateSettings.Minute))
            {
                minutes = 0;
            }
            if (settings.HasFlag(TruncateSettings.Hour))
            {
                hours = 0;
            }
            if (settings.HasFlag(TruncateSettings.Day))
            {
                day = 1;
            }
            if (settings.HasFlag(TruncateSettings.Month))
            {
                month = 1;
            }
            if (settings.HasFlag(TruncateSettings.Year))
            {
                // The Year flag sets the year to 1, not to the start of the current year.
                year = 1;
            }
            // This constructor takes no Kind, so the result's Kind is Unspecified.
            return new DateTime(year, month, day, hours, minutes, seconds, milliseconds);
        }

        public static TimeSpan Truncate(this TimeSpan duration)
        {
            return Truncate(duration, TruncateSettings.Second);
        }

        public static TimeSpan Truncate(this TimeSpan duration, TruncateSettings settings)
        {
            int days = duration.Days;

            int hours = duration.Hours;
            int minutes = duration.Minutes;
            int seconds = duration.Seconds;
            int milliseconds = duration.Milliseconds;

            if (settings.HasFlag(TruncateSettings.Millisecond))
            {
                milliseconds = 0;
            }
            if (settings.HasFlag(TruncateSettings.Second))
            {
                seconds = 0;
            }
            if (settings.HasFlag(TruncateSettings.Minute))
            {
                minutes = 0;
            }
            if (settings.HasFlag(TruncateSettings.Hour))
            {
                hours = 0;
            }
            if (settings.HasFlag(TruncateSettings.Day))
            {
                // Days is the only component above hours, so there is no month or year handling
                // here.
                days = 0;
            }
            
            return new TimeSpan(days, hours, minutes, seconds, milliseconds);
        }

		public static DateTime ChangeTime(this DateTime dateTime, int hours, int minutes, int seconds, int milliseconds)
		{
			// Unlike Truncate, this keeps the original Kind.
			return new DateTime(
				dateTime.Year,
				dateTime.Month,
				dateTime.Day,
				hours,
				minutes,
				seconds,
				milliseconds,
				dateTime.Kind);
		}

        /// <summary>
        /// Subtract dates while ignoring daylight saving offset
        /// </summary>
        public static TimeSpan SubtractUTCDateTime(this DateTime dateTime, DateTime subtract)
        {
           // Both sides are converted to UTC before truncating, so a daylight-saving shift between
           // the two dates does not affect the difference. Seconds and milliseconds are dropped
           // first.
           return dateTime.ToUniversalTime().Truncate() - subtract.ToUniversalTime().Truncate();
        }

        /// <summary>
        /// Subtract dates while ignoring daylight saving offset
        /// </summary>
        public static DateTime SubtractUTCTimeSpan(this DateTime dateTime, TimeSpan subtract)
        {
            // Truncate leaves an Unspecified Kind, which ToLocalTime treats as UTC when it
            // converts back.
            return (dateTime.ToUniversalTime().Truncate() - subtract.Truncate()).ToLocalTime();
        }

        /// <summary>
        /// Adds a date with timespan while ignoring daylight saving offset
        /// </summary>
        public static DateTime AddUTCTimeSpan(this DateTime dateTime, TimeSpan add)
        {
            return (dateTime.ToUniversalTime().Truncate() + add.Truncate()).ToLocalTime();
        }

        public static int GetWeekofYear(this DateTime dateTime)
        {
            // Weeks start on Monday, and week 1 is the first week that has at least four days in
            // the year.
            return new System.Globalization.GregorianCalendar(System.Globalization.GregorianCalendarTypes.Localized)
                                                     .GetWeekOfYear(dateTime, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

		#endregion

		#region Format extensions
		public static bool TestFormatString(this IFormatProvider formatProvider, string format) {
			// Integer 1 is the sample value for non-date providers. A date provider uses the
			// current time instead.
			object instance = 1;
			if (formatProvider is System.Globalization.DateTimeFormatInfo) {
				// "d" is accepted without trying it.
				if (format == "d")
					return true;
				instance = DateTime.Now;
			}
			var formattable = instance as IFormattable;
			// A format counts as invalid only if ToString throws. Any value that is not
			// IFormattable passes.
			if (formattable != null) {
				try {
					formattable.ToString(format, formatProvider);
				}
				catch {
					return false;
				}
			}
			return true;
		}
        #endregion

		#region String extensions
		public static string ReplaceFirst(this string text, string search, string replace) {
			// If search is not found, text comes back unchanged. For "a.b.a" with "a" replaced by
			// "x", the result is "x.b.a".
			var pos = text.IndexOf(search);
			if (pos < 0) {
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}

		public static string ReplaceLast(this string text, string search, string replace) {
			// This mirrors ReplaceFirst but uses the last match, so "a.b.a" gives "a.b.x".
			var pos = text.LastIndexOf(search);
			if (pos < 0) {
				return text;
			}
			return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
		}
		#endregion

		#region Uri extensions
		public static string GetTopLevelDomain(this Uri uri) {
			if (uri != null && uri.Host != null) {
				// Takes the last dot-separated label in lowercase, so "mail.Host.ORG" gives "org".
				// A host with no dot is returned whole.
				return uri.Host.Split('.').Last().ToLowerInvariant();
			}
			// A null uri gives an empty string rather than throwing.
			return "";
		}
		#endregion
	}
}
