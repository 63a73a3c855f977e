/*
 * Extends IGanttModel with switches for showing slack, critical path and baseline, plus sorting
 * state and a read-only loading flag. It pairs BeginScheduleSession and EndScheduleSession with
 * BeginScheduling and EndScheduling events.
 */
namespace PrineNex.Common.Windows.Controls.Gantt
{
    using PrineNex.Common.Gantt.Data;
    using System;

    public interface IIQGanttModel : IGanttModel
    {
        bool ShowSlack { get; set; }
        bool ShowCriticalPath { get; set; }
        bool ShowBaseline { get; set; }
        bool IsSorted { get; set; }
        bool IsSorting { get; set; }
        bool IsLoading { get; }

        event EventHandler BeginScheduling;
        event EventHandler EndScheduling;

        void BeginScheduleSession();
        void EndScheduleSession();
    }
}
