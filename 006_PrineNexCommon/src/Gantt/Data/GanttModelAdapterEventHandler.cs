/*
 * Signature for handlers of events that carry a GanttModelAdapterEventArgs.
 */
namespace PrineNex.Common.Gantt.Data
{
    public delegate void GanttModelAdapterEventHandler(object sender, GanttModelAdapterEventArgs e);
}
