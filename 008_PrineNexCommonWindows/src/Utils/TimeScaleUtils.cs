/*
 * Chooses time units and label formats for the first two rows of a Gantt time scale from the
 * length of the visible range, and maps a unit to a finer unit for snapping. CalculateTimeScale
 * picks the first row's unit by testing the range against descending thresholds. LocalizeTimeScale
 * then sets the second row's unit and the display formats that go with it.
 */
using System;
using System.Globalization;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Windows.Forms;

namespace PrineNex.Common.Windows.Utils
{
    public class TimeScaleUtils
    {

        /// <summary>
        /// Returns the next finer unit used for snapping, for example Week for Month and Quarter
        /// for Decade. QuarterHour maps to itself, and any unit not listed throws
        /// NotImplementedException.
        /// </summary>
        public static TimeUnit GetTimeSnapUnit(TimeUnit unit)
        {
            switch (unit)
            {
                case TimeUnit.Millennium:
                    return TimeUnit.Century;
                case TimeUnit.Century:
                    return TimeUnit.Decade;
                case TimeUnit.Decade:
                    return TimeUnit.Quarter;
                case TimeUnit.Year:
                    return TimeUnit.Month;
                case TimeUnit.SixMonth:
                    return TimeUnit.Month;
                case TimeUnit.Quarter:
                    return TimeUnit.Week;
                case TimeUnit.Month:
                    return TimeUnit.Week;
                case TimeUnit.Week:
                    return TimeUnit.Day;
                case TimeUnit.HalfMonth:
                    return TimeUnit.Day;
                case TimeUnit.Day:
                    return TimeUnit.Hour;
                case TimeUnit.Hour:
                    return TimeUnit.HalfHour;
                case TimeUnit.HalfHour:
                    return TimeUnit.QuarterHour;
                case TimeUnit.QuarterHour:
                    return TimeUnit.QuarterHour;
                default:
                    throw new NotImplementedException("Cannot compute the number of ticks for this unit !" +
                                                      unit.ToString());
            }
        }

        /// <summary>
        /// Sets only the first row's unit, and the first threshold the range exceeds wins. A range
        /// of one minute or less, or a negative range, leaves the unit unchanged.
        /// </summary>
        private static void CalculateTimeScale(TimeScaleRow timeScaleRow0, TimeScaleRow timeScaleRow1,DateTime firstVisibleTime, DateTime lastVisibleTime)
        {
            // Tests that use .Days compare whole days only, so a range of 30 days and 20 hours
            // counts as 30 days.
            TimeSpan difference = new TimeSpan(lastVisibleTime.Ticks - firstVisibleTime.Ticks);

            DateTime tMin = new DateTime();
            // Twelve months after DateTime's minimum value is 365 days.
            TimeSpan timeSpanMonths12 = (tMin.AddMonths(12)) - tMin;
            // As ticks, these spans are 183, 92, 30, 7, 1 and 0.5 days, 1 hour and 1 minute. The
            // tests below therefore mean: over 1825 days gives Century, over 915 days Decade, over
            // 92 days Year, over 30 days SixMonth, over 7 days Quarter, over 3 days Month, over 12
            // hours Week, over 1 hour HalfMonth, and over 1 minute Day.
            TimeSpan timeSpan18Month = new TimeSpan(158112000000000L);
            TimeSpan timeSpan15Month = new TimeSpan(79488000000000L);
            TimeSpan timeSpan10Month = new TimeSpan(25920000000000L);
            TimeSpan timeSpan70Days = new TimeSpan(6048000000000L);
            TimeSpan timeSpan10Days = new TimeSpan(864000000000L);
            TimeSpan timeSpan5Days = new TimeSpan(432000000000L);
            TimeSpan timeSpan1Hour = new TimeSpan(36000000000L);
            TimeSpan timeSpan1Min = new TimeSpan(600000000L);

            if (difference.Days > (timeSpanMonths12.Days * 5))
            {
                timeScaleRow0.TimeUnit = TimeUnit.Century;
                return;
            }

            if (difference.Days > (timeSpan18Month.Days * 5))
            {
                timeScaleRow0.TimeUnit = TimeUnit.Decade;
                return;
            }

            if (difference.Days > (timeSpan15Month.Days) )
            {
                timeScaleRow0.TimeUnit = TimeUnit.Year;
                return;
            }

            // A 45-day range passes this 30-day test but not the 92-day one above, so it gets
            // SixMonth.
            if (difference.Days > (timeSpan10Month.Days))
            {
                timeScaleRow0.TimeUnit = TimeUnit.SixMonth;
                return;
            }

            if (difference > timeSpan70Days)
            {
                timeScaleRow0.TimeUnit = TimeUnit.Quarter;
                return;
            }

            if (difference.Days > (timeSpan10Days.Days * 3))
            {
                timeScaleRow0.TimeUnit = TimeUnit.Month;
                return;
            }

            if (difference > timeSpan5Days)
            {
                timeScaleRow0.TimeUnit = TimeUnit.Week;
                return;
            }

            if (difference > (timeSpan1Hour))
            {
                timeScaleRow0.TimeUnit = TimeUnit.HalfMonth;
                return;
            }

            if (difference > (timeSpan1Min))
            {
                timeScaleRow0.TimeUnit = TimeUnit.Day;

            }
        }

        /// <summary>
        /// Leaves the scale untouched when it is null or has fewer than two rows.
        /// </summary>
        public static void LocalizeTimeScale(TimeScale timeScale)
        {
            if (timeScale == null)
            {
                return;
            }
            if (timeScale.Rows.Count < 2)
            {
                return;
            }

            LocalizeTimeScale(timeScale.Rows[0], timeScale.Rows[1], timeScale.FirstVisibleTime, timeScale.LastVisibleTime);
            
        }

        /// <summary>
        /// After the first row's unit is chosen, sets the second row's unit one step finer and, for
        /// some units, the label formats. Units without a case here leave the second row's unit as
        /// it was, and any format not assigned keeps its previous value.
        /// </summary>
        public static void LocalizeTimeScale(TimeScaleRow timeScaleRow0,TimeScaleRow timeScaleRow1, DateTime firstVisibleTime, DateTime lastVisibleTime)
        {
            CalculateTimeScale(timeScaleRow0, timeScaleRow1, firstVisibleTime, lastVisibleTime);
            
            switch (timeScaleRow0.TimeUnit)
            {
                case TimeUnit.Century:
                    timeScaleRow1.TimeUnit = TimeUnit.Decade;
                    break;
                case TimeUnit.Decade:
                    timeScaleRow1.TimeUnit = TimeUnit.Year;
                    break;

                case TimeUnit.Year:
                    timeScaleRow0.DisplayFormat = "yyyy";
                    timeScaleRow1.TimeUnit = TimeUnit.Quarter;
                    break;

                case TimeUnit.SixMonth:
                    timeScaleRow1.TimeUnit = TimeUnit.Month;
                    break;

               case TimeUnit.Quarter:
                    timeScaleRow0.DisplayFormat = "MMM yyyy";
                    timeScaleRow1.TimeUnit = TimeUnit.Week;
                    timeScaleRow1.DisplayFormat = "ddd, dd";
                    break;
                case TimeUnit.Month:
                    timeScaleRow1.TimeUnit = TimeUnit.Week;
                    timeScaleRow1.DisplayFormat = "ddd, dd. MMMM yyyy";
                    timeScaleRow1.TruncateLabels = true;
                    break;

                case TimeUnit.Week:
                    timeScaleRow0.DisplayFormat = "ddd, dd. MMMM yyyy";
                    timeScaleRow1.TimeUnit = TimeUnit.Day;
                    timeScaleRow1.DisplayFormat = "ddd, dd";
                    break;
                // HalfMonth marks a range of 1 to 12 hours. The first row is switched to Week with
                // a full date label, and the second row shows days labelled with the current
                // culture's short time pattern.
                case TimeUnit.HalfMonth:
                    timeScaleRow0.TimeUnit = TimeUnit.Week;
                    timeScaleRow0.DisplayFormat = "ddd, dd. MMMM yyyy";
                    timeScaleRow1.TimeUnit = TimeUnit.Day;
                    timeScaleRow1.DisplayFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                    break;

                case TimeUnit.Day:
                    timeScaleRow1.TimeUnit = TimeUnit.Hour;
                    break;
            }
        }
    }
}
