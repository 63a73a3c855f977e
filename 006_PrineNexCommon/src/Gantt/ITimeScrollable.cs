/*
 * A time line that also exposes its visible width and an event raised when that width changes.
 */
using System;

namespace PrineNex.Common.Gantt
{
    public interface ITimeScrollable : ITimeLine
    {
        event EventHandler VisibleWidthChanged;
        int VisibleWidth { get; }
    }
}
