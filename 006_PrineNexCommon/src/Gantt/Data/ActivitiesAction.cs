/*
 * Kinds of change an activities change event reports; Remove is another name for Delete.
 */
namespace PrineNex.Common.Gantt.Data
{
    public enum ActivitiesAction : int
    {
        Add,
        Delete,
        Remove = Delete,
        PropertyChange,
        Move,
        Reset
    }
}
