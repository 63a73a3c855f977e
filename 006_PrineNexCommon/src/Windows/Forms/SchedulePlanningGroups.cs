/*
 * Row grouping kinds, reported by IRowGroup.Type, starting with NoGroup.
 */
namespace PrineNex.Common.Windows.Forms
{
    public enum SchedulePlanningGroups
    {
        NoGroup,
        CompletedAndIncompletedTasks,
        Milestone,
        Duration
    }
}
