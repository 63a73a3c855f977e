// Stand-in for the DevExpress.XtraScheduler library (namespace DevExpress.XtraScheduler and its
// sub-namespaces), which no served package provides. Only the members this product calls: a
// scheduler control whose storage maps the rows of a bound list to appointments (start, end,
// subject, id and custom fields named by the mappings), filters them by a criteria, and shows
// them in a day, week, month or timeline view with selection, hit testing, custom drawing events
// and time scales.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraScheduler.Native;

namespace DevExpress.XtraScheduler
{
    public enum SchedulerViewType { Day, Week, Month, Timeline, WorkWeek, FullWeek, Gantt, Agenda, Year }

    public enum UsedAppointmentType { None, Recurring, NonRecurring, All, Custom }

    public enum AllowDisplayAppointmentForm { Auto, Never, Always }

    public enum AppointmentTimeVisibility { Auto, Always, Never }

    public enum CurrentTimeVisibility { Auto, Always, Never }

    public enum ToolTipVisibility { Standard, Always, Never }

    public enum NavigationButtonVisibility { Auto, Always, Never }

    public enum FieldValueType { Object, Boolean, String, Integer, DateTime, Decimal }

    /// <summary>A span of time from Start to End.</summary>
    public class TimeInterval
    {
        public TimeInterval()
        {
        }

        public TimeInterval(DateTime start, TimeSpan duration)
        {
            Start = start;
            Duration = duration;
        }

        public TimeInterval(DateTime start, DateTime end)
            : this(start, end - start)
        {
        }

        public DateTime Start { get; set; }

        public TimeSpan Duration { get; set; }

        public DateTime End
        {
            get { return Start + Duration; }
        }

        public bool AllDay
        {
            get { return Start.TimeOfDay == TimeSpan.Zero && Duration.Ticks % TimeSpan.TicksPerDay == 0 && Duration > TimeSpan.Zero; }
        }

        /// <summary>Whether the time lies in the interval (the start included, the end not).</summary>
        public bool Contains(DateTime date)
        {
            return date >= Start && date < End;
        }

        public bool IntersectsWith(TimeInterval interval)
        {
            return interval.Start < End && interval.End > Start || (interval.Duration == TimeSpan.Zero && Contains(interval.Start));
        }

        public override string ToString()
        {
            return Start.ToString(CultureInfo.CurrentCulture) + " - " + End.ToString(CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Intervals; Start, End and Duration span all of them.</summary>
    public class TimeIntervalCollection : List<TimeInterval>
    {
        public DateTime Start
        {
            get { return Count == 0 ? DateTime.MinValue : this.Min(i => i.Start); }
        }

        public DateTime End
        {
            get { return Count == 0 ? DateTime.MinValue : this.Max(i => i.End); }
        }

        public TimeSpan Duration
        {
            get { return End - Start; }
        }
    }

    /// <summary>A span of the day, such as working hours from 8:00 to 16:00.</summary>
    public class TimeOfDayInterval
    {
        public TimeOfDayInterval()
        {
        }

        public TimeOfDayInterval(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }
    }

    public class WorkTimeIntervalCollection : List<TimeOfDayInterval>
    {
    }

    /// <summary>Names the properties of the bound rows an appointment's fields are read from.</summary>
    public class AppointmentMappingInfo
    {
        public string AppointmentId { get; set; }

        public string Start { get; set; }

        public string End { get; set; }

        public string Subject { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public string AllDay { get; set; }

        public string Label { get; set; }

        public string Status { get; set; }

        public string ResourceId { get; set; }
    }

    /// <summary>An extra appointment field read from a member of the bound rows.</summary>
    public class AppointmentCustomFieldMapping
    {
        public AppointmentCustomFieldMapping(string name, string member)
            : this(name, member, FieldValueType.Object)
        {
        }

        public AppointmentCustomFieldMapping(string name, string member, FieldValueType valueType)
        {
            Name = name;
            Member = member;
            ValueType = valueType;
        }

        public string Name { get; set; }

        public string Member { get; set; }

        public FieldValueType ValueType { get; set; }
    }

    public class AppointmentCustomFieldMappingCollection : List<AppointmentCustomFieldMapping>
    {
        public AppointmentCustomFieldMapping this[string name]
        {
            get { return this.FirstOrDefault(m => m.Name == name); }
        }
    }

    public class CustomFieldCollection
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string name]
        {
            get
            {
                object value;
                return _values.TryGetValue(name, out value) ? value : null;
            }
            set { _values[name] = value; }
        }

        public int Count
        {
            get { return _values.Count; }
        }

        internal IEnumerable<string> Names
        {
            get { return _values.Keys; }
        }
    }

    /// <summary>A resource appointments are shown for.</summary>
    public class Resource
    {
        public Resource(object id, string caption)
        {
            Id = id;
            Caption = caption;
        }

        public object Id { get; private set; }

        public string Caption { get; set; }
    }

    /// <summary>An appointment made from a row of the bound list.</summary>
    public class Appointment
    {
        private readonly CustomFieldCollection _customFields = new CustomFieldCollection();

        internal Appointment(object row)
        {
            SourceObject = row;
        }

        public object Id { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public TimeSpan Duration
        {
            get { return End - Start; }
        }

        public string Subject { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public bool AllDay { get; set; }

        public object LabelId { get; set; }

        public object ResourceId { get; set; }

        public CustomFieldCollection CustomFields
        {
            get { return _customFields; }
        }

        internal object SourceObject { get; private set; }

        /// <summary>The row of the bound list the appointment was made from.</summary>
        public object GetRow(ISchedulerStorageBase storage)
        {
            return SourceObject;
        }

        public object GetSourceObject(ISchedulerStorageBase storage)
        {
            return SourceObject;
        }

        public TimeInterval GetInterval()
        {
            return new TimeInterval(Start, End);
        }
    }

    public class AppointmentBaseCollection : List<Appointment>
    {
    }

    public delegate void PersistentObjectsEventHandler(object sender, PersistentObjectsEventArgs e);

    public class PersistentObjectsEventArgs : EventArgs
    {
        public PersistentObjectsEventArgs(IList objects)
        {
            Objects = objects;
        }

        public IList Objects { get; private set; }
    }

    public interface ISchedulerStorageBase
    {
        AppointmentStorage Appointments { get; }
    }

    /// <summary>
    /// The appointments of a storage: made from the rows of DataSource through Mappings and
    /// CustomFieldMappings, and shown when they fit Filter.
    /// </summary>
    public class AppointmentStorage
    {
        private readonly SchedulerStorage _storage;
        private readonly AppointmentMappingInfo _mappings = new AppointmentMappingInfo();
        private readonly AppointmentCustomFieldMappingCollection _customFieldMappings = new AppointmentCustomFieldMappingCollection();
        private readonly AppointmentBaseCollection _items = new AppointmentBaseCollection();
        private object _dataSource;
        private string _filter;

        internal AppointmentStorage(SchedulerStorage storage)
        {
            _storage = storage;
        }

        public AppointmentMappingInfo Mappings
        {
            get { return _mappings; }
        }

        public AppointmentCustomFieldMappingCollection CustomFieldMappings
        {
            get { return _customFieldMappings; }
        }

        /// <summary>All appointments made from the data source, filtered or not.</summary>
        public AppointmentBaseCollection Items
        {
            get { return _items; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public Appointment this[int index]
        {
            get { return _items[index]; }
        }

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                Load();
            }
        }

        /// <summary>
        /// A criteria on the appointment's fields and custom fields, such as "WorkComplete == 1".
        /// An appointment is hidden only when the criteria evaluates to false for it; a text that
        /// names no field leaves all appointments shown.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                _storage.OnAppointmentsReloaded();
            }
        }

        /// <summary>Reads the appointments again from the rows of the data source.</summary>
        public void Load()
        {
            _items.Clear();
            IEnumerable rows = _dataSource is IListSource ? ((IListSource)_dataSource).GetList() : _dataSource as IEnumerable;
            if (rows != null)
            {
                foreach (object row in rows)
                {
                    if (row != null)
                        _items.Add(CreateAppointment(row));
                }
            }
            _storage.OnAppointmentsReloaded();
        }

        private Appointment CreateAppointment(object row)
        {
            Appointment appointment = new Appointment(row);
            appointment.Id = Read(row, _mappings.AppointmentId) ?? row;
            object start = Read(row, _mappings.Start);
            object end = Read(row, _mappings.End);
            appointment.Start = start is DateTime ? (DateTime)start : DateTime.MinValue;
            appointment.End = end is DateTime ? (DateTime)end : appointment.Start;
            appointment.Subject = Convert.ToString(Read(row, _mappings.Subject), CultureInfo.CurrentCulture);
            appointment.Description = Convert.ToString(Read(row, _mappings.Description), CultureInfo.CurrentCulture);
            appointment.Location = Convert.ToString(Read(row, _mappings.Location), CultureInfo.CurrentCulture);
            appointment.AllDay = Read(row, _mappings.AllDay) as bool? ?? false;
            appointment.LabelId = Read(row, _mappings.Label);
            appointment.ResourceId = Read(row, _mappings.ResourceId);
            foreach (AppointmentCustomFieldMapping mapping in _customFieldMappings)
                appointment.CustomFields[mapping.Name] = Read(row, mapping.Member);
            return appointment;
        }

        private static object Read(object row, string member)
        {
            if (string.IsNullOrEmpty(member))
                return null;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(member, false);
            if (property != null)
                return property.GetValue(row);
            PropertyInfo info = row.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            return info != null ? info.GetValue(row, null) : null;
        }

        /// <summary>The appointment whose id equals the given one (compared by value), or null.</summary>
        public Appointment GetAppointmentById(object id)
        {
            return _items.FirstOrDefault(a => Equals(a.Id, id) || (a.Id != null && id != null && a.Id.ToString() == id.ToString()));
        }

        /// <summary>Whether the appointment is shown under Filter.</summary>
        public bool IsVisible(Appointment appointment)
        {
            if (string.IsNullOrWhiteSpace(_filter))
                return true;
            CriteriaOperator criteria;
            try
            {
                criteria = CriteriaOperator.Parse(_filter);
            }
            catch (FormatException)
            {
                return true;
            }
            object result = new ExpressionEvaluator(AppointmentPropertyDescriptor.GetProperties(appointment), criteria).Evaluate(appointment);
            return !(result is bool) || (bool)result;
        }

        /// <summary>The shown appointments intersecting the interval.</summary>
        public AppointmentBaseCollection GetAppointments(TimeInterval interval)
        {
            AppointmentBaseCollection result = new AppointmentBaseCollection();
            result.AddRange(_items.Where(a => IsVisible(a) && interval.IntersectsWith(new TimeInterval(a.Start, a.End))).OrderBy(a => a.Start));
            return result;
        }
    }

    /// <summary>Reads an appointment's field or custom field by name, for filter criteria.</summary>
    internal class AppointmentPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type _type;

        private AppointmentPropertyDescriptor(string name, Type type) : base(name, null)
        {
            _type = type;
        }

        public static PropertyDescriptorCollection GetProperties(Appointment appointment)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(Appointment)))
                properties.Add(property);
            foreach (string name in appointment.CustomFields.Names)
                properties.Add(new AppointmentPropertyDescriptor(name, typeof(object)));
            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public override object GetValue(object component)
        {
            return ((Appointment)component).CustomFields[Name];
        }

        public override void SetValue(object component, object value)
        {
            ((Appointment)component).CustomFields[Name] = value;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get { return typeof(Appointment); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return _type; }
        }
    }

    public class ResourceStorage
    {
        private readonly List<Resource> _items = new List<Resource>();

        public object DataSource { get; set; }

        public List<Resource> Items
        {
            get { return _items; }
        }
    }

    /// <summary>Holds the appointments and resources a scheduler shows.</summary>
    public class SchedulerStorage : Component, ISchedulerStorageBase
    {
        private readonly AppointmentStorage _appointments;
        private readonly ResourceStorage _resources = new ResourceStorage();

        public SchedulerStorage()
        {
            _appointments = new AppointmentStorage(this);
        }

        public AppointmentStorage Appointments
        {
            get { return _appointments; }
        }

        public ResourceStorage Resources
        {
            get { return _resources; }
        }

        /// <summary>Raised when appointments were changed (edited); loading them from the data source is no change.</summary>
        public event PersistentObjectsEventHandler AppointmentsChanged;

        internal event EventHandler Reloaded;

        /// <summary>The resource with the id; with no resources, a resource standing for "any".</summary>
        public Resource CreateResource(object resourceId)
        {
            Resource resource = _resources.Items.FirstOrDefault(r => Equals(r.Id, resourceId));
            return resource ?? new Resource(resourceId, string.Empty);
        }

        internal void OnAppointmentsReloaded()
        {
            if (Reloaded != null)
                Reloaded(this, EventArgs.Empty);
        }

        /// <summary>Reports appointments as changed.</summary>
        public void RaiseAppointmentsChanged(IList appointments)
        {
            if (AppointmentsChanged != null)
                AppointmentsChanged(this, new PersistentObjectsEventArgs(appointments));
        }
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs e);

    public class ChangeEventArgs : EventArgs
    {
        public ChangeEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }

    public delegate void ActiveViewChangingEventHandler(object sender, ActiveViewChangingEventArgs e);

    public class ActiveViewChangingEventArgs : EventArgs
    {
        public ActiveViewChangingEventArgs(SchedulerViewBase oldView, SchedulerViewBase newView)
        {
            OldView = oldView;
            NewView = newView;
        }

        public SchedulerViewBase OldView { get; private set; }

        public SchedulerViewBase NewView { get; private set; }

        public bool Cancel { get; set; }
    }

    public delegate void QueryWorkTimeEventHandler(object sender, QueryWorkTimeEventArgs e);

    /// <summary>Asks for the working hours of a day; the handler fills WorkTimes.</summary>
    public class QueryWorkTimeEventArgs : EventArgs
    {
        private readonly WorkTimeIntervalCollection _workTimes = new WorkTimeIntervalCollection();

        public QueryWorkTimeEventArgs(TimeInterval interval, Resource resource, TimeOfDayInterval workTime)
        {
            Interval = interval;
            Resource = resource;
            if (workTime != null)
                _workTimes.Add(workTime);
        }

        public TimeInterval Interval { get; private set; }

        public Resource Resource { get; private set; }

        public WorkTimeIntervalCollection WorkTimes
        {
            get { return _workTimes; }
        }
    }

    public delegate void CustomDrawObjectEventHandler(object sender, CustomDrawObjectEventArgs e);

    /// <summary>Lets a handler change what a part shows (ObjectInfo) or draw it (Handled, DrawDefault).</summary>
    public class CustomDrawObjectEventArgs : EventArgs
    {
        private readonly Action _drawDefault;
        private bool _defaultDrawn;

        public CustomDrawObjectEventArgs(ViewInfoItemContainer objectInfo, Rectangle bounds, Graphics graphics, Action drawDefault)
        {
            ObjectInfo = objectInfo;
            Bounds = bounds;
            Graphics = graphics;
            _drawDefault = drawDefault;
        }

        public object ObjectInfo { get; private set; }

        public Rectangle Bounds { get; private set; }

        public Graphics Graphics { get; private set; }

        public bool Handled { get; set; }

        internal bool DefaultDrawn
        {
            get { return _defaultDrawn; }
        }

        /// <summary>Draws the part as the scheduler would, so a handler can draw over it.</summary>
        public void DrawDefault()
        {
            if (_defaultDrawn || _drawDefault == null)
                return;
            _defaultDrawn = true;
            _drawDefault();
        }
    }

    /// <summary>An item of the scheduler's context menu.</summary>
    public class SchedulerMenuItem
    {
        public SchedulerMenuItem(string caption)
        {
            Caption = caption;
            Visible = true;
            Enabled = true;
        }

        public string Caption { get; set; }

        public bool Visible { get; set; }

        public bool Enabled { get; set; }
    }

    /// <summary>The scheduler's context menu, shown as a context menu strip of its visible items.</summary>
    public class SchedulerPopupMenu
    {
        private readonly List<SchedulerMenuItem> _items = new List<SchedulerMenuItem>();
        private ContextMenuStrip _strip;

        public SchedulerPopupMenu()
        {
            Visible = true;
            Enabled = true;
        }

        public List<SchedulerMenuItem> Items
        {
            get { return _items; }
        }

        public bool Visible { get; set; }

        public bool Enabled { get; set; }

        internal void Show(Control control, Point location)
        {
            if (!Visible || !Enabled || !_items.Any(i => i.Visible))
                return;
            _strip = new ContextMenuStrip();
            foreach (SchedulerMenuItem item in _items.Where(i => i.Visible))
                _strip.Items.Add(new ToolStripMenuItem(item.Caption) { Enabled = item.Enabled });
            _strip.Show(control, location);
        }

        public void HidePopup()
        {
            if (_strip != null)
                _strip.Close();
        }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(SchedulerPopupMenu menu)
        {
            Menu = menu;
        }

        public SchedulerPopupMenu Menu { get; private set; }
    }

    public class SchedulerOptionsCustomization
    {
        public UsedAppointmentType AllowAppointmentCreate { get; set; } = UsedAppointmentType.All;

        public UsedAppointmentType AllowAppointmentDelete { get; set; } = UsedAppointmentType.All;

        public UsedAppointmentType AllowAppointmentDrag { get; set; } = UsedAppointmentType.All;

        public UsedAppointmentType AllowAppointmentEdit { get; set; } = UsedAppointmentType.All;

        public UsedAppointmentType AllowAppointmentResize { get; set; } = UsedAppointmentType.All;

        public UsedAppointmentType AllowInplaceEditor { get; set; } = UsedAppointmentType.All;

        public bool AllowAppointmentMultiSelect { get; set; } = true;

        public AllowDisplayAppointmentForm AllowDisplayAppointmentForm { get; set; }
    }

    public class NavigationButtonOptions
    {
        public NavigationButtonVisibility Visibility { get; set; }
    }

    public class SchedulerOptionsView
    {
        private readonly NavigationButtonOptions _navigationButtons = new NavigationButtonOptions();

        public ToolTipVisibility ToolTipVisibility { get; set; }

        public NavigationButtonOptions NavigationButtons
        {
            get { return _navigationButtons; }
        }
    }

    public class SchedulerAppearance
    {
        private readonly AppearanceObject _appointment = new AppearanceObject();

        public AppearanceObject Appointment
        {
            get { return _appointment; }
        }
    }

    public class AppointmentDisplayOptions
    {
        public AppointmentTimeVisibility StartTimeVisibility { get; set; }

        public AppointmentTimeVisibility EndTimeVisibility { get; set; }

        public bool AppointmentAutoHeight { get; set; }
    }

    public class SchedulerViewAppearance
    {
        private readonly AppearanceObject _selection = new AppearanceObject();
        private readonly AppearanceObject _headerCaption = new AppearanceObject();
        private readonly AppearanceObject _alternateHeaderCaption = new AppearanceObject();
        private readonly AppearanceObject _timeRuler = new AppearanceObject();
        private readonly AppearanceObject _todayCellHeaderCaption = new AppearanceObject();
        private readonly AppearanceObject _cellHeaderCaption = new AppearanceObject();

        public AppearanceObject Selection
        {
            get { return _selection; }
        }

        public AppearanceObject HeaderCaption
        {
            get { return _headerCaption; }
        }

        public AppearanceObject AlternateHeaderCaption
        {
            get { return _alternateHeaderCaption; }
        }

        public AppearanceObject TimeRuler
        {
            get { return _timeRuler; }
        }

        public AppearanceObject TodayCellHeaderCaption
        {
            get { return _todayCellHeaderCaption; }
        }

        public AppearanceObject CellHeaderCaption
        {
            get { return _cellHeaderCaption; }
        }
    }

    /// <summary>The ruler of hours at the side of a day view.</summary>
    public class TimeRuler
    {
        public CurrentTimeVisibility ShowCurrentTime { get; set; }

        public bool ShowMinutes { get; set; }

        public bool Visible { get; set; } = true;

        public string Caption { get; set; }
    }

    public class TimeRulerCollection : List<TimeRuler>
    {
    }

    /// <summary>A scale of the timeline view: its caption for a span and the span's length.</summary>
    public abstract class TimeScale
    {
        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        /// <summary>The start of the scale's span holding the date.</summary>
        public abstract DateTime Floor(DateTime date);

        /// <summary>The start of the next span.</summary>
        public abstract DateTime GetNextDate(DateTime date);

        public virtual string FormatCaption(DateTime start, DateTime end)
        {
            return start.ToString("d", CultureInfo.CurrentCulture);
        }
    }

    public class TimeScaleYear : TimeScale
    {
        public override DateTime Floor(DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public override DateTime GetNextDate(DateTime date)
        {
            return Floor(date).AddYears(1);
        }

        public override string FormatCaption(DateTime start, DateTime end)
        {
            return start.Year.ToString(CultureInfo.CurrentCulture);
        }
    }

    public class TimeScaleQuarter : TimeScale
    {
        public override DateTime Floor(DateTime date)
        {
            return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
        }

        public override DateTime GetNextDate(DateTime date)
        {
            return Floor(date).AddMonths(3);
        }

        public override string FormatCaption(DateTime start, DateTime end)
        {
            return "Q" + ((start.Month - 1) / 3 + 1);
        }
    }

    public class TimeScaleMonth : TimeScale
    {
        public override DateTime Floor(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public override DateTime GetNextDate(DateTime date)
        {
            return Floor(date).AddMonths(1);
        }

        public override string FormatCaption(DateTime start, DateTime end)
        {
            return start.ToString("MMMM", CultureInfo.CurrentCulture);
        }
    }

    public class TimeScaleWeek : TimeScale
    {
        public override DateTime Floor(DateTime date)
        {
            return DateTimeHelper.GetStartOfWeek(date, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
        }

        public override DateTime GetNextDate(DateTime date)
        {
            return Floor(date).AddDays(7);
        }
    }

    public class TimeScaleDay : TimeScale
    {
        public override DateTime Floor(DateTime date)
        {
            return date.Date;
        }

        public override DateTime GetNextDate(DateTime date)
        {
            return date.Date.AddDays(1);
        }
    }

    public class TimeScaleHour : TimeScale
    {
        public override DateTime Floor(DateTime date)
        {
            return date.Date.AddHours(date.Hour);
        }

        public override DateTime GetNextDate(DateTime date)
        {
            return Floor(date).AddHours(1);
        }

        public override string FormatCaption(DateTime start, DateTime end)
        {
            return start.ToString("t", CultureInfo.CurrentCulture);
        }
    }

    public class TimeScale15Minutes : TimeScale
    {
        public override DateTime Floor(DateTime date)
        {
            return date.Date.AddMinutes(date.Hour * 60 + date.Minute / 15 * 15);
        }

        public override DateTime GetNextDate(DateTime date)
        {
            return Floor(date).AddMinutes(15);
        }

        public override string FormatCaption(DateTime start, DateTime end)
        {
            return start.ToString("t", CultureInfo.CurrentCulture);
        }
    }

    public class TimeScaleCollection : List<TimeScale>
    {
    }

    /// <summary>The selection bar of the timeline view.</summary>
    public class SelectionBarOptions
    {
        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// A view of the scheduler: the days it shows (its visible intervals), the selected interval,
    /// and the appointments in them.
    /// </summary>
    public abstract class SchedulerViewBase
    {
        private readonly AppointmentDisplayOptions _appointmentDisplayOptions = new AppointmentDisplayOptions();
        private readonly SchedulerViewAppearance _appearance = new SchedulerViewAppearance();
        private readonly SchedulerControl _control;
        private TimeIntervalCollection _visibleIntervals;
        private TimeInterval _selectedInterval;

        protected SchedulerViewBase(SchedulerControl control)
        {
            _control = control;
        }

        public SchedulerControl Control
        {
            get { return _control; }
        }

        public abstract SchedulerViewType Type { get; }

        public AppointmentDisplayOptions AppointmentDisplayOptions
        {
            get { return _appointmentDisplayOptions; }
        }

        public SchedulerViewAppearance Appearance
        {
            get { return _appearance; }
        }

        public SchedulerViewInfoBase ViewInfo
        {
            get { return new SchedulerViewInfoBase(this); }
        }

        public TimeInterval SelectedInterval
        {
            get { return _selectedInterval ?? new TimeInterval(_control.Start.Date, TimeSpan.FromDays(1)); }
        }

        public Resource SelectedResource { get; private set; }

        /// <summary>The days shown, computed from the control's start date unless set.</summary>
        public TimeIntervalCollection GetVisibleIntervals()
        {
            if (_visibleIntervals != null)
                return _visibleIntervals;
            TimeIntervalCollection intervals = new TimeIntervalCollection();
            foreach (DateTime day in GetVisibleDays(_control.Start))
                intervals.Add(new TimeInterval(day, TimeSpan.FromDays(1)));
            return intervals;
        }

        public void SetVisibleIntervals(TimeIntervalCollection intervals)
        {
            _visibleIntervals = intervals;
            if (intervals != null && intervals.Count > 0)
                _control.SetStartCore(intervals.Start);
            _control.OnVisibleIntervalsChanged();
        }

        internal void ResetVisibleIntervals()
        {
            _visibleIntervals = null;
        }

        protected abstract IEnumerable<DateTime> GetVisibleDays(DateTime start);

        public void SetSelection(TimeInterval interval, Resource resource)
        {
            _selectedInterval = interval;
            SelectedResource = resource;
            _control.Invalidate();
        }

        /// <summary>The shown appointments of the visible intervals.</summary>
        public AppointmentBaseCollection GetAppointments()
        {
            TimeIntervalCollection intervals = GetVisibleIntervals();
            if (_control.Storage == null || intervals.Count == 0)
                return new AppointmentBaseCollection();
            return _control.Storage.Appointments.GetAppointments(new TimeInterval(intervals.Start, intervals.End));
        }

        public virtual void ZoomIn()
        {
        }

        public virtual void ZoomOut()
        {
        }
    }

    public class DayView : SchedulerViewBase
    {
        private readonly TimeRulerCollection _timeRulers = new TimeRulerCollection();
        private readonly TimeOfDayInterval _workTime = new TimeOfDayInterval(TimeSpan.FromHours(8), TimeSpan.FromHours(17));
        private TimeSpan _topRowTime = TimeSpan.FromHours(8);

        public DayView(SchedulerControl control) : base(control)
        {
            _timeRulers.Add(new TimeRuler());
        }

        public override SchedulerViewType Type
        {
            get { return SchedulerViewType.Day; }
        }

        public int DayCount { get; set; } = 1;

        public TimeRulerCollection TimeRulers
        {
            get { return _timeRulers; }
        }

        public TimeOfDayInterval WorkTime
        {
            get { return _workTime; }
        }

        public TimeSpan TopRowTime
        {
            get { return _topRowTime; }
            set
            {
                TimeSpan old = _topRowTime;
                _topRowTime = value;
                if (old != value && TopRowTimeChanged != null)
                    TopRowTimeChanged(this, new ChangeEventArgs(old, value));
            }
        }

        public event ChangeEventHandler TopRowTimeChanged;

        protected override IEnumerable<DateTime> GetVisibleDays(DateTime start)
        {
            return Enumerable.Range(0, Math.Max(1, DayCount)).Select(i => start.Date.AddDays(i));
        }
    }

    public class WorkWeekView : DayView
    {
        public WorkWeekView(SchedulerControl control) : base(control)
        {
        }

        public override SchedulerViewType Type
        {
            get { return SchedulerViewType.WorkWeek; }
        }

        protected override IEnumerable<DateTime> GetVisibleDays(DateTime start)
        {
            DateTime monday = DateTimeHelper.GetStartOfWeek(start, DayOfWeek.Monday);
            return Enumerable.Range(0, 5).Select(i => monday.AddDays(i));
        }
    }

    public class WeekView : SchedulerViewBase
    {
        public WeekView(SchedulerControl control) : base(control)
        {
        }

        public override SchedulerViewType Type
        {
            get { return SchedulerViewType.Week; }
        }

        /// <summary>Seven days from the start date.</summary>
        protected override IEnumerable<DateTime> GetVisibleDays(DateTime start)
        {
            return Enumerable.Range(0, 7).Select(i => start.Date.AddDays(i));
        }
    }

    public class MonthView : SchedulerViewBase
    {
        public MonthView(SchedulerControl control) : base(control)
        {
        }

        public override SchedulerViewType Type
        {
            get { return SchedulerViewType.Month; }
        }

        public int WeekCount { get; set; } = 5;

        protected override IEnumerable<DateTime> GetVisibleDays(DateTime start)
        {
            DateTime first = DateTimeHelper.GetStartOfWeek(start, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            return Enumerable.Range(0, 7 * WeekCount).Select(i => first.AddDays(i));
        }
    }

    /// <summary>The timeline view: columns of its finest enabled scale, with coarser scales above.</summary>
    public class TimelineView : SchedulerViewBase
    {
        private readonly TimeScaleCollection _scales = new TimeScaleCollection();
        private readonly SelectionBarOptions _selectionBar = new SelectionBarOptions();

        public TimelineView(SchedulerControl control) : base(control)
        {
            _scales.Add(new TimeScaleMonth());
            _scales.Add(new TimeScaleWeek());
            _scales.Add(new TimeScaleDay());
        }

        public override SchedulerViewType Type
        {
            get { return SchedulerViewType.Timeline; }
        }

        public TimeScaleCollection Scales
        {
            get { return _scales; }
        }

        public SelectionBarOptions SelectionBar
        {
            get { return _selectionBar; }
        }

        public bool TimelineScrollBarVisible { get; set; }

        public int IntervalCount { get; set; } = 10;

        /// <summary>The finest enabled scale, which the columns of the timeline follow.</summary>
        public TimeScale BaseScale
        {
            get { return _scales.LastOrDefault(s => s.Enabled) ?? new TimeScaleDay(); }
        }

        protected override IEnumerable<DateTime> GetVisibleDays(DateTime start)
        {
            TimeScale scale = BaseScale;
            DateTime date = scale.Floor(start);
            for (int i = 0; i < IntervalCount; i++)
            {
                yield return date;
                date = scale.GetNextDate(date);
            }
        }

        /// <summary>Enables the next finer scale and disables the coarsest enabled one.</summary>
        public override void ZoomIn()
        {
            int last = _scales.FindLastIndex(s => s.Enabled);
            int first = _scales.FindIndex(s => s.Enabled);
            if (last < 0 || last + 1 >= _scales.Count)
                return;
            _scales[last + 1].Enabled = true;
            if (first >= 0 && first < last + 1)
                _scales[first].Enabled = false;
            ResetVisibleIntervals();
            Control.Invalidate();
        }

        public override void ZoomOut()
        {
            int last = _scales.FindLastIndex(s => s.Enabled);
            int first = _scales.FindIndex(s => s.Enabled);
            if (first <= 0)
                return;
            _scales[first - 1].Enabled = true;
            if (last > first - 1)
                _scales[last].Enabled = false;
            ResetVisibleIntervals();
            Control.Invalidate();
        }
    }

    public class SchedulerViewInfoBase
    {
        private readonly SchedulerViewBase _view;

        public SchedulerViewInfoBase(SchedulerViewBase view)
        {
            _view = view;
        }

        /// <summary>What is at a point: an appointment (its content) or a day cell.</summary>
        public SchedulerHitInfo CalcHitInfo(Point point, bool layoutOnly)
        {
            SchedulerLayout layout = _view.Control.CalcLayout();
            foreach (AppointmentViewInfo appointment in layout.Appointments)
            {
                if (appointment.Bounds.Contains(point))
                    return new SchedulerHitInfo(appointment, SchedulerHitTest.AppointmentContent);
            }
            foreach (KeyValuePair<TimeInterval, Rectangle> cell in layout.Cells)
            {
                if (cell.Value.Contains(point))
                    return new SchedulerHitInfo(new SelectableIntervalViewInfo(cell.Key, cell.Value), SchedulerHitTest.Cell);
            }
            return new SchedulerHitInfo(null, SchedulerHitTest.None);
        }
    }

    public class SchedulerHitInfo
    {
        public SchedulerHitInfo(ViewInfoItemContainer viewInfo, SchedulerHitTest hitTest)
        {
            ViewInfo = viewInfo;
            HitTest = hitTest;
        }

        public ViewInfoItemContainer ViewInfo { get; private set; }

        public SchedulerHitTest HitTest { get; private set; }
    }

    /// <summary>Where the scheduler draws its parts.</summary>
    internal class SchedulerLayout
    {
        public readonly List<KeyValuePair<TimeInterval, Rectangle>> Cells = new List<KeyValuePair<TimeInterval, Rectangle>>();
        public readonly List<KeyValuePair<TimeInterval, Rectangle>> Headers = new List<KeyValuePair<TimeInterval, Rectangle>>();
        public readonly List<AppointmentViewInfo> Appointments = new List<AppointmentViewInfo>();
    }

    /// <summary>
    /// The scheduler control: shows the appointments of its storage in the active view. Days (or
    /// the timeline's scale spans) are columns with a header; appointments are boxes in the
    /// columns they fall into.
    /// </summary>
    public class SchedulerControl : Control, ISupportInitialize
    {
        private readonly SchedulerOptionsCustomization _optionsCustomization = new SchedulerOptionsCustomization();
        private readonly SchedulerOptionsView _optionsView = new SchedulerOptionsView();
        private readonly SchedulerAppearance _appearance = new SchedulerAppearance();
        private readonly AppointmentBaseCollection _selectedAppointments = new AppointmentBaseCollection();
        private readonly UserLookAndFeel _lookAndFeel;
        private readonly DayView _dayView;
        private readonly WorkWeekView _workWeekView;
        private readonly WeekView _weekView;
        private readonly MonthView _monthView;
        private readonly TimelineView _timelineView;
        private SchedulerViewType _activeViewType = SchedulerViewType.Day;
        private SchedulerStorage _storage;
        private DateTime _start = DateTime.Today;
        private int _updateCount;

        public SchedulerControl()
        {
            _lookAndFeel = new UserLookAndFeel(this);
            _dayView = new DayView(this);
            _workWeekView = new WorkWeekView(this);
            _weekView = new WeekView(this);
            _monthView = new MonthView(this);
            _timelineView = new TimelineView(this);
            BackColor = SystemColors.Window;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        public SchedulerStorage Storage
        {
            get { return _storage; }
            set
            {
                if (_storage != null)
                    _storage.Reloaded -= Storage_Reloaded;
                _storage = value;
                if (_storage != null)
                    _storage.Reloaded += Storage_Reloaded;
                Invalidate();
            }
        }

        private void Storage_Reloaded(object sender, EventArgs e)
        {
            _selectedAppointments.RemoveAll(a => !_storage.Appointments.Items.Contains(a) || !_storage.Appointments.IsVisible(a));
            Invalidate();
        }

        public SchedulerOptionsCustomization OptionsCustomization
        {
            get { return _optionsCustomization; }
        }

        public SchedulerOptionsView OptionsView
        {
            get { return _optionsView; }
        }

        public SchedulerAppearance Appearance
        {
            get { return _appearance; }
        }

        public UserLookAndFeel LookAndFeel
        {
            get { return _lookAndFeel; }
        }

        public ToolTipController ToolTipController { get; set; }

        public BorderStyles BorderStyle { get; set; }

        public DayView DayView
        {
            get { return _dayView; }
        }

        public WorkWeekView WorkWeekView
        {
            get { return _workWeekView; }
        }

        public WeekView WeekView
        {
            get { return _weekView; }
        }

        public MonthView MonthView
        {
            get { return _monthView; }
        }

        public TimelineView TimelineView
        {
            get { return _timelineView; }
        }

        public SchedulerViewBase ActiveView
        {
            get { return GetView(_activeViewType); }
        }

        private SchedulerViewBase GetView(SchedulerViewType type)
        {
            switch (type)
            {
                case SchedulerViewType.WorkWeek:
                    return _workWeekView;
                case SchedulerViewType.Week:
                case SchedulerViewType.FullWeek:
                    return _weekView;
                case SchedulerViewType.Month:
                    return _monthView;
                case SchedulerViewType.Timeline:
                case SchedulerViewType.Gantt:
                    return _timelineView;
                default:
                    return _dayView;
            }
        }

        public SchedulerViewType ActiveViewType
        {
            get { return _activeViewType; }
            set
            {
                if (_activeViewType == value)
                    return;
                ActiveViewChangingEventArgs args = new ActiveViewChangingEventArgs(ActiveView, GetView(value));
                if (ActiveViewChanging != null)
                    ActiveViewChanging(this, args);
                if (args.Cancel)
                    return;
                _activeViewType = value;
                if (ActiveViewChanged != null)
                    ActiveViewChanged(this, EventArgs.Empty);
                OnVisibleIntervalsChanged();
            }
        }

        /// <summary>The first date the active view shows.</summary>
        public DateTime Start
        {
            get { return _start; }
            set
            {
                _start = value;
                ActiveView.ResetVisibleIntervals();
                OnVisibleIntervalsChanged();
            }
        }

        internal void SetStartCore(DateTime start)
        {
            _start = start;
        }

        public TimeInterval SelectedInterval
        {
            get { return ActiveView.SelectedInterval; }
        }

        public AppointmentBaseCollection SelectedAppointments
        {
            get { return _selectedAppointments; }
        }

        public event ActiveViewChangingEventHandler ActiveViewChanging;

        public event EventHandler ActiveViewChanged;

        public event EventHandler VisibleIntervalChanged;

        public event QueryWorkTimeEventHandler QueryWorkTime;

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public event CustomDrawObjectEventHandler CustomDrawAppointment;

        public event CustomDrawObjectEventHandler CustomDrawDayHeader;

        public event CustomDrawObjectEventHandler CustomDrawDayOfWeekHeader;

        public event CustomDrawObjectEventHandler CustomDrawDayViewTimeRuler;

        public event EventHandler SelectionChanged;

        internal void OnVisibleIntervalsChanged()
        {
            if (VisibleIntervalChanged != null)
                VisibleIntervalChanged(this, EventArgs.Empty);
            Invalidate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
                _updateCount--;
            if (_updateCount == 0)
                Invalidate();
        }

        /// <summary>Reads the appointments again from the storage's data source.</summary>
        public virtual void RefreshData()
        {
            if (_storage != null)
            {
                List<object> selected = _selectedAppointments.Select(a => a.Id).ToList();
                _storage.Appointments.Load();
                _selectedAppointments.Clear();
                foreach (object id in selected)
                {
                    Appointment appointment = _storage.Appointments.GetAppointmentById(id);
                    if (appointment != null)
                        _selectedAppointments.Add(appointment);
                }
            }
            Invalidate();
        }

        public virtual void GoToToday()
        {
            GoToDate(DateTime.Today);
        }

        public void GoToDate(DateTime date)
        {
            Start = date.Date;
        }

        public void GoToDate(DateTime date, SchedulerViewType viewType)
        {
            ActiveViewType = viewType;
            Start = date.Date;
        }

        /// <summary>The working hours of the day: the view's work time unless a QueryWorkTime handler gives others.</summary>
        public WorkTimeIntervalCollection GetWorkTimes(DateTime day)
        {
            QueryWorkTimeEventArgs args = new QueryWorkTimeEventArgs(new TimeInterval(day.Date, TimeSpan.FromDays(1)), null, new TimeOfDayInterval(_dayView.WorkTime.Start, _dayView.WorkTime.End));
            if (QueryWorkTime != null)
                QueryWorkTime(this, args);
            return args.WorkTimes;
        }

        internal SchedulerLayout CalcLayout()
        {
            SchedulerLayout layout = new SchedulerLayout();
            TimeIntervalCollection intervals = ActiveView.GetVisibleIntervals();
            if (_activeViewType == SchedulerViewType.Timeline)
            {
                TimeScale scale = _timelineView.BaseScale;
                intervals = new TimeIntervalCollection();
                foreach (TimeInterval interval in ActiveView.GetVisibleIntervals())
                    intervals.Add(new TimeInterval(interval.Start, scale.GetNextDate(interval.Start)));
            }
            if (intervals.Count == 0 || ClientSize.Width <= 0)
                return layout;
            int columns = _activeViewType == SchedulerViewType.Month ? 7 : intervals.Count;
            int rows = (intervals.Count + columns - 1) / columns;
            int headerHeight = Font.Height + 8;
            int width = Math.Max(1, ClientSize.Width / columns);
            int height = Math.Max(headerHeight * 2, (ClientSize.Height - headerHeight * rows) / Math.Max(1, rows));
            int appointmentHeight = Font.Height + 6;
            for (int i = 0; i < intervals.Count; i++)
            {
                int x = (i % columns) * width;
                int y = (i / columns) * (height + headerHeight);
                layout.Headers.Add(new KeyValuePair<TimeInterval, Rectangle>(intervals[i], new Rectangle(x, y, width, headerHeight)));
                layout.Cells.Add(new KeyValuePair<TimeInterval, Rectangle>(intervals[i], new Rectangle(x, y + headerHeight, width, height)));
            }
            if (_storage == null)
                return layout;
            Dictionary<int, int> used = new Dictionary<int, int>();
            foreach (Appointment appointment in ActiveView.GetAppointments())
            {
                int first = intervals.FindIndex(iv => iv.IntersectsWith(new TimeInterval(appointment.Start, appointment.End)));
                int last = intervals.FindLastIndex(iv => iv.IntersectsWith(new TimeInterval(appointment.Start, appointment.End)));
                if (first < 0)
                    continue;
                if (_activeViewType == SchedulerViewType.Month)
                    last = Math.Min(last, first / columns * columns + columns - 1);
                int slot;
                used.TryGetValue(first, out slot);
                for (int i = first; i <= last; i++)
                    used[i] = Math.Max(slot, used.ContainsKey(i) ? used[i] : 0) + 1;
                Rectangle firstCell = layout.Cells[first].Value;
                Rectangle lastCell = layout.Cells[last].Value;
                Rectangle bounds = new Rectangle(firstCell.X + 2, firstCell.Y + 2 + slot * (appointmentHeight + 2), lastCell.Right - firstCell.X - 4, appointmentHeight);
                layout.Appointments.Add(new AppointmentViewInfo(appointment, bounds, _selectedAppointments.Contains(appointment)));
            }
            return layout;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_updateCount > 0)
                return;
            Graphics g = e.Graphics;
            SchedulerLayout layout = CalcLayout();
            Font appointmentFont = _appearance.Appointment.Font ?? Font;
            foreach (KeyValuePair<TimeInterval, Rectangle> header in layout.Headers)
            {
                string caption = _activeViewType == SchedulerViewType.Timeline
                    ? _timelineView.BaseScale.FormatCaption(header.Key.Start, header.Key.End)
                    : header.Key.Start.ToString(_activeViewType == SchedulerViewType.Month ? "d MMM" : "ddd d", CultureInfo.CurrentCulture);
                DayHeader info = new DayHeader(header.Key, header.Value, caption);
                Action draw = () =>
                {
                    g.FillRectangle(SystemBrushes.Control, info.Bounds);
                    g.DrawRectangle(SystemPens.ControlDark, info.Bounds.X, info.Bounds.Y, info.Bounds.Width - 1, info.Bounds.Height - 1);
                    g.DrawString(info.Caption, Font, SystemBrushes.ControlText, Rectangle.Inflate(info.Bounds, -3, -3));
                };
                if (!RaiseCustomDraw(CustomDrawDayHeader, info, g, draw))
                    draw();
            }
            foreach (KeyValuePair<TimeInterval, Rectangle> cell in layout.Cells)
            {
                bool selected = ActiveView.SelectedInterval.IntersectsWith(cell.Key);
                g.FillRectangle(selected ? SystemBrushes.ControlLight : SystemBrushes.Window, cell.Value);
                g.DrawRectangle(SystemPens.ControlLight, cell.Value.X, cell.Value.Y, cell.Value.Width - 1, cell.Value.Height - 1);
            }
            foreach (AppointmentViewInfo info in layout.Appointments)
            {
                Action draw = () =>
                {
                    Color back = _appearance.Appointment.BackColor.IsEmpty ? Color.FromArgb(205, 230, 247) : _appearance.Appointment.BackColor;
                    using (Brush brush = new SolidBrush(info.Selected ? SystemColors.Highlight : back))
                        g.FillRectangle(brush, info.Bounds);
                    g.DrawRectangle(SystemPens.ControlDark, info.Bounds.X, info.Bounds.Y, info.Bounds.Width - 1, info.Bounds.Height - 1);
                    g.DrawString(info.DisplayText, appointmentFont, info.Selected ? SystemBrushes.HighlightText : SystemBrushes.ControlText, Rectangle.Inflate(info.Bounds, -2, -2));
                };
                if (!RaiseCustomDraw(CustomDrawAppointment, info, g, draw))
                    draw();
            }
        }

        private static bool RaiseCustomDraw(CustomDrawObjectEventHandler handler, ViewInfoItemContainer info, Graphics g, Action draw)
        {
            if (handler == null)
                return false;
            CustomDrawObjectEventArgs args = new CustomDrawObjectEventArgs(info, info.Bounds, g, draw);
            handler(null, args);
            return args.Handled || args.DefaultDrawn;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            SchedulerHitInfo hitInfo = ActiveView.ViewInfo.CalcHitInfo(e.Location, false);
            AppointmentViewInfo appointment = hitInfo.ViewInfo as AppointmentViewInfo;
            if (appointment != null)
            {
                if (!(OptionsCustomization.AllowAppointmentMultiSelect && (ModifierKeys & Keys.Control) != 0))
                    _selectedAppointments.Clear();
                if (!_selectedAppointments.Contains(appointment.Appointment))
                    _selectedAppointments.Add(appointment.Appointment);
                OnSelectionChanged();
            }
            else if (hitInfo.ViewInfo is SelectableIntervalViewInfo)
            {
                _selectedAppointments.Clear();
                ActiveView.SetSelection(((SelectableIntervalViewInfo)hitInfo.ViewInfo).Interval, null);
                OnSelectionChanged();
            }
            if (e.Button == MouseButtons.Right)
            {
                SchedulerPopupMenu menu = new SchedulerPopupMenu();
                menu.Items.Add(new SchedulerMenuItem("Go to Today"));
                if (PopupMenuShowing != null)
                    PopupMenuShowing(this, new PopupMenuShowingEventArgs(menu));
                menu.Show(this, e.Location);
            }
        }

        private void OnSelectionChanged()
        {
            Invalidate();
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraScheduler.Drawing
{
    public enum SchedulerHitTest { None, Appointment, AppointmentContent, AppointmentResizingTopEdge, AppointmentResizingBottomEdge, Cell, DayHeader, DayOfWeekHeader, TimeRuler, ResourceHeader }

    /// <summary>A part the scheduler draws: its bounds and the items inside it.</summary>
    public class ViewInfoItemContainer
    {
        private readonly List<ViewInfoItem> _items = new List<ViewInfoItem>();

        public ViewInfoItemContainer(Rectangle bounds)
        {
            Bounds = bounds;
        }

        public Rectangle Bounds { get; set; }

        public List<ViewInfoItem> Items
        {
            get { return _items; }
        }
    }

    public class ViewInfoItem
    {
        public Rectangle Bounds { get; set; }
    }

    public class ViewInfoTextItem : ViewInfoItem
    {
        public string Text { get; set; }
    }

    public class ViewInfoImageItem : ViewInfoItem
    {
        public Image Image { get; set; }
    }

    public class TimeRulerMinutesLineItem : ViewInfoItem
    {
    }

    public class TimeRulerViewInfo : ViewInfoItemContainer
    {
        public TimeRulerViewInfo(Rectangle bounds) : base(bounds)
        {
        }
    }

    /// <summary>A day cell the user can select.</summary>
    public class SelectableIntervalViewInfo : ViewInfoItemContainer
    {
        public SelectableIntervalViewInfo(DevExpress.XtraScheduler.TimeInterval interval, Rectangle bounds) : base(bounds)
        {
            Interval = interval;
        }

        public DevExpress.XtraScheduler.TimeInterval Interval { get; private set; }
    }

    /// <summary>A shown appointment: its box and the text item with its subject.</summary>
    public class AppointmentViewInfo : ViewInfoItemContainer
    {
        public AppointmentViewInfo(DevExpress.XtraScheduler.Appointment appointment, Rectangle bounds, bool selected) : base(bounds)
        {
            Appointment = appointment;
            Selected = selected;
            Items.Add(new ViewInfoTextItem { Bounds = bounds, Text = appointment.Subject });
        }

        public DevExpress.XtraScheduler.Appointment Appointment { get; private set; }

        public bool Selected { get; private set; }

        public string DisplayText
        {
            get { return string.Join(" ", Items.OfType<ViewInfoTextItem>().Select(i => i.Text)); }
        }
    }

    public class DayHeader : ViewInfoItemContainer
    {
        public DayHeader(DevExpress.XtraScheduler.TimeInterval interval, Rectangle bounds, string caption) : base(bounds)
        {
            Interval = interval;
            Caption = caption;
        }

        public DevExpress.XtraScheduler.TimeInterval Interval { get; private set; }

        public string Caption { get; set; }
    }

    public class DayOfWeekHeader : ViewInfoItemContainer
    {
        public DayOfWeekHeader(DayOfWeek dayOfWeek, Rectangle bounds, string caption) : base(bounds)
        {
            DayOfWeek = dayOfWeek;
            Caption = caption;
        }

        public DayOfWeek DayOfWeek { get; private set; }

        public string Caption { get; set; }
    }
}

namespace DevExpress.XtraScheduler.Native
{
    public static class DateTimeHelper
    {
        /// <summary>The first day of the week holding the date.</summary>
        public static DateTime GetStartOfWeek(DateTime date, DayOfWeek firstDayOfWeek)
        {
            int diff = ((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
            return date.Date.AddDays(-diff);
        }
    }
}
