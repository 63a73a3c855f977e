/*
 * Three filter choices for work packages: All, My, or No.
 */
namespace PrineNex.Common.Windows.Forms
{
    public enum WorkPackageFilters
    {
        All,
        My,
        No
    }
}
