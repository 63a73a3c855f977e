/*
 * Calendar and clock units ordered from millennium down to millisecond, largest first; SixMonth is
 * another name for HalfYear, and None comes last.
 */
namespace PrineNex.Common.Gantt
{
    public enum TimeUnit : int
    {
        Millennium,
        Century,
        Decade,
        Year,
        HalfYear,
        SixMonth = HalfYear,
        Quarter,
        Month,
        HalfMonth,
        Week,
        Day,
        HalfDay,
        Hour,
        HalfHour,
        QuarterHour,
        Minute,
        Second,
        Millisecond,
        None
    }
}
