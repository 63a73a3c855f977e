using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// An simple ITimeRange implementation.
	/// </summary>
	public class TimeRange : ITimeRange
	{
		/// <summary>
		/// Bounds used by the parameterless constructor.
		/// </summary>
		internal static DateTime DefaultStartTime = new DateTime(1900,1,1);
		internal static DateTime DefaultEndTime = new DateTime(2100,1,1);

		private DateTime _startTime;
		private DateTime _endTime;

		/// <summary>
		/// Occurs when the start time or the end time is going to change.
		/// </summary>
		public event TimeRangeChangeEventHandler TimeRangeChanging;

		/// <summary>
		/// Occurs when the start time or the end time has changed.
		/// </summary>
		public event TimeRangeChangeEventHandler TimeRangeChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeRange"/> class.
		/// </summary>
		public TimeRange() : this(DefaultStartTime, DefaultEndTime)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeRange"/> class.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		public TimeRange(DateTime startTime, DateTime endTime) : this(new DateTimeInterval(startTime, endTime))
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeRange"/> class.
		/// </summary>
		/// <param name="interval">The TimeInterval.</param>
		public TimeRange(DateTimeInterval interval)
		{
			_startTime = interval.Start;
			_endTime = interval.End;
		}

		#region Events Methods

		/// <summary>
		/// Raises the <see cref="TimeRangeChanging"/> event.
		/// </summary>
		/// <param name="e">A <see cref="TimeRangeChangeEventArgs"/> that contains the event data.</param>
		protected virtual void OnTimeRangeChanging(TimeRangeChangeEventArgs e)
		{
			if (TimeRangeChanging != null)
				TimeRangeChanging(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TimeRangeChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="TimeRangeChangeEventArgs"/> that contains the event data.</param>
		protected virtual void OnTimeRangeChanged(TimeRangeChangeEventArgs e)
		{
			if (TimeRangeChanged != null)
				TimeRangeChanged(this, e);
		}

		#endregion

		/// <summary>
		/// Gets or sets the time interval.
		/// </summary>
		/// <value>The interval.</value>
		[Browsable(false)]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DateTimeInterval TimeInterval
		{
			get { return new DateTimeInterval(_startTime, _endTime); }

			set
			{
				// Setting the same bounds raises no events.
				if (_startTime == value.Start && _endTime == value.End)
					return;
			
				TimeRangeChangeEventArgs args = new TimeRangeChangeEventArgs(value);

				OnTimeRangeChanging(args);
			
				// Changing handlers may cancel or rewrite the interval. A rewrite that equals the
				// current bounds also raises no Changed event.
				if (!args.Cancel && (_startTime != args.TimeInterval.Start || _endTime != args.TimeInterval.End))
				{
					_startTime = args.TimeInterval.Start;
					_endTime = args.TimeInterval.End;
					OnTimeRangeChanged(args);
				}
			}
		}

		/// <summary>
		/// Gets or sets the start time of the time range.
		/// </summary>
		/// <value>The start time.</value>
		[Category("Time"), Description("The start time of the time range.")]
		[RefreshProperties(RefreshProperties.All)]
		public DateTime StartTime
		{
			get { return _startTime; }
			// Both start and end go through TimeInterval, so each single-bound edit gets the same
			// events and the same chance to cancel.
			set { TimeInterval = new DateTimeInterval(value, EndTime); }
		}

		/// <summary>
		/// Gets or sets the end time of the time range.
		/// </summary>
		/// <value>The end time.</value>
		[Category("Time"), Description("The end time of the time range.")]
		[RefreshProperties(RefreshProperties.All)]
		public DateTime EndTime
		{
			get { return _endTime; }
			set { TimeInterval = new DateTimeInterval(StartTime, value); }
		}
	}
}
