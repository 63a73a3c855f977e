using System;
using System.Collections;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// Describes how the time is sampled for a given system.
	/// </summary>
	/// <remarks>It supports enumeration of the samples.</remarks>
	/// <seealso cref="ITimeRange"/>
	/// <seealso cref="ITimeIterator"/>
	public interface ITimeSampler : ITimeRange, ITimeIterator, IEnumerable
	{
	}

	/// <summary>
	/// An ITimeSampler that samples the time the specified way.
	/// </summary>
	/// <remarks>It supports enumeration of the samples.</remarks>
	public class DefaultTimeSampler : TimeRange, ITimeSampler, IDisposable
	{
		/// <summary>
		/// Owned by this sampler and disposed with it. Its change events are raised again with the
		/// sampler as sender, so enumerators watching the sampler see iterator changes too.
		/// </summary>
		private DefaultTimeIterator _timeIterator;

		/// <summary>
		/// Occurs when the iterator changed.
		/// </summary>
		public event EventHandler TimeIteratorChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeSampler"/> class. The value DateTime.MinValue is used for the StartTime and DateTime.MaxValue for the EndTime.
		/// </summary>
		/// <remarks>It samples the time by Days.</remarks>
		public DefaultTimeSampler() : this(DateTime.MinValue, DateTime.MaxValue, TimeUnit.Day)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeSampler"/> class.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		/// <remarks>It samples the time by Days.</remarks>
		public DefaultTimeSampler(DateTime startTime, DateTime endTime) : this(startTime, endTime, TimeUnit.Day)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeSampler"/> class.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		/// <param name="timeUnit">The unit of samples.</param>
		public DefaultTimeSampler(DateTime startTime, DateTime endTime, TimeUnit timeUnit) : this(startTime, endTime, timeUnit, 1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeSampler"/> class.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		/// <param name="timeUnit">The unit of samples.</param>
		/// <param name="steps">The steps to increment between two samples (1 means 1 day if the turn unit is <see cref="PrineNex.Common.Gantt.TimeUnit.Day"/>).</param>
		public DefaultTimeSampler(DateTime startTime, DateTime endTime, TimeUnit timeUnit, int steps) : base(startTime, endTime)
		{
			_timeIterator = new DefaultTimeIterator(timeUnit, steps);
			_timeIterator.TimeIteratorChanged += new EventHandler(TimeIteratorHasChanged);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultTimeSampler"/> class.
		/// </summary>
		/// <param name="startTime">The start time.</param>
		/// <param name="endTime">The end time.</param>
		/// <param name="duration">The size of distance between the samples.</param>
		/// <param name="steps">The steps to increment between two samples.</param>
		public DefaultTimeSampler(DateTime startTime, DateTime endTime, TimeSpan duration, int steps) : base(startTime, endTime)
		{
			_timeIterator = new DefaultTimeIterator(duration, steps);
			_timeIterator.TimeIteratorChanged += new EventHandler(TimeIteratorHasChanged);
		}

		/// <summary>
		/// The date time the iterator uses as a reference to calculate positions in the iterated time.
		/// </summary>
		/// <value>By default it is set to January 1st, 2000.</value>
		public DateTime ReferenceDate
		{
			get { return _timeIterator.ReferenceDate; }
			set { _timeIterator.ReferenceDate = value; }
		}

		/// <summary>
		/// Gets or sets the time line used to convert times into absolute positions.
		/// </summary>
		public ITimeLine TimeLine
		{
			get { return _timeIterator.TimeLine; }
			set { _timeIterator.TimeLine = value; }
		}

		/// <summary>
		/// This values serves if the TimeUnit is set to None.
		/// This value is used to trim and iterate over the time.
		/// </summary>
		/// <value>The duration.</value>
		public TimeSpan UnitDuration
		{
			get { return _timeIterator.UnitDuration; }
			set { _timeIterator.UnitDuration = value; }
		}

		/// <summary>
		/// Gets or sets the unit of samples.
		/// </summary>
		/// <value>The time unit.</value>
		/// <seealso cref="PrineNex.Common.Gantt.TimeUnit"/>
		public TimeUnit TimeUnit
		{
			get { return _timeIterator.TimeUnit; }
			set { _timeIterator.TimeUnit = value; }
		}

		/// <summary>
		/// Gets or sets the steps between two samples.
		/// </summary>
		public int Steps
		{
			get { return _timeIterator.Steps; }
			set { _timeIterator.Steps = value; }
		}

		public DateTime GetPreviousTime(DateTime time)
		{
			return _timeIterator.GetPreviousTime(time);
		}

		public DateTime GetNextTime(DateTime time)
		{
			return _timeIterator.GetNextTime(time);
		}

		public IEnumerator GetEnumerator()
		{
			return new TimeSamplerEnumerator(this);
		}

		public void Dispose()
		{
			_timeIterator.Dispose();
		}

		#region Private Methods

		private void TimeIteratorHasChanged(object sender, EventArgs e)
		{
			if (TimeIteratorChanged != null)
				TimeIteratorChanged(this, e);
		}

		#endregion
	}

	/// <summary>
	/// A simple enumerator for ITimeSampler's.
	/// </summary>
	public class TimeSamplerEnumerator : IEnumerator, IDisposable
	{
		private ITimeSampler _timeSampler;
		private DateTime _time;
		private DateTime _endTime;
		private bool _started;
		private bool _finished;
		/// <summary>
		/// Set by either change event. It is checked on the next MoveNext rather than when the
		/// change happens.
		/// </summary>
		private bool _modifiedDuringEnumeration;

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeSamplerEnumerator"/> class.
		/// </summary>
		/// <param name="timeSampler">The ITimeSampler used to enumerate the time.</param>
		public TimeSamplerEnumerator(ITimeSampler timeSampler)
		{
			_timeSampler = timeSampler;
		}

		#region Properties

		/// <summary>
		/// Gets the ITimeSampler source of the enumeration.
		/// </summary>
		/// <value>The time sampler.</value>
		public ITimeSampler TimeSampler
		{
			get { return _timeSampler; }
		}

		/// <summary>
		/// Gets the current element in the collection.
		/// </summary>
		/// <value>The current element.</value>
		/// <exception cref="T:System.InvalidOperationException">The enumerator is positioned before the first element of the collection or after the last element.</exception>
		public object Current
		{
			get
			{
				if (!_started)
					throw new InvalidOperationException("TimeSamplerEnumerator not started !");

				if (_finished)
					throw new InvalidOperationException("TimeSamplerEnumerator is over !");

				return _time;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Advances the enumerator to the next element of the collection.
		/// </summary>
		/// <returns>
		/// true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created.</exception>
		public bool MoveNext()
		{
			if (_finished)
				throw new InvalidOperationException("TimeSamplerEnumerator is over !");

			if (!_started)
			{
				_started = true;

				// The end is read once at start. A later range change is reported through the
				// modified flag instead of moving the end.
				_endTime = _timeSampler.EndTime;
				// The first sample is the boundary at or before StartTime. If it falls earlier, it
				// is stepped forward, so the first sample is never before StartTime.
				_time = _timeSampler.GetPreviousTime(_timeSampler.StartTime);

				if (_time < _timeSampler.StartTime)
					_time = _timeSampler.GetNextTime(_time);

				// Subscribing happens only once enumeration starts. Reset and Dispose therefore
				// unsubscribe only when started and not finished.
				_timeSampler.TimeIteratorChanged += new EventHandler(TimeIteratorChanged);
				_timeSampler.TimeRangeChanged += new TimeRangeChangeEventHandler(TimeRangeChanged);
			}
			else
			{
				if (_modifiedDuringEnumeration)
					throw new InvalidOperationException("TimeSampler was modified during its enumeration !");

				_time = _timeSampler.GetNextTime(_time);
			}

			// Stop at MaxValue as well, since stepping cannot move past it and the loop would
			// never end.
			if (_time > _endTime || _time == DateTime.MaxValue)
			{
				_finished = true;
				_timeSampler.TimeIteratorChanged -= new EventHandler(TimeIteratorChanged);
				_timeSampler.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeChanged);
				return false;
			}
			return true;
		}

		private void TimeIteratorChanged(object sender, EventArgs args)
		{
			_modifiedDuringEnumeration = true;
		}

		private void TimeRangeChanged(object sender, TimeRangeChangeEventArgs args)
		{
			_modifiedDuringEnumeration = true;
		}

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		/// <exception cref="T:System.InvalidOperationException">The collection was modified after the enumerator was created.</exception>
		public void Reset()
		{
			// A finished enumerator has already unsubscribed, so only an unfinished one detaches
			// here. Both cases return to the not-started state.
			if (_started)
			{
				_started = false;
				if (!_finished)
				{
					_timeSampler.TimeIteratorChanged -= new EventHandler(TimeIteratorChanged);
					_timeSampler.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeChanged);
				}
				else
					_finished = false;

				_modifiedDuringEnumeration = false;
			}
		}

		#endregion

		#region Implements IDisposable

		public void Dispose()
		{
			if (_started && !_finished)
			{
				_timeSampler.TimeIteratorChanged -= new EventHandler(TimeIteratorChanged);
				_timeSampler.TimeRangeChanged -= new TimeRangeChangeEventHandler(TimeRangeChanged);
			}
			// After Dispose the enumerator holds no sampler and cannot be used again.
			_timeSampler = null;
		}
		#endregion
	}
}
