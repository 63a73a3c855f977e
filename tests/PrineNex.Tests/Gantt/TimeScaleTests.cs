using System;
using System.Collections.Generic;
using System.Linq;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class TimeScaleTests
    {
        private static List<DateTime> Samples(DateTime start, DateTime end, TimeUnit unit, int steps, DateTime reference)
        {
            DefaultTimeSampler sampler = new DefaultTimeSampler(start, end, unit, steps) { ReferenceDate = reference };
            List<DateTime> samples = new List<DateTime>();
            foreach (DateTime t in sampler)
                samples.Add(t);
            return samples;
        }

        // Job 5: half months start on the 1st and the 16th; half-hour pairs of quarter hours are
        // counted from the reference time.
        [Fact]
        public void HalfMonthAndQuarterHourStepOnTheirBoundaries()
        {
            Assert.Equal(new[] { new DateTime(2024, 1, 16), new DateTime(2024, 2, 1), new DateTime(2024, 2, 16) },
                Samples(new DateTime(2024, 1, 10), new DateTime(2024, 2, 20), TimeUnit.HalfMonth, 1, DateTime.MinValue));
            DateTime day = new DateTime(2024, 1, 8);
            Assert.Equal(new[] { day.AddMinutes(45), day.AddMinutes(75) },
                Samples(day.AddMinutes(20), day.AddMinutes(90), TimeUnit.QuarterHour, 2, day.AddMinutes(15)));
            Assert.Equal(new DateTime(2024, 3, 2, 6, 0, 0), TimeUtil.AddTimeUnit(new DateTime(2024, 2, 17, 6, 0, 0), TimeUnit.HalfMonth, 1));
        }

        // Job 5: the time scale samples time in its units and zooms; the time scroll bar scrolls
        // the chart to the time of its value.
        [Fact]
        public void TimeScaleSamplesAndScrollBarScrollsTheChart()
        {
            // Two-day steps counted from Saturday 6 January, within Monday 10:00 to Saturday.
            DefaultTimeSampler sampler = new DefaultTimeSampler(new DateTime(2024, 1, 8, 10, 0, 0), new DateTime(2024, 1, 13), TimeUnit.Day, 2);
            sampler.ReferenceDate = new DateTime(2024, 1, 6);
            List<DateTime> samples = new List<DateTime>();
            foreach (DateTime t in sampler)
                samples.Add(t);
            Assert.Equal(new[] { new DateTime(2024, 1, 10), new DateTime(2024, 1, 12) }, samples);

            ProjectSchedulingModel model = GanttSample.Project();
            GanttChart chart = new GanttChart();
            chart.GanttModel = model;
            chart.FirstVisibleTime = GanttSample.Start;
            TimeScrollBar bar = new TimeScrollBar(chart);
            using (TestForms.Show(chart, 900, 300))
            {
                Assert.NotEmpty(chart.TimeScale.Rows);
                TimeSpan visible = chart.VisibleDuration;
                chart.ZoomIn();
                Assert.True(chart.VisibleDuration < visible);

                DateTime target = GanttSample.Start.AddDays(3);
                bar.Value = bar.GetValue(target);
                Assert.InRange(chart.FirstVisibleTime, target.AddHours(-2), target.AddHours(2));
                Assert.InRange(bar.GetTime(bar.Value), target.AddHours(-2), target.AddHours(2));
            }
        }

        // Setting a time scale's rows to the rows it already shows keeps them.
        [Fact]
        public void RowsSetToTheirOwnRowsStayInTheTimeScale()
        {
            GanttChart chart = new GanttChart { GanttModel = GanttSample.Project(), FirstVisibleTime = GanttSample.Start };
            using (TestForms.Show(chart, 900, 300))
            {
                TimeScaleRowCollection rows = chart.TimeScale.Rows;
                TimeScaleRow[] shown = new TimeScaleRow[rows.Count];
                rows.CopyTo(shown, 0);
                Assert.NotEmpty(shown);
                rows.Set(shown);
                Assert.Equal(shown, rows.Cast<TimeScaleRow>());
            }
        }
    }
}
