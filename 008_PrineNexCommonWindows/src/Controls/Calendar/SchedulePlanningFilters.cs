namespace PrineNex.Common.Windows.Controls.Calendar
{
    /// <summary>
    /// Which plannings the planning calendar shows.
    /// </summary>
    public enum SchedulePlanningFilters
    {
        None,
        OnlyCompletedActivities,
        OnlyUncompletedNonGroupActivities,
        OnlyStarted,
        OnlyCritical,
        OnlyOnMonth,
        OnlyOnTime
    }
}
