/*
 * Read and write view of a schedule activity: its ID, name and info, its timing as start and end,
 * interval or duration, how much work is complete, and its links to its parent, child activities,
 * reservations and constraints in both directions. The undo manager groups changes made while
 * Adjusting is true and checks IsInModel.
 */
using System;
using System.Collections;

namespace PrineNex.Common.Gantt.Data
{
    public interface IActivity
    {
        IGanttModel GanttModel { get; }
        bool IsInModel { get; }
        IActivity Parent { get; }
        string ID { get; set; }
        string Info { get; set; }
        bool IsSummary { get; }
        bool Milestone { get; set; }
        bool IsReservation { get; }
        bool Adjusting { get; set; }
        string Name { get; set; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        DateTimeInterval TimeInterval { get; set; }
        TimeSpan Duration { get; set; }
        float WorkComplete { get; set; }
        IActivityCollection ChildActivities { get; }
        ICollection Reservations { get; }
        ICollection ToConstraints { get; }
        ICollection FromConstraints { get; }
    }
}
