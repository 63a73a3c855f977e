using System;
using System.Collections;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Base class of the activities of a <see cref="BaseGanttModel"/>. An activity is created by
	/// its model (<see cref="IGanttModel.NewActivity"/>) and belongs to it once added to the
	/// model's activities or to the children of an activity in the model. Every property change
	/// is raised through the model as ActivitiesChanging (which may cancel it) then
	/// ActivitiesChanged. A summary activity spans the time of its children.
	/// </summary>
	public abstract class BaseActivity : BaseGanttTreeItem<IActivity, ActivitiesChangeEventArgs>, IActivity
	{
		private string _id;
		private string _name;
		private string _info;
		private bool _milestone;
		private bool _adjusting;
		private DateTime _start;
		private DateTime _end;
		private float _workComplete;
		private readonly BaseActivityCollection _children;
		private readonly BaseReadOnlyConstraintCollection _fromConstraints = new BaseReadOnlyConstraintCollection();
		private readonly BaseReadOnlyConstraintCollection _toConstraints = new BaseReadOnlyConstraintCollection();
		private readonly BaseReadOnlyReservationCollection _reservations = new BaseReadOnlyReservationCollection(true);

		/// <summary>
		/// Creates an activity of the given model, starting today with a duration of one day.
		/// </summary>
		protected BaseActivity(BaseGanttModel model) : base(model, GanttItemKinds.Activities)
		{
			_start = DateTime.Today;
			_end = _start.AddDays(1);
			_children = new BaseActivityCollection(this);
		}

		/// <summary>
		/// Called when the child activities have changed: a summary takes the span of its children.
		/// </summary>
		internal void OnActivityCollectionChanged()
		{
			UpdateSummaryTimeInterval();
		}

		internal override void OnChildrenChanged()
		{
			OnActivityCollectionChanged();
		}

		/// <summary>
		/// Gets the parent activity, or null for a top-level activity.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IActivity Parent
		{
			get { return ParentItem as IActivity; }
		}

		/// <summary>
		/// Gets or sets the identifier, unique within the model. The model generates one when an
		/// activity without identifier is added.
		/// </summary>
		[Description("The identifier of the activity.")]
		public string ID
		{
			get { return _id; }
			set { SetProperty(ref _id, value, "ID"); }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		[Description("The name of the activity.")]
		public virtual string Name
		{
			get { return _name; }
			set { SetProperty(ref _name, value, "Name"); }
		}

		/// <summary>
		/// Gets or sets free information text.
		/// </summary>
		[Description("Additional information on the activity.")]
		public string Info
		{
			get { return _info; }
			set { SetProperty(ref _info, value, "Info"); }
		}

		/// <summary>
		/// Gets whether the activity has child activities.
		/// </summary>
		[Browsable(false)]
		public bool IsSummary
		{
			get { return _children.Count != 0; }
		}

		/// <summary>
		/// Gets or sets whether the activity is a milestone.
		/// </summary>
		[Description("Indicates whether the activity is a milestone.")]
		public virtual bool Milestone
		{
			get { return _milestone; }
			set { SetProperty(ref _milestone, value, "Milestone"); }
		}

		/// <summary>
		/// Gets whether the activity stands for a reservation. Always false here.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public virtual bool IsReservation
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets whether the activity is being changed interactively; views repaint it
		/// when the flag is cleared.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public bool Adjusting
		{
			get { return _adjusting; }
			set
			{
				if (_adjusting == value)
					return;
				ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(this, "Adjusting", value, _adjusting);
				OnActivityChanging(e);
				if (e.Cancel)
					return;
				_adjusting = value;
				OnActivityChanged(e);
			}
		}

		/// <summary>
		/// Gets or sets the start time. A start after the end time moves the end time with it.
		/// </summary>
		[Description("The start time of the activity.")]
		public virtual DateTime StartTime
		{
			get { return _start; }
			set
			{
				if (_start != value)
					ChangeTimeInterval("StartTime", value, _start, value, value > _end ? value : _end);
			}
		}

		/// <summary>
		/// Gets or sets the end time. An end before the start time is set to the start time.
		/// </summary>
		[Description("The end time of the activity.")]
		public virtual DateTime EndTime
		{
			get { return _end; }
			set
			{
				if (_end != value)
					ChangeTimeInterval("EndTime", value, _end, _start, value < _start ? _start : value);
			}
		}

		/// <summary>
		/// Gets or sets the start and end times together.
		/// </summary>
		[Browsable(false)]
		public virtual DateTimeInterval TimeInterval
		{
			get { return new DateTimeInterval(_start, _end); }
			set
			{
				DateTimeInterval old = TimeInterval;
				if (old != value)
					ChangeTimeInterval("TimeInterval", value, old, value.Start, value.End);
			}
		}

		/// <summary>
		/// Gets or sets the duration: the time between start and end.
		/// </summary>
		[Description("The duration of the activity.")]
		public virtual TimeSpan Duration
		{
			get { return _end - _start; }
			set
			{
				if (value.Ticks < 0)
					throw new ArgumentOutOfRangeException("value", "The duration must not be negative.");
				TimeSpan old = Duration;
				if (old != value)
					ChangeTimeInterval("Duration", value, old, _start, _start + value);
			}
		}

		/// <summary>
		/// Changes the time interval, raising the change of the given property.
		/// </summary>
		/// <returns>False when a handler has cancelled the change.</returns>
		protected bool ChangeTimeInterval(string property, object value, object oldValue, DateTime start, DateTime end)
		{
			return ChangeTimeInterval(new ActivitiesChangeEventArgs(this, property, value, oldValue), start, end);
		}

		private bool ChangeTimeInterval(ActivitiesChangeEventArgs e, DateTime start, DateTime end)
		{
			OnActivityChanging(e);
			if (e.Cancel)
				return false;
			_start = start;
			_end = end;
			OnActivityChanged(e);
			OnTimeIntervalChanged();
			BaseActivity parent = ParentItem as BaseActivity;
			if (parent != null)
				parent.UpdateSummaryTimeInterval();
			return true;
		}

		/// <summary>
		/// Called after the time interval has changed.
		/// </summary>
		protected virtual void OnTimeIntervalChanged()
		{
		}

		// A summary spans its children: from the earliest child start to the latest child end.
		private void UpdateSummaryTimeInterval()
		{
			if (_children.Count == 0)
				return;
			DateTime start = DateTime.MaxValue;
			DateTime end = DateTime.MinValue;
			foreach (IActivity child in _children)
			{
				if (child.StartTime < start)
					start = child.StartTime;
				if (child.EndTime > end)
					end = child.EndTime;
			}
			DateTimeInterval span = new DateTimeInterval(start, end);
			if (span != TimeInterval)
			{
				// Following the children is an internal adjustment, not an edit of its own (undo
				// managers skip it).
				ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(this, "TimeInterval", span, TimeInterval);
				e.Synthetic = true;
				ChangeTimeInterval(e, span.Start, span.End);
			}
		}

		/// <summary>
		/// Gets or sets the completed part of the work, from 0 to 1.
		/// </summary>
		[Description("The completed part of the work of the activity, from 0 to 1.")]
		public virtual float WorkComplete
		{
			get { return _workComplete; }
			set
			{
				if (value < 0f || value > 1f)
					throw new ArgumentOutOfRangeException("value", "WorkComplete must be between 0 and 1.");
				SetProperty(ref _workComplete, value, "WorkComplete");
			}
		}

		/// <summary>
		/// Gets the child activities.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IActivityCollection ChildActivities
		{
			get { return _children; }
		}

		/// <summary>
		/// Gets the reservations of the activity.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public ICollection Reservations
		{
			get { return _reservations; }
		}

		/// <summary>
		/// Gets the constraints ending at this activity.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public ICollection ToConstraints
		{
			get { return _toConstraints; }
		}

		/// <summary>
		/// Gets the constraints starting from this activity.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public ICollection FromConstraints
		{
			get { return _fromConstraints; }
		}

		/// <summary>
		/// Raises ActivitiesChanging through the model when the activity is in the model.
		/// </summary>
		protected void OnActivityChanging(ActivitiesChangeEventArgs e)
		{
			RaiseChanging(e);
		}

		/// <summary>
		/// Raises ActivitiesChanged through the model when the activity is in the model.
		/// </summary>
		protected void OnActivityChanged(ActivitiesChangeEventArgs e)
		{
			RaiseChanged(e);
		}

		public override string ToString()
		{
			return _name != null ? _name : (_id != null ? _id : base.ToString());
		}
	}
}
