using System;
using System.ComponentModel;
using System.Globalization;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// Describes how the time is iterated, so it knows the next time.
	/// </summary>
	/// <seealso cref="TimeUnit"/>
	/// <seealso cref="ITimeSampler"/>
	public interface ITimeIterator
	{
		/// <summary>
		/// Occurs when the time iterator changes.
		/// </summary>
		event EventHandler TimeIteratorChanged;

		/// <summary>
		/// This methods find the previous time according to the settings of the iterator.
		/// </summary>
		/// <param name="time">The given time.</param>
		/// <returns>The previous time.</returns>
		DateTime GetPreviousTime(DateTime time);

		/// <summary>
		/// This methods find the next time according to the settings of the iterator.
		/// </summary>
		/// <param name="time">The given time.</param>
		/// <returns>The next time.</returns>
		DateTime GetNextTime(DateTime time);
	}

	/// <summary>
	/// A simple ITimeIterator.
	/// </summary>
	public class DefaultTimeIterator : ITimeIterator, IDisposable
	{	private TimeUnit _timeUnit;
		private int _steps;
		/// <summary>
		/// Anchor passed to every trim, so boundaries are measured from this date. Changing it
		/// moves all sample positions and raises TimeIteratorChanged.
		/// </summary>
		private DateTime _referenceDate = new DateTime(2000,1,1);
		private TimeSpan _duration;
		private ITimeLine _timeLine;

		/// <summary>
		/// Occurs when the time iterator changes.
		/// </summary>
		public event EventHandler TimeIteratorChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeIterator"/> class, its turn unit is 0ne day.
		/// </summary>
		public DefaultTimeIterator() : this(TimeUnit.Day, 1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeIterator"/> class.
		/// </summary>
		/// <param name="timeUnit">The turn unit.</param>
		public DefaultTimeIterator(TimeUnit timeUnit, int steps)
		{
			if (steps < 1)
				throw new ArgumentOutOfRangeException("steps", "Steps must be greater than 0.");

			// A valid unit duration is set even in calendar mode, so switching TimeUnit to None
			// later never leaves a zero duration.
			TimeUnit = timeUnit;
			Steps = steps;
			UnitDuration = TimeSpan.FromDays(1);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeIterator"/> class.
		/// </summary>
		/// <param name="duration">The unit duration.</param>
		public DefaultTimeIterator(TimeSpan duration, int steps)
		{
			if (steps < 1)
				throw new ArgumentOutOfRangeException("steps", "Steps must be greater than 0.");

			TimeUnit = TimeUnit.None;
			UnitDuration = duration;
			Steps = steps;
		}

		#region Private Methods

		private Calendar Calendar
		{
			get { return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.Calendar; }
		}

		private DateTimeFormatInfo DateFormat
		{
			get { return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat; }
		}

		#endregion

		#region Properties

		public DateTime ReferenceDate
		{
			get { return _referenceDate; }
			set
			{
				_referenceDate = value;
				OnTimeIteratorChanged(EventArgs.Empty);
			}
		}

		public ITimeLine TimeLine
		{
			get { return _timeLine; }
			set
			{
				if (_timeLine != value)
				{
					// The old timeline's handlers are removed before it is replaced, so a dropped
					// timeline no longer raises changes here.
					if (_timeLine is System.ComponentModel.IComponent component)
						component.Disposed -= new EventHandler(DetachTimeLine);

					if (_timeLine != null)
						_timeLine.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLineHasChanged);

					_timeLine = value;

					if (_timeLine != null)
						_timeLine.TimeLineChanged += new TimeLineChangeEventHandler(TimeLineHasChanged);

					OnTimeIteratorChanged(EventArgs.Empty);
				}
			}
		}

		private void DetachTimeLine(object sender, EventArgs e)
		{
			TimeLine = null;
		}

		private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs args)
		{
			// Only zoom or unit changes alter where samples fall. Scrolling (FirstVisibleTime) is
			// ignored.
			if (args.EventType == TimeLineEventType.ConversionChanged)
				OnTimeIteratorChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Gets or sets the unit the iterator uses.
		/// </summary>
		/// <value>The time unit.</value>
		/// <seealso cref="PrineNex.Common.Gantt.TimeUnit"/>
		[DefaultValue(TimeUnit.Day)]
		public TimeUnit TimeUnit
		{
			get { return _timeUnit; }
			set
			{
				_timeUnit = value;
				OnTimeIteratorChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// This values serves if the TimeUnit is set to None.
		/// This value is used to trim and iterate over the time.
		/// </summary>
		/// <value>The duration.</value>
		public TimeSpan UnitDuration
		{
			get { return _duration; }
			set
			{
				// A zero or negative duration would make stepping never advance or run backwards.
				if (value.Ticks < 1)
					throw new ArgumentOutOfRangeException("value", "UnitDuration must be greater than 0.");

				_duration = value;
				OnTimeIteratorChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the steps between two times.
		/// </summary>
		/// <remarks>By default it is set to 1.</remarks>
		/// <value>The steps between two times.</value>
		[DefaultValue(1)]
		public int Steps
		{
			get { return _steps; }
			set
			{
				if (value< 1)
					throw new ArgumentOutOfRangeException("value", "Steps must be greater than 0.");

				_steps = value;
				OnTimeIteratorChanged(EventArgs.Empty);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Raises the TimeIteratorChanged event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected virtual void OnTimeIteratorChanged(EventArgs e)
		{
			if (TimeIteratorChanged != null)
				TimeIteratorChanged(this, EventArgs.Empty);
		}

		public DateTime GetPreviousTime(DateTime time)
		{
            if (_timeUnit == TimeUnit.None)
                time = TimeUtil.TrimTimeUnit(_referenceDate, time, _duration, _steps);
            else
                time = TimeUtil.TrimTimeUnit(DateFormat, _referenceDate, time, _timeUnit, _steps);

			return time;
		}

		/// <summary>
		/// Trim first, then add, so the result is a boundary strictly after the trimmed base. A
		/// non-linear timeline may skip times, so its next valid time is taken and aligned to the
		/// iterator's boundaries again.
		/// </summary>
		public DateTime GetNextTime(DateTime time)
		{
			if (_timeUnit == TimeUnit.None)
			{
				time = TimeUtil.AddTimeUnit(TimeUtil.TrimTimeUnit(_referenceDate, time, _duration, _steps), _duration, _steps);

				if (TimeLine != null && !TimeLine.IsLinear)
					time = TimeUtil.TrimTimeUnit(_referenceDate, TimeLine.GetNextTime(time), _duration, _steps);
			}
			else
			{
				DateTime baseTime = TimeUtil.TrimTimeUnit(DateFormat, _referenceDate, time, _timeUnit, _steps);

				time = TimeUtil.AddTimeUnit(Calendar, baseTime, _timeUnit, _steps);

				if (TimeLine != null && !TimeLine.IsLinear)
					time = TimeUtil.TrimTimeUnit(DateFormat, _referenceDate, TimeLine.GetNextTime(time), _timeUnit, _steps);
			}
			return time;
		}

		#endregion

		public void Dispose()
		{
			TimeLine = null;
		}
	}
}
