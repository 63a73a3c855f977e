/*
 * Filter choices for schedule plannings. Six values carry a Description attribute with a key
 * string; AllPlannings and IsActiveProject carry none, so code reading the attribute must handle
 * its absence.
 */
namespace PrineNex.Common.Windows.Forms
{
    public enum SchedulePlanningFilters
    {
        AllPlannings,
        [System.ComponentModel.Description("Status_Progress_Completed")]
        CompletedPlannings,
        [System.ComponentModel.Description("Status_Progress_Incompleted")]
        IncompletedPlannings,
        [System.ComponentModel.Description("Flag_Milestone")]
        Milestone,
        [System.ComponentModel.Description("Flag_Summary")]
        IsSummary,
        [System.ComponentModel.Description("Flag_Status_Critical")]
        Critical,
        [System.ComponentModel.Description("Flag_Status_VIP")]
        IsVIP,
        IsActiveProject
    }
}
