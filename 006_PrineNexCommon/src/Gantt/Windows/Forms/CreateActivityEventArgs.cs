using System;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// This class represents the event arguments of <see cref="ILGanttView.CreateActivityMouse"/>.
	/// </summary>
	public sealed class CreateActivityEventArgs : EventArgs
	{
		private IGanttModel model;
		private IResource resource;
		private DateTimeInterval interval;

		internal CreateActivityEventArgs(IGanttModel model, DateTimeInterval interval, IResource resource)
		{
			this.model = model;
			this.interval = interval;
			this.resource = resource;
		}

		/// <summary>
		/// Associated gantt model.
		/// </summary>
		public IGanttModel GanttModel
		{
			get
			{
				return this.model;
			}
		}

		/// <summary>
		/// Resource targeted by the mouse cursor when dropping.
		/// </summary>
		public IResource Resource
		{
			get
			{
				return this.resource;
			}
		}

		/// <summary>
		/// Time interval code by the mouse cursor when dropping.
		/// </summary>
		public DateTimeInterval TimeInterval
		{
			get
			{
				return this.interval;
			}
		}

		/// <summary>
		/// Performs the default behavior when an activity is created:
		/// creating a new activity in the model and reserving it for the specified resource.
		/// </summary>
		public void DefaultCreateActivity()
		{
			// The new activity is not in the model yet; it is added only after its timing is set,
			// so observers never see it without an interval.
			IActivity activity = this.GanttModel.NewActivity();
			if (this.GanttModel is ProjectSchedulingModel)
			{
				// The cast assumes a ProjectSchedulingModel always creates SchedulingActivity
				// objects; another activity type would throw InvalidCastException here.
				SchedulingActivity sa = (SchedulingActivity) activity;
				sa.Constraint = ActivityConstraintType.StartNoEarlierThan;
				sa.ConstraintDate = this.TimeInterval.Start;
				// Duration is the calendar work time in the selected span, not its elapsed length,
				// so a span covering non-working time yields a shorter duration.
				sa.Duration = sa.GanttModel.Calendar.WorkBetween(this.TimeInterval.Start, this.TimeInterval.End);
				// Adding the activity and its reservation inside one schedule session lets the
				// model treat both as a single change.
				sa.GanttModel.BeginScheduleSession();

				try
				{
					this.GanttModel.Activities.Add(activity);
					if (this.Resource != null)
					{
						IReservation reservation = this.GanttModel.NewReservation(activity, this.Resource);
						this.GanttModel.Reservations.Add(reservation);
					}
				}
				finally
				{
					// Ending the session in finally keeps it balanced even if adding the activity
					// or the reservation throws.
					sa.GanttModel.EndScheduleSession();
				}
			}
			else
			{
				// Without a scheduling model the selected span is used as is, with no constraint
				// or work-time conversion.
				activity.TimeInterval = this.TimeInterval;
				this.GanttModel.Activities.Add(activity);
				if (this.Resource != null)
				{
					IReservation reservation = this.GanttModel.NewReservation(activity, this.Resource);
					this.GanttModel.Reservations.Add(reservation);
				}
			}
		}
	}
}
