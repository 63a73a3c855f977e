/*
 * Holds a Gantt model that recomputes its own schedule whenever a setting or item that affects
 * scheduling changes. Setters and the model notification overrides call InvalidateSchedule, which
 * marks the schedule invalid and calls Schedule. Schedule returns at once while a schedule session
 * is open, during loading, or while a computation runs. Nested
 * BeginScheduleSession/EndScheduleSession calls, which BeginInit and BeginUpdate also open,
 * therefore batch many changes into one run when the counter returns to zero. A run goes through
 * StartSchedule, the Scheduler's optional delay clearing, the critical path and optional leveling,
 * then FinishSchedule. _computingSchedule stays set throughout, so notifications raised by the
 * scheduler are flagged Synthetic and do not start another run.
 */
using System;
using System.Resources;
using System.ComponentModel;


namespace PrineNex.Common.Gantt.Data
{
	[Description("Represents a Gantt data model with automatic project scheduling capabilities.")]
	public class ProjectSchedulingModel : SimpleGanttModel
	{
		internal bool _leveling;
		private bool _automaticResourceLeveling = true;
		private bool _clearLevelingInfoBeforeLeveling = true;
		private WorkCalendar _calendar;
		private Scheduler _scheduler;
		/// <summary>
		/// True from StartSchedule to FinishSchedule; while it is set, InvalidateSchedule and
		/// ClearLeveling do nothing, BeginUpdate/EndUpdate skip the session counter, and model
		/// notifications are marked Synthetic.
		/// </summary>
		internal bool _computingSchedule;
		/// <summary>
		/// False means the model changed since the last run; Schedule returns at once while this is
		/// true.
		/// </summary>
		private bool _scheduleValid = true;

		/// <summary>
		/// Nesting depth of schedule sessions; scheduling is deferred while it is above zero, and
		/// EndScheduleSession clamps it at zero.
		/// </summary>
		private int _scheduleSession;
		/// <summary>
		/// These three values convert working minutes into days, weeks or months for display, as in
		/// SchedulingConstraint.LagToString, where 480 minutes is one day; changing them does not
		/// reschedule.
		/// </summary>
		private double _minutesperday = 480;
		private double _minutesperweek = 2400;
		private double _dayspermonth = 20;
		/// <summary>
		/// Taken as today's date at midnight when the model is constructed.
		/// </summary>
		internal DateTime _startDate = DateTime.Now.Date;
		private DateTime _endDate = DateTime.Now.Date;
		private TimeSpan _criticalThreshold = TimeSpan.Zero;
		private bool _multipleCriticalPath;
		/// <summary>
		/// While true, Schedule returns without computing.
		/// </summary>
		internal bool _loading;

		private CalendarCollection _calendars;

		/// <summary>
		/// DateTime.MinValue serves as the no-date marker, for example for constraint dates and for
		/// leveling progress that carries no error.
		/// </summary>
		public static readonly DateTime DateUnknown = DateTime.MinValue;

		/// <summary>
		/// BaseCalendars starts with three entries: the Standard calendar, which becomes the
		/// project calendar and is watched for content changes, and clones of the predefined
		/// NightShift and TwentyFourHours calendars.
		/// </summary>
		public ProjectSchedulingModel() : base()
		{
			_calendars = new CalendarCollection(this);

			_scheduler = new Scheduler(this);

			_calendar = new WorkCalendar("Standard", null);

			_calendar.Changed += new EventHandler(this.CalendarContentChanged);
			_calendars.Add(_calendar);

			_calendars.Add((WorkCalendar)WorkCalendar.NightShift.Clone());
			_calendars.Add((WorkCalendar)WorkCalendar.TwentyFourHours.Clone());

		}

		[
		Category("Schedule"), 
		DefaultValue(480.0),
		Description("The number of minutes per days for edition and display"),
		GanttProperty(true, false)]
		public double MinutesPerDay 
		{ 
			get
			{
				return _minutesperday;
			}

			set
			{
				if(_minutesperday != value)
				{
					_minutesperday = value;
				}
			}
		}

		[
		Category("Schedule"), 
		DefaultValue(2400.0),
		Description("The number of minutes per week for edition and display"),
		GanttProperty(true, false)]
		public double MinutesPerWeek 
		{ 
			get
			{
				return _minutesperweek;
			}

			set
			{
				if(_minutesperweek != value)
				{
					_minutesperweek = value;
				}
			}
		}

		[
		Category("Schedule"), 
		DefaultValue(20.0),
		Description("The number of days per month for edition and display"),
		GanttProperty(true, false)]
		public double DaysPerMonth
		{ 
			get
			{
				return _dayspermonth;
			}

			set
			{
				if(_dayspermonth != value)
				{
					_dayspermonth = value;
				}
			}
		}
		#region CriticalSlackThreshold
		[
		Category("Schedule"), 
		Description("The maximum slack allowed before an activity becomes critical"),
		GanttProperty(true, false)]
		public TimeSpan CriticalSlackThreshold
		{ 
			get
			{
				return _criticalThreshold;
			}

			set
			{
				if(_criticalThreshold != value)
				{
					_criticalThreshold = value;
					InvalidateSchedule();
				}
			}
		}

		/// <summary>
		/// Designer serialization hook: the value is written only when it is not zero.
		/// </summary>
		private bool ShouldSerializeCriticalSlackThreshold()
		{
			return CriticalSlackThreshold != TimeSpan.Zero;
		}

		/// <summary>
		/// Restoring zero goes through the setter, so it reschedules when the threshold was not
		/// zero.
		/// </summary>
		private void ResetCriticalSlackThreshold()
		{
			CriticalSlackThreshold = TimeSpan.Zero;
		}

		#endregion

		[
		DefaultValue(false),
		Category("Schedule"), 
		Description("Indicates whether the model computes one or several critical paths"),
		GanttProperty(true, false)]
		public bool MultipleCriticalPath
		{ 
			get
			{
				return _multipleCriticalPath;
			}

			set
			{
				if(_multipleCriticalPath != value)
				{
					_multipleCriticalPath = value;
					InvalidateSchedule();
				}
			}
		}

		[
		Category("Leveling"), 
		DefaultValue(true),
		Description("Turn on or off automatic resource leveling."),
		GanttProperty(true, false)]
		public bool AutomaticResourceLeveling
		{ 
			get
			{
				return _automaticResourceLeveling;
			}

			// Only switching leveling on reschedules; switching it off keeps the current leveled
			// dates until something else invalidates the schedule.
			set
			{
				if(_automaticResourceLeveling != value)
				{
					_automaticResourceLeveling = value;
					if(value)
						InvalidateSchedule();
				}
			}
		}

		[
		Category("Leveling"), 
		DefaultValue(true),
		Description("Indicates whether the scheduling should clear leveling delays before leveling or not."),
		GanttProperty(true, false)]
		public bool ClearDelaysBeforeLeveling
		{
			get
			{
				return _clearLevelingInfoBeforeLeveling;
			}

			// The value is only stored; Schedule() reads it on the next run, and setting it does
			// not reschedule.
			set
			{
				_clearLevelingInfoBeforeLeveling = value;
			}
		}

		[
		Category("Schedule"), 
		Description("The start date of the project"),
		GanttProperty(true, false)]
		public DateTime StartDate
		{ 
			get
			{
				return _startDate;
			}

			set
			{
				if(_startDate != value)
				{
					_startDate = value;
					InvalidateSchedule();
				}
			}
		}

		[
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		GanttProperty(true, false)]
		public 	DateTime EndDate
		{
			get
			{
				return _endDate;
			}
		}

		/// <summary>
		/// Internal writer for the read-only EndDate; it does not invalidate the schedule.
		/// </summary>
		internal void SetEndDate(DateTime date)
		{
			if(_endDate != date)
			{
				_endDate = date;
			}
		}

		#region Calendar properties

		/// <summary>
		/// Gets or sets the calendar used to model working days, non working days as well as hours per day.
		/// The Calendar property is the main calendar for the model. Resources, or specific tasks can use
		/// a different calendar. Related resources calendars or tasks calendars will be recomputed when
		/// the calendar property is changed.
		/// </summary>
		[
		Category("Schedule"), 
		Description("The calendar defining the working and nonworking times."),
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		TypeConverter(typeof(BaseCalendarsTypeConverter)),
		GanttProperty(true, false)]
		public WorkCalendar Calendar
		{ 
			get
			{
				return _calendar;
			}

			set
			{
				if(value == null)
					throw new ArgumentException("Project calendar cannot be null");
				// Validation order matters: membership in BaseCalendars is checked before any
				// clone is made, and the clone of a predefined calendar is then added to the
				// list.
				if(!_calendars.Contains(value))
					throw new ArgumentException("Calendar must be in the list of base calendars of the model");
				if(!value.IsBaseCalendar)
					throw new ArgumentException("Project calendar must be a base calendar");
				if (value.IsPredefinedCalendar)
				{
					value = (WorkCalendar)value.Clone();
					_calendars.Add(value);
				}
				// Uses a reference comparison, so assigning the current calendar again raises
				// nothing. The handler moves from the old calendar to the new one, so only content
				// changes of the project calendar reschedule.
				if((object)_calendar != (object)value)
				{
					if(_calendar != null)
						_calendar.Changed -= new EventHandler(this.CalendarContentChanged);
					_calendar = value;
					if(_calendar != null)
						_calendar.Changed += new EventHandler(this.CalendarContentChanged);
					OnCalendarChanged(EventArgs.Empty);
				}
			}

		}

		/// <summary>
		/// Runs on every content change of the project calendar; it throws if that calendar has
		/// been taken out of BaseCalendars, and otherwise reschedules.
		/// </summary>
		private void CalendarContentChanged(Object sender, EventArgs e)
		{
			if(!this.BaseCalendars.Contains(this.Calendar))
				throw new ArgumentException("calendar of model must be in the BaseCalendars list");
			InvalidateSchedule();
		}

		[
		Description("Invoked when the Calendar property has changed on the model"),
		Category("PropertyChanged")]
		public event EventHandler CalendarChanged;

		/// <summary>
		/// The session stops InvalidateSchedule from computing at once. CalendarChanged handlers
		/// therefore run before the new schedule, and any invalidations they cause fold into the
		/// single run started by EndScheduleSession in the finally block.
		/// </summary>
		protected virtual void OnCalendarChanged(EventArgs e)
		{
			try
			{
				BeginScheduleSession();
				InvalidateSchedule();
				if (CalendarChanged != null)
					CalendarChanged(this, EventArgs.Empty);
			}
			finally
			{
				EndScheduleSession();
			}
		}

		[
		Category("Schedule"), 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CalendarCollection BaseCalendars
		{ 
			get
			{
				return _calendars;
			}
		}
		#endregion

		#region Leveling

		internal void OnLeveling(float percent)
		{
			OnLeveling(percent, false, DateUnknown, null);
		}

		/// <summary>
		/// Reports progress through one reused LevelingProgressEventArgs. Skip is reset before
		/// handlers run and its final value is returned. The date is set only for errors and is
		/// DateUnknown otherwise. The resource is cleared after the call, so handlers must not keep
		/// the args.
		/// </summary>
		internal bool OnLeveling(float percent, bool error, DateTime errorDate, IResource resource)
		{
			_progressEvent.error = error;
			_progressEvent.Skip = false;
			_progressEvent.date = error ? errorDate : DateUnknown;
			_progressEvent.progress = percent;
			_progressEvent.resource = resource;
			OnLevelingProgress(_progressEvent);
			_progressEvent.resource = null;
			return _progressEvent.Skip;
		}

		private readonly LevelingProgressEventArgs _progressEvent = new LevelingProgressEventArgs(100.0f);
		protected virtual void OnLevelingProgress(LevelingProgressEventArgs e)
		{
			if (LevelingProgress!= null)
				LevelingProgress(this, e);
		}

		[
		Description("Event fired to indicate a progress during resource leveling"),
		Category("Schedule")]
		public event LevelingProgressEventHandler LevelingProgress;

		#endregion

		#region Schedule Session

		// Gets a value indicating whether we are in a schedule session
		[
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		GanttProperty(false, false)]
		public bool InScheduleSession
		{
			get
			{
				return _scheduleSession > 0;
			}
		}

		// Begins a schedule session
		public void BeginScheduleSession()
		{
			_scheduleSession++;
		}

		// Ends a schedule session and rebuilds the schedule if needed
		public void EndScheduleSession()
		{
			// Every call that brings the counter to zero calls Schedule, which does nothing if the
			// schedule is still valid; an unmatched call leaves the counter at zero instead of
			// negative.
			_scheduleSession--;
			if (_scheduleSession <= 0)
			{
				_scheduleSession = 0;
				Schedule();
			}

		}

		/// <summary>
		/// The session opens before the base initialization and closes after it, so the schedule is
		/// computed once after EndInit instead of for each value set during initialization.
		/// </summary>
		public override void BeginInit()
		{
			BeginScheduleSession();
			base.BeginInit ();
		}

		public override void EndInit()
		{
			base.EndInit ();
			EndScheduleSession ();
		}

		/// <summary>
		/// During a computation the BeginUpdate/EndUpdate pair from StartSchedule and
		/// FinishSchedule leaves the session counter alone, so the computation itself never opens
		/// or closes a schedule session.
		/// </summary>
		public override void BeginUpdate()
		{
			base.BeginUpdate();
			if(!_computingSchedule)
				BeginScheduleSession();
		}

		public override void EndUpdate()
		{
			base.EndUpdate();
			if(!_computingSchedule)
				EndScheduleSession();
		}

		[
		Description("Invoked when the  computation of the schedule starts"),
		Category("Schedule")]
		    public event System.EventHandler BeginSchedule;

        [
		Description("Invoked when the  computation of the schedule is finished"),
		Category("Schedule")]
		    public event System.EventHandler EndSchedule;

		protected virtual void OnBeginSchedule(System.EventArgs e)
		{
			if (BeginSchedule != null)
				BeginSchedule(this, e);
		}

		protected virtual void OnEndSchedule(System.EventArgs e)
		{
			if (EndSchedule != null)
				EndSchedule(this, e);
		}

		/// <summary>
		/// _computingSchedule is set before BeginUpdate so that call skips the session counter;
		/// BeginSchedule listeners are notified before the scheduler is initialized.
		/// </summary>
		private void StartSchedule()
		{
			_computingSchedule = true;
			OnBeginSchedule(EventArgs.Empty);
			BeginUpdate();
			_scheduler.Init();
		}

		/// <summary>
		/// EndUpdate runs while _computingSchedule is still true, matching StartSchedule. The flag
		/// is cleared before EndSchedule is raised, so changes made by those listeners can start a
		/// new run.
		/// </summary>
		private void FinishSchedule()
		{
			_scheduler.End();
			this.EndUpdate();
			_computingSchedule = false;
			OnEndSchedule(EventArgs.Empty);
		}

		/// <summary>
		/// Clears leveling delays and recomputes the critical path without leveling. Afterwards the
		/// schedule is left invalid when automatic leveling is on, so the next Schedule call or
		/// invalidation levels again; with leveling off it stays valid.
		/// </summary>
		public void ClearLeveling()
		{
			if(!_computingSchedule)
			{
				_scheduleValid = false;
				this.Schedule(false, true);
				_scheduleValid = !AutomaticResourceLeveling;
			}
		}

		/// <summary>
		/// Levels only when AutomaticResourceLeveling is on, and clears earlier delays only when
		/// ClearDelaysBeforeLeveling is also on; with leveling off, existing delays are kept.
		/// </summary>
		public void Schedule()
		{
			this.Schedule(AutomaticResourceLeveling, AutomaticResourceLeveling && ClearDelaysBeforeLeveling);
		}

		/// <summary>
		/// Inside a session or during loading the Schedule call returns at once, and the invalid
		/// flag waits for EndScheduleSession.
		/// </summary>
		public void InvalidateSchedule()
		{
			if(!_computingSchedule)
			{
				_scheduleValid = false;
				Schedule();
			}
		}

		/// <summary>
		/// The steps run in a fixed order: old delays are cleared first, then the critical path is
		/// computed, and leveling works on that result.
		/// </summary>
		public void Schedule(bool leveling, bool clearDelays)
		{
			if(_scheduleValid || _computingSchedule || this.InScheduleSession || _loading)
				return;

			StartSchedule();

            try
            {
                if (clearDelays) _scheduler.ClearLeveling();

                _scheduler.ComputeCriticalPath(!leveling);
                if (leveling) _scheduler.LevelResources();
            }
            finally
            {
                FinishSchedule();
                // The flag is set even when the computation throws, so later Schedule calls do
                // nothing until something invalidates the schedule again.
                _scheduleValid = true;
            }
		}

		#endregion

		#region Model notifications
		/// <summary>
		/// Notifications raised during a computation are marked Synthetic before the base handler
		/// receives them.
		/// </summary>
		protected internal override void OnConstraintsChanged(ConstraintsChangeEventArgs e)
		{
			if(_computingSchedule)
				e.Synthetic = true;
			base.OnConstraintsChanged(e);
			switch(e.Action)
			{
				// Only Lag, LagFormat and Type changes reschedule; other constraint properties are
				// ignored.
				case ConstraintsAction.PropertyChange :
					if(e.Property == "Lag" || e.Property == "LagFormat" || e.Property == "Type") 
						this.InvalidateSchedule();
					break;
				case ConstraintsAction.Add :
					// If rescheduling throws BadConstraintPathException, the constraints just
					// added are removed again. Inside a session no computation runs here, so no
					// removal happens.
					try
					{
						InvalidateSchedule();
					}
					catch(BadConstraintPathException)
					{
						Constraints.RemoveRange(e.Constraints);
					}
					break;
				case ConstraintsAction.Delete :
					// Reschedules only when the first deleted constraint still links two
					// activities in the model; deletions whose endpoints have left the model do
					// not reschedule here.
					if(e.Constraints.Length != 0 && e.Constraints[0].FromActivity.IsInModel && e.Constraints[0].ToActivity.IsInModel)
						this.InvalidateSchedule();
					break;

				// A reset does not reschedule.
				case ConstraintsAction.Reset :
					break;
			}
		}

		protected internal override void OnActivitiesChanged(ActivitiesChangeEventArgs e)
		{
			if(_computingSchedule)
				e.Synthetic = true;
			base.OnActivitiesChanged(e);
			// Changes made by the scheduler itself stop here, so they cannot start another run.
			if(_computingSchedule)
				return;
			switch(e.Action)
			{
				case ActivitiesAction.PropertyChange :			
					SchedulingActivity a = e.Activity as SchedulingActivity;
					// A date-bound constraint type reschedules only once a ConstraintDate exists;
					// ASAP and ALAP need no date.
					if(e.Property == "Constraint" )
					{
						ActivityConstraintType v = (ActivityConstraintType)e.Value;
						if(v == ActivityConstraintType.AsLateAsPossible || v ==  ActivityConstraintType.AsSoonAsPossible || a.ConstraintDate != ProjectSchedulingModel.DateUnknown)
						{
							InvalidateSchedule();
							break;
						}
					}
					else if(e.Property == "ConstraintDate")
					{
						ActivityConstraintType v = a.Constraint;
						if(v != ActivityConstraintType.AsLateAsPossible && v !=  ActivityConstraintType.AsSoonAsPossible)
						{
							InvalidateSchedule();
							break;
						}
					
					}
					else if
						(
						(e.Property == "Priority" && AutomaticResourceLeveling)  ||
						(e.Property == "Milestone") || 
						(e.Property == "LevelingDelay" && a.CanDelay())  ||
						(e.Property == "Duration") ||
						(e.Property == "Calendar") ||
						(e.Property == "ActualStartTime") ||
						(e.Property == "ActualDuration") ||
						(e.Property == "ActualEndTime") ||
						(e.TimeEvent && a.IsStarted)  
						)
					{
						InvalidateSchedule();
						break;
					}
					else if(e.Property == "WorkComplete")
					{
						float oldv = (float)e.OldValue;
						float newv = (float)e.Value;
						if(oldv == 0 || newv == 0)
						{
							InvalidateSchedule();
							break;
						}
					}
					break;

				case ActivitiesAction.Delete :
					this.InvalidateSchedule();
					break;

				case ActivitiesAction.Add :
					this.InvalidateSchedule();
					break;

				case ActivitiesAction.Move :
					this.InvalidateSchedule();
					break;
			}
		}

		protected internal override void OnResourcesChanged(ResourcesChangeEventArgs e)
		{
			if(_computingSchedule)
				e.Synthetic = true;
			base.OnResourcesChanged (e);
			switch(e.Action)
			{	
				// Only calendar, capacity and type changes of a resource reschedule; adding a
				// resource does not.
				case ResourcesAction.PropertyChange :
					if(e.Property == "Calendar" || e.Property == "MaxUnits" || e.Property == "Type") 
						this.InvalidateSchedule();
					break;

				case ResourcesAction.Reset :
					this.InvalidateSchedule();
					break;

				case ResourcesAction.Delete :
					this.InvalidateSchedule();
					break;
			}
		}

		protected internal override void OnReservationsChanged(ReservationsChangeEventArgs e)
		{
			if(_computingSchedule)
				e.Synthetic = true;
			base.OnReservationsChanged(e);
			switch(e.Action)
			{
				case ReservationsAction.PropertyChange :
					if(e.Property == "Units" || e.Property == "Resource") 
						this.InvalidateSchedule();
					break;

				case ReservationsAction.Delete :
					// Reschedules only when the first deleted reservation still joins a resource
					// and an activity that are both in the model.
					if(e.Reservations.Length != 0 && e.Reservations[0].Resource.IsInModel && e.Reservations[0].Activity.IsInModel)
						this.InvalidateSchedule();
					break;

				case ReservationsAction.Add :
					this.InvalidateSchedule();
					break;

				case ReservationsAction.Reset :
					this.InvalidateSchedule();
					break;
			}
		}


		#endregion


		#region Factory methods
		/// <summary>
		/// The factories create the scheduling subclasses. NewReservation and NewConstraint cast
		/// their arguments, so passing activities or resources of other types throws
		/// InvalidCastException.
		/// </summary>
		public override IActivity NewActivity()
		{
			return new SchedulingActivity(this);
		}

		public override IResource NewResource()
		{
			return new SchedulingResource(this);
		}

		public override IReservation NewReservation(IActivity activity, IResource resource)
		{
			return new SchedulingReservation(this, (SchedulingActivity)activity, (SchedulingResource)resource);
		}

		public override IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type)
		{
			return new SchedulingConstraint(this, (SchedulingActivity)fromActivity, (SchedulingActivity)toActivity, type);
		}
		#endregion

		/// <summary>
		/// The update bracket defers scheduling until EndUpdate. Every activity must be a
		/// SchedulingActivity or the cast throws.
		/// </summary>
		public void SaveBaseline()
		{
			this.BeginUpdate();
			foreach(IActivity a in this.Activities)
				((SchedulingActivity)a).SaveBaseline();
			this.EndUpdate();
		}
	}
}
