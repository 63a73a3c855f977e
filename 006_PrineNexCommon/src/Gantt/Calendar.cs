/*
 * Computes working time on a work calendar, where each span of days carries an ordered list of
 * daily shifts held as tick offsets from midnight. CalendarPeriod holds the shift list and the
 * per-day arithmetic. That arithmetic measures work between two times, adds or removes a duration
 * within one day, and finds the next or previous working or non-working instant. WorkingDay
 * applies it to one weekday, and Period applies it to an inclusive date range, skipping whole days
 * in one step. Add and Remove take the duration by ref and lower it by the work they consume, so a
 * caller can carry the remainder into the next span. WorkingPeriod and WorkingTime are the public
 * values; WorkingPeriod copies the shifts it is given and hands out copies.
 */
using System.Collections.Generic;
using System;
using System.Globalization;

namespace PrineNex.Common.Gantt
{
    /// <summary>
    /// Base for a span of days sharing one shift list. The loops below assume the shifts are in
    /// ascending order without overlap, since they stop or clamp at the first shift that fits.
    /// </summary>
    internal abstract class CalendarPeriod : ICloneable
    {
        /// <summary>
        /// Owning calendar; Clone shares this reference with the copy.
        /// </summary>
        protected WorkCalendar _calendar;
        /// <summary>
        /// Shifts of one day, empty when the span is non-working; capacity 2 matches the two
        /// default shifts.
        /// </summary>
        private IList<WorkingTime> _workingTimes;
        protected bool _isWorking;

        /// <summary>
        /// Consumes work forward from time and returns where it stopped; duration is lowered by the
        /// work consumed, and a non-zero remainder is left for the caller to carry into the
        /// following span.
        /// </summary>
        internal abstract DateTime Add(DateTime time, ref long duration);
        /// <summary>
        /// Mirror of Add, consuming work backward from time.
        /// </summary>
        internal abstract DateTime Remove(DateTime time, ref long duration);
        internal abstract long WorkBetween(DateTime time, DateTime end);

        /// <summary>
        /// A working span starts with shifts 8:00-12:00 and 13:00-17:00, 8 hours a day; a
        /// non-working one gets no shifts.
        /// </summary>
        public CalendarPeriod(WorkCalendar calendar, bool working)
        {
            _calendar = calendar;
            _workingTimes = new List<WorkingTime>(2);
            _isWorking = working;
            if (working)
            {
                WorkingTime firstShift = new WorkingTime(new TimeSpan(8,0,0), new TimeSpan(12,0,0));
                WorkingTime secondShift = new WorkingTime(new TimeSpan(13,0,0), new TimeSpan(17,0,0));

                _workingTimes.Add(firstShift);
                _workingTimes.Add(secondShift);
            }
        }
        /// <summary>
        /// Set true by WorkingDay when its calendar is a base calendar.
        /// </summary>
        internal bool Standard { get; set; }

        public Calendar Calendar
        {
            // Reaches into the owning WorkCalendar for its calendar object, which Period.Add also
            // uses to step over days.
            get { return _calendar._calendar; }
        }

        public bool IsWorking
        {
            get { return _isWorking; }
        }

        public IList<WorkingTime> WorkingTimes
        {
            get { return _workingTimes; }
        }

        /// <summary>
        /// Returns copies of the shifts, so callers cannot change this span through the result,
        /// unlike WorkingTimes, which exposes the live list.
        /// </summary>
        public WorkingTime[] GetWorkingTimes()
        {
            WorkingTime[] times = new WorkingTime[_workingTimes.Count];
            int i = 0;
            foreach (WorkingTime t in _workingTimes)
            {
                times[i++] = (WorkingTime) t.Clone();
            }
            return times;
        }
        /// <summary>
        /// True only for a working span whose single shift runs from midnight to the 24-hour mark,
        /// the form a zero end time takes in WorkingTime.
        /// </summary>
        public bool Is24HoursWork()
        {
            if (!_isWorking)
            {
                return false;
            }
            if (_workingTimes.Count == 1)
            {
                WorkingTime t = _workingTimes[0];
                return (t._startTime == 0 && t._endTime == WorkCalendar.OneDay);
            }
            return false;
        }
        
        /// <summary>
        /// Sum of shift lengths in ticks, 0 when non-working; the default shifts give 8 hours.
        /// Period uses it as the work in each whole day.
        /// </summary>
        public long WorkInOneDay
        {
            get
            {
                if (!_isWorking)
                {
                    return 0;
                }
                long length = 0;
                int n = _workingTimes.Count;
                for (int i = 0; i < n; i++)
                {
                    length += _workingTimes[i].Duration;
                }
                return length;
            }
        }

        /// <summary>
        /// Work in ticks from t1 to t2 within one day; t2 may be the following midnight, giving an
        /// offset of 24 hours. The offsets d1 and d2 are clamped to each shift in turn, and d1
        /// moves to the end of every shift it crosses. Example with default shifts, 10:00 to 15:00:
        /// the first shift adds 12-10 = 2h and d1 becomes 12:00; the second clamps d1 to 13:00 and
        /// adds 15-13 = 2h, giving 4h.
        /// </summary>
        internal long WorkBetweenHours(DateTime t1, DateTime t2)
        {
            DateTime d = t1.Date;

            // Rejects spans covering more than one day, except the one that ends exactly at the
            // next midnight.
            if (d != t2.Date && d.AddDays(1) != t2)
            {
                throw new ArgumentException();
            }

            if (t1 > t2)
            {
                throw new ArgumentException();
            }

            if (!_isWorking || t1 == t2)
            {
                return 0;
            }

            long d1 = (t1 - d).Ticks;
            long d2 = (t2 - d).Ticks;

            long work = 0;

            {
                int n = _workingTimes.Count;
                for (int i = 0; i < n; i++)
                {
                    WorkingTime wt = _workingTimes[i];
                    {
                        long start = wt._startTime;
                        long end = wt._endTime;
                        // Shifts that end at or before d1 are skipped.
                        if (d1 < end)
                        {
                            if (d1 < start)
                            {
                                d1 = start;
                            }
                            // An end before this shift's start makes d2 - d1 zero below.
                            if (d2 < start)
                            {
                                d2 = start;
                            }
                            // The end falls in this shift, so no later shift can add work.
                            if (d2 <= end)
                            {
                                work += d2 - d1;
                                break;
                            }
                            else
                            {
                                work += end - d1;
                                d1 = end;
                            }
                        }
                    }
                }
            }

            return work;
        }

        /// <summary>
        /// Moves forward from d through the day's shifts, consuming duration, and returns the
        /// instant where work stops. If duration runs out, that instant lies inside a shift. If the
        /// shifts run out first, it is the end of the last shift, with duration still non-zero. If
        /// d is after every shift, or the day is non-working, it is the next midnight with duration
        /// unchanged. Example with default shifts, 10:00 and 3h: 2h until 12:00, then 1h from
        /// 13:00, returning 14:00.
        /// </summary>
        internal DateTime AddWorkInDay(DateTime d, ref long duration)
        {
            if (duration == 0)
            {
                return d;
            }

            DateTime res = d.Date;

            if (!_isWorking)
            {
                return res.AddDays(1);
            }

            long t = d.TimeOfDay.Ticks;
            // Stays at one day when no shift ends at or after d, so the result is the next
            // midnight.
            long ticks = WorkCalendar.OneDay;
            bool first = true;

            for (int i = 0; i < _workingTimes.Count; i++)
            {
                WorkingTime wt = _workingTimes[i];
                long start = wt._startTime;
                // Only the first shift reached may begin at d's own time; later shifts begin at
                // their start.
                if (first)
                {
                    // A time equal to a shift's end still enters that shift and consumes nothing
                    // there.
                    if (t > wt._endTime)
                    {
                        continue;
                    }
                    first = false;
                    if (t < start)
                    {
                        t = start;
                    }
                }
                else
                {
                    t = start;
                }

                if (duration != 0)
                {
                    long time = wt._endTime - t;
                    if (duration < time)
                    {
                        time = duration;
                    }
                    duration = duration - time;
                    ticks = t + time;
                }
                if (duration == 0)
                {
                    break;
                }
            }
            return res.AddTicks(ticks);
        }

        /// <summary>
        /// Backward counterpart of AddWorkInDay: it walks the shifts from the last, consuming
        /// duration, and returns where work starts. If the shifts run out first, the result is the
        /// start of the earliest shift with duration left over. Example with default shifts, 15:00
        /// and 3h: 2h back to 13:00, then 1h back from 12:00, returning 11:00.
        /// </summary>
        internal DateTime RemoveWorkInDay(DateTime d, ref long duration)
        {
            if (duration == 0)
            {
                return d;
            }

            if (!_isWorking)
            {
                return d.Date;
            }

            DateTime res = d.Date;
            long t = d.TimeOfDay.Ticks;
            // Midnight would otherwise find no shift before it; read as the 24-hour mark of the
            // previous day, it reaches all of that day's shifts.
            if (t == 0)
            {
                t = WorkCalendar.OneDay;
                res = res.AddDays(-1);
            }

            // Stays 0 when no shift starts before t, giving that day's midnight.
            long ticks = 0;

            bool first = true;

            for (int i = _workingTimes.Count - 1; i >= 0; i--)
            {
                WorkingTime wt = _workingTimes[i];
                if (first)
                {
                    if (t <= wt._startTime)
                    {
                        continue;
                    }
                    first = false;
                    if (t > wt._endTime)
                    {
                        t = wt._endTime;
                    }
                }
                else
                {
                    t = wt._endTime;
                }

                if (duration != 0)
                {
                    long time = t - wt._startTime;
                    if (duration < time)
                    {
                        time = duration;
                    }
                    duration = duration - time;
                    ticks = t - time;
                }
                if (duration == 0)
                {
                    break;
                }
            }
            return res.AddTicks(ticks);
        }

        /// <summary>
        /// Finds the first shift ending after d and sets working true: it returns d when d is
        /// inside that shift, else the shift's start. With no such shift, working is false and the
        /// next midnight is returned, as for a day with no shifts. A time equal to a shift's end
        /// counts as past it.
        /// </summary>
        internal DateTime NextWorkingTimeFromWT(DateTime d, out bool working)
        {
            DateTime day = d.Date;
            long t = d.TimeOfDay.Ticks;
            {
                int n = _workingTimes.Count;
                for (int i = 0; i < n; i++)
                {
                    WorkingTime wt = _workingTimes[i];
                    if (t < wt._endTime)
                    {
                        working = true;
                        long start = wt._startTime;
                        if (t >= start)
                        {
                            return d;
                        }
                        return day.AddTicks(start);
                    }
                }
            }
            working = false;
            return day.AddDays(1);
        }

        /// <summary>
        /// Returns the end of the shift containing d, or d itself when d lies before a shift's
        /// start, with nonworking true. A shift running to the 24-hour mark leaves no gap after it
        /// on this day, so the next midnight is returned with nonworking false. The last lines
        /// decide a time after every shift by the last shift's end.
        /// </summary>
        internal DateTime NextNonWorkingTimeFromWT(DateTime d, out bool nonworking)
        {
            DateTime day = d.Date;
            TimeSpan t = d.TimeOfDay;

            foreach (WorkingTime wt in _workingTimes)
            {
                if (t < wt.EndTime)
                {
                    if (t >= wt.StartTime)
                    {
                        if (wt._endTime != WorkCalendar.OneDay)
                        {
                            nonworking = true;
                            return day + wt.EndTime;
                        }
                        nonworking = false;
                        return day.AddDays(1);
                    }
                    nonworking = true;
                    return d;
                }
            }
            nonworking = _workingTimes[_workingTimes.Count - 1]._endTime != WorkCalendar.OneDay;
            if (!nonworking)
            {
                return day.AddDays(1);
            }
            return d;
        }

        /// <summary>
        /// Backward counterpart of NextWorkingTimeFromWT, with midnight as the end of the previous
        /// day. Inside a shift it returns d, else the end of the latest shift starting before d.
        /// With none, working is false and that day's midnight is returned.
        /// </summary>
        internal DateTime PreviousWorkingTimeFromWT(DateTime d, out bool working)
        {
            DateTime day = d.Date;
            long t = d.TimeOfDay.Ticks;
            if (t == 0)
            {
                t = WorkCalendar.OneDay;
                day = day.AddDays(-1);
            }
            for (int i = _workingTimes.Count - 1; i >= 0; i--)
            {
                WorkingTime wt = _workingTimes[i];
                if (t > wt._startTime)
                {
                    working = true;
                    if (t < wt._endTime)
                    {
                        return d;
                    }
                    return day.AddTicks(wt._endTime);
                }
            }
            working = false;
            return day;
        }

        /// <summary>
        /// Returns d if already in a gap, else the start of its shift; a shift from midnight gives
        /// that midnight and nonworking false. As in PreviousWorkingTimeFromWT, midnight counts as
        /// the end of the previous day.
        /// </summary>
        internal DateTime PreviousNonWorkingTimeFromWT(DateTime d, out bool nonworking)
        {
            DateTime day = d.Date;
            long t = d.TimeOfDay.Ticks;
            if (t == 0)
            {
                t = WorkCalendar.OneDay;
                day = day.AddDays(-1);
            }
            for (int i = _workingTimes.Count - 1; i >= 0; i--)
            {
                WorkingTime wt = _workingTimes[i];
                if (t > wt._startTime)
                {
                    if (t <= wt._endTime)
                    {
                        nonworking = wt._startTime != 0;
                        return day.AddTicks(wt._startTime);
                    }
                    // The latest shift starting before t ended before it, so t is in a gap and
                    // earlier shifts need not be checked.
                    break;
                }
            }
            nonworking = true;
            return d;
        }

        /// <summary>
        /// Compares shifts pairwise by position, so the same shifts in another order count as
        /// different.
        /// </summary>
        internal bool SameWorkingTimes(CalendarPeriod p)
        {
            int n = _workingTimes.Count;
            if (n != p.WorkingTimes.Count)
            {
                return false;
            }
            for (int i = 0; i < n; i++)
            {
                WorkingTime t1 = _workingTimes[i];
                WorkingTime t2 = p._workingTimes[i];
                if (t1._startTime != t2._startTime || t1._endTime != t2._endTime)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// MemberwiseClone alone would share the shift list, so the list is rebuilt with cloned
        /// shifts; the calendar reference stays shared.
        /// </summary>
        public virtual object Clone()
        {
            CalendarPeriod p = (CalendarPeriod)MemberwiseClone();
            p._workingTimes = new List<WorkingTime>(2);
            foreach (WorkingTime wt in _workingTimes)
            {
                p._workingTimes.Add(wt.Clone() as WorkingTime);
            }
            return p;
        }
    }

    /// <summary>
    /// Shift pattern for one DayOfWeek; its Add, Remove and WorkBetween work within a single day
    /// and hand any remainder back to the caller.
    /// </summary>
    internal sealed class WorkingDay : CalendarPeriod
    {
        DayOfWeek _day;
        public WorkingDay(WorkCalendar calendar, bool working, DayOfWeek day)
            : base(calendar, working)
        {
            _day = day;
            if (calendar.IsBaseCalendar)
            {
                Standard = true;
            }
        }
        public DayOfWeek DayOfWeek { get { return _day; } }

        /// <summary>
        /// Equal when working flag, weekday and shifts all match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is WorkingDay)
            {
                WorkingDay p = (WorkingDay)obj;
                return p._isWorking == _isWorking && p._day == _day && SameWorkingTimes(p);
            }
            return false;
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        internal override long WorkBetween(DateTime time, DateTime end)
        {
            return WorkBetweenHours(time, end);
        }
        internal override DateTime Add(DateTime time, ref long duration)
        {
            return AddWorkInDay(time, ref duration);
        }
        internal override DateTime Remove(DateTime time, ref long duration)
        {
            return RemoveWorkInDay(time, ref duration);
        }

    }
    
    /// <summary>
    /// Public read-only snapshot of a span: start, end, working flag and its own copies of the
    /// shifts.
    /// </summary>
    public class WorkingPeriod
    {
        DateTime _startDate;
        DateTime _endDate;
        bool _working;
        WorkingTime[] _times;

        /// <summary>
        /// Copies the array and each shift, so later edits to the caller's shifts do not reach this
        /// object; null leaves no shifts.
        /// </summary>
        internal WorkingPeriod(DateTime start, DateTime end, bool working, WorkingTime[] times)
        {
            if (times != null)
            {
                _times = (WorkingTime[]) times.Clone();
                for (int i = 0; i < _times.Length; i++)
                {
                    _times[i] = (WorkingTime) _times[i].Clone();
                }
            }
            _startDate = start;
            _endDate = end;
            _working = working;
        }

        public bool IsWorking
        {
            get { return _working; }
        }

        /// <summary>
        /// Null shifts give an empty array; otherwise each call returns fresh copies.
        /// </summary>
        public WorkingTime[] GetWorkingTimes()
        {
            if (_times == null)
            {
                return new WorkingTime[0];
            }
            WorkingTime[] times = (WorkingTime[])_times.Clone();
            for (int i = 0; i < _times.Length; i++)
            {
                times[i] = (WorkingTime)times[i].Clone();
            }
            return times;
        }
        
        public DateTime EndDate
        {
            get { return _endDate; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
        }
    }
    
    /// <summary>
    /// Date range with one shift pattern for every day in it. Both dates are midnights and both
    /// days are included, so valid times run from _startDate up to the midnight after _endDate.
    /// </summary>
    internal sealed class Period : CalendarPeriod
    {
        DateTime _startDate;
        DateTime _endDate;

        /// <summary>
        /// Drops the time of day from both bounds; equal dates make a one-day period, and a later
        /// start throws.
        /// </summary>
        public Period(WorkCalendar calendar, bool working, DateTime start, DateTime end)
            : base(calendar, working)
        {
            _startDate = start.Date;
            _endDate = end.Date;
            if (_endDate < _startDate)
            {
                throw new ArgumentException("start date after end date");
            }
        }

        /// <summary>
        /// Days times daily work; for example, a three-day period with default shifts gives 3 × 8h
        /// = 24h.
        /// </summary>
        internal long Work()
        {
            if (!_isWorking)
            {
                return 0;
            }
            
            return NumberOfDays * WorkInOneDay;
        }
        private int NumberOfDays
        {
            get { return (_endDate - _startDate).Days + 1; }
        }

        /// <summary>
        /// Splits the span into three parts: the first day up to its next midnight, the whole days
        /// between at WorkInOneDay each, and the last day from its midnight. Example with default
        /// shifts, day 1 at 10:00 to day 3 at 15:00: 6h + 1 × 8h + 6h = 20h. An end at a midnight
        /// makes the last part zero.
        /// </summary>
        internal override long WorkBetween(DateTime start, DateTime end)
        {
            if (start > end) { throw new ArgumentException(); }
            if (start < _startDate) { throw new ArgumentException(); }
            if (end > _endDate.AddDays(1)) { throw new ArgumentException(); }
            if (start == end || !_isWorking)
            {
                return 0;
            }
            long work;
            DateTime d2 = end.Date;
            DateTime d1 = start.Date;
            if (d2 == d1)
            {
                work = WorkBetweenHours(start, end);
            }
            else
            {
                work = WorkBetweenHours(start, d1.AddDays(1));
                int days = (d2 - d1).Days - 1;
                if (days > 0)
                {
                    work += days * WorkInOneDay;
                }
                work += WorkBetweenHours(d2, end);
            }
            return work;
        }

        /// <summary>
        /// Fills the rest of the first day, then jumps over whole days of WorkInOneDay each through
        /// the calendar, capped by the days left in the period. What remains then goes once more to
        /// AddWorkInDay. Work still left stays in duration for the caller.
        /// </summary>
        internal override DateTime Add(DateTime time, ref long duration)
        {
            if (time < _startDate)
            {
                throw new InvalidOperationException();
            }

            if (time > _endDate.AddDays(1))
            {
                throw new InvalidOperationException();
            }

            if (duration == 0)
            {
                return time;
            }
            // A non-working period consumes nothing and returns its exclusive end, the midnight
            // after _endDate.
            if (!_isWorking)
            {
                return _endDate.AddDays(1);
            }
            
            time = AddWorkInDay(time, ref duration);
            if (duration == 0)
            {
                return time;
            }
            // Whole days left in the period after the day time now falls on; with none, the method
            // ends here with the remainder still in duration.
            int days = (_endDate - time.Date).Days;
            if (days <= 0)
            {
                return time;
            }
            long eachDay = WorkInOneDay;
            // Example: 20h left at 8h a day with 5 days left gives n = min(2, 5) = 2, leaving 4h.
            int n = Math.Min((int)(duration / eachDay), days);
            if (n != 0)
            {
                time = _calendar._calendar.AddDays(time, n);
                duration = duration - (eachDay * n);
                days -= n;
            }
            if (duration != 0 && days != 0)
            {
                time = AddWorkInDay(time, ref duration);
            }

            return time;
        }
        /// <summary>
        /// Backward counterpart of Add. It empties the time's own day, then steps back whole days
        /// with DateTime.AddDays, capped by the days back to _startDate, and removes what remains
        /// once more with RemoveWorkInDay.
        /// </summary>
        internal override DateTime Remove(DateTime time, ref long duration)
        {
            if (time > _endDate.AddDays(1))
            {
                throw new InvalidOperationException();
            }

            if (time < _startDate)
            {
                throw new InvalidOperationException();
            }

            if (duration == 0)
            {
                return time;
            }

            // A non-working period consumes nothing and returns its start.
            if (!IsWorking)
            {
                return _startDate;
            }

            time = RemoveWorkInDay(time, ref duration);
            if (duration == 0)
            {
                return time;
            }
            // Zero when time already lies on the first day, so nothing earlier in this period can
            // supply work.
            int days = (time.Date - _startDate).Days;
            if (days == 0)
            {
                return time;
            }

            long eachDay = WorkInOneDay;
            int n = Math.Min((int)(duration / eachDay), days);
            if (n != 0)
            {
                time = time.AddDays(-n);
                duration = duration - (eachDay * n);
                days -= n;
            }
            if (duration != 0 && days != 0)
            {
                time = RemoveWorkInDay(time, ref duration);
            }
            return time;
        }

        public DateTime EndDate
        {
            get { return _endDate; } 
            set { _endDate = value; }
        }
        public DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }
        public bool Intersects(Period p)
        {
            return Intersects(p.StartDate, p.EndDate);
        }
        /// <summary>
        /// Inclusive overlap on whole dates; times of day are ignored.
        /// </summary>
        public bool Intersects(DateTime start, DateTime end)
        {
            return start.Date <= _endDate && end.Date >= _startDate;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        /// <summary>
        /// Equal when working flag, both dates and shifts all match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Period)
            {
                Period p = (Period)obj;
                return p._isWorking == _isWorking && p._endDate.Equals(_endDate) && p._startDate.Equals(_startDate) && p.SameWorkingTimes(this);
            }
            return false;
        }
    }

    /// <summary>
    /// One shift within a day, kept both as TimeSpan for callers and as ticks from midnight for the
    /// calendar arithmetic.
    /// </summary>
    public class WorkingTime : ICloneable
    {
        internal long _startTime;
        internal long _endTime;
        /// <summary>
        /// End minus start in ticks, fixed at construction.
        /// </summary>
        internal long _duration;
        private TimeSpan _start;
        private TimeSpan _end;
        
        /// <summary>
        /// A zero end is read as 24:00, so 22:00 to 0:00 becomes 22h to 24h with a 2h duration.
        /// Start must come before end, and neither may pass 24 hours.
        /// </summary>
        public WorkingTime(TimeSpan startTime, TimeSpan endTime)
        {
            if (endTime == TimeSpan.Zero) { endTime = TimeSpan.FromHours(24); }
            if (startTime >= endTime) { throw new ArgumentException("startTime cannot be bigger or equal to  endTime"); }
            if (startTime.TotalHours > 24) { throw new ArgumentException("startTime does not specify an hour"); }
            if (endTime.TotalHours > 24) { throw new ArgumentException("endTime does not specify an hour"); }
            
            _start = startTime;
            _end = endTime;

            _startTime = startTime.Ticks;
            _endTime = endTime.Ticks;
            _duration = _endTime - _startTime;
        }

        internal long Duration
        {
            get { return _duration; }
        }
        public TimeSpan StartTime
        {
            get { return _start; }
        }
        public TimeSpan EndTime
        {
            get { return _end; }
        }

        /// <summary>
        /// A member-wise copy suffices, as every field is a value type.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
