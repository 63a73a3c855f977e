/*
 * Abstract base with no members; CompareFilter derives from it.
 */
namespace PrineNex.Common.Data.BusinessObjects.Filters
{
    public abstract class Filter
    {
        protected Filter()
        {
        }
    }
}
