/*
 * Carries a time line change to TimeLineChanging and TimeLineChanged handlers. The DateTime
 * constructor marks a first-visible-time change, and the parameterless one marks a conversion
 * change. Handlers may set Cancel, and LinearTimeLine reads FirstVisibleTime back before applying
 * it.
 */
using System;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// An EventArgs made to inform a TimeLineChange.
	/// </summary>
	public class TimeLineChangeEventArgs : EventArgs
	{
		private DateTime _time;
		private bool _cancel;
		private TimeLineEventType _type;

		public TimeLineChangeEventArgs(DateTime time)
		{
			_time = time;
			_type = TimeLineEventType.FirstVisibleTimeChanged;
		}

		public TimeLineChangeEventArgs()
		{
			_type = TimeLineEventType.ConversionChanged;
		}

		#region Properties

		public TimeLineEventType EventType
		{
			get { return _type; }
		}

		public DateTime FirstVisibleTime
		{
			get { return _time; }
			set { _time = value; }
		}
		
        public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}

		#endregion
	}
}
