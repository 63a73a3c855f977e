/*
 * Shows business objects as read-only appointments in a DevExpress scheduler styled after the
 * configured Outlook version, with custom tooltips, date navigation and a saved timeline zoom. The
 * constructor turns off all editing and the context menu, then hooks custom-draw handlers and
 * applies fonts according to OutlookAppConfig. DataBind copies mappings into a storage created on
 * first use of DataSource, points it at the list and reselects previously selected appointments by
 * Id. Any change to the storage's appointments queues a RefreshData on the UI thread. The timeline
 * zoom is an index into the seven scales that ResetTimeLineViewScales builds, read by
 * GetTimeLineZoomLevel and rebuilt by RestoreTimeLineZoomLevel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data.Helpers;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraScheduler;
using DevExpress.XtraScheduler.Drawing;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Configuration;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Views;
using Microsoft.Win32;
using DevExpress.Skins;
using DefaultBoolean = DevExpress.Utils.DefaultBoolean;
using ToolTipControllerShowEventArgs = DevExpress.Utils.ToolTipControllerShowEventArgs;
using TimeRuler = DevExpress.XtraScheduler.TimeRuler;
using TimeRulerViewInfo = DevExpress.XtraScheduler.Drawing.TimeRulerViewInfo;

namespace PrineNex.Common.Windows.Controls.Calendar
{
    public class IQSchedulerControl : SchedulerControl, IIQControl
    {
        /// <summary>
        /// Created on the first read of DataSource, which also makes it the control's Storage.
        /// </summary>
        private SchedulerStorage _dataSource;
        private bool _showStartEndTimeInAppointments;
        /// <summary>
        /// Cached result of GetFQN; an empty result is computed again on the next read.
        /// </summary>
        private string _fqn;
        /// <summary>
        /// Cached hosting view, filled lazily by CurrentView and cleared in Dispose.
        /// </summary>
        private IQView _currentView;

        #region Properties
        /// <summary>
        /// Every data-binding, selection and hit-test path in this class goes through this getter,
        /// so the storage and its change handler are set up on first use.
        /// </summary>
        public SchedulerStorage DataSource
        {
            get
            {
                if (_dataSource == null)
                {
                    _dataSource = new SchedulerStorage();

                    // Assigning the storage to the control is what makes its appointments appear;
                    // a Storage set from outside before this point is replaced here.
                    Storage = _dataSource;

                    //Attach the event handler to notify us when data has changed
                    Storage.AppointmentsChanged +=
                        Storage_AppointmentsChanged;
                }
                // Later reads return the same instance, so the change handler is attached only
                // once.
                return _dataSource;
            }
        }
        /// <summary>
        /// Produces the tooltip text for a hovered business object; when null the tooltip is still
        /// shown but with no text.
        /// </summary>
        public Func<BusinessObject, string> ToolTipTextMember { get; set; }
        /// <summary>
        /// Evaluated lazily so the name is built from the control's placement only when first asked
        /// for.
        /// </summary>
        public string FQN
        {
            get
            {
                if (string.IsNullOrEmpty(_fqn))
                {
                    _fqn = this.GetFQN();
                }
                return _fqn;
            }
        }

        /// <summary>
        /// Plain stored flag; setting it does not touch any view option in this class.
        /// </summary>
        public bool ShowStartEndTimeInAppointments
        {
            get
            {
                return _showStartEndTimeInAppointments;
            }
            set
            {
                _showStartEndTimeInAppointments = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Exposes the WinForms reset of hover tracking, which MouseHover needs to fire again while
        /// the pointer stays over the control.
        /// </summary>
        public void ResetMouseEvents()
        {
            ResetMouseEventArgs();
        }
        #endregion

        /// <summary>
        /// Opens in week view with every appointment edit, drag, resize and form turned off, so the
        /// control only displays and selects.
        /// </summary>
        public IQSchedulerControl()
        {
            ActiveViewType = SchedulerViewType.Week;

            //Set Event Handler for ToolTips
            MouseHover += IQSchedulerControl_MouseHover;

            //Mousebehaviour for Appointments
            OptionsCustomization.AllowAppointmentCreate = UsedAppointmentType.None;
            // UsedAppointmentType.None here and below blocks the action for every appointment, not
            // only for some.
            OptionsCustomization.AllowAppointmentDelete = UsedAppointmentType.None;
            OptionsCustomization.AllowAppointmentDrag = UsedAppointmentType.None;
            OptionsCustomization.AllowAppointmentEdit = UsedAppointmentType.None;
            OptionsCustomization.AllowAppointmentMultiSelect = false;
            OptionsCustomization.AllowAppointmentResize = UsedAppointmentType.None;
            // With editing forms disabled, a double-click on an appointment does not open the
            // built-in editor.
            OptionsCustomization.AllowDisplayAppointmentForm = AllowDisplayAppointmentForm.Never;
            OptionsCustomization.AllowInplaceEditor = UsedAppointmentType.None;

            //Hide selection bar
            TimelineView.SelectionBar.Visible = false;

            //Let the Appointment fill the height of the Row
            TimelineView.AppointmentDisplayOptions.AppointmentAutoHeight = true;

            // Timeline keeps a scrollbar while the other views rely on Auto so start and end times
            // show only when there is room.
            TimelineView.TimelineScrollBarVisible = true;
            MonthView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Auto;
            MonthView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Auto;
            DayView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Auto;
            DayView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Auto;            
            WorkWeekView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Auto;
            WorkWeekView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Auto;
            TimelineView.AppointmentDisplayOptions.EndTimeVisibility = AppointmentTimeVisibility.Auto;
            TimelineView.AppointmentDisplayOptions.StartTimeVisibility = AppointmentTimeVisibility.Auto;
            
            
            //OutLook Appearence
            OptionsView.ToolTipVisibility = ToolTipVisibility.Never;
            OptionsView.NavigationButtons.Visibility = NavigationButtonVisibility.Never;

            // A control-owned controller lets the hover handler show HTML super tips with these
            // limits.
            ToolTipController = new ToolTipController();

            ToolTipController.SuperTipMaxWidth = 600;
            ToolTipController.AllowHtmlText = true;
            ToolTipController.CloseOnClick = DefaultBoolean.True;
            ToolTipController.ToolTipStyle = ToolTipStyle.Windows7;
            // Tooltips hide after 2000 milliseconds or when clicked.
            ToolTipController.AutoPopDelay = 2000;
            ToolTipController.SuperTipMaxWidth = 600;

            // The handler hides the scheduler's context menu so no create or edit commands can be
            // reached.
            PopupMenuShowing += IQSchedulerControl_PopupMenuShowing;

            // Outlook 2013 and 2016 both get blanked ruler labels, hidden minute lines and
            // upper-case headers.
            if (OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2013 ||
                OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2016)
            {
                
                CustomDrawDayViewTimeRuler +=IQSchedulerControl_CustomDrawDayViewTimeRulerOL2013;
                CustomDrawDayOfWeekHeader += IQSchedulerControl_CustomDrawDayOfWeekHeader;
                CustomDrawDayHeader += IQSchedulerControl_CustomDrawDayHeader;
            }

            // Outlook 2010 only hides the minute lines on the time ruler.
            if (OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2010)
            {
                CustomDrawDayViewTimeRuler += IQSchedulerControl_CustomDrawDayViewTimeRulerOL2010;
            }

            // Runs after the handlers are attached; fonts depend on the same Outlook version
            // check.
            ApplyLayout();
        }

        /// <summary>
        /// Only Outlook 2013 receives the Segoe UI fonts, borderless frame and appointment colours;
        /// Outlook 2010 only gets a smaller ruler font and all versions, 2016 included, fall
        /// through to the bold appointment font at the end.
        /// </summary>
        private void ApplyLayout()
        {
            if (OutlookAppConfig.CurrentOutlookVersion == OutlookVersion.Outlook2013)
            {
                // One Font instance is shared by all header captions set below; each UseFont flag
                // is needed or the appearance ignores the font.
                var headerFont = new Font("Segoe UI", 10);

                DayView.Appearance.Selection.Font = headerFont;
                DayView.Appearance.Selection.Options.UseFont = true;

                DayView.Appearance.HeaderCaption.Font = headerFont;
                DayView.Appearance.HeaderCaption.Options.UseFont = true;

                DayView.Appearance.AlternateHeaderCaption.Font = headerFont;           
                DayView.Appearance.AlternateHeaderCaption.Options.UseFont = true;

                WorkWeekView.Appearance.HeaderCaption.Font = headerFont;
                WorkWeekView.Appearance.HeaderCaption.Options.UseFont = true;

                WorkWeekView.Appearance.AlternateHeaderCaption.Font = headerFont;
                WorkWeekView.Appearance.AlternateHeaderCaption.Options.UseFont = true;

                MonthView.Appearance.HeaderCaption.Font = headerFont;
                MonthView.Appearance.HeaderCaption.Options.UseFont = true;

                MonthView.Appearance.AlternateHeaderCaption.Font = headerFont;
                MonthView.Appearance.AlternateHeaderCaption.Options.UseFont = true;



                // Time ruler text uses a 6 point font, smaller than the headers, while month cell
                // captions use 12 points.
                headerFont = new Font("Segoe UI", 6);
                DayView.Appearance.TimeRuler.Font = headerFont;
                DayView.Appearance.TimeRuler.Options.UseFont = true;

                WorkWeekView.Appearance.TimeRuler.Font = headerFont;
                WorkWeekView.Appearance.TimeRuler.Options.UseFont = true;

                headerFont = new Font("Segoe UI", 12);
                MonthView.Appearance.TodayCellHeaderCaption.Font = headerFont;
                MonthView.Appearance.TodayCellHeaderCaption.Options.UseFont = true;
                MonthView.Appearance.CellHeaderCaption.Font = headerFont;
                MonthView.Appearance.CellHeaderCaption.Options.UseFont = true;

                MonthView.Appearance.Selection.Font = headerFont;
                MonthView.Appearance.Selection.Options.UseFont = true;
                

                // Appointments get a fixed light-blue fill with transparent borders to match the
                // flat Outlook 2013 look.
                BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;

                Appearance.Appointment.BackColor = Color.FromArgb(255, 205, 230, 247);
                Appearance.Appointment.BorderColor = Color.Transparent;

                // In the white colour scheme the ruler text is darkened to stay readable.
                if (OutlookAppConfig.CurrentApplicationColorScheme == OutlookColorScheme.White)
                {
                    DayView.Appearance.TimeRuler.ForeColor = Color.DarkSlateGray;
                    WorkWeekView.Appearance.TimeRuler.ForeColor = Color.DarkSlateGray;
                }
            }
            else if (OutlookAppConfig.CurrentOutlookVersion ==OutlookVersion.Outlook2010)
            {
                var headerFont = new Font("Segoe UI", 6.5F);
                DayView.Appearance.TimeRuler.Font = headerFont;
                DayView.Appearance.TimeRuler.Options.UseFont = true;

                WorkWeekView.Appearance.TimeRuler.Font = headerFont;
                WorkWeekView.Appearance.TimeRuler.Options.UseFont = true;
            }

            // Builds a bold variant of whatever appointment font is current, so it runs after any
            // font changes above.
            Appearance.Appointment.Font = new Font(Appearance.Appointment.Font, FontStyle.Bold);
        }

        /// <summary>
        /// Runs once per hover: finds the appointment under the pointer, shows its business
        /// object's text as an HTML super tip, or hides any tip when nothing is there.
        /// </summary>
        private void IQSchedulerControl_MouseHover(object sender, EventArgs e)
        {
            // MousePosition is in screen coordinates; the hit test needs client coordinates, while
            // ShowHint below takes the screen point again.
            var actualPosition = PointToClient(Control.MousePosition);

            // Returns null for anything but appointment content, for example the time ruler or an
            // empty cell.
            var hoveredObject = GetBusinessObjectAt<BusinessObject>(actualPosition);

            if (hoveredObject != null)
            {
                var ea = new ToolTipControllerShowEventArgs();
                var superTip = new SuperToolTip();
                var toolTipItem = new ToolTipItem();
                if (ToolTipTextMember != null)
                {
                    toolTipItem.Text = ToolTipTextMember(hoveredObject);
                }
                
                toolTipItem.AllowHtmlText = DefaultBoolean.True;
                // A fixed-width font keeps column-aligned tooltip text lined up.
                toolTipItem.Font = new Font("Consolas", 8.25F);
                toolTipItem.Appearance.Options.UseImage = false;
                toolTipItem.Appearance.Options.UseTextOptions = true;
                toolTipItem.Appearance.TextOptions.VAlignment = VertAlignment.Center;

                toolTipItem.MaxWidth = 600;


                superTip.MaxWidth = 600;
                superTip.FixedTooltipWidth = false;

                superTip.AllowHtmlText = DefaultBoolean.True;

                superTip.Items.Add(toolTipItem);

                ea.SuperTip = superTip;

                ea.AutoHide = true;
                ea.ToolTipType = ToolTipType.SuperTip;

                ea.AllowHtmlText = DefaultBoolean.True;
                
                // ea is always non-null here; the check that matters is that a controller exists.
                if (ToolTipController != null && ea != null)
                {
                    ToolTipController.ShowHint(ea, System.Windows.Forms.Control.MousePosition);
                }
            }
            else
            {
                if (ToolTipController != null)
                {
                    // Both hide calls are made so a tip still showing from the previous
                    // appointment disappears.
                    ToolTipController.HideHint();
                    ToolTipController.HideHintCore();
                }
            }

            // Without this reset WinForms raises MouseHover only once until the pointer leaves, so
            // moving to another appointment would show no new tip.
            ResetMouseEvents();
        }

        /// <summary>
        /// Rewrites the ruler's view info before painting: blanks "00" labels in the later half of
        /// its text items and collapses every minutes line to an empty rectangle.
        /// </summary>
        private void IQSchedulerControl_CustomDrawDayViewTimeRulerOL2013(object sender, CustomDrawObjectEventArgs e)
        {
            try
            {
                var ri = e.ObjectInfo as TimeRulerViewInfo;
                if (ri != null)
                {
                    IEnumerable<ViewInfoItem> qItems = ri.Items.OfType<ViewInfoTextItem>();
                    // Reversing and taking half keeps the last half of the text items; with 48
                    // text items, items 25 to 48 are checked and the first 24 keep their text.
                    qItems = qItems.Reverse().Take(qItems.Count() / 2);
                    foreach (var qItem in qItems)
                    {
                        var tItem = qItem as ViewInfoTextItem;
                        if (tItem != null && tItem.Text == "00")
                        {
                            tItem.Text = "";
                        }
                    }

                    var items = ri.Items.OfType<TimeRulerMinutesLineItem>();
                    foreach (var item in items)
                    {
                        var line = item as TimeRulerMinutesLineItem;
                        if (line != null)
                        {
                            // A zero-size rectangle leaves the line item in place but gives it
                            // nothing to draw.
                            line.Bounds = new Rectangle(0, 0, 0, 0);
                        }
                    }
                }
            }
            catch
            {
                // On any failure the event stays unhandled so the scheduler paints the ruler
                // itself, including whatever changes were already made.
                e.Handled = false;
            }
        }

        /// <summary>
        /// Same minutes-line removal as the 2013 handler but keeps all hour labels.
        /// </summary>
        private void IQSchedulerControl_CustomDrawDayViewTimeRulerOL2010(object sender, CustomDrawObjectEventArgs e)
        {
            try
            {
                var ri = e.ObjectInfo as TimeRulerViewInfo;
                if (ri != null)
                {
                    var items = ri.Items.OfType<TimeRulerMinutesLineItem>();
                    foreach (var item in items)
                    {
                        var line = item as TimeRulerMinutesLineItem;
                        if (line != null)
                        {
                            line.Bounds = new Rectangle(0, 0, 0, 0);
                        }
                    }
                }
            }
            catch
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Upper-cases the caption of each day header before it is painted.
        /// </summary>
        private void IQSchedulerControl_CustomDrawDayHeader(object sender, CustomDrawObjectEventArgs e)
        {
            var dayHeader = e.ObjectInfo as DayHeader;
            if (dayHeader != null)
            {
                dayHeader.Caption = dayHeader.Caption.ToUpper();
            }
        }

        /// <summary>
        /// Upper-cases the day-of-week captions, as in month view columns.
        /// </summary>
        private void IQSchedulerControl_CustomDrawDayOfWeekHeader(object sender, CustomDrawObjectEventArgs e)
        {
            var dayOfWeekHeader = e.ObjectInfo as DayOfWeekHeader;
            if (dayOfWeekHeader != null)
            {
                dayOfWeekHeader.Caption =
                    dayOfWeekHeader.Caption.ToUpper();
            }
        }

        /// <summary>
        /// Applies the configured skin once the control exists, but only when the control is not
        /// hosted in an IQView.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Design-time or handle-less creation must not change the global look and feel.
            if (DesignMode || IsDisposed || !IsHandleCreated) { return; }

            if (CurrentView == null)
            {
                var skin = OutlookAppConfig.CurrentStyle.GetLookAndFeelSkinName();
                // This sets the application-wide default skin as well as the control's own.
                UserLookAndFeel.Default.SetSkinStyle(skin);

                LookAndFeel.SetSkinStyle(skin);
                LookAndFeel.UseDefaultLookAndFeel = false;

                // Undefined and Outlook 2002 settings use the Windows XP theme instead of a skin.
                if (OutlookAppConfig.CurrentStyle.CurrentOutlookVersion == OutlookVersion.Undefined ||
                    OutlookAppConfig.CurrentStyle.CurrentOutlookVersion == OutlookVersion.Outlook2002)
                {
                    LookAndFeel.UseWindowsXPTheme = true;
                    LookAndFeel.UseDefaultLookAndFeel = false;
                    
                }
                else
                {
                    //Set the Skinstyle to the current Configuration
                    LookAndFeel.SetSkinStyle(skin);
                    LookAndFeel.UseWindowsXPTheme = false;
                }
            }
         }


        #region Functions

        /// <summary>
        /// Typed entry point for business object lists; both overloads share DataBindCore.
        /// </summary>
        public virtual void DataBind<T>(
            BusinessObjectList<T> businessObjectList,
            AppointmentMappingInfo mappingInfo, 
            AppointmentCustomFieldMappingCollection customMappingInfo)
            where T : BusinessObject
        {
            DataBindCore(businessObjectList, mappingInfo, customMappingInfo);
        }

        /// <summary>
        /// Accepts any sequence; its elements are read through the mappings, not through
        /// BusinessObject.
        /// </summary>
        public virtual void DataBind<T>(
            IEnumerable<T> list, 
            AppointmentMappingInfo mappingInfo,
            AppointmentCustomFieldMappingCollection customMappingInfo)
        {
            DataBindCore(list, mappingInfo, customMappingInfo);
        }

        /// <summary>
        /// Rebinds the storage to a new list while keeping the selection of appointments whose Id
        /// still exists.
        /// </summary>
        private void DataBindCore(
            object list, 
            AppointmentMappingInfo mappingInfo, 
            AppointmentCustomFieldMappingCollection customMappingInfo)
        {
            try
            {
                // Layout and scheduler updates are suspended so the remapping and rebinding
                // repaint once; the finally block resumes both even if binding throws.
                SuspendLayout();
                BeginUpdate();
                // The selection is copied before rebinding because it is rebuilt from Ids
                // afterwards.
                var selectedAppointments = SelectedAppointments.ToList();
                // Mappings are applied before the list is assigned so the storage reads the new
                // list with the new field names.
                ApplyMapping(mappingInfo);

                if (customMappingInfo != null)
                {
                    // Custom field mappings are appended to those already in the storage.
                    ApplyMapping(customMappingInfo);
                }

                //Reset DataSource
                DataSource.Resources.DataSource = null;
                // Clearing first forces the storage to reload even when the same list instance is
                // bound again.
                DataSource.Appointments.DataSource = null;

                //Set DataSource to our ConnectionList
                DataSource.Appointments.DataSource = list;

                // Each previous selection is looked up by Id in the rebound storage; appointments
                // whose Id vanished are dropped from the selection.
                foreach (var selectedAppointment in selectedAppointments)
                {
                    var appointment = DataSource.Appointments.GetAppointmentById(selectedAppointment.Id);
                    if (appointment != null)
                    {
                        SelectedAppointments.Add(appointment);
                    }
                }
            }
            finally
            {
                EndUpdate();
                
                ResumeLayout(true);
            }
        }

        /// <summary>
        /// Copies every public read-write property of mappingInfo onto the storage's mappings by
        /// reflection, so unset properties overwrite existing values too.
        /// </summary>
        private void ApplyMapping(AppointmentMappingInfo mappingInfo)
        {
            foreach (var prop in mappingInfo.GetType().GetProperties())
            {
                if (prop.CanRead && prop.CanWrite)
                {
                    var t = prop.GetValue(mappingInfo, null);
                    // The PropertyInfo comes from mappingInfo's runtime type, so the storage's
                    // Mappings object has to be an instance of the type declaring each property.
                    prop.SetValue(DataSource.Appointments.Mappings, t, null);
                }
            }
        }

        private void ApplyMapping(AppointmentCustomFieldMappingCollection mappingInfo)
        {
            // Adds the given mappings to the storage's collection in one call.
            DataSource.Appointments.CustomFieldMappings.AddRange(mappingInfo);
        }

        /// <summary>
        /// Returns the first selected object, or null when nothing is selected.
        /// </summary>
        public T GetSelectedBusinessObject<T>()
            where T : BusinessObject
        {
            var res = GetSelectedBusinessObjects<T>();
            return res.Count > 0 ? res[0] : null;
        }

        /// <summary>
        /// Yields one entry per selected appointment in selection order; a row that is not a T is
        /// added as null, so the count always equals the selection count.
        /// </summary>
        public BusinessObjectList<T> GetSelectedBusinessObjects<T>()
            where T : BusinessObject
        {
            var res = new BusinessObjectList<T>();

            foreach (var appointment in SelectedAppointments)
            {
                var bo = appointment.GetRow(DataSource) as T;
                res.Add(bo);
            }
            return res;
        }

        /// <summary>
        /// A null object clears the selection; otherwise selection is done by primary key.
        /// </summary>
        public void SetSelectedBusinessObject(BusinessObject businessObject)
        {
            if (businessObject == null)
            {
                SelectedAppointments.Clear();
                return;
            }

            SetSelectedBusinessObject(businessObject.PrimaryKeyValue);
        }

        /// <summary>
        /// Guid.Empty returns with the selection unchanged, unlike the null object case which
        /// clears it.
        /// </summary>
        public void SetSelectedBusinessObject(Guid primaryKey)
        {
            if (primaryKey == Guid.Empty)
            {
                return;
            }
            SelectedAppointments.Clear();
            // Appointments are found by their Id, so this only finds one when the mapping puts the
            // primary key into the appointment Id.
            var appointment = (DataSource.Appointments.GetAppointmentById(primaryKey));
            if (appointment != null)
            {
                SelectedAppointments.Add(appointment);
            }
        }

        /// <summary>
        /// Disables, hides and closes the popup and hides each item so no context menu is shown for
        /// any scheduler area.
        /// </summary>
        private void IQSchedulerControl_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            e.Menu.Enabled = false;
            e.Menu.Visible = false;

            e.Menu.HidePopup();

            for (var i = 0; i < e.Menu.Items.Count; i++)
            {
                e.Menu.Items[i].Visible = false;
            }
        }

        /// <summary>
        /// Routes Today through SelectDate so week and timeline views center on the current date
        /// instead of starting at it.
        /// </summary>
        public override void GoToToday()
        {
            SelectDate(DateTime.Now);
        }

        /// <summary>
        /// Navigates to a date; week and timeline views center it and select that whole day, other
        /// views jump to it directly.
        /// </summary>
        public void SelectDate(DateTime date)
        {
            // Without an active view there are no visible intervals to measure.
            if (ActiveView == null)
            {
                return;
            }

            if (ActiveViewType == SchedulerViewType.Week ||
                ActiveViewType == SchedulerViewType.Timeline)
            {
                var interval = ActiveView.GetVisibleIntervals();

                if (interval == null)
                {
                    return;
                }

                // Moving back half the visible days centers the date: with 7 visible days, 7 / 2 =
                // 3, so a Thursday target starts the view on Monday.
                GoToDate(date - new TimeSpan(interval.Duration.Days / 2, 0, 0, 0));

                if (Storage != null)
                {
                    // A resource built with a null id is used to select the day when the storage
                    // has no resource to pass.
                    var resource = Storage.CreateResource(null);
                    if (resource != null)
                    {
                        // Selection always covers the full calendar day from midnight, whatever
                        // time of day date holds.
                        ActiveView.SetSelection(new TimeInterval(date.Date, new TimeSpan(24, 0, 0)), resource);
                    }
                }
            }
            else
            {
                GoToDate(date, ActiveViewType);

                // A day view showing seven days is recomputed as a Monday-to-Sunday week around
                // the new date.
                if (ActiveViewType == SchedulerViewType.Day &&
                    DayView != null &&
                    DayView.DayCount == 7)
                {
                    ApplyWeekView();
                }
            }
        }

        /// <summary>
        /// Steps back to the most recent given weekday and drops the time. DayOfWeek numbers Sunday
        /// as 0, so a Sunday with Monday as start gives 0 - 1 = -1, plus 7 = 6, and goes back six
        /// days; a Wednesday gives 3 - 1 = 2.
        /// </summary>
        private DateTime CalculateStartOfWeek(DateTime dt, DayOfWeek startOfWeek)
        {
            var diff = dt.DayOfWeek - startOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }
            return dt.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Shows the Monday-based week containing the current selection start as seven day columns
        /// in day view.
        /// </summary>
        public void ApplyWeekView()
        {
            // Read before switching the view type, since the switch can change the selected
            // interval.
            var provDate = SelectedInterval.Start;

            SetViewType(SchedulerViewType.Day);

            var timeIntervalCollection = new TimeIntervalCollection();

            for (var i = 0; i < 7; i++)
            {
                // Each column is one full day: Monday plus i days, i from 0 to 6.
                var interval = new TimeInterval(CalculateStartOfWeek(provDate.Date, DayOfWeek.Monday).AddDays(i), new TimeSpan(24, 0, 0));
                timeIntervalCollection.Add(interval);
            }

            DayView.SetVisibleIntervals(timeIntervalCollection);
        }

        /// <summary>
        /// Replaces the rulers in day and work-week views with one shared ruler that always shows
        /// the current time and no minutes.
        /// </summary>
        public void ResetTimeRuler()
        {
            DayView.TimeRulers.Clear();
            WorkWeekView.TimeRulers.Clear();

            var ruler1 = new TimeRuler();

            ruler1.ShowCurrentTime = CurrentTimeVisibility.Always;
            ruler1.ShowMinutes = false;

            DayView.TimeRulers.Add(ruler1);
            // The same TimeRuler instance is added to both views, so changing it later affects
            // both.
            WorkWeekView.TimeRulers.Add(ruler1);
        }

        /// <summary>
        /// Sets the scalings for Timelineview
        /// </summary>
        public void ResetTimeLineViewScales()
        {
            // The index of each scale added below is what the zoom level methods rely on: 0 year,
            // 1 quarter, 2 month, 3 week, 4 day, 5 hour, 6 fifteen minutes.
            TimelineView.Scales.Clear();

            //Add a scale "Year"
            var yearScale = new TimeScaleYear();
            // Year, quarter and month start enabled, matching zoom level 0.
            yearScale.Enabled = true;
            TimelineView.Scales.Add(yearScale);

            //Add a scale for "Quarter"
            var quarterScale = new TimeScaleQuarter();
            quarterScale.Enabled = true;
            TimelineView.Scales.Add(quarterScale);

            //Add a scale for "Month"
            var monthScale = new TimeScaleMonth();
            monthScale.Enabled = true;
            TimelineView.Scales.Add(monthScale);

            //Add a scale for "Week"
            var weekScale = new TimeScaleWeek();
            weekScale.Enabled = false;
            TimelineView.Scales.Add(weekScale);

            //Add a scale for "Day"
            var dayScale = new TimeScaleDay();
            dayScale.Enabled = false;
            TimelineView.Scales.Add(dayScale);

            //Add a scale for "Hour"
            var hourScale = new TimeScaleHour();
            hourScale.Enabled = false;
            TimelineView.Scales.Add(hourScale);

            //Add a scale for "Minute"
            var minuteScale = new TimeScale15Minutes();
            minuteScale.Enabled = false;
            TimelineView.Scales.Add(minuteScale);
        }
        

        //Set Specific View
        public void SetViewType(SchedulerViewType type)
        {
            // Only changes the view type; the date range is whatever the new view chooses.
            ActiveViewType = type;
        }
        
        /// <summary>
        /// Maps a CLR type, or its nullable form, to a scheduler custom field type; double maps to
        /// Decimal and anything unlisted, such as long, maps to Object.
        /// </summary>
        public static FieldValueType getFieldValueType(Type type)
        {
            if (type == typeof(bool) ||
                type == typeof(bool?))
            {
                return FieldValueType.Boolean;
            }

            if (type == typeof(string))
            {
                return FieldValueType.String;
            }

            if (type == typeof(int) ||
                type == typeof(int?))
            {
                return FieldValueType.Integer;
            }

            if (type == typeof(DateTime) ||
                type == typeof(DateTime?))
            {
                return FieldValueType.DateTime;
            }

            if (type == typeof(double) ||
                type == typeof(double?))
            {
                return FieldValueType.Decimal;
            }

            return FieldValueType.Object;
        }

        /// <summary>
        /// Opens HKCU\Software for writing and creates or opens the control settings subkey beneath
        /// it; the caller receives the open key and is responsible for closing it.
        /// </summary>
        public RegistryKey GetRKControls()
        {
            try
            {
                var reg = Registry.CurrentUser.OpenSubKey("Software", true);
                return reg.CreateSubKey(ControlConfiguration.RegistryPathControlSettings);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Gets the Object which is at the given position
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="clientPoint">Position to check in client coordinates - for example Mouse position</param>
        /// <returns>The business object or null if no object was found</returns>
        public T GetBusinessObjectAt<T>(Point clientPoint)
            where T : BusinessObject
        {
            // Hit testing uses the active view's layout, so the result depends on which view is
            // shown.
            var hitInfo = ActiveView.ViewInfo.CalcHitInfo(clientPoint, false);

            // Only a hit on appointment content yields an object; the source row is cast to T,
            // giving null when it is of another type.
            return hitInfo.HitTest == SchedulerHitTest.AppointmentContent
                ? ((AppointmentViewInfo)(object)hitInfo.ViewInfo).Appointment.GetSourceObject(DataSource) as T
                : null;
        }

        /// <summary>
        /// Get the Zoom level for the Timeline View
        /// </summary>
        /// <returns>
        /// 0: Year
        /// 1: Quarter
        /// 2: Month
        /// 3: Week
        /// 4: Day
        /// </returns>
        public int GetTimeLineZoomLevel()
        {
            // Zero is also returned when there are no scales or none of the first five is enabled.
            var level = 0;
            if (TimelineView != null &&
                TimelineView.Scales != null &&
                TimelineView.Scales.Count > 0)
            {
                // The level is the index of the first enabled scale among the first five, which is
                // how RestoreTimeLineZoomLevel encodes it: level 2 disables scales 0 and 1 and
                // enables 2, so it reads back as 2.
                if (TimelineView.Scales[0].Enabled)
                {
                    level = 0;
                }
                else if (TimelineView.Scales[1].Enabled)
                {
                    level = 1;
                }
                else if (TimelineView.Scales[2].Enabled)
                {
                    level = 2;
                }
                else if (TimelineView.Scales[3].Enabled)
                {
                    level = 3;
                }
                else if (TimelineView.Scales[4].Enabled)
                {
                    level = 4;
                }
            }

            return level;
        }

        /// <summary>
        /// Rebuilds the seven scales first so indices 0 to 6 exist, then enables three adjacent
        /// scales starting at the level's index.
        /// </summary>
        public void RestoreTimeLineZoomLevel(int level)
        {
            if (TimelineView != null)
            {
                ResetTimeLineViewScales();
                // A level outside 0 to 4 matches no case and leaves the rebuilt default, which is
                // the same as level 0.
                switch (level)
                {
                    case 0:
                        TimelineView.Scales[0].Enabled = true;
                        TimelineView.Scales[1].Enabled = true;
                        TimelineView.Scales[2].Enabled = true;
                        TimelineView.Scales[3].Enabled = false;
                        TimelineView.Scales[4].Enabled = false;
                        TimelineView.Scales[5].Enabled = false;
                        TimelineView.Scales[6].Enabled = false;
                        break;
                    case 1:
                        TimelineView.Scales[0].Enabled = false;
                        TimelineView.Scales[1].Enabled = true;
                        TimelineView.Scales[2].Enabled = true;
                        TimelineView.Scales[3].Enabled = true;
                        TimelineView.Scales[4].Enabled = false;
                        TimelineView.Scales[5].Enabled = false;
                        TimelineView.Scales[6].Enabled = false;
                        break;
                    case 2:
                        TimelineView.Scales[0].Enabled = false;
                        TimelineView.Scales[1].Enabled = false;
                        TimelineView.Scales[2].Enabled = true;
                        TimelineView.Scales[3].Enabled = true;
                        TimelineView.Scales[4].Enabled = true;
                        TimelineView.Scales[5].Enabled = false;
                        TimelineView.Scales[6].Enabled = false;
                        break;
                    case 3:
                        TimelineView.Scales[0].Enabled = false;
                        TimelineView.Scales[1].Enabled = false;
                        TimelineView.Scales[2].Enabled = false;
                        TimelineView.Scales[3].Enabled = true;
                        TimelineView.Scales[4].Enabled = true;
                        TimelineView.Scales[5].Enabled = true;
                        TimelineView.Scales[6].Enabled = false;
                        break;
                    case 4:
                        TimelineView.Scales[0].Enabled = false;
                        TimelineView.Scales[1].Enabled = false;
                        TimelineView.Scales[2].Enabled = false;
                        TimelineView.Scales[3].Enabled = false;
                        TimelineView.Scales[4].Enabled = true;
                        TimelineView.Scales[5].Enabled = true;
                        TimelineView.Scales[6].Enabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Zooms the active view by one step; in timeline view the previously selected start is
        /// then centered again through SelectDate.
        /// </summary>
        public void ZoomIn()
        {
            try
            {
                BeginUpdate();
                // Captured before zooming because zooming changes the visible range and selection.
                var currentDate = ActiveView.SelectedInterval.Start;
                ActiveView.ZoomIn();
                if (ActiveViewType == SchedulerViewType.Timeline)
                {
                    SelectDate(currentDate);
                }
            }
            finally
            {
                EndUpdate();
            }
        }
        #endregion



        /// <summary>
        /// Defers the refresh with BeginInvoke so it runs on the UI thread after the storage
        /// finishes raising this event; this needs the control's window handle to exist.
        /// </summary>
        public void Storage_AppointmentsChanged(
            object sender,
            PersistentObjectsEventArgs e)
        {
            BeginInvoke(new MethodInvoker(AsyncInvoke));
        }
        private void AsyncInvoke()
        {
            //Async the refresh because if not, a crash is fixxed by output -> log error
            RefreshData();
        }

        /// <summary>
        /// Prefers the hosting IQView, falling back to the containing form.
        /// </summary>
        public Form ParentForm
        {
            get
            {
                return CurrentView != null ? CurrentView : FindForm();
            }
        }

        #region Implementation of IIQControl
        [Bindable(false)]
        public IQView CurrentView
        {
            // Found by walking up to the form and asking it for its current view; the result is
            // cached only once it is non-null, so until then each read searches again.
            get
            {
                if (_currentView == null)
                {
                    _currentView = FindForm() as IQView;
                    if (_currentView != null)
                    {
                        _currentView = _currentView.CurrentView;
                    }
                }

                return _currentView;
            }
        }
        public void Lock()
        {
            
        }

        public void Unlock()
        {
            
        }

        #endregion

        /// <summary>
        /// Disposes the designer container, then the scheduler, then drops the cached view so the
        /// form is no longer referenced.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            _currentView = null;
        }

        #region Required Component Stuff

        /// <summary>
        /// Required method for the Designer support. Changing  the contents of this
        /// method with the Code Editor is probably not a good idea.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Designer container; it stays null unless components are added to it, which Dispose
        /// checks for.
        /// </summary>
        private IContainer components = null;



        #endregion
    }
}
