/*
 * Carries a proposed interval for TimeRange changes. TimeRangeChanging handlers may set Cancel or
 * replace TimeInterval, and TimeRange applies the replaced interval.
 */
using System;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// An EventArgs made to inform a TimeRange change.
	/// </summary>
	public class TimeRangeChangeEventArgs : EventArgs
	{
		private DateTimeInterval _interval;
		private bool _cancel;

		public TimeRangeChangeEventArgs(DateTimeInterval interval)
		{
			_interval = interval;
		}

		#region Properties

		public DateTimeInterval TimeInterval
		{
			get { return _interval; }
			set { _interval = value; }
		}

		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}

		#endregion
	}
}
