namespace PrineNex.Common.Gantt
{
    /// <summary>
    /// Ordered from the largest unit to the smallest. None comes last.
    /// </summary>
    public enum TimeUnit : int
    {
        Century,
        Decade,
        Year,
        HalfYear,
        Quarter,
        Month,
        Week,
        Day,
        HalfDay,
        Hour,
        Minute,
        Second,
        Millisecond,
        None
    }
}
