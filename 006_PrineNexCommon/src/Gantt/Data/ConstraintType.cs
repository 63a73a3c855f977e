/*
 * Link kinds between two activity endpoints; FinishStart and FinishFinish are other names for
 * EndToStart and EndToEnd.
 */
namespace PrineNex.Common.Gantt.Data
{
    public enum ConstraintType : int
    {
        StartToStart,
        StartToEnd,
        EndToStart,
        EndToEnd,
        FinishStart = EndToStart,
        FinishFinish = EndToEnd
    }
}
