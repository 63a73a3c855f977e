/*
 * Steps from a given time to the previous or next time, and raises a change event.
 */
using System;

namespace PrineNex.Common.Gantt
{
    public interface ITimeIterator
    {
        event EventHandler TimeIteratorChanged;
        DateTime GetPreviousTime(DateTime time);
        DateTime GetNextTime(DateTime time);
    }
}
