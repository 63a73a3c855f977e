using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Windows.Forms;
using PrineNex.Common.Util;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class TimeScaleTextTests
    {
        private static string[] Labels(GanttChart chart, TimeSpan visible, DateTime time)
        {
            chart.VisibleDuration = visible;
            Application.DoEvents();
            MethodInfo text = typeof(TimeScaleRow).GetMethod("ComputeDateText", BindingFlags.Instance | BindingFlags.NonPublic);
            return chart.TimeScale.Rows.Cast<TimeScaleRow>().Select(row => (string)text.Invoke(row, new object[] { time })).ToArray();
        }

        // Job 5: zoomed to hours, days and weeks, the time scale labels its rows with dates made
        // from the formats and titles in Resources/strings.xml.
        [Fact]
        public void LabelsAreDatesAtHourDayAndWeekZoom()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                GanttChart chart = new GanttChart { GanttModel = GanttSample.Project(), FirstVisibleTime = GanttSample.Start };
                DateTime tuesday = new DateTime(2024, 1, 9, 14, 0, 0);
                using (TestForms.Show(chart, 1000, 300))
                {
                    Assert.Equal(new[] { "Tuesday, January 9, 2024", "2 PM" }, Labels(chart, TimeSpan.FromHours(12), tuesday));
                    Assert.Equal(new[] { "Jan 9, 24", "PM" }, Labels(chart, TimeSpan.FromDays(6), tuesday));
                    Assert.Equal(new[] { "January 2024", "W2" }, Labels(chart, TimeSpan.FromDays(40), tuesday));
                }
                Assert.Equal("Quarter 1 2024", string.Format(ExtendedDateTimeFormatInfo.GetInstance(null), "{0:QQQ}", tuesday));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
