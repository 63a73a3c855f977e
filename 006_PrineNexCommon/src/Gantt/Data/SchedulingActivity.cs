using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Activity of a <see cref="ProjectSchedulingModel"/>. Its duration is working time on its
	/// calendar (or the model calendar); the scheduler places it from its constraints, links and
	/// leveling delay and stores its early and late dates, slack and critical flag. Moving the
	/// activity keeps its working duration; setting its end changes its working duration.
	/// </summary>
	public class SchedulingActivity : SimpleActivity
	{
		private TimeSpan _duration = TimeSpan.Zero;
		private WorkCalendar _calendar;
		private ActivityConstraintType _constraint = ActivityConstraintType.AsSoonAsPossible;
		private DateTime _constraintDate = ProjectSchedulingModel.DateUnknown;
		private int _priority = 500;
		private TimeSpan _levelingDelay;
		private DateTime _actualStart = ProjectSchedulingModel.DateUnknown;
		private DateTime _actualEnd = ProjectSchedulingModel.DateUnknown;
		private TimeSpan _actualDuration;

		private DateTime _earlyStart;
		private DateTime _earlyFinish;
		private DateTime _lateStart;
		private DateTime _lateFinish;
		private TimeSpan _totalSlack;
		private TimeSpan _freeSlack;
		private bool _critical;
		private DateTime _preleveledStart = ProjectSchedulingModel.DateUnknown;
		private DateTime _preleveledEnd = ProjectSchedulingModel.DateUnknown;

		private DateTime _baselineStart = ProjectSchedulingModel.DateUnknown;
		private DateTime _baselineEnd = ProjectSchedulingModel.DateUnknown;
		private TimeSpan _baselineDuration;
		private float _baselineWorkComplete;
		private bool _baselineMilestone;
		private bool _baselineSummary;

		/// <summary>
		/// Creates an activity of the given model with a working duration of one day of the
		/// model (MinutesPerDay).
		/// </summary>
		protected internal SchedulingActivity(ProjectSchedulingModel model) : base(model)
		{
			_duration = TimeSpan.FromMinutes(model.MinutesPerDay);
			DateTime start = NextWorkingTime(model.StartDate);
			ChangeTimeInterval("TimeInterval", null, null, start, AddWorkDuration(start, _duration));
		}

		/// <summary>
		/// Gets the model of the activity.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false, false)]
		public ProjectSchedulingModel GanttModel
		{
			get { return (ProjectSchedulingModel)base.GanttModel; }
		}

		private bool Computing
		{
			get { return GanttModel != null && GanttModel._computingSchedule; }
		}

		private WorkCalendar WorkingCalendar
		{
			get { return _calendar != null ? _calendar : GanttModel.Calendar; }
		}

		#region Work durations and calendar

		/// <summary>
		/// Gets or sets the working duration. For a summary, the working time between its start
		/// and end. Setting it moves the end time to the end of that much work.
		/// </summary>
		[TypeConverter(typeof(WorkDurationConverter))]
		[Description("The working duration of the activity.")]
		public override TimeSpan Duration
		{
			get
			{
				if (IsSummary)
					return WorkingCalendar.WorkBetween(StartTime, EndTime);
				return _duration;
			}
			set
			{
				if (value.Ticks < 0)
					throw new ArgumentOutOfRangeException("value", "The duration must not be negative.");
				if (SetWorkDuration(value))
					base.EndTime = AddWorkDuration(StartTime, _duration);
			}
		}

		// Changes the working duration only, raising its change; false when unchanged or cancelled.
		private bool SetWorkDuration(TimeSpan value)
		{
			return SetProperty(ref _duration, value, "Duration");
		}

		/// <summary>
		/// Gets or sets the start time. Setting it moves the activity and keeps its working duration.
		/// </summary>
		public override DateTime StartTime
		{
			get { return base.StartTime; }
			set
			{
				if (Computing || IsSummary)
					base.StartTime = value;
				else if (value != StartTime)
					ChangeTimeInterval("StartTime", value, StartTime, value, AddWorkDuration(value, _duration));
			}
		}

		/// <summary>
		/// Gets or sets the end time. Setting it changes the working duration to the work between
		/// the start and the new end.
		/// </summary>
		public override DateTime EndTime
		{
			get { return base.EndTime; }
			set
			{
				if (!Computing && !IsSummary && value != base.EndTime)
					SetWorkDuration(WorkBetweenOrZero(StartTime, value));
				base.EndTime = value;
			}
		}

		private TimeSpan WorkBetweenOrZero(DateTime start, DateTime end)
		{
			return end <= start ? TimeSpan.Zero : WorkingCalendar.WorkBetween(start, end);
		}

		/// <summary>
		/// Gets or sets the calendar of the activity, one of the base calendars of the model; null
		/// means the model calendar.
		/// </summary>
		[TypeConverter(typeof(BaseCalendarsTypeConverter))]
		[DefaultValue(null)]
		[Description("The calendar of the activity; none means the calendar of the project.")]
		public WorkCalendar Calendar
		{
			get { return _calendar; }
			set
			{
				if (value != null && !GanttModel.BaseCalendars.Contains(value))
					throw new ArgumentException("Calendar must be in the list of base calendars of the model");
				if ((object)_calendar == (object)value)
					return;
				ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(this, "Calendar", value, _calendar);
				OnActivityChanging(e);
				if (e.Cancel)
					return;
				_calendar = value;
				OnActivityChanged(e);
			}
		}

		/// <summary>
		/// Returns the next working time of the activity calendar at or after the given time.
		/// </summary>
		public DateTime NextWorkingTime(DateTime time)
		{
			WorkCalendar calendar = WorkingCalendar;
			return calendar.HasNextWorkingTime(time) ? calendar.NextWorkingTime(time) : time;
		}

		/// <summary>
		/// Returns the previous working time of the activity calendar at or before the given time.
		/// </summary>
		public DateTime PreviousWorkingTime(DateTime time)
		{
			WorkCalendar calendar = WorkingCalendar;
			return calendar.HasPreviousWorkingTime(time) ? calendar.PreviousWorkingTime(time) : time;
		}

		/// <summary>
		/// Returns the time at which the given work, started at <paramref name="time"/>, ends on
		/// the activity calendar.
		/// </summary>
		public DateTime AddWorkDuration(DateTime time, TimeSpan work)
		{
			if (work == TimeSpan.Zero)
				return time;
			return WorkingCalendar.Add(time, work);
		}

		/// <summary>
		/// Returns the time at which the given work must start to end at <paramref name="time"/>
		/// on the activity calendar.
		/// </summary>
		public DateTime RemoveWorkDuration(DateTime time, TimeSpan work)
		{
			if (work == TimeSpan.Zero)
				return time;
			return WorkingCalendar.Remove(time, work);
		}

		#endregion

		#region Constraint and priority

		/// <summary>
		/// Gets or sets how the scheduler places the activity.
		/// </summary>
		[DefaultValue(ActivityConstraintType.AsSoonAsPossible)]
		[Description("How the activity is scheduled.")]
		public ActivityConstraintType Constraint
		{
			get { return _constraint; }
			set { SetProperty(ref _constraint, value, "Constraint"); }
		}

		/// <summary>
		/// Gets or sets the date of a dated constraint (start or finish on, no earlier or no later
		/// than); <see cref="ProjectSchedulingModel.DateUnknown"/> when not set.
		/// </summary>
		[Description("The date of the constraint of the activity.")]
		public DateTime ConstraintDate
		{
			get { return _constraintDate; }
			set { SetProperty(ref _constraintDate, value, "ConstraintDate"); }
		}

		/// <summary>
		/// Gets or sets the leveling priority, from 0 to 1000: leveling delays the activities of
		/// lower priority first, and never delays an activity of priority 1000.
		/// </summary>
		[DefaultValue(500)]
		[Description("The leveling priority of the activity (0 to 1000).")]
		public int Priority
		{
			get { return _priority; }
			set
			{
				if (value < 0 || value > 1000)
					throw new ArgumentOutOfRangeException("value", "Priority must be between 0 and 1000.");
				SetProperty(ref _priority, value, "Priority");
			}
		}

		/// <summary>
		/// Returns whether leveling may delay the activity: it has not started, its priority is
		/// below 1000 and it is not pinned to a date or to the latest dates.
		/// </summary>
		public bool CanDelay()
		{
			return !IsSummary && !IsStarted && _priority < 1000 &&
				_constraint != ActivityConstraintType.StartOn &&
				_constraint != ActivityConstraintType.FinishOn &&
				_constraint != ActivityConstraintType.AsLateAsPossible;
		}

		/// <summary>
		/// Applies the constraint of the activity to a start computed from its links. A start of
		/// DateTime.MinValue (no link placed it) stands for the project start.
		/// </summary>
		internal DateTime ApplyConstraintStart(DateTime start)
		{
			if (start == DateTime.MinValue)
				start = NextWorkingTime(GanttModel.StartDate);
			if (_constraintDate == ProjectSchedulingModel.DateUnknown)
				return start;
			switch (_constraint)
			{
				case ActivityConstraintType.StartNoEarlierThan:
					return TimeUtil.Max(start, NextWorkingTime(_constraintDate));
				case ActivityConstraintType.StartNoLaterThan:
					return TimeUtil.Min(start, _constraintDate);
				case ActivityConstraintType.StartOn:
					return _constraintDate;
				case ActivityConstraintType.FinishNoEarlierThan:
					return TimeUtil.Max(start, RemoveWorkDuration(_constraintDate, _duration));
				case ActivityConstraintType.FinishNoLaterThan:
					return TimeUtil.Min(start, RemoveWorkDuration(_constraintDate, _duration));
				case ActivityConstraintType.FinishOn:
					return RemoveWorkDuration(_constraintDate, _duration);
				default:
					return start;
			}
		}

		/// <summary>
		/// Applies the constraint of the activity to a finish computed from its links.
		/// </summary>
		internal DateTime ApplyConstraintEnd(DateTime finish)
		{
			if (_constraintDate == ProjectSchedulingModel.DateUnknown)
				return finish;
			switch (_constraint)
			{
				case ActivityConstraintType.StartNoEarlierThan:
					return TimeUtil.Max(finish, AddWorkDuration(NextWorkingTime(_constraintDate), _duration));
				case ActivityConstraintType.StartNoLaterThan:
					return TimeUtil.Min(finish, AddWorkDuration(_constraintDate, _duration));
				case ActivityConstraintType.StartOn:
					return AddWorkDuration(_constraintDate, _duration);
				case ActivityConstraintType.FinishNoEarlierThan:
					return TimeUtil.Max(finish, _constraintDate);
				case ActivityConstraintType.FinishNoLaterThan:
					return TimeUtil.Min(finish, _constraintDate);
				case ActivityConstraintType.FinishOn:
					return _constraintDate;
				default:
					return finish;
			}
		}

		#endregion

		#region Actual progress

		/// <summary>
		/// Gets or sets the actual start; <see cref="ProjectSchedulingModel.DateUnknown"/> while the
		/// activity has not started. A started activity keeps its actual start when scheduled.
		/// </summary>
		[Description("The actual start of the activity.")]
		public DateTime ActualStartTime
		{
			get { return _actualStart; }
			set { SetProperty(ref _actualStart, value, "ActualStartTime"); }
		}

		/// <summary>
		/// Gets or sets the actual end; <see cref="ProjectSchedulingModel.DateUnknown"/> while the
		/// activity has not finished.
		/// </summary>
		[Description("The actual end of the activity.")]
		public DateTime ActualEndTime
		{
			get { return _actualEnd; }
			set { SetProperty(ref _actualEnd, value, "ActualEndTime"); }
		}

		/// <summary>
		/// Gets or sets the working time already spent on the activity.
		/// </summary>
		[TypeConverter(typeof(WorkDurationConverter))]
		[Description("The working time already spent on the activity.")]
		public TimeSpan ActualDuration
		{
			get { return _actualDuration; }
			set { SetProperty(ref _actualDuration, value, "ActualDuration"); }
		}

		/// <summary>
		/// Gets whether the activity has an actual start.
		/// </summary>
		[Browsable(false)]
		public bool IsStarted
		{
			get { return _actualStart != ProjectSchedulingModel.DateUnknown; }
		}

		/// <summary>
		/// Gets whether the activity has an actual end.
		/// </summary>
		[Browsable(false)]
		public bool IsFinished
		{
			get { return _actualEnd != ProjectSchedulingModel.DateUnknown; }
		}

		/// <summary>
		/// Gets the time up to which the work is complete: the start plus the completed part of
		/// the working duration.
		/// </summary>
		[Browsable(false)]
		public DateTime CompletedThrough
		{
			get { return AddWorkDuration(StartTime, TimeSpan.FromTicks((long)(Duration.Ticks * (double)WorkComplete))); }
		}

		#endregion

		#region Schedule results

		/// <summary>
		/// Gets the earliest start allowed by the links and constraints, without leveling delay.
		/// </summary>
		[Browsable(false)]
		public DateTime EarlyStart
		{
			get { return _earlyStart; }
		}

		/// <summary>
		/// Gets the earliest finish, leveling delay included.
		/// </summary>
		[Browsable(false)]
		public DateTime EarlyFinish
		{
			get { return _earlyFinish; }
		}

		/// <summary>
		/// Gets the early start moved by the leveling delay.
		/// </summary>
		[Browsable(false)]
		public DateTime LeveledEarlyStart
		{
			get { return _levelingDelay == TimeSpan.Zero || IsSummary ? _earlyStart : _earlyStart + _levelingDelay; }
		}

		/// <summary>
		/// Gets the latest start that does not delay the project.
		/// </summary>
		[Browsable(false)]
		public DateTime LateStart
		{
			get { return _lateStart; }
		}

		/// <summary>
		/// Gets the latest finish that does not delay the project.
		/// </summary>
		[Browsable(false)]
		public DateTime LateFinish
		{
			get { return _lateFinish; }
		}

		/// <summary>
		/// Gets the late start, which the scheduler computes without leveling delays.
		/// </summary>
		[Browsable(false)]
		public DateTime PreLevelLateStart
		{
			get { return _lateStart; }
		}

		/// <summary>
		/// Gets the late finish, which the scheduler computes without leveling delays.
		/// </summary>
		[Browsable(false)]
		public DateTime PreLevelLateFinish
		{
			get { return _lateFinish; }
		}

		/// <summary>
		/// Gets or sets the start before the last leveling.
		/// </summary>
		[Browsable(false)]
		public DateTime PreleveledStart
		{
			get { return _preleveledStart; }
			set { _preleveledStart = value; }
		}

		/// <summary>
		/// Gets or sets the end before the last leveling.
		/// </summary>
		[Browsable(false)]
		public DateTime PreleveledEnd
		{
			get { return _preleveledEnd; }
			set { _preleveledEnd = value; }
		}

		/// <summary>
		/// Gets or sets the delay added by resource leveling.
		/// </summary>
		[Description("The delay added by resource leveling.")]
		public TimeSpan LevelingDelay
		{
			get { return _levelingDelay; }
			set
			{
				if (value.Ticks < 0)
					throw new ArgumentOutOfRangeException("value", "LevelingDelay must not be negative.");
				SetProperty(ref _levelingDelay, value, "LevelingDelay");
			}
		}

		/// <summary>
		/// Gets the working time the activity can slip without delaying the project.
		/// </summary>
		[TypeConverter(typeof(WorkDurationConverter))]
		[ReadOnly(true)]
		public TimeSpan TotalSlack
		{
			get { return _totalSlack; }
		}

		/// <summary>
		/// Gets the working time the activity can slip without delaying any successor.
		/// </summary>
		[TypeConverter(typeof(WorkDurationConverter))]
		[ReadOnly(true)]
		public TimeSpan FreeSlack
		{
			get { return _freeSlack; }
		}

		/// <summary>
		/// Gets the elapsed time after the end during which the free slack can be used.
		/// </summary>
		[Browsable(false)]
		public TimeSpan Slack
		{
			get { return _freeSlack == TimeSpan.Zero ? TimeSpan.Zero : AddWorkDuration(EndTime, _freeSlack) - EndTime; }
		}

		/// <summary>
		/// Gets whether the activity is on a critical path.
		/// </summary>
		[ReadOnly(true)]
		public bool Critical
		{
			get { return _critical; }
		}

		internal void SetEarlyStart(DateTime date)
		{
			_earlyStart = date;
		}

		internal void SetEarlyFinish(DateTime date)
		{
			_earlyFinish = date;
		}

		internal void SetLateStart(DateTime date)
		{
			_lateStart = date;
		}

		internal void SetLateFinish(DateTime date)
		{
			_lateFinish = date;
		}

		internal void SetTotalSlack(TimeSpan slack)
		{
			_totalSlack = slack;
		}

		internal void SetFreeSlack(TimeSpan slack)
		{
			_freeSlack = slack;
		}

		internal void SetCritical(bool critical)
		{
			_critical = critical;
		}

		#endregion

		#region Baseline

		/// <summary>
		/// Saves the current dates, duration and progress of the activity and of its children as
		/// their baseline.
		/// </summary>
		public void SaveBaseline()
		{
			_baselineStart = StartTime;
			_baselineEnd = EndTime;
			_baselineDuration = Duration;
			_baselineWorkComplete = WorkComplete;
			_baselineMilestone = Milestone;
			_baselineSummary = IsSummary;
			OnActivityChanged(new ActivitiesChangeEventArgs(this, "BaselineStartTime", _baselineStart, null));
			foreach (IActivity child in ChildActivities)
				((SchedulingActivity)child).SaveBaseline();
		}

		/// <summary>
		/// Gets whether a baseline has been saved.
		/// </summary>
		[Browsable(false)]
		public bool HasBaseline
		{
			get { return _baselineStart != ProjectSchedulingModel.DateUnknown; }
		}

		/// <summary>
		/// Gets the start saved in the baseline.
		/// </summary>
		[ReadOnly(true)]
		public DateTime BaselineStartTime
		{
			get { return _baselineStart; }
		}

		/// <summary>
		/// Gets the end saved in the baseline.
		/// </summary>
		[ReadOnly(true)]
		public DateTime BaselineEndTime
		{
			get { return _baselineEnd; }
		}

		/// <summary>
		/// Gets the working duration saved in the baseline.
		/// </summary>
		[TypeConverter(typeof(WorkDurationConverter))]
		[ReadOnly(true)]
		public TimeSpan BaselineDuration
		{
			get { return _baselineDuration; }
		}

		/// <summary>
		/// Gets whether the activity was a milestone in the baseline.
		/// </summary>
		[Browsable(false)]
		public bool BaselineMilestone
		{
			get { return _baselineMilestone; }
		}

		/// <summary>
		/// Gets whether the activity was a summary in the baseline.
		/// </summary>
		[Browsable(false)]
		public bool BaselineSummary
		{
			get { return _baselineSummary; }
		}

		/// <summary>
		/// Gets the time up to which the work was complete in the baseline.
		/// </summary>
		[Browsable(false)]
		public DateTime BaselineCompletedThrough
		{
			get
			{
				if (!HasBaseline)
					return ProjectSchedulingModel.DateUnknown;
				return AddWorkDuration(_baselineStart, TimeSpan.FromTicks((long)(_baselineDuration.Ticks * (double)_baselineWorkComplete)));
			}
		}

		#endregion
	}
}
