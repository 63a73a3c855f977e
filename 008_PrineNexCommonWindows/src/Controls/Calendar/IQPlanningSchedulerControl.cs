/*
 * Shows the activities of a Gantt model as read-only appointments in a scheduler and records where
 * certain icons are drawn on them. Setting the model and then showing the control, or changing
 * ActivityFilter, runs OnVisibleChanged. That binds every activity except project summaries and
 * reservations through the lazily built field mappings, then applies a filter expression chosen
 * from ActivityFilter. While appointments paint, the pixel positions of reservation, attachment
 * and constraint icons are stored on each source activity. Scrolling, resizing, view changes and
 * interval changes clear those positions through ResetLocations, so the next paint rebuilds them.
 * Work hours come from Calendar for the queried day, and selection helpers map appointments back
 * to their source rows.
 */
using DevExpress.XtraScheduler;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Common.Gantt;
using DevExpress.XtraScheduler.Native;
using DevExpress.XtraScheduler.Drawing;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Windows.Controls.Calendar
{
    public class IQPlanningSchedulerControl : IQSchedulerControl
    {
        private BaseGanttModel _ganttModel;
        private AppointmentMappingInfo _mappingInfo;
        private AppointmentCustomFieldMappingCollection _customFieldMappingCollection;
        private SchedulePlanningFilters _activityFilter;
        private bool _showCriticalPath;


        /// <summary>
        /// When null, QueryWorkTime falls back to fixed hours instead of per-weekday working times.
        /// </summary>
        public WorkCalendar Calendar
        {
            get;
            set;
        }

        public SchedulePlanningFilters ActivityFilter
        {
            get
            {
                return _activityFilter;
            }
            set
            {
                // Setting the filter rebinds at once, but only while the control is visible and a
                // model is set; otherwise it takes effect on the next bind.
                _activityFilter = value;
                OnVisibleChanged();
            }
        }

        public BaseGanttModel GanttModel
        {
            get
            {
                return _ganttModel;
            }
            // Setting the model does not rebind by itself; the appointments change only when
            // OnVisibleChanged next runs.
            set
            {
                _ganttModel = value;
            }
        }

        /// <summary>
        /// Built once on first access and then reused. It maps the activity properties StartTime,
        /// EndTime, Name and PlanningId to the appointment's start, end, subject and id.
        /// SetSelected looks appointments up by a Guid parsed from an id string.
        /// </summary>
        public AppointmentMappingInfo MappingInfo
        {
            get
            {
                if (_mappingInfo == null)
                {
                    _mappingInfo = new AppointmentMappingInfo();
                    _mappingInfo.Start = "StartTime";
                    _mappingInfo.End = "EndTime";
                    _mappingInfo.Subject = "Name";
                    _mappingInfo.AppointmentId = "PlanningId";
                }

                return _mappingInfo;
            }
        }

        /// <summary>
        /// Built once on first access; it exposes six Boolean activity properties as custom fields
        /// under the same names, and the expressions from GetFilterString refer to WorkComplete
        /// among them.
        /// </summary>
        public AppointmentCustomFieldMappingCollection CustomFieldMappingCollection
        {
            get
            {
                if (_customFieldMappingCollection == null)
                {
                    _customFieldMappingCollection = new AppointmentCustomFieldMappingCollection();
                    _customFieldMappingCollection.Add(new AppointmentCustomFieldMapping("WorkComplete", "WorkComplete", FieldValueType.Boolean));
                    _customFieldMappingCollection.Add(new AppointmentCustomFieldMapping("Milestone", "Milestone", FieldValueType.Boolean));
                    _customFieldMappingCollection.Add(new AppointmentCustomFieldMapping("IsSummary", "IsSummary", FieldValueType.Boolean));
                    _customFieldMappingCollection.Add(new AppointmentCustomFieldMapping("Critical", "Critical", FieldValueType.Boolean));
                    _customFieldMappingCollection.Add(new AppointmentCustomFieldMapping("IsVIP", "IsVIP", FieldValueType.Boolean));
                    _customFieldMappingCollection.Add(new AppointmentCustomFieldMapping("IsActiveProject", "IsActiveProject", FieldValueType.Boolean));
                }

                return _customFieldMappingCollection;
            }
        }

        public bool ShowCriticalPath
        {
            get
            {
                return _showCriticalPath;
            }
            set
            {
                _showCriticalPath = value;
            }
        }

        /// <summary>
        /// Every event that can move appointments on screen is wired to ResetLocations, so cached
        /// icon positions are dropped whenever the layout may change.
        /// </summary>
        public IQPlanningSchedulerControl()
        {
            VisibleChanged += IQPlanningSchedulerControl_VisibleChanged;
            QueryWorkTime += IQPlanningSchedulerControl_QueryWorkTime;

            CustomDrawAppointment += IQPlanningSchedulerControl_CustomDrawAppointment;

            Resize += IQPlanningSchedulerControl_Resize;
            ActiveViewChanging += IQPlanningSchedulerControl_ActiveViewChanging;
            DayView.TopRowTimeChanged += DayView_TopRowTimeChanged;

            VisibleIntervalChanged += IQPlanningSchedulerControl_VisibleIntervalChanged;

            // Users cannot resize, edit or drag any appointment, so the scheduler only reflects
            // the bound model.
            OptionsCustomization.AllowAppointmentResize = UsedAppointmentType.None;
            OptionsCustomization.AllowAppointmentEdit = UsedAppointmentType.None;
            OptionsCustomization.AllowAppointmentDrag = UsedAppointmentType.None;
        }

        private void IQPlanningSchedulerControl_VisibleIntervalChanged(object sender, EventArgs e)
        {
            ResetLocations();
        }

        private void DayView_TopRowTimeChanged(object sender, ChangeEventArgs e)
        {
            ResetLocations();
        }

        private void IQPlanningSchedulerControl_ActiveViewChanging(object sender, ActiveViewChangingEventArgs e)
        {
            ResetLocations();
        }

        private void IQPlanningSchedulerControl_Resize(object sender, EventArgs e)
        {
            ResetLocations();
        }

        public void ResetLocations()
        {
            // Only appointments of the active view are cleared. Each source object is cast to
            // IIQSchedulerActivity and its three position lists are emptied, so the next
            // CustomDrawAppointment pass refills them from the new layout.
            foreach (var appointment in ActiveView.GetAppointments())
            {
                var activity = appointment.GetSourceObject(DataSource) as IIQSchedulerActivity;

                activity.PosDocumentIcon.Clear();
                activity.PosPlanningReservationIcon.Clear();
                activity.PosConstraintIcon.Clear();
            }
        }

        private void IQPlanningSchedulerControl_CustomDrawAppointment(object sender, CustomDrawObjectEventArgs e)
        {
            // Default drawing runs first so the image items and their bounds are laid out before
            // they are read.
            e.DrawDefault();

            var itemInfo = e.ObjectInfo as AppointmentViewInfo;

            if (itemInfo != null)
            {
                IIQSchedulerActivity activity = null;

                // Each icon is recognised by its image Tag string. The source activity is looked
                // up at most once per appointment, on the first matching icon, and reused for the
                // rest.
                foreach (var childItem in itemInfo.Items.OfType<ViewInfoImageItem>())
                {
                    if ((string)childItem.Image.Tag == "NodeIcon_IsReservation")
                    {
                        if (activity == null)
                        {
                            activity = itemInfo.Appointment.GetSourceObject(DataSource) as IIQSchedulerActivity;
                        }

                        if (activity != null)
                        {
                            // Only the top-left corner is kept. The Contains check stops repeated
                            // paints of the same layout from adding duplicates; for example,
                            // painting twice at (40,12) leaves one entry.
                            var childBounds = new Point(childItem.Bounds.X, childItem.Bounds.Y);

                            if (!activity.PosPlanningReservationIcon.Contains(childBounds))
                            {
                                activity.PosPlanningReservationIcon.Add(childBounds);
                            }
                        }
                    }
                    else if ((string)childItem.Image.Tag == "NodeIcon_Attachment")
                    {
                        if (activity == null)
                        {
                            activity = itemInfo.Appointment.GetSourceObject(DataSource) as IIQSchedulerActivity;
                        }

                        if (activity != null)
                        {
                            var childBounds = new Point(childItem.Bounds.X, childItem.Bounds.Y);

                            if (!activity.PosDocumentIcon.Contains(childBounds))
                            {
                                activity.PosDocumentIcon.Add(childBounds);
                            }
                        }
                    }
                    else if ((string)childItem.Image.Tag == "NodeIcon_Constraints")
                    {
                        if (activity == null)
                        {
                            activity = itemInfo.Appointment.GetSourceObject(DataSource) as IIQSchedulerActivity;
                        }

                        if (activity != null)
                        {
                            var childBounds = new Point(childItem.Bounds.X, childItem.Bounds.Y);

                            if (!activity.PosConstraintIcon.Contains(childBounds))
                            {
                                activity.PosConstraintIcon.Add(childBounds);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the work times for the queried day with the calendar's intervals for that day
        /// of the week. If the calendar returns null for that day, the scheduler's existing work
        /// times stay unchanged.
        /// </summary>
        private void IQPlanningSchedulerControl_QueryWorkTime(object sender, QueryWorkTimeEventArgs e)
        {
            if (Calendar != null)
            {
                var workTimes = Calendar.GetWorkingTimes(e.Interval.Start.DayOfWeek);

                if (workTimes != null)
                {
                    e.WorkTimes.Clear();
                    e.WorkTimes.AddRange(workTimes.Select(w => { return new TimeOfDayInterval(w.StartTime, w.EndTime); }).ToArray());
                }
            }
            else
            {
                // Without a calendar, the day and work-week views get a fixed 08:00 to 16:00
                // working day.
                DayView.WorkTime.Start = new TimeSpan(8, 0, 0);

                WorkWeekView.WorkTime.Start = new TimeSpan(8, 0, 0);
                DayView.WorkTime.End = new TimeSpan(16, 0, 0);
                WorkWeekView.WorkTime.End = new TimeSpan(16, 0, 0);
            }
        }

        private void IQPlanningSchedulerControl_VisibleChanged(object sender, EventArgs e)
        {
            OnVisibleChanged();
        }

        public void OnVisibleChanged()
        {
            // Binding is skipped while hidden or when no model is set. BeginUpdate and EndUpdate
            // in try/finally keep the update batch balanced even if binding throws.
            if (Visible && GanttModel != null)
            {
                try
                {
                    this.BeginUpdate();

                    var activities = GanttModel.AllActivities.OfType<IGanttActivity>();
                    // Project summaries and reservations are excluded here, so they never become
                    // appointments.
                    activities = activities.Where(a => !a.IsProjectSummary && !a.IsReservation);

                    this.DataBind(activities, MappingInfo, CustomFieldMappingCollection);
                    // The filter is applied after binding, on the data source's appointment
                    // storage, so it works on the freshly bound set.
                    this.DataSource.Appointments.Filter = GetFilterString();
                }
                finally
                {
                    this.EndUpdate();
                }
            }
        }

        /// <summary>
        /// The id of a single selected appointment is captured before the base refresh. If the
        /// refresh leaves nothing selected, SetSelected reselects it. When zero or several
        /// appointments were selected, no selection is restored.
        /// </summary>
        public override void RefreshData()
        {
            string activityId = String.Empty;

            var selectedAppointments = this.SelectedAppointments;

            if (selectedAppointments.Count() == 1)
            {
                activityId = selectedAppointments.ElementAt(0).Id.ToString();
            }

            base.RefreshData();

            if (activityId != String.Empty && this.SelectedAppointments.Count() == 0)
            {
                SetSelected(activityId, true);
            }
        }

        /// <summary>
        /// Returns one entry per selected appointment, in selection order. An entry is null when
        /// its row is not a T, because the as-cast does not throw.
        /// </summary>
        public IEnumerable<T> GetSelectedActivities<T>() where T : class
        {
            var list = new List<T>();

            foreach(var appointment in this.SelectedAppointments)
            {
                var activity = appointment.GetRow(DataSource) as T;
                list.Add(activity);
            }

            return list;
        }

        /// <summary>
        /// Hit-tests the active view at a point in client coordinates. Returns null when the point
        /// is not on an appointment or its source object is not a T.
        /// </summary>
        public T GetActivityAt<T>(Point clientPoint) where T : class
        {
            var hitInfo = ActiveView.ViewInfo.CalcHitInfo(clientPoint, false);

            if (hitInfo.HitTest == SchedulerHitTest.Appointment)
            {
                return ((AppointmentViewInfo)hitInfo.ViewInfo).Appointment.GetSourceObject(DataSource) as T;
            }

            return default(T);
        }

        /// <summary>
        /// Always clears the current selection first. If activityId parses as a Guid and matches an
        /// appointment, that appointment is selected and its start is returned; otherwise null is
        /// returned and nothing stays selected.
        /// </summary>
        public DateTime? SetSelected(string activityId, bool value)
        {
            DateTime? activityDate = null;

            try
            {
                this.BeginUpdate();

                this.SelectedAppointments.Clear();

                Guid id = Guid.Empty;

                if (Guid.TryParse(activityId, out id))
                {
                    var appointment = DataSource.Appointments.GetAppointmentById(id);

                    if (appointment != null)
                    {
                        activityDate = appointment.Start;

                        bool intervalVisible = false;

                        // If no visible interval contains the start, the view jumps to that date
                        // with SelectDate, so the selected appointment is on screen.
                        foreach (var interval in this.ActiveView.GetVisibleIntervals())
                        {
                            if (interval.Contains(appointment.Start))
                            {
                                intervalVisible = true;
                                break;
                            }
                        }

                        if (!intervalVisible)
                        {
                            this.SelectDate(appointment.Start);
                        }

                        this.SelectedAppointments.Add(appointment);
                    }
                }
            }
            finally
            {
                this.EndUpdate();
            }

            return activityDate;
        }

        /// <summary>
        /// Only the two completion filters produce an expression, comparing the WorkComplete custom
        /// field with 1. Every other value yields an empty string, which OnVisibleChanged assigns
        /// as the storage filter.
        /// </summary>
        private string GetFilterString()
        {
            string filter = String.Empty;

            switch (ActivityFilter)
            {
                case SchedulePlanningFilters.OnlyCompletedActivities:
                    filter = "WorkComplete == 1";
                    break;
                case SchedulePlanningFilters.OnlyUncompletedNonGroupActivities:
                    filter = "WorkComplete != 1";
                    break;
                case SchedulePlanningFilters.OnlyStarted:
                case SchedulePlanningFilters.OnlyCritical:
                case SchedulePlanningFilters.OnlyOnMonth:
                case SchedulePlanningFilters.OnlyOnTime:
                case SchedulePlanningFilters.None:
                    filter = String.Empty;
                    break;
                default:
                    break;
            }

            return filter;
        }
    }
}
