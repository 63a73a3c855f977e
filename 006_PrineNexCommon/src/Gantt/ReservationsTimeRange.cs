using System;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// A ITimeRange useful for GanttModel's.
	/// It covers every Reservation present in the Gantt Model.
	/// </summary>
	public class ReservationsTimeRange : GanttTimeRange
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReservationsTimeRange"/> class.
		/// </summary>
		public ReservationsTimeRange()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReservationsTimeRange"/> class.
		/// </summary>
		public ReservationsTimeRange(IGanttModel model) : base(model)
		{
		}

		#region GanttTimeRange Methods

		/// <summary>
		/// Handlers are attached to the new model here and detached in OnGanttModelChanging, so
		/// only the current model's events reach this range. The bounds are always rebuilt
		/// afterwards, also for a null model, where they become empty.
		/// </summary>
		protected override void OnGanttModelChanged()
		{
			if (GanttModel != null)
			{
				GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
			}
			ComputeTimeInterval();
		}

		protected override void OnGanttModelChanging()
		{
			if (GanttModel != null)
			{
				GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Only widens: the given interval is joined with the current bounds, so nothing already
		/// covered is dropped. Use the full recompute whenever a bound might shrink.
		/// </summary>
		private void ComputeTimeInterval(DateTimeInterval interval)
		{
			interval.Union(RealBounds);
			SetTimeInterval(interval, false);
		}

		private void ComputeTimeInterval()
		{
			// I reorder it in case a reservation of another activity was added at a larger or smaller date
			DateTimeInterval interval = GanttModel != null ? GanttModelUtil.MergeReservationIntervals(GanttModel.Reservations) : DateTimeInterval.Empty;
			SetTimeInterval(interval, false);
		}

		/// <summary>
		/// A reservation without a resource is ignored, so activities with only unassigned
		/// reservations never move the bounds.
		/// </summary>
		private static bool HasAValidReservation(IActivity activity)
		{
			foreach (object obj in activity.Reservations)
			{
				if (((IReservation)obj).Resource != null)
					return true;
			}
			return false;
		}

		#endregion

		#region GanttModel Events

		/// <summary>
		/// Cheap path for time edits. A move that pulls back from an edge that sat exactly on a
		/// bound needs a full recompute, since another reservation may now hold that bound. A move
		/// past a bound only widens. A Duration change keeps the start, so only the end is tested.
		/// </summary>
		private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
		{
			// If an activity has a reservation with a resource, check the time
			if (e.TimeEvent && e.Action == ActivitiesAction.PropertyChange && HasAValidReservation(e.Activity))
			{
				DateTimeInterval newInterval = e.Activity.TimeInterval;
				DateTimeInterval oldInterval;

				int type;

				if (e.Property == "Duration")
				{
					type = 0;
					oldInterval = new DateTimeInterval(e.Activity.StartTime, (TimeSpan)e.OldValue);
				}
				else if (e.Property == "TimeInterval")
				{
					oldInterval = (DateTimeInterval)e.OldValue;
					type = 1;
				}
				else
				{
					type = -1;
					oldInterval = DateTimeInterval.Empty;
				}

				// We need to know if the new interval is outside of the real interval
				bool outside = false;
				// Properties other than Duration and TimeInterval give no old interval to compare,
				// so they always force a full recompute.
				bool compute = type == -1;

				if (!compute)
				{
					if (type == 1)
					{
						if (newInterval.Start > oldInterval.Start)
						{
							if (oldInterval.Start == RealBounds.Start)
								compute = true;
						}
						else if (newInterval.Start < RealBounds.Start)
							outside = true;
					}

					if (!compute)
					{
						if (newInterval.End < oldInterval.End)
						{
							if (oldInterval.End == RealBounds.End)
								compute = true;
						}
						else if (newInterval.End > RealBounds.End)
							outside = true;
					}
				}

				if (compute)
					ComputeTimeInterval();
				else if (outside)
					ComputeTimeInterval(newInterval);
			}
		}

		private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
		{
			// With empty bounds a union has nothing to grow from, so the whole model is merged
			// again.
			if (EmptyInterval)
			{
				ComputeTimeInterval();
				return;
			}

			if (e.Action == ReservationsAction.Add)
			{
				if (e.Reservations.Length != 0)
					ComputeTimeInterval(GanttModelUtil.MergeReservationIntervals(e.Reservations));
			}
			else if (e.Action == ReservationsAction.Delete)
			{
				if (e.Reservations.Length != 0)
				{
					DateTimeInterval interval = GanttModelUtil.MergeReservationIntervals(e.Reservations);
					// A delete can only shrink the range when the deleted span touched a current
					// bound; otherwise the bounds stay as they are.
					if (RealBounds.Start == interval.Start || RealBounds.End == interval.End)
						ComputeTimeInterval();
					}
			}
			else if (e.Action != ReservationsAction.PropertyChange)
				ComputeTimeInterval();
		}

		#endregion
	}
}
