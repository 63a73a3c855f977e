/*
 * Date constraint kinds: as soon or as late as possible, no-earlier or no-later bounds on start or
 * finish, or a fixed start or finish.
 */
namespace PrineNex.Common.Gantt.Data
{
    public enum ActivityConstraintType : int
    {
        AsSoonAsPossible,
        AsLateAsPossible,
        FinishNoLaterThan,
        FinishNoEarlierThan,
        StartNoEarlierThan,
        StartNoLaterThan,
        FinishOn,
        StartOn
    }
}
