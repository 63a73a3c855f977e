/*
 * A start and end time pair that can be set one end at a time or as a single DateTimeInterval,
 * with events before and after a change.
 */
using System;

namespace PrineNex.Common.Gantt
{
    public delegate void TimeRangeChangeEventHandler(object sender, TimeRangeChangeEventArgs e);

    public interface ITimeRange
    {
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        DateTimeInterval TimeInterval { get; set; }

        event TimeRangeChangeEventHandler TimeRangeChanging;
        event TimeRangeChangeEventHandler TimeRangeChanged;
    }
}
