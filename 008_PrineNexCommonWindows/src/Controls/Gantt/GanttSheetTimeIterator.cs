/*
 * Steps times for interactive dragging on a Gantt sheet. A DefaultTimeIterator makes the raw step,
 * and the result is then snapped to working time from a calendar chosen by the sheet's current
 * interaction. Without a GanttSheet, no calendar is found and times pass through as stepped. An
 * end drag snaps backward; every other snapping drag snaps forward.
 */
using System;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Gantt;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    internal class GanttSheetTimeIterator : ITimeIterator
    {
        GanttSheet _sheet;
        DefaultTimeIterator _timeIterator;

        /// <summary>
        /// Subscriptions are ignored, so this event is never raised for callers.
        /// </summary>
        event EventHandler ITimeIterator.TimeIteratorChanged
        {
            add { }
            remove { }
        }

        public GanttSheetTimeIterator(TimeUnit unit, int steps)
        {
            _timeIterator = new DefaultTimeIterator(unit, steps);
        }

        public GanttSheet GanttSheet
        {
            get { return _sheet; }
            set { _sheet = value; }
        }

        private ActivityBarStyle.HitTestInfo InteractiveBarStyleInfo
        {
            get
            {
                // Only activity, schedule and reservation sheets report interaction state; any
                // other sheet, or no sheet, yields the default info.
                if (_sheet is ActivitySheet)
                    return ((ActivitySheet)_sheet).InteractiveBarStyleInfo;
                
                if (_sheet is ScheduleSheet)
                    return ((ScheduleSheet)_sheet).InteractiveBarStyleInfo;
                
                if (_sheet is ReservationSheet)
                    return ((ReservationSheet)_sheet).InteractiveBarStyleInfo;

                return default(ActivityBarStyle.HitTestInfo);
            }
        }

        private WorkCalendar GetCalendar()
        {
            // Moving a whole bar is never snapped.
            if (InteractiveBarStyleInfo.Type == ActivityBarStyle.HitTestType.BarMove)
                return null;

            SchedulingActivity activity = null;
            SchedulingResource resource = null;

            if (_sheet is ActivitySheet)
                activity = ((ActivitySheet)_sheet).InteractiveActivity as SchedulingActivity;
            else
                if (_sheet is ScheduleSheet)
                {
                    activity = ((ScheduleSheet)_sheet).InteractiveReservation.Activity as PrineNex.Common.Gantt.Data.SchedulingActivity;
                    resource = ((ScheduleSheet)_sheet).InteractiveReservation.Resource as PrineNex.Common.Gantt.Data.SchedulingResource;
                }

            // No snapping without an activity, or once the activity has an actual start time.
            // Otherwise the calendar comes from the resource, then the activity, then the project
            // model, in that order; a reservation sheet supplies no activity here.
            if (activity == null || activity.ActualStartTime != ProjectSchedulingModel.DateUnknown)
                return null;
            if (resource != null && resource.Calendar != null)
                return resource.Calendar;
            if (activity != null && activity.Calendar != null)
                return activity.Calendar;

            ProjectSchedulingModel m = _sheet.GanttModel as ProjectSchedulingModel;
            if (m == null)
                return null;
            return m.Calendar;
        }

        public DateTime GetPreviousTime(DateTime time)
        {
            time = _timeIterator.GetPreviousTime(time);

            // Snapping follows the drag type, not the step direction: an end drag moves to the
            // previous working time, other drags to the next one, and a time with no such working
            // time stays as stepped.
            WorkCalendar calendar = GetCalendar();
            if (calendar != null)
                if (InteractiveBarStyleInfo.Type != ActivityBarStyle.HitTestType.BarEndDrag)
                {
                    if (calendar.HasNextWorkingTime(time))
                        time = calendar.NextWorkingTime(time);
                }
                else
                {
                    if (calendar.HasPreviousWorkingTime(time))
                        time = calendar.PreviousWorkingTime(time);
                }
            return time;
        }

        public DateTime GetNextTime(DateTime time)
        {
            // Applies the same snapping rule as GetPreviousTime after the forward step.
            time = _timeIterator.GetNextTime(time);

            WorkCalendar calendar = GetCalendar();
            if (calendar != null)
                if (InteractiveBarStyleInfo.Type != ActivityBarStyle.HitTestType.BarEndDrag)
                {
                    if (calendar.HasNextWorkingTime(time))
                        time = calendar.NextWorkingTime(time);
                }
                else
                {
                    if (calendar.HasPreviousWorkingTime(time))
                        time = calendar.PreviousWorkingTime(time);
                }

            return time;
        }
    }
}
