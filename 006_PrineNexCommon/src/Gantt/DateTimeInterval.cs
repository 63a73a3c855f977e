using System;


namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// Class that implements an interval of DateTime using a Start time and a Duration.
	/// </summary>
	[Serializable]
	public struct DateTimeInterval : ICloneable, IFormattable
	{
		///<summary>
		/// Returns an empty interval.
		///</summary>
		public static readonly DateTimeInterval Empty = new DateTimeInterval(DateTime.MinValue, TimeSpan.Zero);

		/// <summary>
		/// Invariant: the duration is never negative; every constructor and setter either orders
		/// the bounds or throws.
		/// </summary>
		private DateTime _start;
		private TimeSpan _duration;

		/// <summary>
		/// Constructs a DateTimeInterval defined by its time bounds.
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		public DateTimeInterval(DateTime startTime, DateTime endTime)
		{
			// The bounds may be given in either order; they are swapped so the duration stays
			// positive.
			if (endTime < startTime)
			{
				_start = endTime;
				_duration = startTime - endTime;
			}
			else
			{
				_start = startTime;
				_duration = endTime - startTime;
			}
		}

		/// <summary>
		/// Constructs a DateTimeInterval defined by its start time and duration.
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="duration"></param>
		public DateTimeInterval(DateTime startTime, TimeSpan duration)
		{
			if (duration.Ticks < 0)
			{
				throw new ArgumentOutOfRangeException("duration", "duration must not be negative");
			}
			_start = startTime;
			_duration = duration;
		}

		/// <summary>
		/// Clones the current instance.
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			return new DateTimeInterval(_start, _duration);
		}

		/// <summary>
		///	Gets or sets the start time of the interval.
		/// </summary>
		public DateTime Start
		{
			get 
			{	return _start;}
			set 
			{	_start = value;}
		}

		/// <summary>
		/// Gets the end time of the interval.
		/// </summary>
		public DateTime End
		{
			get
			{
				return _start + _duration;
			}
		}

		/// <summary>
		/// Sets the time interval using the specified time as start time and duration.
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="endTime"></param>
		public void SetInterval(DateTime startTime, DateTime endTime)
		{
			if (endTime < startTime)
			{
				SetInterval(endTime, startTime - endTime);
			}
			else
			{
				SetInterval(startTime, endTime - startTime);
			}
		}

		/// <summary>
		/// Sets the net position and dimension of the time interval to the specified startTime and duration.
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="duration"></param>
		public void SetInterval(DateTime startTime, TimeSpan duration)
		{
			if (duration.Ticks < 0)
			{
				throw new ArgumentOutOfRangeException("duration", "duration must not be negative");
			}
			_start = startTime;
			_duration = duration;
		}

		/// <summary>
		/// Gets or sets the duration of the interval.
		/// </summary>
		public TimeSpan Duration
		{
			get {return _duration;}
			set
			{
				SetInterval(_start, value);
			}
		}

		/// <summary>
		/// Determines whether the specified object is the same as the current instance.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (!(obj is DateTimeInterval))
			{
				return false;
			}
			DateTimeInterval compared = (DateTimeInterval)obj;
			return _start == compared._start && _duration == compared._duration;
		}

		/// <summary>
		/// Gets the hash code of the current instance.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Equal intervals always give equal hash codes; other intervals may give the same
			// code.
			return _start.GetHashCode() + _duration.GetHashCode();
		}
		/// <summary>
		/// Extends the current instance to the smallest time interval
		/// containing both the one passed as argument and the current one.
		/// </summary>
		/// <param name="interval"></param>
		public void Union(DateTimeInterval interval)
		{
			// Empty holds no time, so it adds nothing and is replaced by the other interval.
			if (interval.IsEmpty())
				return;
			if (IsEmpty())
			{
				this = interval;
				return;
			}
			DateTime end = End;
			if (interval._start < _start)
			{
				_start = interval._start;
			}
			if (interval.End > end)
			{
				end = interval.End;
			}
			// Start can only move earlier and end only later, so the new duration is never
			// negative.
			_duration = end - _start;
		}

		/// <summary>
		/// Determines whether the specified time interval overlaps the current instance
		/// </summary>
		/// <param name="interval"></param>
		/// <returns></returns>
		public bool Overlaps(DateTimeInterval interval)
		{
			// Bounds count as inside, so intervals that only touch at one instant are said to
			// overlap.
			return interval._start <= End && interval.End >= _start;
		}

		/// <summary>
		/// Determines whether the current interval contains the specified one.
		/// </summary>
		/// <param name="interval"></param>
		/// <returns></returns>
		public bool Contains(DateTimeInterval interval)
		{
			return Contains(interval._start) && Contains(interval.End);
		}

		/// <summary>
		/// Determines whether the current interval contains the specified time.
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public bool Contains(DateTime time)
		{
			return _start <= time && End >= time;
		}

		/// <summary>
		/// Returns true if the specified arguments are equal.
		/// </summary>
		/// <param name="interval1"></param>
		/// <param name="interval2"></param>
		/// <returns></returns>
		public static bool operator == (DateTimeInterval interval1, DateTimeInterval interval2)
		{
			return interval1.Equals(interval2);
		}

		/// <summary>
		/// Returns true if the specified arguments are different.
		/// </summary>
		/// <param name="interval1"></param>
		/// <param name="interval2"></param>
		/// <returns></returns>
		public static bool operator != (DateTimeInterval interval1, DateTimeInterval interval2)
		{
			return interval1.Equals(interval2) == false;
		}

		/// <summary>
		/// Returns true if the current interval is empty.
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty()
		{
			// Only the Empty value counts; a zero-length interval at any other start time is not
			// empty.
			return _start == DateTime.MinValue && _duration.Ticks == 0;
		}
		/// <summary>
		/// Returns a string representation of the instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return ToString(null, null);
		}
		/// <summary>
		/// Returns a string representation of the instance.
		/// </summary>
		/// <param name="format"></param>
		/// <returns></returns>
		public string ToString(string format)
		{
			return ToString(format, null);
		}
		/// <summary>
		/// Returns a string representation of the instance.
		/// </summary>
		/// <param name="formatProvider"></param>
		/// <returns></returns>
		public string ToString(IFormatProvider formatProvider)
		{
			return ToString(null, formatProvider);
		}
		/// <summary>
		/// Returns a string representation of the instance, using the specified format.
		/// </summary>
		/// <param name="format"></param>
		/// <param name="formatProvider"></param>
		/// <returns></returns>
		/// <remarks>
		/// <para>
		/// The first character of the format string selects the output: "S" for
		/// the start time, "E" for the end time, "D" for the duration; any other
		/// character prints both start and end. The remaining characters are used
		/// as the DateTime format for the start and end times; when they are
		/// omitted, the DateTime default format is used. For example, "St" will
		/// return the start as a short time only. The duration always uses its
		/// default format.
		/// </para>
		/// <para>
		/// The default format is "{interval.Start} -> {interval.End}" using
		/// the provider's culture.
		/// </para>
		/// </remarks>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			if (format == null || format.Length == 0)
			{
				return string.Format(formatProvider, "{0} -> {1}", _start, End);
			}

			char c = format[0];
			// The characters after the first one are used as the DateTime format. For example,
			// "Ed" gives the end date as a short date.
			string df = format.Substring(1);
            string ds;

			switch(c)
			{
				case 's':
				case 'S':
					ds = df.Length == 0 ? "{0}": "{0:" + df + "}";
					return string.Format(formatProvider, ds, _start);
				case 'e':
				case 'E':
					ds = df.Length == 0 ? "{0}": "{0:" + df + "}";
					return string.Format(formatProvider, ds, End);
				case 'd':
				case 'D':
					// The duration always uses the TimeSpan default format; any characters after
					// "D" are not used.
					return string.Format(formatProvider, "{0}", Duration);
				default:
					ds = df.Length == 0 ? "{0} -> {1}":"{0:" + df + "} -> {1:" + df + "}";
					return string.Format(formatProvider, ds, _start, End);
			}
		}
	}
}
