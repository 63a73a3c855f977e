/*
 * Maps times to display units on a Gantt time axis. GetUnits measures an interval, GetTime turns
 * units back into a time from a reference, and SetTimeInterval fits an interval into a width. Its
 * changing and changed events carry TimeLineChangeEventArgs.
 */
using System;

namespace PrineNex.Common.Gantt
{
    public delegate void TimeLineChangeEventHandler(object sender, TimeLineChangeEventArgs e);

    public interface ITimeLine
    {
        event TimeLineChangeEventHandler TimeLineChanging;
        event TimeLineChangeEventHandler TimeLineChanged;
        DateTime FirstVisibleTime { get; set; }
        bool Adjusting { get; set; }
        double GetUnits(DateTime startTime, DateTime endTime);
        DateTime GetTime(DateTime reference, double units);
        void SetTimeInterval(DateTime startTime, DateTime endTime, float width);
        bool IsLinear { get; }
        double GetSizeOf(TimeSpan duration);
        DateTime GetNextTime(DateTime time);
        DateTime GetPreviousTime(DateTime time);
    }
}
