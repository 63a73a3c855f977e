/*
 * Keeps a time range that spans the reservations of one resource in its Gantt model. The range is
 * rebuilt with GanttModelUtil.MergeResourceIntervals when the resource or model changes, and when
 * activities or reservations change it is either widened by a union with RealBounds or rebuilt.
 * The model is always taken from the resource: OnGanttModelChanging throws unless the Resource
 * setter raised _resourceChanging. Model event handlers are attached in OnGanttModelChanged and
 * detached in OnGanttModelChanging.
 */
using System;
using PrineNex.Common.Gantt.Data;
using ActivitiesChangeEventArgs = PrineNex.Common.Gantt.Data.ActivitiesChangeEventArgs;
using ReservationsChangeEventArgs = PrineNex.Common.Gantt.Data.ReservationsChangeEventArgs;

namespace PrineNex.Common.Gantt
{
    /// <summary>
    /// A ITimeRange useful for a resource (same as ActivityTimeRange).
    /// It covers the whole Resource activities represented in the Gantt Model.
    /// </summary>
    public class ResourceTimeRange : GanttTimeRange
    {
        private IResource _resource;
        /// <summary>
        /// True only while the Resource setter assigns GanttModel, so OnGanttModelChanging can
        /// allow that change and reject every other one.
        /// </summary>
        private bool _resourceChanging;
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimeRange"/> class.
        /// </summary>
        public ResourceTimeRange()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimeRange"/> class.
        /// </summary>
        public ResourceTimeRange(IResource resource) : base((IGanttModel)null)
        {
            // The base gets a null model, and this setter then takes the model from the resource.
            Resource = resource;
        }

        public IResource Resource
        {
            get { return _resource; }
            set
            {
                _resource = value;

                IGanttModel model = _resource != null ? _resource.GanttModel : null;

                // When the resource sits in the same model (or both are null), no model change
                // happens, so the interval is recomputed directly in the else branch.
                if (model != GanttModel)
                {
                    _resourceChanging = true;
                    GanttModel = model;
                    _resourceChanging = false;
                }
                else
                    ComputeTimeInterval();
            }
        }

        #region GanttTimeRange Methods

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
            // Assigning GanttModel from outside the Resource setter ends here with an exception.
            if (_resourceChanging == false)
                throw new InvalidOperationException("Cannot change the GanttModel property of a ResourceTimeRange !");

            if (GanttModel != null)
            {
                GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
                GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Grows the range to cover the given interval plus the current RealBounds, without a full
        /// recomputation.
        /// </summary>
        private void ComputeTimeInterval(DateTimeInterval interval)
        {
            interval.Union(RealBounds);
            SetTimeInterval(interval, false);
        }

        private void ComputeTimeInterval()
        {
            // A null resource yields DateTimeInterval.Empty.
            DateTimeInterval interval = Resource != null ? GanttModelUtil.MergeResourceIntervals(Resource) : DateTimeInterval.Empty;
            SetTimeInterval(interval, false);
        }

        private bool HasAValidReservation(IActivity activity)
        {
            foreach (object res in activity.Reservations)
            {
                // Interface types cannot overload ==, so this compares references to our exact
                // resource.
                if (((IReservation)res).Resource == Resource)
                    return true;
            }
            return false;
        }

        #endregion

        #region GanttModel Events

        private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
        {
            // If an activity has a reservation with our resource, check the time
            if (e.TimeEvent && e.Action == Data.ActivitiesAction.PropertyChange && HasAValidReservation(e.Activity))
            {
                DateTimeInterval newInterval = e.Activity.TimeInterval;
                DateTimeInterval oldInterval;

                int type;

                // A Duration change keeps the start, so only the end is compared later, with the
                // old end built from the start and the old duration. Any other time property
                // forces a full recompute.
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
                bool compute = type == -1;

                if (!compute)
                {
                    if (type == 1)
                    {
                        // If the start moved later and used to be the range start, that activity
                        // may have defined the bound, so everything is recomputed. If it moved
                        // earlier than the bound, a union is enough.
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
                        // Example: with RealBounds 1..10 and an activity at 8..10, moving it to
                        // 8..12 sets outside and unions to 1..12. Moving it to 8..9 shrinks an end
                        // that equalled 10, so the range is recomputed in full.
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
            // An empty range cannot be widened meaningfully, so it is rebuilt from scratch.
            if (EmptyInterval)
            {
                ComputeTimeInterval();
                return;
            }

            if (e.Action == ReservationsAction.Add)
            {
                // Only the added reservations that belong to this resource can widen the range.
                IReservation[] reservations = GanttModelUtil.GetReservations(e.Reservations, Resource);
                if (reservations.Length != 0)
                    ComputeTimeInterval(GanttModelUtil.MergeReservationIntervals(reservations));
            }
            else if (e.Action == ReservationsAction.Delete)
            {
                IReservation[] reservations = GanttModelUtil.GetReservations(e.Reservations, Resource);
                if (reservations.Length != 0)
                {
                    DateTimeInterval interval = GanttModelUtil.MergeReservationIntervals(reservations);
                    // Deleted reservations only matter if they touched a bound. Inner deletions
                    // leave the range unchanged.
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
