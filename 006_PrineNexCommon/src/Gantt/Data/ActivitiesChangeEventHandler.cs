/*
 * Signature for activity change handlers, such as the one the undo manager subscribes to.
 */
namespace PrineNex.Common.Gantt.Data
{
    public delegate void ActivitiesChangeEventHandler(object sender, ActivitiesChangeEventArgs e);
}
