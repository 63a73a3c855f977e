/*
 * Kanban card layouts: the default one or a detailed one.
 */
namespace PrineNex.Common.Windows.Controls.Kanban
{
    public enum KanbanViewTypes
    {
        Default, Detailed
    }
}
