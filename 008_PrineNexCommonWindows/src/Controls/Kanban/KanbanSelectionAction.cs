/*
 * Four directions for moving the selection on a Kanban board.
 */
namespace PrineNex.Common.Windows.Controls.Kanban
{
    public enum KanbanSelectionAction
    {
        Up, Down, Right, Left
    }
}
