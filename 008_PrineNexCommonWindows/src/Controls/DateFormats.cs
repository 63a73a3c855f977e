/*
 * Date display choices: short, long, month with day, year with month.
 */
namespace PrineNex.Common.Windows.Controls
{
    public enum DateFormats
    {
        ShortDate, LongDate, MonthAndDay, YearAndMonth
    }
}
