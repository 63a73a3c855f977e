/*
 * Adds a lag to a constraint between two scheduling activities. Lag holds a raw number whose
 * meaning LagFormat chooses: tenths of a minute for the duration formats, or a percentage of the
 * predecessor's duration for the percentage formats. GetLag turns the number into a TimeSpan.
 * AddLag and RemoveLag shift a date by it, in the working time of the chosen calendar or in plain
 * elapsed time, and LagToString formats it for display.
 */
using System;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Gantt.Data
{
	public class SchedulingConstraint : SimpleConstraint
	{
		private double _lag;
		private LagFormat _lagFormat;

		protected internal SchedulingConstraint(ProjectSchedulingModel model, SchedulingActivity from, SchedulingActivity to, ConstraintType type) : base(model, from, to, type)
		{

		}

		[GanttProperty(false, false)]
		public ProjectSchedulingModel GanttModel
		{
          get
          {
            return (ProjectSchedulingModel)base.GanttModel;
          }
		}


		#region Lag
		/// <summary>
		/// Example: Lag 4800 as Duration gives 480 minutes, and Lag 50 as Percentage of a 10-hour
		/// predecessor gives 5 hours. During a computation a summary predecessor uses the model
		/// calendar's work between its early start and early finish instead of its Duration.
		/// </summary>
		public TimeSpan GetLag()
		{
			if(_lag == 0.0)
				return TimeSpan.Zero;
			switch(LagFormat)
			{
				case LagFormat.Duration :
				case LagFormat.EllapsedDuration :
					return TimeSpan.FromMinutes(_lag / 10.0); 
				case LagFormat.Percentage :
				case LagFormat.EllapsedPercentage :
					SchedulingActivity act = (SchedulingActivity)this.FromActivity;
					TimeSpan duration = act.Duration;
					if(act.IsSummary && GanttModel._computingSchedule)
						duration = GanttModel.Calendar.WorkBetween(act.EarlyStart, act.EarlyFinish);
					return TimeSpan.FromTicks((long)(duration.Ticks * _lag / 100));
				default :
					return TimeSpan.Zero;
			}
		}

		/// <summary>
		/// The successor's own calendar is used when it has one; otherwise the model calendar is
		/// used.
		/// </summary>
		private WorkCalendar GetCalendarForConstraintLag()
		{
			SchedulingActivity sa = this.ToActivity as SchedulingActivity;
			if(sa != null && sa.Calendar != null)
				return sa.Calendar;
			return GanttModel.Calendar;
		}

		/// <summary>
		/// Working-time formats step through the calendar, and a negative lag removes working time
		/// instead; elapsed formats add clock time. RemoveLag performs the inverse shift.
		/// </summary>
		public DateTime AddLag(DateTime date)
		{
			TimeSpan lag = GetLag();
			if(lag == TimeSpan.Zero)
				return date;
			switch(LagFormat)
			{
				case LagFormat.Duration :
				case LagFormat.Percentage :
					if(lag.Ticks < 0)
						return GetCalendarForConstraintLag().Remove(date, lag.Negate());
					return GetCalendarForConstraintLag().Add(date, lag);
				case LagFormat.EllapsedDuration :
				case LagFormat.EllapsedPercentage :
					return date + lag;
			}

			return date;
		}

		public DateTime RemoveLag(DateTime date)
		{
			TimeSpan lag = GetLag();
			if(lag == TimeSpan.Zero)
				return date;
			switch(LagFormat)
			{
				case LagFormat.Duration :
				case LagFormat.Percentage :
					if(lag.Ticks < 0)
						return GetCalendarForConstraintLag().Add(date, lag.Negate());
					return GetCalendarForConstraintLag().Remove(date, lag);
				case LagFormat.EllapsedDuration :
				case LagFormat.EllapsedPercentage :
					return date - lag;
			}
			return date;
		}

        /// <summary>
        /// These strings are looked up once, when the type is initialized, from the resources and
        /// the UI culture current at that time.
        /// </summary>
        private static string shortDays = IQResourceManager.StringResources.GetString("shortDays");

        private static string percent = System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.PercentSymbol;


        private static string shortEllapsedDays = IQResourceManager.StringResources.GetString("shortElapsedDays");

        private static string shortEllapsedPercent = IQResourceManager.StringResources.GetString("shortElapsedPercent");

		/// <summary>
		/// Example: Lag 4800 as Duration with 480 minutes per day shows 1 day; as EllapsedDuration
		/// the same 480 minutes show 0.33 day. Percentages are truncated, so 12.7 shows as 12.
		/// </summary>
		internal string LagToString()
		{
			double v = Lag;
			switch(LagFormat)
			{
				case LagFormat.EllapsedDuration :
					v = TimeSpan.FromMinutes(v / 10.0).TotalDays;
					return v.ToString("0.##") + shortEllapsedDays;
				case LagFormat.Duration :
					v = (v / 10) / this.GanttModel.MinutesPerDay;
					return v.ToString("0.##") + shortDays;
				case LagFormat.EllapsedPercentage :
					return ((int)v).ToString() + shortEllapsedPercent; 
				case LagFormat.Percentage :
					return ((int)v).ToString() + percent; 
				default :
					return "0" + shortDays;
			}
		}

		#endregion

		#region Lag property
		[GanttProperty(true, false)]
		public double Lag
		{ 
			get
			{
				return _lag;
			}
			// Handlers of the changing event can cancel, and the value then stays. Lag and
			// LagFormat are among the property names the model's OnConstraintsChanged reschedules
			// on.
			set
			{
				if(value != _lag)
				{
					ConstraintsChangeEventArgs evt = new ConstraintsChangeEventArgs(this, "Lag", value, _lag);
					OnConstraintChanging(evt);
					if(!evt.Cancel)
					{
						_lag = value;
						OnConstraintChanged(evt);
					}
				}
			}
		}

		[GanttProperty(true, false)]
		public LagFormat LagFormat
		{ 
			get
			{
				return _lagFormat;
			}
			set
			{
				if(value != _lagFormat)
				{
					ConstraintsChangeEventArgs evt = new ConstraintsChangeEventArgs(this, "LagFormat", value, _lagFormat);
					OnConstraintChanging(evt);
					if(!evt.Cancel)
					{
						_lagFormat = value;
						OnConstraintChanged(evt);
					}
				}
			}
		}
		#endregion
	}
}
