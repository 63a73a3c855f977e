/*
 * Outcomes of a hierarchy change, including a work package refusal and generic Error.
 */
namespace PrineNex.Common.Windows.Controls.Gantt
{
    public enum HierarchyChangeResults
    {
        InvalidSelection, HasWorkPackages, Success, Error
    }
}
