using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace PrineNex.Common.Gantt
{
    using System.Globalization;

    /// <summary>
    /// The designer serializer, type converter and designer are named by assembly-qualified
    /// strings, so they are resolved by name at design time and this assembly holds no compile-time
    /// reference to them.
    /// </summary>
    [DesignerSerializer("PrineNex.Common.Gantt.Windows.Forms.Design.WorkCalendarSerializer, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(CodeDomSerializer))]
    [TypeConverter("PrineNex.Common.Gantt.Windows.Forms.Design.CalendarTypeConverter, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340")]
    [Designer("PrineNex.Common.Gantt.Windows.Forms.Design.WorkCalendarDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(IDesigner))]
    [Description("Enables to store working and non working times for a project, activity or resource.")]
    public class WorkCalendar : MarshalByValueComponent, ICloneable, ISupportInitialize
    {
        #region constructors
        /// <summary>
        /// Calendars made this way are derived from the shared Standard calendar, so all seven
        /// weekdays start out inherited and Standard's periods are copied in.
        /// </summary>
        public WorkCalendar(string name) : this(name, Standard)
        {
        }

        /// <summary>
        /// The name "Default" matches the DefaultValue on CalendarName, so a designer does not
        /// write out the name of a calendar built here unless it is changed.
        /// </summary>
        public WorkCalendar()
            : this("Default", Standard)
        {
        }

        /// <summary>
        /// Passing null makes a base calendar with the default weekly pattern; passing a base
        /// calendar makes a derived one that registers with it and copies its periods. A derived
        /// calendar cannot serve as a base, and the check below rejects one.
        /// </summary>
        public WorkCalendar(string name, WorkCalendar baseCalendar)
        {
            if (baseCalendar != null && !(baseCalendar.IsBaseCalendar))
            {
                throw new ArgumentException("specified base calendar is not a base calendar");
            }

            _name = name;
            _periods = new List<Period>(2);
            // The culture's calendar is captured once; GetCalendarPeriod and NextNonWorkingTime
            // take the weekday from it, while the other lookups use DateTime.DayOfWeek.
            _calendar = CultureInfo.CurrentCulture.Calendar;
            _workingDays = new WorkingDay[7];
            _baseCalendar = baseCalendar;
            if (_baseCalendar != null)
            {
                // Registration happens before the periods are copied, so later changes to the base
                // already reach this calendar; predefined bases ignore the registration.
                _baseCalendar.AddSubcalendar(this);
            }
            // A base has no one to inherit from, so each of the seven entries gets the default day
            // (Monday to Friday working, Saturday and Sunday not), flagged Standard; a derived
            // calendar leaves all seven null, which means inherited.
            if (IsBaseCalendar)
            {
                for (int i = 0; i < 7; i++)
                {
                    DayOfWeek dayOfWeek = (DayOfWeek)i;
                    _workingDays[i] = CreateDefaultWorkingDay(this, dayOfWeek);
                    _workingDays[i].Standard = true;
                }
            }
            else
            {
                // Copies the base's periods flagged Standard; _periods is still empty here, so
                // there are no own periods to replay.
                InheritBasePeriods();
            }
        }
        #endregion

        #region ISupportInitialization implementation
        /// <summary>
        /// While this flag is set, assigning the calendar as another calendar's base turns it into
        /// a base instead of throwing (see BaseCalendar); EndInit clears it.
        /// </summary>
        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
        }
        #endregion

        /// <summary>
        /// Hidden from the property grid and from designer serialization because the value is
        /// computed from reference identity.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsPredefinedCalendar
        {
            // Reference comparison with the three static instances. While TwentyFourHours and
            // NightShift are being built their fields are still null, so their factory methods can
            // configure them; after assignment AssertNotReadOnly makes the mutators throw.
            get { return (this == Standard || this == TwentyFourHours || this == NightShift); }
        }

        /// <summary>
        /// Replaces this calendar's weekdays and periods with copies of cal's. The name and the
        /// base calendar stay as they are, and Changed is raised once at the end.
        /// </summary>
        public void CopyFrom(WorkCalendar cal)
        {
            AssertNotReadOnly();
            for (int i = 0; i < 7; i++)
            {
                // A base calendar needs all seven entries filled, so it takes cal's resolved day,
                // which comes from cal's base when cal inherits that weekday.
                WorkingDay wd = IsBaseCalendar ? cal.GetWorkingDay((DayOfWeek)i) : cal._workingDays[i];
                // On a derived calendar a null entry is kept as null, so an inherited weekday
                // stays inherited in the copy.
                _workingDays[i] = wd == null ? null : (WorkingDay)wd.Clone();
            }
            // cal's periods are cloned with their Standard flags, including the ones cal inherited
            // from its own base.
            Periods.Clear();
            foreach (Period p in cal.Periods)
            {
                Periods.Add(p.Clone() as Period);
            }
            // When cal had a different base, the inherited periods just copied belong to that
            // other base; InheritBasePeriods drops every Standard-flagged period, re-copies this
            // calendar's base and replays the own periods over it.
            if (cal.BaseCalendar != BaseCalendar && !IsBaseCalendar)
            {
                InheritBasePeriods();
            }
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// On disposal each live derived calendar is moved onto Standard, so none keeps a disposed
        /// calendar as its base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _subCalendars != null)
            {
                // Iterates a snapshot because reassigning a sub-calendar's base calls
                // RemoveSubcalendar on this calendar, which edits _subCalendars.
                foreach (WeakReference r in (WeakReference[])_subCalendars.ToArray(typeof(WeakReference)))
                {
                    WorkCalendar c =  (WorkCalendar)r.Target;
                    if (c != null)
                    {
                        c.BaseCalendar = Standard;
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Deep copy with the same name and base: every period and each explicit weekday is cloned.
        /// Event handlers stay with the original, since the clone is a new component with its own
        /// Events list.
        /// </summary>
        public object Clone()
        {
            // The constructor registers the clone with the same base and fills its periods and
            // days; the lines below overwrite both.
            WorkCalendar result = new WorkCalendar(CalendarName, BaseCalendar);
            result._periods = new List<Period>(Periods.Count);
            foreach (Period p in Periods)
            {
                result.Periods.Add(p.Clone() as Period);
            }
            // Cloning the array keeps null entries null, so weekdays inherited here stay inherited
            // in the clone; non-null entries are then replaced by element copies.
            result._workingDays = (WorkingDay[])_workingDays.Clone();
            for (int i = 0; i < 7; i++)
            {
                if (_workingDays[i] != null)
                {
                    result._workingDays[i] = (WorkingDay)_workingDays[i].Clone();
                }
            }
            return result;
        }

        #region Changed event
        /// <summary>
        /// Identity object used as the key of the Changed handlers in the component's Events list.
        /// </summary>
        private static readonly object CalendarChangedKey = new object();

        /// <summary>
        /// Covers edits of days, periods and base, and reaches derived calendars through OnChanged.
        /// </summary>
        [Description("Occurs when the calendar has changed.")]
        public event EventHandler Changed
        {
            add
            {
                // Subscriptions to the predefined calendars are dropped without error; those
                // calendars refuse changes once built, so nothing would be raised for them.
                if (!IsPredefinedCalendar)
                    Events.AddHandler(CalendarChangedKey, value);
            }
            remove
            {
                if (!IsPredefinedCalendar)
                    Events.RemoveHandler(CalendarChangedKey, value);
            }
        }

        /// <summary>
        /// First notifies derived calendars, each of which re-copies this calendar's periods and
        /// raises its own Changed, then calls this calendar's handlers.
        /// </summary>
        public virtual void OnChanged(EventArgs e)
        {
            // Set by InheritBasePeriods while it replays periods through SetNonWorking and
            // SetWorkingTimes, so the rebuild raises nothing and its caller raises once
            // afterwards.
            if (_disableevents)
                return;

            if (_subCalendars != null)
            {
                // Works on a copy because dead references are removed from _subCalendars inside
                // the loop, which would break an enumeration of the live ArrayList.
                WeakReference[] tmp = new WeakReference[_subCalendars.Count];
                _subCalendars.CopyTo(tmp);
                foreach (WeakReference wr in tmp)
                {
                    WorkCalendar wc = (WorkCalendar)wr.Target;
                    if (wc != null)
                    {
                        wc.OnBaseCalendarChanged();
                    }
                    else
                    {
                        // A collected derived calendar needs no notification, so its weak
                        // reference is pruned here.
                        _subCalendars.Remove(wr);
                    }
                }
            }
            FireEvent(CalendarChangedKey, e);
        }

        /// <summary>
        /// Looks the handler up by key in the component's Events list and invokes it only if one is
        /// registered.
        /// </summary>
        private void FireEvent(object key, EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[key];
            if (eh != null)
                eh(this, e);
        }

        #endregion

        #region CalendarName attribute
        /// <summary>
        /// Identity key for the CalendarNameChanged handlers in the Events list.
        /// </summary>
        private static readonly object CalendarNameChangedKey = new object();

        [Description("Occurs when the CalendarName property has changed on the calendar.")]
        [Category("Property Changed")]
        public event EventHandler CalendarNameChanged
        {
            add
            {
                if (!IsPredefinedCalendar)
                    Events.AddHandler(CalendarNameChangedKey, value);
            }
            remove
            {
                if (!IsPredefinedCalendar)
                    Events.RemoveHandler(CalendarNameChangedKey, value);
            }
        }

        /// <summary>
        /// The DefaultValue matches the name given by the parameterless constructor.
        /// </summary>
        [Description("The name of the calendar")]
        [DefaultValue("Default")]
        [Category("Data")]
        public string CalendarName
        {
            get
            {
                // A null name is reported as an empty string.
                if (_name != null)
                    return _name;
                return string.Empty;
            }
            set
            {
                AssertNotReadOnly();
                // Only an actual change, by ordinal string comparison, raises CalendarNameChanged;
                // a rename does not raise Changed.
                if (_name != value)
                {
                    _name = value;
                    OnCalendarNameChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual void OnCalendarNameChanged(object sender, EventArgs e)
        {
            FireEvent(CalendarNameChangedKey, e);
        }
        #endregion
        /// <summary>
        /// A derived calendar shows as its name followed by " based on " and the base's name.
        /// </summary>
        public override string ToString()
        {
            if (IsBaseCalendar)
            {
                return CalendarName;
            }
            return CalendarName + " based on " + BaseCalendar.CalendarName;
        }

        #region BaseCalendar attribute
        /// <summary>
        /// A calendar is a base exactly when it has no base calendar; only bases can be assigned as
        /// a base, so only they collect sub-calendars.
        /// </summary>
        [Browsable(false)]
        public bool IsBaseCalendar
        {
            get
            {
                return _baseCalendar == null;
            }
        }

        /// <summary>
        /// Changing the base rewires the calendar. A base that becomes derived drops its
        /// sub-calendars and keeps only some weekdays as overrides; a derived calendar that becomes
        /// a base fills in its weekdays and drops inherited periods; a switch between bases
        /// re-copies the periods. Each path raises Changed once.
        /// </summary>
        [Description("The base calendar from which this calendar inherits its description")]
        [TypeConverter("PrineNex.Common.Gantt.Windows.Forms.Design.BaseCalendarReferenceConverter, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340")]
        [Category("Data")]
        public WorkCalendar BaseCalendar
        {
            get { return _baseCalendar; }
            set
            {
                AssertNotReadOnly();
                if (value != null)
                {
                    if (value == this)
                    {
                        throw new ArgumentException("The base calendar cannot be this calendar");
                    }
                    if (!value.IsBaseCalendar)
                    {
                        // A calendar still being deserialized may not yet have been made a base
                        // (the parameterless constructor gives it Standard as base), so it is
                        // converted into a base here instead of being rejected.
                        if (value._initializing)
                        {
                            // support designer serialization
                            value.BaseCalendar = null;
                        }
                        else
                        {
                            throw new ArgumentException("The calendar is not a base calendar");
                        }
                    }
                }
                // Assigning the current base again does nothing and raises nothing.
                if (value != BaseCalendar)
                {
                    // This calendar is a base becoming derived; value is non-null here because the
                    // current base is null and value differs from it.
                    if (IsBaseCalendar)
                    {
                        // remove sub calendars:
                        if (_subCalendars != null)
                        {
                            // The list is cleared before the sub-calendars are moved, so their
                            // RemoveSubcalendar calls back into this calendar find nothing to
                            // remove. They go to Standard because this calendar can no longer act
                            // as a base.
                            WeakReference[] subCals = (WeakReference[])_subCalendars.ToArray(typeof(WeakReference));
                            _subCalendars.Clear();
                            foreach (WeakReference wr in subCals)
                            {
                                WorkCalendar c = (WorkCalendar)wr.Target;
                                if (c != null)
                                {
                                    c.BaseCalendar = Standard;
                                }
                            }
                        }
                        // Turns the seven explicit days into overrides. _baseCalendar is still
                        // null in this loop, which works because IsStandard only reads entry i,
                        // and that entry has not been nulled yet.
                        for (int i = 0; i < 7; i++)
                        {
                            // A day equal to the new base's day becomes null, so it is inherited.
                            if (_workingDays[i].Equals(value._workingDays[i]))
                            {
                                _workingDays[i] = null;
                            }
                            else
                            {
                                // Example: this Monday has 8–12 and 13–17 and the new base's
                                // Monday has 8–17. The days differ, but Monday matches the default
                                // pattern, so it is nulled and afterwards reads as the base's
                                // 8–17.
                                if (IsStandard((DayOfWeek)i))
                                {
                                    _workingDays[i] = null;
                                }
                                else
                                {
                                    // Any other differing day stays as an explicit override, with
                                    // its Standard flag cleared.
                                    _workingDays[i].Standard = false;
                                }
                            }
                        }
                        // All periods of a former base become this calendar's own, so
                        // InheritBasePeriods keeps them and replays them over the new base's
                        // periods.
                        foreach (Period p in _periods)
                        {
                            p.Standard = false;
                        }
                        _baseCalendar = value;
                        _baseCalendar.AddSubcalendar(this);
                        InheritBasePeriods();
                    }
                    else
                    {
                        // A derived calendar leaves the old base's list first, whichever branch
                        // follows.
                        _baseCalendar.RemoveSubcalendar(this);
                        // Becoming a base: inherited weekdays get the default day, not the old
                        // base's day, every entry is flagged Standard, and inherited periods are
                        // removed so only own periods remain.
                        if (value == null)
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                if (_workingDays[i] == null)
                                {
                                    _workingDays[i] = CreateDefaultWorkingDay(this, (DayOfWeek)i);
                                }
                                _workingDays[i].Standard = true;
                            }
                            // Iterates a copy so that removing from _periods does not disturb the
                            // loop.
                            Period[] periodList = new Period[_periods.Count];
                            _periods.CopyTo(periodList);
                            foreach (Period p in periodList)
                            {
                                if (p.Standard)
                                {
                                    _periods.Remove(p);
                                }
                            }
                            _baseCalendar = null;
                        }
                        else
                        {
                            // Switching between bases keeps explicit weekday overrides and
                            // replaces the inherited periods with the new base's.
                            _baseCalendar = value;
                            _baseCalendar.AddSubcalendar(this);
                            InheritBasePeriods();
                        }
                    }
                    // Raised once, after the rewiring is complete.
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Designer convention: the property is written only when the base is not Standard, which
        /// includes base calendars, whose base is null.
        /// </summary>
        private bool ShouldSerializeBaseCalendar()
        {
            return BaseCalendar != Standard;
        }

        /// <summary>
        /// Designer convention: Reset in the property grid makes the calendar derived from Standard
        /// again.
        /// </summary>
        private void ResetBaseCalendar()
        {
            BaseCalendar = Standard;
        }

        /// <summary>
        /// Removes the first weak reference that points at cal; predefined calendars never register
        /// any, so they skip the search.
        /// </summary>
        private void RemoveSubcalendar(WorkCalendar cal)
        {
            if (!IsPredefinedCalendar)
            {
                if (_subCalendars != null)
                {
                    foreach (WeakReference wr in _subCalendars)
                    {
                        if (wr.Target == cal)
                        {
                            _subCalendars.Remove(wr);
                            // Leaving the loop right after the removal keeps the ArrayList
                            // enumerator from running on a modified list.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Weak references let derived calendars be collected while their base lives on; dead ones
        /// are pruned in OnChanged. The list is created on first use.
        /// </summary>
        private void AddSubcalendar(WorkCalendar cal)
        {
            if (!IsPredefinedCalendar)
            {
                if (_subCalendars == null)
                {
                    _subCalendars = new ArrayList();
                }
                _subCalendars.Add(new WeakReference(cal));
            }
        }
        #endregion

        /// <summary>
        /// Private view of _periods; GetPeriod, NextPeriod, the Has checks and the merge code scan
        /// it in order and rely on it being sorted by date.
        /// </summary>
        private IList<Period> Periods
        {
            get { return _periods; }
        }

        /// <summary>
        /// Returns snapshots of this calendar's own periods only; inherited periods, flagged
        /// Standard, are left out.
        /// </summary>
        public WorkingPeriod[] GetPeriods()
        {
            List<WorkingPeriod> result = new List<WorkingPeriod>();
            foreach (Period period in _periods)
            {
                if (!period.Standard)
                {
                    result.Add(new WorkingPeriod(period.StartDate, period.EndDate, period.IsWorking, period.GetWorkingTimes()));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Working Monday to Friday and not working on Saturday and Sunday; the slots come from the
        /// WorkingDay constructor.
        /// </summary>
        internal static WorkingDay CreateDefaultWorkingDay(WorkCalendar cal, DayOfWeek d)
        {
            return new WorkingDay(cal, d != DayOfWeek.Saturday && d != DayOfWeek.Sunday, d);
        }

        /// <summary>
        /// Built through the base-calendar path, so each weekday gets the default day.
        /// </summary>
        private static WorkCalendar CreateStandard()
        {
            return new WorkCalendar("Standard", null);
        }

        /// <summary>
        /// One slot from 0 to 24 hours on every weekday. The SetWorkingTimes calls pass
        /// AssertNotReadOnly because TwentyFourHours is still null while this runs.
        /// </summary>
        private static WorkCalendar Create24Hours()
        {
            WorkCalendar cal = new WorkCalendar("24 Hours", null);
            WorkingTime[] times = new WorkingTime[] { new WorkingTime(TimeSpan.FromHours(0), TimeSpan.FromHours(24)) };
            for (int i = 0; i < 7; i++)
            {
                cal.SetWorkingTimes((DayOfWeek)i, times);
            }
            return cal;
        }

        /// <summary>
        /// Sunday is off. Monday works 23–24, Tuesday to Friday work 0–3, 4–8 and 23–24, and
        /// Saturday works 0–3 and 4–8, so each shift that starts at 23:00 continues into the next
        /// day's morning slots.
        /// </summary>
        private static WorkCalendar CreateNightShift()
        {
            WorkCalendar cal = new WorkCalendar("Night Shift", null);
            cal.SetNonWorking(DayOfWeek.Sunday);
            WorkingTime[] times = new WorkingTime[] { new WorkingTime(TimeSpan.FromHours(23), TimeSpan.FromHours(24)) };
            cal.SetWorkingTimes(DayOfWeek.Monday, times);
            times = new WorkingTime[] { new WorkingTime(TimeSpan.FromHours(0), TimeSpan.FromHours(3)), new WorkingTime(TimeSpan.FromHours(4), TimeSpan.FromHours(8)),
                                        new WorkingTime(TimeSpan.FromHours(23), TimeSpan.FromHours(24)) };

            cal.SetWorkingTimes(DayOfWeek.Tuesday, times);
            cal.SetWorkingTimes(DayOfWeek.Wednesday, times);
            cal.SetWorkingTimes(DayOfWeek.Thursday, times);
            cal.SetWorkingTimes(DayOfWeek.Friday, times);
            times = new WorkingTime[] { new WorkingTime(TimeSpan.FromHours(0), TimeSpan.FromHours(3)), new WorkingTime(TimeSpan.FromHours(4), TimeSpan.FromHours(8)) };
            cal.SetWorkingTimes(DayOfWeek.Saturday, times);
            return cal;
        }

        /// <summary>
        /// Ticks in one day (864,000,000,000); slot boundaries are compared with it as tick offsets
        /// from midnight.
        /// </summary>
        internal static readonly long OneDay = TimeSpan.FromDays(1).Ticks;

        /// <summary>
        /// Static fields initialize in textual order, so OneDay and Standard exist before the later
        /// factories run, and each instance is read-only only from its own assignment on.
        /// </summary>
        public static readonly WorkCalendar Standard = CreateStandard();
        public static readonly WorkCalendar TwentyFourHours = Create24Hours();
        public static readonly WorkCalendar NightShift = CreateNightShift();

        #region time based operations

        /// <summary>
        /// Returns the working time between two instants, negative when t2 is before t1. Days
        /// inside a period are measured by that period, and all other days by the weekday pattern.
        /// </summary>
        public TimeSpan WorkBetween(DateTime t1, DateTime t2)
        {
            if (t1 == t2)
            {
                return TimeSpan.Zero;
            }
            // nvert records the swap so the sign can be restored on every return.
            bool nvert = t2 < t1;
            if (nvert)
            {
                DateTime tmp = t1;
                t1 = t2;
                t2 = tmp;
            }
            // Both instants share a date, so the one period or weekday for that date answers
            // directly; a non-working date gives zero.
            if (t1.Date == t2.Date)
            {
                CalendarPeriod p = GetCalendarPeriod(t1);
                if (!p.IsWorking)
                {
                    return TimeSpan.Zero;
                }
                long result1 = p.WorkBetweenHours(t1, t2);
                return TimeSpan.FromTicks(nvert ? -result1 : result1);
            }
            long result = 0;
            // Both ends are moved inward onto working time; if they meet or cross, there is no
            // work between them.
            t1 = NextWorkingTime(t1);
            t2 = PreviousWorkingTime(t2);
            if (t1 >= t2)
            {
                return TimeSpan.Zero;
            }
            // Walks the periods in order from t1. Example with periods on days 10–12 and 20–21, t1
            // on day 5 and t2 on day 15: days 5 to 10 count by weekday, days 10–12 count by the
            // period up to the midnight after day 12, and t2 then comes before day 20, so the rest
            // counts by weekday.
            for (; ; )
            {
                // First period that contains or follows t1's date; when none is left, only
                // weekdays remain.
                Period p = NextPeriod(t1);
                if (p == null)
                {
                    break;
                }
                if (t2.Date < p.StartDate)
                {
                    result += StandardWorkBetween(t1, t2);
                    return TimeSpan.FromTicks(nvert ? -result : result);
                }
                // Weekday work before the period starts is counted first, then t1 moves to the
                // period's first midnight.
                if (t1 < p.StartDate)
                {
                    result += StandardWorkBetween(t1, p.StartDate);
                    t1 = p.StartDate;
                }
                // t2 falls within this period, so the period measures the rest.
                if (t2.Date <= p.EndDate)
                {
                    result += p.WorkBetween(t1, t2);
                    return TimeSpan.FromTicks(nvert ? -result : result);
                }
                // The period is finished through the midnight after its EndDate, because EndDate
                // is an inclusive day.
                result += p.WorkBetween(t1, p.EndDate.AddDays(1));
                t1 = p.EndDate.AddDays(1);
            }
            result += StandardWorkBetween(t1, t2);
            return TimeSpan.FromTicks(nvert ? -result : result);
        }

        /// <summary>
        /// Counts work between t1 and t2 from the weekly pattern only, ignoring periods; callers
        /// keep the range clear of periods. t1 after t2 throws.
        /// </summary>
        private long StandardWorkBetween(DateTime t1, DateTime t2)
        {
            if (t1 > t2)
            {
                throw new ArgumentException();
            }
            if (t1 == t2)
            {
                return 0;
            }

            long result;
            WorkingDay wd = GetWorkingDay(t1);
            DateTime tmp1 = t1.Date;
            DateTime tmp2 = t2.Date;
            DateTime nt1 = tmp1.AddDays(1);
            // A range inside one day, or one ending exactly at the next midnight, is a single
            // WorkingDay slice.
            if (t1.Date == t2.Date || t2 == nt1)
            {
                result = wd.WorkBetween(t1, t2);
            }
            else
            {
                result = wd.WorkBetween(t1, nt1);
                DateTime tmp = nt1;
                // Whole weeks from the first midnight up to t2's date each add WorkInOneWeek; the
                // leftover days are added one by one, and then the part of t2's day. Example:
                // Monday 10:00 to the Wednesday nine days later at 15:00 gives Monday from 10:00,
                // one whole week from Tuesday, the following Tuesday, then Wednesday up to 15:00.
                int numweeks = (tmp2.Date - tmp.Date).Days / 7;
                result += numweeks * WorkInOneWeek;
                tmp = tmp.AddDays(numweeks * 7);
                while (tmp < tmp2)
                {
                    nt1 = tmp.AddDays(1);
                    wd = GetWorkingDay(tmp);
                    result += wd.WorkBetween(tmp, nt1);
                    tmp = nt1;
                }
                // t2 later than the midnight of its own date adds that day's partial work.
                if (t2 > tmp)
                {
                    wd = GetWorkingDay(tmp);
                    result += wd.WorkBetween(tmp, t2);
                }
            }
            return result;
        }

        /// <summary>
        /// Sum of the daily work of the seven resolved weekdays; it is zero when no weekday works,
        /// and Add and Remove test for that before dividing.
        /// </summary>
        private long WorkInOneWeek
        {
            get
            {
                long result = 0;
                for (int i = 0; i < 7; i++)
                {
                    result += GetWorkingDay((DayOfWeek)i).WorkInOneDay;
                }
                return result;
            }
        }

        /// <summary>
        /// First period in list order whose last day is on or after t's date, that is, the period
        /// containing t or the next one after it.
        /// </summary>
        private Period NextPeriod(DateTime t)
        {
            if (_periods.Count == 0)
            {
                return null;
            }
            DateTime d = t.Date;
            foreach (Period p in _periods)
            {
                if (d <= p.EndDate)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Last period that starts on a day before t's date, scanning from the end of the list.
        /// </summary>
        private Period PreviousPeriod(DateTime t)
        {
            int count = _periods.Count;
            if (count == 0)
            {
                return null;
            }
            DateTime d = t.Date;
            for (int i = count - 1; i >= 0; i--)
            {
                Period p = _periods[i];
                if (d > p.StartDate)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves backward from time until work has been removed and returns the earlier instant.
        /// Zero or negative work returns time unchanged, running out of earlier work returns the
        /// instant reached, and any exception gives DateTime.MinValue.
        /// </summary>
        public DateTime Remove(DateTime time, TimeSpan work)
        {
            try
            {
                long worki = work.Ticks;
                if (worki <= 0)
                {
                    return time;
                }
                for (; ; )
                {
                    // Each round first moves time back onto working time; if no work lies before
                    // it, the search stops there.
                    time = PreviousWorkingTime(time);
                    if (!HasPreviousWorkingTime(time))
                    {
                        return time;
                    }
                    // Period holding the instant just before time; it removes what it can and
                    // lowers worki.
                    Period period = GetPeriodBackWard(time);
                    if (period != null)
                    {
                        time = period.Remove(time, ref worki);
                    }
                    else
                    {
                        // Outside periods, this round takes at most the work back to the midnight
                        // after the previous period's last day, so the weekday arithmetic never
                        // reaches into that period; worki is lowered by the whole step up front.
                        long step = worki;
                        Period p = PreviousPeriod(time);
                        if (p != null)
                        {
                            DateTime pe = p.EndDate;
                            long lelem = StandardWorkBetween(pe.AddDays(1), time);
                            step = Math.Min(worki, lelem);
                        }
                        worki -= step;
                        long workInWeek = WorkInOneWeek;
                        // Whole weeks are skipped by jumping back seven days each, since away from
                        // periods every seven days hold WorkInOneWeek. An exact multiple skips one
                        // week fewer, so the last week is still walked through the working days.
                        // Example at 40 hours a week: 100 hours jumps 14 days and leaves 20; 80
                        // hours jumps 7 days and leaves 40.
                        if (workInWeek != 0 && step >= workInWeek)
                        {
                            long nweek = step / workInWeek;
                            if (step % workInWeek == 0)
                            {
                                nweek--;
                            }
                            time = time.AddDays(-7 * nweek);
                            step -= nweek * workInWeek;
                        }
                        // Removes the rest one day at a time, each time from the day before time
                        // (the previous day when time is midnight); the MinValue test stops at the
                        // start of the DateTime range.
                        while (step != 0 && time != DateTime.MinValue)
                        {
                            time = PreviousWorkingTime(time);
                            time = GetWorkingDayBackward(time).Remove(time, ref step);
                        }
                    }
                    if (worki == 0)
                    {
                        break;
                    }
                }
                return time;
            }
            catch (Exception)
            {
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Forward mirror of Remove: returns the instant after time at which the given work has
        /// been done. Zero or negative work returns time, and any exception gives
        /// DateTime.MaxValue.
        /// </summary>
        public DateTime Add(DateTime time, TimeSpan work)
        {
            try
            {
                long worki = work.Ticks;
                if (worki <= 0)
                {
                    return time;
                }
                for (; ; )
                {
                    time = NextWorkingTime(time);
                    if (!HasNextWorkingTime(time))
                    {
                        return time;
                    }
                    // Period containing time's date; it adds what it can and lowers worki.
                    Period period = GetPeriod(time);
                    if (period != null)
                    {
                        time = period.Add(time, ref worki);
                    }
                    else
                    {
                        long step = worki;
                        // The step is capped at the weekday work up to the next period's start, so
                        // the week jump and the day loop stay before that period.
                        Period p = NextPeriod(time);
                        if (p != null)
                        {
                            long lelem = StandardWorkBetween(time, p.StartDate);
                            step = Math.Min(worki, lelem);
                        }
                        worki -= step;
                        long workInWeek = WorkInOneWeek;
                        // Same week skipping as in Remove; AddDays keeps the time of day, so each
                        // skipped week holds exactly WorkInOneWeek.
                        if (workInWeek != 0 && step >= workInWeek)
                        {
                            long nweek = step / workInWeek;
                            if (step % workInWeek == 0)
                            {
                                nweek--;
                            }
                            time = time.AddDays((double)(7 * nweek));
                            step -= nweek * workInWeek;
                        }
                        // Adds the remainder day by day, each round first moving onto working
                        // time.
                        while (step != 0)
                        {
                            time = NextWorkingTime(time);
                            time = GetWorkingDay(time).Add(time, ref step);
                        }
                    }
                    if (worki == 0)
                    {
                        break;
                    }
                }
                return time;
            }
            catch (Exception)
            {
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// True if work exists at or after time. Any working weekday answers true at once, because
        /// the weekly pattern resumes after the last period.
        /// </summary>
        public bool HasNextWorkingTime(DateTime time)
        {
            try
            {
                for (int i = 0; i < 7; i++)
                {
                    if (GetWorkingDay((DayOfWeek)i).IsWorking)
                    {
                        return true;
                    }
                }
                // With no working weekday, only working periods can supply work; periods are
                // scanned from the last one and non-working ones are passed over. Example: if the
                // last working period ends on day 20 with its last slot ending at 17:00, day 20 at
                // 16:00 gives true, while day 20 at 17:00 or any time on day 21 gives false.
                for (int i = _periods.Count - 1; i >= 0; i--)
                {
                    Period p = (Period)_periods[i];
                    DateTime d = time.Date;
                    // time lies after this period, and every later period was non-working.
                    if (d > p.EndDate)
                    {
                        return false;
                    }
                    if (p.IsWorking)
                    {
                        // A date before the period's last day still has working days of that
                        // period ahead.
                        if (d < p.EndDate)
                        {
                            return true;
                        }
                        else
                        {
                            // On the last day, work remains only before the end of the final slot,
                            // measured in ticks from midnight.
                            return (time - d).Ticks < p.WorkingTimes[p.WorkingTimes.Count - 1]._endTime;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Backward mirror of HasNextWorkingTime. A working weekday answers true; otherwise periods
        /// are scanned from the first, and the first working period not starting after time's date
        /// decides.
        /// </summary>
        public bool HasPreviousWorkingTime(DateTime time)
        {
            try
            {
                for (int i = 0; i < 7; i++)
                {
                    if (GetWorkingDay((DayOfWeek)i).IsWorking)
                    {
                        return true;
                    }
                }
                for (int i = 0; i < _periods.Count; i++)
                {
                    Period p = (Period)_periods[i];
                    DateTime d = time.Date;
                    if (d < p.StartDate)
                    {
                        return false;
                    }
                    if (p.IsWorking)
                    {
                        if (d > p.StartDate)
                        {
                            return true;
                        }
                        else
                        {
                            // On the period's first day, work lies behind only once time has
                            // reached the start of the first slot.
                            return (time - d).Ticks >= p.WorkingTimes[0]._startTime;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// True if a non-working instant exists at or after time. Any weekday that is not worked
        /// around the clock answers true at once; otherwise periods are scanned from the last,
        /// passing over those worked for 24 hours.
        /// </summary>
        public bool HasNextNonWorkingTime(DateTime time)
        {
            try
            {
                for (int i = 0; i < 7; i++)
                {
                    if (!GetWorkingDay((DayOfWeek)i).Is24HoursWork())
                    {
                        return true;
                    }
                }
                for (int i = _periods.Count - 1; i >= 0; i--)
                {
                    Period p = (Period)_periods[i];
                    DateTime d = time.Date;
                    if (d > p.EndDate)
                    {
                        return false;
                    }
                    if (!p.IsWorking)
                    {
                        return true;
                    }
                    if (p.Is24HoursWork())
                    {
                        continue;
                    }
                    if (d < p.EndDate)
                    {
                        return true;
                    }
                    // On the period's last day: walks back from midnight over slots that each end
                    // where the following one starts, to find where the unbroken run up to
                    // midnight begins; non-working time lies ahead only while time is before that
                    // point. Example: slots 8–12 and 13–24 give a run from 13:00, so 12:30 answers
                    // true and 14:00 false.
                    long tt = (time - d).Ticks;
                    long oneDay = OneDay;
                    for (int j = p.WorkingTimes.Count - 1; j >= 0; j--)
                    {
                        WorkingTime wt = p.WorkingTimes[j];
                        if (wt._endTime == oneDay)
                        {
                            oneDay = wt._startTime;
                        }
                        else
                        {
                            return tt < oneDay;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Backward mirror of HasNextNonWorkingTime, scanning periods from the first.
        /// </summary>
        public bool HasPreviousNonWorkingTime(DateTime time)
        {
            try
            {
                for (int i = 0; i < 7; i++)
                {
                    if (!GetWorkingDay((DayOfWeek)i).Is24HoursWork())
                    {
                        return true;
                    }
                }
                for (int i = 0; i < _periods.Count; i++)
                {
                    Period p = (Period)_periods[i];
                    DateTime d = time.Date;
                    if (d < p.StartDate)
                    {
                        return false;
                    }
                    if (!p.IsWorking)
                    {
                        return true;
                    }
                    if (p.Is24HoursWork())
                    {
                        continue;
                    }
                    if (d > p.StartDate)
                    {
                        return true;
                    }
                    // On the period's first day: walks forward from midnight over slots that each
                    // start where the previous one ended; non-working time lies behind only once
                    // time is past the end of that run. Example: slots 0–3 and 4–8 give a run
                    // ending at 3:00, so 3:30 answers true and 2:00 false.
                    long tt = (time - d).Ticks;
                    long last = 0;
                    for (int j = 0; j < p.WorkingTimes.Count; j++)
                    {
                        WorkingTime wt = p.WorkingTimes[j];
                        if (wt._startTime == last)
                        {
                            last = wt._endTime;
                        }
                        else
                        {
                            return tt > last;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Steps backward until a period or working day reports a working time through
        /// PreviousWorkingTimeFromWT. Returns time unchanged when no earlier work exists, and
        /// DateTime.MinValue on an exception.
        /// </summary>
        public DateTime PreviousWorkingTime(DateTime time)
        {
            if (!HasPreviousWorkingTime(time))
            {
                return time;
            }
            bool res = false;
            try
            {
                for (; ; )
                {
                    // The period or weekday consulted is the one holding the instant just before
                    // time.
                    Period p = GetPeriodBackWard(time);
                    if (p != null)
                    {
                        if (p.IsWorking)
                        {
                            time = p.PreviousWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                return time;
                            }
                        }
                        else
                        {
                            // A non-working period is skipped by jumping to the midnight that
                            // starts it.
                            time = p.StartDate;
                        }
                    }
                    else
                    {
                        WorkingDay wd = GetWorkingDayBackward(time);
                        if (wd.IsWorking)
                        {
                            time = wd.PreviousWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                return time;
                            }
                        }
                        else
                        {
                            // A non-working day is skipped: from midnight to the previous
                            // midnight, otherwise to the current day's midnight.
                            time = time == time.Date ? time.AddDays(-1) : time.Date;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Forward mirror: steps ahead until a period or working day reports a working time through
        /// NextWorkingTimeFromWT. Returns time unchanged when no later work exists, and
        /// DateTime.MaxValue on an exception.
        /// </summary>
        public DateTime NextWorkingTime(DateTime time)
        {
            if (!HasNextWorkingTime(time))
            {
                return time;
            }
            bool res = false;
            try
            {
                // Without periods only the weekly pattern matters, so the period lookup is
                // skipped.
                if (_periods.Count == 0)
                {
                    for (; ; )
                    {
                        WorkingDay wd = GetWorkingDay(time.DayOfWeek);
                        if (wd.IsWorking)
                        {
                            time = wd.NextWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                return time;
                            }
                        }
                        else
                        {
                            // Non-working day: jump to the next midnight.
                            time = time.Date.AddDays(1);
                        }
                    }
                }
                for (; ; )
                {
                    Period p = GetPeriod(time);
                    if (p != null)
                    {
                        if (p.IsWorking)
                        {
                            time = p.NextWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                return time;
                            }
                        }
                        else
                        {
                            // Non-working period: jump to the midnight after its last day.
                            time = p.EndDate.AddDays(1);
                        }
                    }
                    else
                    {
                        WorkingDay wd = GetWorkingDay(time.DayOfWeek);
                        if (wd.IsWorking)
                        {
                            time = wd.NextWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                return time;
                            }
                        }
                        else
                        {
                            time = time.Date.AddDays(1);
                        }
                    }
                }
            }
            catch
            {
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// Mirror of NextNonWorkingTime: returns time when it is not worked, else the start of the
        /// working stretch it lies in, walking back over shifts that run on from midnight.
        /// </summary>
        public DateTime PreviousNonWorkingTime(DateTime time)
        {
            // No non-working time lies earlier, so time is returned as it is.
            if (!HasPreviousNonWorkingTime(time))
            {
                return time;
            }
            bool res = false;
            try
            {
                for (; ; )
                {
                    Period p = GetPeriodBackWard(time);
                    if (p != null)
                    {
                        if (p.IsWorking)
                        {
                            time = p.PreviousNonWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                return time;
                            }
                        }
                        else
                        {
                            // The instant before time lies in a non-working period, so time is
                            // already the answer.
                            return time;
                        }
                    }
                    else
                    {
                        WorkingDay wd = GetWorkingDayBackward(time);
                        if (wd.IsWorking)
                        {
                            time = wd.PreviousNonWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                return time;
                            }
                        }
                        else
                        {
                            // The instant before time falls on a non-working weekday, so time is
                            // already the answer.
                            return time;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns time when its date is covered by a non-working period or weekday; otherwise
        /// returns the instant reported by NextNonWorkingTimeFromWT of the period or day that holds
        /// time. Returns time unchanged when nothing non-working lies ahead, and DateTime.MaxValue
        /// on an exception.
        /// </summary>
        public DateTime NextNonWorkingTime(DateTime time)
        {
            try
            {
                if (!HasNextNonWorkingTime(time))
                {
                    return time;
                }
                bool res = false;
                while (!res)
                {
                    Period p = GetPeriod(time);
                    if (p != null)
                    {
                        if (p.IsWorking)
                        {
                            time = p.NextNonWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                break;
                            }
                        }
                        else
                        {
                            res = true;
                            break;
                        }
                    }
                    else
                    {
                        // The weekday here comes from the culture calendar held in _calendar.
                        WorkingDay wd = GetWorkingDay(_calendar.GetDayOfWeek(time));
                        if (wd.IsWorking)
                        {
                            time = wd.NextNonWorkingTimeFromWT(time, out res);
                            if (res)
                            {
                                break;
                            }
                        }
                        else
                        {
                            res = true;
                            break;
                        }
                    }
                }
                return time;
            }
            catch (Exception)
            {
            }
            return DateTime.MaxValue;
        }
        #endregion

        /// <summary>
        /// Returns the dates from start to end to their inherited state: own and inherited periods
        /// in that range are cut away, and a derived calendar gets its base's periods back for the
        /// range. Times are truncated to dates, and both end days are included.
        /// </summary>
        public void ResetToDefault(DateTime start, DateTime end)
        {
            AssertNotReadOnly();
            start = start.Date;
            end = end.Date;
            if (end < start)
            {
                throw new ArgumentException("start after end");
            }
            // With no periods the method returns at once, without raising Changed.
            if (Periods.Count == 0)
            {
                return;
            }
            Period[] periods = (Period[])new Period[Periods.Count];
            Periods.CopyTo(periods, 0);
            foreach (Period p in periods)
            {
                if (!p.Intersects(start, end))
                {
                    continue;
                }
                // Each overlapping period is replaced, at its own index, by its parts outside the
                // range, so the order is kept. Example: a period over days 10–20 reset for days
                // 15–16 leaves days 10–14 and 17–20.
                int i = Periods.IndexOf(p);
                Periods.Remove(p);
                if (p.StartDate < start)
                {
                    Period p1 = (Period)p.Clone();
                    p1.EndDate = start.AddDays(-1);
                    Periods.Insert(i++, p1);
                }
                if (end < p.EndDate)
                {
                    Period p1 = (Period)p.Clone();
                    p1.StartDate = end.AddDays(1);
                    Periods.Insert(i, p1);
                }
            }
            // The base's periods that overlap the range are clipped to it, flagged Standard, and
            // each is inserted before the first period that starts later, so the list stays in
            // date order.
            if (_baseCalendar != null)
            {
                foreach (Period p in _baseCalendar.Periods)
                {
                    if (!p.Intersects(start, end))
                    {
                        continue;
                    }
                    Period p1 = (Period)p.Clone();
                    p1.Standard = true;
                    p1.StartDate = TimeUtil.Max(p.StartDate, start);
                    p1.EndDate = TimeUtil.Min(p.EndDate, end);
                    int i = Periods.Count;
                    int j = 0;
                    foreach (Period p2 in Periods)
                    {
                        if (p1.StartDate < p2.StartDate)
                        {
                            i = j;
                            break;
                        }
                        j++;
                    }
                    Periods.Insert(i, p1);
                }
            }
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Gives the days from from to to the given slots, or the new Period's initial slots when
        /// times is null or empty. The new period is then merged into the sorted list and overrides
        /// whatever was there for those days.
        /// </summary>
        public void SetWorkingTimes(DateTime from, DateTime to, WorkingTime[] times)
        {
            AssertNotReadOnly();
            from = from.Date;
            to = to.Date;
            Period p = new Period(this, true, from, to);
            // Slots are validated, then cloned into the period.
            if (times != null && times.Length != 0)
            {
                CheckWorkingTimes(times);
                p.WorkingTimes.Clear();
                foreach (WorkingTime t in times)
                {
                    p.WorkingTimes.Add(t.Clone() as WorkingTime);
                }
            }
            if (Periods.Count == 0)
            {
                Periods.Add(p);
            }
            else
            {
                Period[] periods = (Period[])new Period[Periods.Count];
                Periods.CopyTo(periods, 0);
                List<Period> lp = new List<Period>();
                // Rebuilds the list into lp: each old entry is kept, absorbed into p, or cut down
                // to its parts outside p.
                foreach (Period p1 in periods)
                {
                    if (p1.IsWorking)
                    {
                        // A working period that neither overlaps nor touches p stays as it is.
                        if (!p.Intersects(p1) && (p1.EndDate.AddDays(1) != p.StartDate) && (p.EndDate.AddDays(1) != p1.StartDate))
                        {
                            lp.Add(p1);
                            continue;
                        }
                        // An own period with the same slots that overlaps or touches p is
                        // absorbed, and p grows to cover both. Example: own days 1–5 with slots A
                        // plus a call for days 6–8 with A gives one period over days 1–8.
                        if (!p1.Standard && p.SameWorkingTimes(p1))
                        {
                            p.StartDate = TimeUtil.Min(p1.StartDate, p.StartDate);
                            p.EndDate = TimeUtil.Max(p1.EndDate, p.EndDate);
                            continue;
                        }
                        // Otherwise only the parts outside p survive. Example: days 1–10 with
                        // slots B and a call for days 4–6 with A leave days 1–3 with B, 4–6 with A
                        // and 7–10 with B.
                        if (p1.StartDate < p.StartDate)
                        {
                            Period p2 = (Period)p1.Clone();
                            p2.EndDate = p.StartDate.AddDays(-1);
                            lp.Add(p2);
                        }
                        if (p1.EndDate > p.EndDate)
                        {
                            Period p2 = (Period)p1.Clone();
                            p2.StartDate = p.EndDate.AddDays(1);
                            lp.Add(p2);
                        }
                    }
                    else
                    {
                        // Non-working periods never merge with a working p; they are cut around
                        // it.
                        if (p1.Intersects(p))
                        {
                            if (p1.StartDate < p.StartDate)
                            {
                                Period p2 = (Period)p1.Clone();
                                p2.EndDate = p.StartDate.AddDays(-1);
                                lp.Add(p2);
                            }
                            if (p1.EndDate > p.EndDate)
                            {
                                Period p2 = (Period)p1.Clone();
                                p2.StartDate = p.EndDate.AddDays(1);
                                lp.Add(p2);
                            }
                        }
                        else
                        {
                            lp.Add(p1);
                        }
                    }
                }

                // p goes before the first kept period that ends later, which keeps lp ordered;
                // breaking right after Insert keeps the enumerator from running on the changed
                // list. Example: lp over days 1–3 and 7–10 with p over days 4–6 puts p at index 1.
                int i = 0;
                bool b = false;
                foreach (Period p1 in lp)
                {
                    if (p.EndDate < p1.EndDate)
                    {
                        lp.Insert(i, p);
                        b = true;
                        break;
                    }
                    i++;
                }
                if (!b)
                {
                    lp.Add(p);
                }

                // The same list object is cleared and refilled rather than replaced.
                Periods.Clear();
                foreach (Period pp in lp)
                {
                    Periods.Add(pp);
                }
            }
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Non-working counterpart of SetWorkingTimes: same split and ordered insert, but any own
        /// non-working period that overlaps or touches the new one merges with it, since there are
        /// no slots to compare.
        /// </summary>
        public void SetNonWorking(DateTime from, DateTime to)
        {
            AssertNotReadOnly();
            from = from.Date;
            to = to.Date;
            Period p = new Period(this, false, from, to);
            if (Periods.Count == 0)
            {
                Periods.Add(p);
            }
            else
            {
                Period[] periods = new Period[Periods.Count];
                Periods.CopyTo(periods, 0);
                List<Period> lp = new List<Period>();
                foreach (Period p1 in periods)
                {
                    if (!p1.IsWorking)
                    {
                        if (!p1.Intersects(p) && (p1.EndDate.AddDays(1) != p.StartDate) && (p.EndDate.AddDays(1) != p1.StartDate))
                        {
                            lp.Add(p1);
                            continue;
                        }
                        if (!p1.Standard)
                        {//not standard
                            p.StartDate = TimeUtil.Min(p1.StartDate, p.StartDate);
                            p.EndDate = TimeUtil.Max(p1.EndDate, p.EndDate);
                            continue;
                        }
                        // An inherited non-working period is cut around p instead, keeping its
                        // parts outside p.
                        if (p1.StartDate < p.StartDate)
                        {
                            Period p2 = (Period)p1.Clone();
                            p2.EndDate = p.StartDate.AddDays(-1);
                            lp.Add(p2);
                        }
                        if (p1.EndDate > p.EndDate)
                        {
                            Period p2 = (Period)p1.Clone();
                            p2.StartDate = p.EndDate.AddDays(1);
                            lp.Add(p2);
                        }
                    }
                    else
                    {
                        if (p1.Intersects(p))
                        {
                            if (p1.StartDate < p.StartDate)
                            {
                                Period p2 = (Period)p1.Clone();
                                p2.EndDate = p.StartDate.AddDays(-1);
                                lp.Add(p2);
                            }
                            if (p1.EndDate > p.EndDate)
                            {
                                Period p2 = (Period)p1.Clone();
                                p2.StartDate = p.EndDate.AddDays(1);
                                lp.Add(p2);
                            }
                        }
                        else
                        {
                            lp.Add(p1);
                        }
                    }
                }

                int i = 0;
                bool b = false;
                foreach (Period p1 in lp)
                {
                    if (p.EndDate < p1.EndDate)
                    {
                        lp.Insert(i, p);
                        b = true;
                        break;
                    }
                    i++;
                }
                if (!b)
                {
                    lp.Add(p);
                }

                Periods.Clear();
                foreach (Period pp in lp)
                {
                    Periods.Add(pp);
                }
            }
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Stores an explicit non-working day; on a derived calendar it overrides the base's day
        /// for that weekday.
        /// </summary>
        public void SetNonWorking(DayOfWeek dayOfWeek)
        {
            AssertNotReadOnly();
            _workingDays[(int)dayOfWeek] = new WorkingDay(this, false, dayOfWeek);
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Weekly pattern only; periods are not consulted.
        /// </summary>
        public bool IsWorkingDay(DayOfWeek dayOfWeek)
        {
            return GetWorkingDay(dayOfWeek).IsWorking;
        }

        /// <summary>
        /// Dated lookup: a covering period decides before the weekday does.
        /// </summary>
        public bool IsWorkingDay(DateTime date)
        {
            return GetCalendarPeriod(date.Date).IsWorking;
        }

        /// <summary>
        /// True when any explicit weekday differs from the base's day or any own period exists;
        /// inherited periods do not count, and a base calendar answers false.
        /// </summary>
        public bool IsModifiedFromBaseCalendar()
        {
            if (IsBaseCalendar)
            {
                return false;
            }
            for (int i = 0; i < 7; i++)
            {
                // Reads the base's array directly because a base keeps all seven days filled.
                if (_workingDays[i] != null && !_workingDays[i].Equals(_baseCalendar._workingDays[i]))
                {
                    return true;
                }
            }
            IList<Period> ps = Periods;
            int n = ps.Count;
            for (int i = 0; i < n; i++)
            {
                if (!ps[i].Standard)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// On a base calendar this is true when the date falls to the weekday pattern rather than a
        /// period; on a derived calendar it is also true when the covering period is inherited.
        /// </summary>
        public bool IsModifiedPeriod(DateTime date)
        {
            if (IsBaseCalendar)
            {
                return !(GetCalendarPeriod(date.Date) is Period);
            }
            else
            {
                CalendarPeriod p = GetCalendarPeriod(date.Date);
                return !(p is Period) || p.Standard;
            }
        }

        /// <summary>
        /// A base calendar checks the date against the default pattern, by weekday or, when a
        /// period covers it, by that period's slots; a derived calendar reads the Standard flag of
        /// whichever entry applies, which for an inherited weekday is the base's entry.
        /// </summary>
        public bool IsDefaultWorkingDay(DateTime date)
        {
            if (IsBaseCalendar)
            {
                CalendarPeriod p = GetCalendarPeriod(date.Date);
                if (p is WorkingDay)
                {
                    return IsStandard(((WorkingDay)p).DayOfWeek);
                }
                else
                {
                    // A covering period counts as default only when its slots are exactly 8–12 and
                    // 13–17.
                    return HasStandardWorkingTimes(p);
                }
            }
            else
            {
                return GetCalendarPeriod(date.Date).Standard;
            }
        }

        /// <summary>
        /// Default pattern: Saturday and Sunday off, every other day working 8–12 and 13–17.
        /// </summary>
        private bool IsStandard(DayOfWeek dayOfWeek)
        {
            if (dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday)
            {
                return !GetWorkingDay(dayOfWeek).IsWorking;
            }
            WorkingDay wd = GetWorkingDay(dayOfWeek);
            return wd.IsWorking && HasStandardWorkingTimes(wd);
        }

        /// <summary>
        /// Same split as the DateTime overload, by weekday only.
        /// </summary>
        public bool IsDefaultWorkingDay(DayOfWeek dayOfWeek)
        {
            if (IsBaseCalendar)
            {
                return IsStandard(dayOfWeek);
            }
            else
            {
                return GetWorkingDay(dayOfWeek).Standard;
            }
        }

        /// <summary>
        /// Slots of the period covering the date, or of its weekday when no period covers it.
        /// </summary>
        public WorkingTime[] GetWorkingTimes(DateTime date)
        {
            return GetCalendarPeriod(date.Date).GetWorkingTimes();
        }

        public WorkingTime[] GetWorkingTimes(DayOfWeek dayOfWeek)
        {
            return GetWorkingDay(dayOfWeek).GetWorkingTimes();
        }

        /// <summary>
        /// Slots must be non-empty, and each must start strictly after the previous one ends, so
        /// they ascend and never touch. Example: 8–12 with 13–17 passes, while 8–12 with 12–13
        /// throws.
        /// </summary>
        private static void CheckWorkingTimes(WorkingTime[] times)
        {
            if (times == null || times.Length == 0)
            {
                throw new ArgumentException("working times should not be empty");                
            }
            for(int i=1; i< times.Length; i++)
            {
                if (times[i].StartTime <= times[i-1].EndTime)
                {
                    throw new ArgumentException("working times are badly specified");                
                }
            }
        }

        /// <summary>
        /// Stores an explicit working day for the weekday; null or empty times keep the new
        /// WorkingDay's initial slots. On a derived calendar this overrides the base's day.
        /// </summary>
        public void SetWorkingTimes(DayOfWeek dayOfWeek, WorkingTime[] times)
        {
            AssertNotReadOnly();
            WorkingDay wd = new WorkingDay(this, true, dayOfWeek);
            if (!(times == null || times.Length == 0))
            {
                CheckWorkingTimes(times);
                wd.WorkingTimes.Clear();
                for (int i = 0; i < times.Length; i++)
                {
                    wd.WorkingTimes.Add(times[i].Clone() as WorkingTime);
                }
            }
            _workingDays[(int)dayOfWeek] = wd;
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Exactly two slots, 8–12 and 13–17 hours; any other count or boundary is not standard.
        /// Shared by IsStandard and the IsDefaultWorkingDay checks.
        /// </summary>
        internal static bool HasStandardWorkingTimes(CalendarPeriod wd)
        {
            if (wd.WorkingTimes.Count == 2)
            {
                WorkingTime wt = (WorkingTime)wd.WorkingTimes[0];
                if (wt.StartTime.TotalHours == 8)
                {
                    if (wt.EndTime.TotalHours == 12)
                    {
                        wt = (WorkingTime)wd.WorkingTimes[1];
                        if (wt.StartTime.TotalHours == 13)
                        {
                            if (wt.EndTime.TotalHours == 17)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool HasStandardWorkingTimes(DateTime date)
        {
            return HasStandardWorkingTimes(GetCalendarPeriod(date.Date));
        }

        public bool HasStandardWorkingTimes(DayOfWeek dayOfWeek)
        {
            return HasStandardWorkingTimes((CalendarPeriod)GetWorkingDay(dayOfWeek));
        }

        /// <summary>
        /// Returns the weekday to its default: a base calendar gets the default day flagged
        /// Standard, and a derived calendar drops its override to inherit the base's day. Nothing
        /// changes and nothing is raised when the day is already default.
        /// </summary>
        public void ResetToDefault(DayOfWeek dow)
        {
            AssertNotReadOnly();
            if (!IsDefaultWorkingDay(dow))
            {
                if (IsBaseCalendar)
                {
                    _workingDays[(int)dow] = CreateDefaultWorkingDay(this, dow);
                    _workingDays[(int)dow].Standard = true;
                }
                else
                {
                    _workingDays[(int)dow] = null;
                }
                OnChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unlike IsDefaultWorkingDay, this reads only the stored entry: the Standard flag on a
        /// base, or the absence of an override on a derived calendar.
        /// </summary>
        public bool IsDefaultDayOfWeek(DayOfWeek dayOfWeek)
        {
            if (IsBaseCalendar)
            {
                return _workingDays[(int)dayOfWeek].Standard;
            }
            else
            {
                return _workingDays[(int)dayOfWeek] == null;
            }
        }

        /// <summary>
        /// Called from the base's OnChanged: re-copies the base's periods under this calendar's own
        /// ones, then raises this calendar's Changed.
        /// </summary>
        private void OnBaseCalendarChanged()
        {
            this.InheritBasePeriods();
            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the period list as the base's periods, flagged Standard, with this calendar's
        /// own periods applied over them through SetNonWorking and SetWorkingTimes, so they split
        /// or replace the inherited ones. Requires a base calendar.
        /// </summary>
        private void InheritBasePeriods()
        {
            try
            {
                // Suppresses the Changed raised by each replayed Set call; the finally block
                // clears the flag even if a replay throws.
                _disableevents = true;
                Period[] tmp = new Period[Periods.Count];
                Periods.CopyTo(tmp, 0);
                // Every period is dropped first; inherited ones come back from the base below, and
                // own ones from tmp.
                Periods.Clear();

                foreach (Period p in _baseCalendar.Periods)
                {
                    Period cloneperiod = (Period)p.Clone();
                    cloneperiod.Standard = true;
                    Periods.Add(cloneperiod);
                }
                foreach (Period p in tmp)
                {
                    if (!p.Standard)
                    {
                        if (!p.IsWorking)
                        {
                            SetNonWorking(p.StartDate, p.EndDate);
                        }
                        else
                        {
                            WorkingTime[] wts = new WorkingTime[p.WorkingTimes.Count];
                            p.WorkingTimes.CopyTo(wts, 0);
                            SetWorkingTimes(p.StartDate, p.EndDate, wts);
                        }
                    }
                }
            }
            finally
            {
                _disableevents = false;
            }
        }

        /// <summary>
        /// Called at the start of the setters and of the Set, Reset and CopyFrom methods, so the
        /// predefined calendars cannot be changed.
        /// </summary>
        private void AssertNotReadOnly()
        {
            if (IsPredefinedCalendar)
            {
                throw new InvalidOperationException("Changing this calendar is not allowed");
            }
        }

        /// <summary>
        /// Weekday from DateTime.DayOfWeek, resolved through the base when inherited.
        /// </summary>
        private WorkingDay GetWorkingDay(DateTime time)
        {
            return GetWorkingDay(time.DayOfWeek);
        }

        /// <summary>
        /// Weekday that owns the instant just before time: at midnight that is the previous day,
        /// with Sunday (0) wrapping to Saturday (6).
        /// </summary>
        private WorkingDay GetWorkingDayBackward(DateTime time)
        {
            if (time == time.Date)
            {
                int d = (int)time.DayOfWeek - 1;
                if (d == -1)
                    d = 6;
                return GetWorkingDay((DayOfWeek)d);
            }
            return GetWorkingDay(time.DayOfWeek);
        }

        /// <summary>
        /// A null entry means inherited and is read from the base's array; one level is enough
        /// because a base keeps all seven entries.
        /// </summary>
        private WorkingDay GetWorkingDay(DayOfWeek dow)
        {
            WorkingDay wd = _workingDays[(int)dow];
            if (wd == null)
            {
                return _baseCalendar._workingDays[(int)dow];
            }
            return wd;
        }

        /// <summary>
        /// Period whose days include time's date; the scan stops at the first period that starts
        /// after that date, relying on the list being in date order.
        /// </summary>
        private Period GetPeriod(DateTime time)
        {
            int n = _periods.Count;
            if (n == 0)
            {
                return null;
            }
            DateTime d = time.Date;
            for (int i = 0; i < n; i++)
            {
                Period p = (Period)_periods[i]; 
                if (d < p.StartDate)
                {
                    break;
                }
                if (d <= p.EndDate)
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Period that holds the instant just before time: time must be after the period's first
        /// midnight and no later than the midnight after its last day. Example: for a period over
        /// days 5–6, day 7 at 00:00 finds it, and day 5 at 00:00 does not.
        /// </summary>
        private Period GetPeriodBackWard(DateTime time)
        {
            int n = _periods.Count;
            if (n == 0)
            {
                return null;
            }
            for (int i = 0; i < n; i++)
            {
                Period p = (Period)_periods[i]; 
                if (time <= p.StartDate)
                {
                    break;
                }
                if (time <= p.EndDate.AddDays(1))
                {
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// Central date lookup: a covering period, else the weekday taken from the culture
        /// calendar.
        /// </summary>
        internal CalendarPeriod GetCalendarPeriod(DateTime time)
        {
            CalendarPeriod p = GetPeriod(time);
            return p != null ? p : GetWorkingDay(_calendar.GetDayOfWeek(time));
        }

        /// <summary>
        /// Two entries match when both are null, or both are non-null and Equals; a null entry
        /// against a set one counts as a difference.
        /// </summary>
        private static bool SameWorkingDays(WorkingDay[] a, WorkingDay[] b)
        {
            for (int i = 0; i < 7; i++)
            {
                if (a[i] != null || b[i] != null)
                {
                    if (a[i] != null && b[i] == null)
                    {
                        return false;
                    }
                    if (a[i] == null && b[i] != null)
                    {
                        return false;
                    }
                    if (!a[i].Equals(b[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same count and pairwise Equals in list order.
        /// </summary>
        private static bool SamePeriods(IList<Period> a, IList<Period> b)
        {
            if (a.Count != b.Count)
            {
                return false;
            }
            for (int i = 0; i < a.Count; i++)
            {
                if (!a[i].Equals(b[i]))
                {
                    return false;
                }
            }
            return true;
        }

        #region Equals
        /// <summary>
        /// The same instance is equal at once; otherwise the base (by reference), name, weekday
        /// entries and periods are compared.
        /// </summary>
        public bool Equals(WorkCalendar obj)
        {            
            if (obj == this)
            {
                return true;
            }
            WorkCalendar cal = (WorkCalendar)obj;
            return cal._baseCalendar == _baseCalendar &&
                cal._name == _name &&
                SameWorkingDays(cal._workingDays, _workingDays) &&
                SamePeriods(cal._periods, _periods);
        }
        #endregion

        #region property storage
        /// <summary>
        /// Raw name; CalendarName reports null as empty.
        /// </summary>
        private string _name;
        /// <summary>
        /// Periods in date order: Standard-flagged copies from the base plus this calendar's own.
        /// </summary>
        private List<Period> _periods;
        /// <summary>
        /// Culture calendar captured at construction, used for weekday lookups in GetCalendarPeriod
        /// and NextNonWorkingTime.
        /// </summary>
        internal Calendar _calendar;
        /// <summary>
        /// Indexed by (int)DayOfWeek, Sunday first; null entries occur only on derived calendars
        /// and mean the base's day applies.
        /// </summary>
        private WorkingDay[] _workingDays;
        /// <summary>
        /// Null exactly when this calendar is a base.
        /// </summary>
        WorkCalendar _baseCalendar; 
        /// <summary>
        /// Weak references to the calendars derived from this base; created on first registration.
        /// </summary>
        ArrayList _subCalendars;
        /// <summary>
        /// True only while InheritBasePeriods runs; OnChanged returns at once while it is set.
        /// </summary>
        bool _disableevents;
        /// <summary>
        /// Set between BeginInit and EndInit.
        /// </summary>
        bool _initializing;
        #endregion
    }

}
