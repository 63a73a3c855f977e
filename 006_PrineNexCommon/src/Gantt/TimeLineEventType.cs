/*
 * Tells whether a time line change moved the first visible time or changed the conversion.
 */
namespace PrineNex.Common.Gantt
{
    public enum TimeLineEventType : int
    {
        FirstVisibleTimeChanged,
        ConversionChanged
    }
}
