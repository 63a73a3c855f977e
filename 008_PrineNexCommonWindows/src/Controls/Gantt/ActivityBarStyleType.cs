/*
 * Bit flags for activity bar styles; members combine, so BaseLine|Reservation is 6.
 */
namespace PrineNex.Common.Windows.Controls.Gantt
{
    using System;

    [Flags]
    public enum ActivityBarStyleType
    {
        Normal = 0,
        Milestone = 1,
        BaseLine = 2,
        Reservation = 4,
        CompletedThrough = 8
    }
}
