using System;
using System.Globalization;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// Time arithmetic on time units: adding units, trimming a time to the start of its unit, and
	/// the smaller or greater of two times.
	/// </summary>
	public static class TimeUtil
	{
		public static DateTime Min(DateTime t1, DateTime t2)
		{
			return t1 < t2 ? t1 : t2;
		}

		public static DateTime Max(DateTime t1, DateTime t2)
		{
			return t1 > t2 ? t1 : t2;
		}

		public static TimeSpan Min(TimeSpan t1, TimeSpan t2)
		{
			return t1 < t2 ? t1 : t2;
		}

		public static TimeSpan Max(TimeSpan t1, TimeSpan t2)
		{
			return t1 > t2 ? t1 : t2;
		}

		/// <summary>
		/// Returns the largest time unit not longer than the given duration (Millisecond for
		/// shorter durations).
		/// </summary>
		public static TimeUnit GetTimeUnit(TimeSpan duration)
		{
			double days = duration.TotalDays;
			if (days >= 36500)
				return TimeUnit.Century;
			if (days >= 3650)
				return TimeUnit.Decade;
			if (days >= 365)
				return TimeUnit.Year;
			if (days >= 181)
				return TimeUnit.HalfYear;
			if (days >= 90)
				return TimeUnit.Quarter;
			if (days >= 28)
				return TimeUnit.Month;
			if (days >= 7)
				return TimeUnit.Week;
			if (days >= 1)
				return TimeUnit.Day;
			if (duration.TotalHours >= 12)
				return TimeUnit.HalfDay;
			if (duration.TotalHours >= 1)
				return TimeUnit.Hour;
			if (duration.TotalMinutes >= 1)
				return TimeUnit.Minute;
			if (duration.TotalSeconds >= 1)
				return TimeUnit.Second;
			return TimeUnit.Millisecond;
		}

		/// <summary>
		/// Adds <paramref name="steps"/> times the given duration.
		/// </summary>
		public static DateTime AddTimeUnit(DateTime time, TimeSpan duration, int steps)
		{
			return time.AddTicks(duration.Ticks * steps);
		}

		/// <summary>
		/// Adds <paramref name="steps"/> time units on the calendar of the current culture.
		/// </summary>
		public static DateTime AddTimeUnit(DateTime time, TimeUnit unit, int steps)
		{
			return AddTimeUnit(CultureInfo.CurrentCulture.DateTimeFormat.Calendar, time, unit, steps);
		}

		/// <summary>
		/// Adds <paramref name="steps"/> time units on the given calendar. Times beyond the
		/// calendar range end at its bounds.
		/// </summary>
		public static DateTime AddTimeUnit(Calendar calendar, DateTime time, TimeUnit unit, int steps)
		{
			try
			{
				switch (unit)
				{
					case TimeUnit.Millennium:
						return calendar.AddYears(time, 1000 * steps);
					case TimeUnit.Century:
						return calendar.AddYears(time, 100 * steps);
					case TimeUnit.Decade:
						return calendar.AddYears(time, 10 * steps);
					case TimeUnit.Year:
						return calendar.AddYears(time, steps);
					case TimeUnit.HalfYear:
						return calendar.AddMonths(time, 6 * steps);
					case TimeUnit.Quarter:
						return calendar.AddMonths(time, 3 * steps);
					case TimeUnit.Month:
						return calendar.AddMonths(time, steps);
					case TimeUnit.HalfMonth:
						return AddHalfMonths(time, steps);
					case TimeUnit.Week:
						return calendar.AddWeeks(time, steps);
					case TimeUnit.Day:
						return calendar.AddDays(time, steps);
					case TimeUnit.HalfDay:
						return calendar.AddHours(time, 12 * steps);
					case TimeUnit.Hour:
						return calendar.AddHours(time, steps);
					case TimeUnit.HalfHour:
						return calendar.AddMinutes(time, 30 * steps);
					case TimeUnit.QuarterHour:
						return calendar.AddMinutes(time, 15 * steps);
					case TimeUnit.Minute:
						return calendar.AddMinutes(time, steps);
					case TimeUnit.Second:
						return calendar.AddSeconds(time, steps);
					case TimeUnit.Millisecond:
						return calendar.AddMilliseconds(time, steps);
					default:
						return time;
				}
			}
			catch (ArgumentException)
			{
				return steps > 0 ? calendar.MaxSupportedDateTime : calendar.MinSupportedDateTime;
			}
		}

		/// <summary>
		/// Returns the last boundary at or before <paramref name="time"/> of the intervals of
		/// <paramref name="steps"/> durations starting at <paramref name="reference"/>.
		/// </summary>
		public static DateTime TrimTimeUnit(DateTime reference, DateTime time, TimeSpan duration, int steps)
		{
			long length = duration.Ticks * steps;
			if (length <= 0)
				return time;
			long offset = time.Ticks - reference.Ticks;
			long count = offset / length;
			if (offset % length < 0)
				count--;
			return new DateTime(reference.Ticks + count * length, time.Kind);
		}

		/// <summary>
		/// Returns the start of the time unit holding <paramref name="time"/> (weeks start on the
		/// first day of week of <paramref name="format"/>). With several steps, the start of the
		/// group of <paramref name="steps"/> units holding it, groups being counted from the unit
		/// holding <paramref name="reference"/>.
		/// </summary>
		public static DateTime TrimTimeUnit(DateTimeFormatInfo format, DateTime reference, DateTime time, TimeUnit unit, int steps)
		{
			DateTime start = TrimTimeUnit(format, time, unit);
			if (steps <= 1 || unit == TimeUnit.None)
				return start;
			DateTime origin = TrimTimeUnit(format, reference, unit);
			long count = CountUnits(origin, start, unit);
			long remainder = count % steps;
			if (remainder < 0)
				remainder += steps;
			return AddTimeUnit(format.Calendar, start, unit, (int)-remainder);
		}

		// The start of the unit holding the time.
		private static DateTime TrimTimeUnit(DateTimeFormatInfo format, DateTime time, TimeUnit unit)
		{
			switch (unit)
			{
				case TimeUnit.Millennium:
					return new DateTime(time.Year - time.Year % 1000, 1, 1, 0, 0, 0, time.Kind);
				case TimeUnit.Century:
					return new DateTime(time.Year - time.Year % 100, 1, 1, 0, 0, 0, time.Kind);
				case TimeUnit.Decade:
					return new DateTime(time.Year - time.Year % 10, 1, 1, 0, 0, 0, time.Kind);
				case TimeUnit.Year:
					return new DateTime(time.Year, 1, 1, 0, 0, 0, time.Kind);
				case TimeUnit.HalfYear:
					return new DateTime(time.Year, time.Month <= 6 ? 1 : 7, 1, 0, 0, 0, time.Kind);
				case TimeUnit.Quarter:
					return new DateTime(time.Year, (time.Month - 1) / 3 * 3 + 1, 1, 0, 0, 0, time.Kind);
				case TimeUnit.Month:
					return new DateTime(time.Year, time.Month, 1, 0, 0, 0, time.Kind);
				case TimeUnit.HalfMonth:
					return new DateTime(time.Year, time.Month, time.Day < 16 ? 1 : 16, 0, 0, 0, time.Kind);
				case TimeUnit.Week:
					int back = ((int)time.DayOfWeek - (int)format.FirstDayOfWeek + 7) % 7;
					return time.Date.Ticks >= TimeSpan.TicksPerDay * back ? time.Date.AddDays(-back) : DateTime.MinValue;
				case TimeUnit.Day:
					return time.Date;
				case TimeUnit.HalfDay:
					return time.Date.AddHours(time.Hour < 12 ? 0 : 12);
				case TimeUnit.Hour:
					return new DateTime(time.Year, time.Month, time.Day, time.Hour, 0, 0, time.Kind);
				case TimeUnit.HalfHour:
					return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute - time.Minute % 30, 0, time.Kind);
				case TimeUnit.QuarterHour:
					return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute - time.Minute % 15, 0, time.Kind);
				case TimeUnit.Minute:
					return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0, time.Kind);
				case TimeUnit.Second:
					return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Kind);
				case TimeUnit.Millisecond:
					return new DateTime(time.Ticks - time.Ticks % TimeSpan.TicksPerMillisecond, time.Kind);
				default:
					return time;
			}
		}

		// Half months run from the 1st to the 15th and from the 16th to the end of the month;
		// this numbers them from year 0.
		private static long HalfMonthIndex(DateTime time)
		{
			return (time.Year * 12L + time.Month - 1) * 2 + (time.Day < 16 ? 0 : 1);
		}

		// Moves the time by whole half months, keeping its offset from the start of its half
		// month (the 17th plus one half month is the 2nd of the next month).
		private static DateTime AddHalfMonths(DateTime time, int steps)
		{
			DateTime start = TrimTimeUnit(null, time, TimeUnit.HalfMonth);
			long index = HalfMonthIndex(start) + steps;
			DateTime target = new DateTime((int)(index / 24), (int)(index % 24 / 2) + 1, index % 2 == 0 ? 1 : 16, 0, 0, 0, time.Kind);
			return target + (time - start);
		}

		// The number of whole units from one unit start to another.
		private static long CountUnits(DateTime from, DateTime to, TimeUnit unit)
		{
			int months = (to.Year - from.Year) * 12 + to.Month - from.Month;
			switch (unit)
			{
				case TimeUnit.Millennium:
					return (to.Year - from.Year) / 1000;
				case TimeUnit.Century:
					return (to.Year - from.Year) / 100;
				case TimeUnit.Decade:
					return (to.Year - from.Year) / 10;
				case TimeUnit.Year:
					return to.Year - from.Year;
				case TimeUnit.HalfYear:
					return months / 6;
				case TimeUnit.Quarter:
					return months / 3;
				case TimeUnit.Month:
					return months;
				case TimeUnit.HalfMonth:
					return HalfMonthIndex(to) - HalfMonthIndex(from);
				case TimeUnit.Week:
					return (to - from).Ticks / (7 * TimeSpan.TicksPerDay);
				case TimeUnit.Day:
					return (to - from).Ticks / TimeSpan.TicksPerDay;
				case TimeUnit.HalfDay:
					return (to - from).Ticks / (12 * TimeSpan.TicksPerHour);
				case TimeUnit.Hour:
					return (to - from).Ticks / TimeSpan.TicksPerHour;
				case TimeUnit.HalfHour:
					return (to - from).Ticks / (30 * TimeSpan.TicksPerMinute);
				case TimeUnit.QuarterHour:
					return (to - from).Ticks / (15 * TimeSpan.TicksPerMinute);
				case TimeUnit.Minute:
					return (to - from).Ticks / TimeSpan.TicksPerMinute;
				case TimeUnit.Second:
					return (to - from).Ticks / TimeSpan.TicksPerSecond;
				case TimeUnit.Millisecond:
					return (to - from).Ticks / TimeSpan.TicksPerMillisecond;
				default:
					return 0;
			}
		}
	}
}
