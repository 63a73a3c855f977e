using System;
using System.Globalization;
using System.Text;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Util
{
	/// <summary>
	/// An IFormatProvider, ICustomFormatter for handling DateTime objects
	/// with an extended format.
	/// </summary>
	public class ExtendedDateTimeFormatInfo : IFormatProvider, ICustomFormatter
	{
        // Singleton instance
        #region Singleton Instance

        private static readonly ExtendedDateTimeFormatInfo Instance = new ExtendedDateTimeFormatInfo(null);
        
        #endregion Singleton Instance

        // delegate
        private CultureInfo _delegate;

        protected ExtendedDateTimeFormatInfo()
        {
        }

        // ctor:
        internal ExtendedDateTimeFormatInfo(CultureInfo culture)
        {
            _delegate = culture;
        }

        /// <summary>
        /// Return an instance of ExtendedDateTimeFormatInfo.
        /// </summary>
        /// <param name="provider">An format provider used to obtaint, possibly indirectly, a
        /// ExtendedDateTimeFormatInfo instance.</param>
        /// <returns>An ExtendedDateTimeFormatInfo</returns>
        public static ExtendedDateTimeFormatInfo GetInstance(IFormatProvider provider)
        {
            if (provider != null)
            {
                object info = provider.GetFormat(typeof(ExtendedDateTimeFormatInfo));
                if (info != null)
                {
                    return (ExtendedDateTimeFormatInfo)info;
                }
                else if (provider is CultureInfo)
                {
                    return new ExtendedDateTimeFormatInfo(provider as CultureInfo);
                }
            }
            return Instance;
        }

        /// <summary>
        /// Returns an object that implements the requested service.
        /// </summary>
        /// <param name="formatType">The type of format object to return.</param>
        /// <returns>An object that implements ICustomFormatter, ExtendedDateTimeFormatInfo or
        /// our underlying IFormatProvider.GetFormat.
        /// </returns>
        public virtual object GetFormat(Type formatType)
        {
            // we support our format interface, our type and the delegate
            if (formatType == typeof(ICustomFormatter) || formatType == typeof(ExtendedDateTimeFormatInfo))
            {
                return this;
            }
            else if (formatType == typeof(CultureInfo))
            {
                return CultureInfo;
            }
            return CultureInfo.GetFormat(formatType);
        }

        // Privat Properties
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
		/// Handle the special quarter, week, half-year and time marker formats.
		/// </summary>
		/// <param name="text">Formatted date time representation according to provided forat.</param>
		/// <param name="time">Time to be evaluated.</param>
		/// <param name="culture">CultureInfo object for the current culture.</param>
		/// <returns>Either the original text, or the original text altered with the patterns
		/// for quarter, week, half-year and time marker evaluated. </returns>
		private static string HandleSpecialFormats(string text, DateTime time, CultureInfo culture)
		{
			DateTimeFormatInfo info = culture.DateTimeFormat;
			Calendar calendar = culture.DateTimeFormat.Calendar;

			// MinValue and MaxValue are used as "no date" markers and show localized text instead
			// of a formatted date.
			if (time == DateTime.MinValue || time == DateTime.MaxValue)
			{
                return IQResourceManager.StringResources.GetString("notADate");
			}

			bool quarterSpecifiersFound = false;
			bool weekSpecifiersFound = false;
			bool halfYearSpecifiersFound = false;
			bool timeMarkerSpecifiersFound = false;
			int index = 0;
			int count = text.Length;

			while (index < count)
			{
				char ch = text[index++];
				if (ch == 'Y')
				{
					quarterSpecifiersFound = true;
				}
				else if (ch == 'Q')
				{
					halfYearSpecifiersFound = true;
				}
				else if (ch == 'W')
				{
					weekSpecifiersFound = true;
				}
				else if (ch == 'T')
				{
					timeMarkerSpecifiersFound = true;
				}
			}

			if (quarterSpecifiersFound == true)
			{
				// YYY for half-year text, YY for short text
				int n = calendar.GetMonthsInYear(calendar.GetYear(time)) / 2;
				// The integer division already truncates, so Floor has no effect. With 12 months,
				// n = 6, and month 7 gives (7 + 5) / 6 = 2.
				int hy = (int)Math.Floor((double)((calendar.GetMonth(time) + n - 1) / n));

				text = text.Replace("YYY", IQResourceManager.StringResources.GetString("halfYearLongTitle") + " " + hy + " " + time.Year);
                // "YYY" is replaced before "YY", otherwise part of a long pattern would match the
                // short one first.
                text = text.Replace("YY", IQResourceManager.StringResources.GetString("halfYearShortTitle") + hy + " " + time.Year);
			}

			if (halfYearSpecifiersFound == true)
			{
				// QQQ for quarter text, QQ for short text
				int n = calendar.GetMonthsInYear(calendar.GetYear(time)) / 4;
				// With 12 months, n = 3, and month 5 gives (5 + 2) / 3 = 2.
				int q = (int)Math.Floor((double)((calendar.GetMonth(time) + n - 1) / n));

				text = text.Replace("QQQ", IQResourceManager.StringResources.GetString("quarterLongTitle") + " " + q + " " + time.Year);
				text = text.Replace("QQ", IQResourceManager.StringResources.GetString("quarterShortTitle") + q + " " + time.Year);
			}

			if (weekSpecifiersFound == true)
			{
				// Moves back to the culture's first day of the week, with the result clamped at
				// tick 0 near the start of the calendar.
				int dowIndex = (int)time.DayOfWeek - (int)info.FirstDayOfWeek;

				if (dowIndex < 0)
				{
					dowIndex = 7 + dowIndex;
				}

				if (dowIndex != 0)
				{
					long ticks = time.Ticks - ((long)864000000000L * dowIndex);
					time = new DateTime(Math.Max(ticks, (long)0));
				}

				// 6.048e12 ticks is seven days. If the following week's start is week 2, the
				// current week is numbered 1, so the days at a year boundary are counted as week 1
				// of the new year.
				var ticksAvailable = time.Ticks + 6.048e+12;

				DateTime nextWeek =
#pragma warning disable 0675
					(ticksAvailable <= DateTime.MaxValue.Ticks) ? new DateTime((long)ticksAvailable) : DateTime.MaxValue;
#pragma warning restore 0675

				int weekNo = (calendar.GetWeekOfYear(nextWeek, info.CalendarWeekRule, info.FirstDayOfWeek) == 2)
					? 1 : calendar.GetWeekOfYear(time, info.CalendarWeekRule, info.FirstDayOfWeek);

				text = text.Replace("WWW", IQResourceManager.StringResources.GetString("weekLongTitle") + " " + weekNo);
				text = text.Replace("WW", IQResourceManager.StringResources.GetString("weekShortTitle") + weekNo);
			}

			// TTT for the AM/PM designator, TT for its first letter
			if (timeMarkerSpecifiersFound == true)
			{
				// Invariant AM/PM designators are used, so the marker ignores the culture. "TT"
				// keeps only the first letter.
				string timeMarker = (time.Hour >= 12) ? System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.PMDesignator : System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.AMDesignator;
				string shortTimeMarker = timeMarker[0].ToString();

				text = text.Replace("TTT", timeMarker);
				text = text.Replace("TT", shortTimeMarker);
			}

			return text;
		}

		/// <summary>
		/// Method that gives subclasses a way to modify the output format.
		/// </summary>
		/// <param name="format">A format specifier string.</param>
		/// <param name="time">Time to be evaluated.</param>
		/// <param name="culture">CultureInfo object for the current culture.</param>
		/// <returns>The format to be used.</returns>
		protected virtual string PreFormatDate(string format, DateTime time, CultureInfo culture)
		{
			return format;
		}

		/// <summary>
		/// Method that gives subclasses a way to modify the formatted output.
		/// </summary>
		/// <param name="text">Formatted date time representation according to provided forat.</param>
		/// <param name="time">Time to be evaluated.</param>
		/// <param name="culture">CultureInfo object for the current culture.</param>
		/// <returns>Either the original text, or the original text altered with the patterns
		/// for quarter, week and half-year evaluated. </returns>
		protected virtual string PostFormatDate(string text, DateTime time, CultureInfo culture)
		{
			return HandleSpecialFormats(text, time, culture);
		}

		public virtual string Format(string format, object arg, IFormatProvider provider)
		{
			// if no DateTime argument, let's return whatever we were passed:
			if ((arg is DateTime) == false)
			{
				IFormattable formattable = arg as IFormattable;
				if (formattable != null)
				{
					return formattable.ToString(format, this.CultureInfo);
				}
				return string.Format("{0}", arg);
			}

			// obtain a CultureInfo from the supplied IFormatProvider.
			CultureInfo culture = (provider is System.Globalization.CultureInfo ? provider as System.Globalization.CultureInfo
				: (provider != null ? (provider.GetFormat(typeof(CultureInfo)) as System.Globalization.CultureInfo) : null));

			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}

			DateTime time = (DateTime)arg;

			string s = PreFormatDate(format, time, culture);
			// Standard formatting runs first. The custom letters Y, Q, W and T then pass through
			// as literals and are replaced afterwards.
			s = time.ToString(s, provider);
            return PostFormatDate(s, time, culture);
		}
	}
}
