/*
 * Display formats for grid columns, covering dates, times, durations, currency and file size.
 */
namespace PrineNex.Common.Windows.Controls.Grid
{
    public enum ColumnFormats
    {
        Percentage, ShortDateTime, LongDateTime, ShortTime, LongTime, ShortDate, LongDate, Currency, Duration, DurationHours, DurationDay,
        FileSize
    }
}
