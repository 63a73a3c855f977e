/*
 * A DevExpress scheduler week scale whose caption is "W" followed by a week number.
 */
using System;
using System.Globalization;
using DevExpress.XtraScheduler;

namespace PrineNex.Common.Windows.Controls
{
    public class IQWeekNumberScale : TimeScaleWeek
    {
        public override string FormatCaption(DateTime start, DateTime end)
        {
            var day = CultureInfo.CurrentCulture.Calendar.GetDayOfWeek(start);
            // Weeks starting Monday to Wednesday are checked at their Thursday to Saturday, so a
            // late-December week whose Thursday falls in January gets week 1, not 53.
            var probe = day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday ? start.AddDays(3) : start;
            var week = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(probe, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            return "W" + week;
        }
    }
}
