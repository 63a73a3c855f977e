/*
 * Header button kinds on a Kanban widget, including a custom click.
 */
namespace PrineNex.Common.Windows.Controls.Kanban
{
    public enum CustomHeaderButtonTypes
    {
        Maximize, Restore, Expand, Collapse, CustomClickEvent
    }
}
