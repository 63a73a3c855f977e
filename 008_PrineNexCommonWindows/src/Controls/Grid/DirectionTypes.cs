/*
 * Column ordering choices: ascending sort, descending sort, or grouping.
 */
namespace PrineNex.Common.Windows.Controls.Grid
{
    public enum DirectionTypes
    {
        SortAsc, SortDesc, Group
    }
}
