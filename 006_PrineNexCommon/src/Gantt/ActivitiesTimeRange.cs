using System;

using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt
{
	/// <summary>
	/// Provides a GanttTimeRange containing a collection of activities.
	/// </summary>
	public class ActivitiesTimeRange : GanttTimeRange
	{
		/// <summary>
		/// Creates an instance of an ActivitiesTimeRange.
		/// </summary>
		public ActivitiesTimeRange()
		{}
		/// <summary>
		/// Creates an instance of an ActivitiesTimeRange on the specified GanttModel.
		/// </summary>
		/// <param name="model"></param>
		public ActivitiesTimeRange(IGanttModel model) : base(model)
		{}
		///<inheritdoc/>
		protected override void OnGanttModelChanged()
		{
			// Listens to the new model's activity changes, then rebuilds the bounds from all of
			// its activities.
			if (GanttModel != null)
			{
				GanttModel.ActivitiesChanged += ActivitiesChanged;
			}
			ComputeTimeInterval();
		}
		///<inheritdoc/>
		protected override void OnGanttModelChanging()
		{
			if (GanttModel != null)
			{
				GanttModel.ActivitiesChanged -= ActivitiesChanged;
			}
		}
		/// <summary>
		/// Used when the bounds can only grow: the current bounds are merged with the new interval,
		/// with no full rescan.
		/// </summary>
		private void ComputeTimeInterval(DateTimeInterval interval)
		{
			interval.Union(RealBounds);
			SetTimeInterval(interval, false);
		}
		private void ComputeTimeInterval()
		{
			DateTimeInterval interval = GanttModel != null? GanttModelUtil.ComputeActivityCollectionInterval(GanttModel.Activities): DateTimeInterval.Empty;
			SetTimeInterval(interval, false);
		}
		private void ActivitiesChanged(Object sender, ActivitiesChangeEventArgs e)
		{
			// Without valid bounds there is nothing to update step by step, so the bounds are
			// rebuilt from scratch.
			if (EmptyInterval)
			{
				ComputeTimeInterval();
				return;
			}
			switch (e.Action)
			{
				case ActivitiesAction.Add:
					if (e.Children.Length > 0)
					{
						ComputeTimeInterval(GanttModelUtil.MergeActivityIntervals(e.Children));
					}
					break;
				case ActivitiesAction.Delete:
					if (e.Children.Length > 0)
					{
						DateTimeInterval intervalToRemove = GanttModelUtil.MergeActivityIntervals(e.Children);
						// The bounds need rebuilding only when removed activities sat at an edge
						// of the bounds; removing an inner activity cannot shrink them.
						if (RealBounds.Start == intervalToRemove.Start || RealBounds.End == intervalToRemove.End)
						{
							// re-compute from scratch
							ComputeTimeInterval();
						}
					}
					break;
				case ActivitiesAction.PropertyChange:
					if (e.TimeEvent)
					{
						DateTimeInterval newInterval = e.Activity.TimeInterval;
						DateTimeInterval oldInterval;
						int changeType;
						if (e.Property == "Duration")
						{
							// Activity.Duration has just changed
							oldInterval = new DateTimeInterval(e.Activity.StartTime, (TimeSpan)e.OldValue);
							changeType = 0;
						}
						else if (e.Property == "TimeInterval")
						{
							// Activity.TimeInterval has just changed
							oldInterval = (DateTimeInterval)e.OldValue;
							changeType = 1;
						}
						else
						{
							changeType = -1;
							oldInterval = DateTimeInterval.Empty;
						}

						// there is nothing smarter to do than compare the new activity interval
						// with the old...
						bool mayHaveDecreased = false;
						// The bounds can shrink only when an activity that sat on an edge moves
						// inward; then the whole collection is rescanned. When an activity moves
						// past the current bounds, merging the new interval is enough.
						bool recompute = changeType == -1; // forced for unknown event type
						if (!recompute && changeType == 1) // not for duration change
						{
							if (newInterval.Start > oldInterval.Start)
							{
								// start has increased
								if (oldInterval.Start == RealBounds.Start)
								{
									// re-compute from scratch
									recompute = true;
								}
							}
							else if (newInterval.Start < RealBounds.Start)
							{
								// start has decreased
								mayHaveDecreased = true;
							}
						}
						if (!recompute)
						{
							if (newInterval.End < oldInterval.End)
							{
								// end has decreased
								if (oldInterval.End == RealBounds.End)
								{
									// re-compute from scratch
									recompute = true;
								}
							}
							else if (newInterval.End > RealBounds.End)
							{
								// end has increased
								mayHaveDecreased = true;
							}
						}
						if (recompute)
						{
							ComputeTimeInterval();
						}
						else if (mayHaveDecreased)
						{
							// start or end has moved beyond the current bounds
							ComputeTimeInterval(newInterval);
						}
					}
					break;
				default: 
					ComputeTimeInterval();
					break;
			}
		}
	}
}
