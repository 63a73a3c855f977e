using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class ResourceChartTests
    {
        // A (16h) and B (8h) both use Ann from Monday morning; C (8h, Bob) follows B.
        private static ProjectSchedulingModel Crew(out IResource ann)
        {
            ProjectSchedulingModel model = new ProjectSchedulingModel();
            model.AutomaticResourceLeveling = false;
            model.StartDate = GanttSample.Start;
            model.BeginScheduleSession();
            SchedulingActivity a = GanttSample.Task(model, "A", 16), b = GanttSample.Task(model, "B", 8), c = GanttSample.Task(model, "C", 8);
            model.Activities.AddRange(new IActivity[] { a, b, c });
            GanttSample.Link(model, b, c);
            ann = model.NewResource();
            ann.Name = "Ann";
            IResource bob = model.NewResource();
            bob.Name = "Bob";
            model.Resources.AddRange(new[] { ann, bob });
            model.Reservations.AddRange(new[] { model.NewReservation(a, ann), model.NewReservation(b, ann), model.NewReservation(c, bob) });
            model.EndScheduleSession();
            return model;
        }

        private static T Chart<T>(ProjectSchedulingModel model) where T : HierarchyChart, new()
        {
            T chart = new T();
            chart.GanttModel = model;
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            return chart;
        }

        // Job 2: the schedule chart has a row per resource with its reservation bars; the
        // reservation chart has a row per reservation.
        [Fact]
        public void ScheduleAndReservationChartsShowTheReservations()
        {
            IResource ann;
            ProjectSchedulingModel model = Crew(out ann);
            ScheduleChart schedule = Chart<ScheduleChart>(model);
            using (TestForms.Show(schedule, 900, 300))
            {
                ScheduleSheet sheet = (ScheduleSheet)schedule.GanttSheet;
                Assert.Equal(2, sheet.RowCount);
                Assert.Equal(ann, sheet.GetResourceAt(0));
                IReservation a = model.FindReservation(GanttSample.Find(model, "A").ID, ann.ID);
                IReservation c = model.FindReservation(GanttSample.Find(model, "C").ID, model.Resources[1].ID);
                RectangleF aBar = sheet.GetActivityBounds(a), cBar = sheet.GetActivityBounds(c);
                Assert.True(cBar.Top > aBar.Top);
                // C starts on Tuesday, when B (Monday) is over.
                Assert.True(cBar.Left > sheet.GetActivityBounds(model.FindReservation(GanttSample.Find(model, "B").ID, ann.ID)).Right);
                Assert.NotNull(schedule.ToImage());
            }

            ReservationChart reservations = Chart<ReservationChart>(model);
            using (TestForms.Show(reservations, 900, 300))
            {
                ReservationSheet sheet = (ReservationSheet)reservations.GanttSheet;
                Assert.Equal(3, sheet.RowCount);
                Assert.Equal("C", sheet.GetReservationAt(2).Activity.Name);
            }
        }

        // A plain click on a bar, then a drag from an empty part of the time area, selects rows
        // and leaves the clicked task where it is.
        [Fact]
        public void DragAfterClickOnAReservationSelectsRowsAndMovesNoTask()
        {
            SimpleGanttModel model = new SimpleGanttModel();
            IActivity a = model.NewActivity();
            a.StartTime = GanttSample.Start;
            a.EndTime = GanttSample.Start.AddHours(8);
            model.Activities.Add(a);
            IResource ann = model.NewResource(), bob = model.NewResource();
            model.Resources.AddRange(new[] { ann, bob });
            IReservation booking = model.NewReservation(a, ann);
            model.Reservations.Add(booking);
            ScheduleChart schedule = new ScheduleChart();
            schedule.GanttModel = model;
            schedule.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (TestForms.Show(schedule, 900, 300))
            {
                ScheduleSheet sheet = (ScheduleSheet)schedule.GanttSheet;
                RectangleF aBar = sheet.GetActivityBounds(booking);
                int x = (int)(aBar.Left + aBar.Width / 2), y = (int)(aBar.Top + aBar.Height / 2);
                TestForms.Mouse(sheet, "OnMouseDown", x, y);
                TestForms.Mouse(sheet, "OnMouseUp", x, y);

                // Bob's row has no reservation.
                y = sheet.GetRowPosition(1) + 5;
                Assert.Equal(GanttSheet.HitTestType.None, sheet.HitTest(new Point(x, y)).Type);
                TestForms.Mouse(sheet, "OnMouseDown", x, y);
                TestForms.Mouse(sheet, "OnMouseMove", x + 40, y);
                TestForms.Mouse(sheet, "OnMouseMove", x + 80, y);
                TestForms.Mouse(sheet, "OnMouseUp", x + 80, y);

                Assert.Equal(GanttSample.Start, a.StartTime);
                Assert.Equal(ann, booking.Resource);
            }
        }

        // With ghost editing, dragging a reservation's start edge moves the start and keeps the
        // end, in the outline and the edit event as in what the release writes.
        [Fact]
        public void GhostDragOfTheStartEdgeKeepsTheEnd()
        {
            foreach (bool schedule in new[] { false, true })
            {
                SimpleGanttModel model = new SimpleGanttModel();
                IActivity a = model.NewActivity();
                a.StartTime = GanttSample.Start;
                a.EndTime = GanttSample.Start.AddDays(2);
                model.Activities.Add(a);
                IResource ann = model.NewResource();
                model.Resources.Add(ann);
                IReservation booking = model.NewReservation(a, ann);
                model.Reservations.Add(booking);
                HierarchyChart chart = schedule ? (HierarchyChart)new ScheduleChart() : new ReservationChart();
                chart.GanttModel = model;
                chart.FirstVisibleTime = GanttSample.Start.AddDays(-1);
                using (TestForms.Show(chart, 900, 300))
                {
                    RectangleF bar = schedule ? ((ScheduleSheet)chart.GanttSheet).GetActivityBounds(booking)
                        : ((ReservationSheet)chart.GanttSheet).GetActivityBounds(booking);
                    DateTimeInterval edited = GanttSample.DragStartEdge(chart.GanttSheet, bar);

                    Assert.True(a.StartTime > GanttSample.Start);
                    Assert.Equal(GanttSample.Start.AddDays(2), a.EndTime);
                    Assert.Equal(new DateTimeInterval(a.StartTime, a.EndTime), edited);
                }
            }
        }

        // Job 3: the load chart of a resource reaches 200% where two of its tasks overlap, and
        // 100% once leveling has moved one of them.
        [Fact]
        public void LoadChartShowsOverallocationUntilLeveled()
        {
            IResource ann;
            ProjectSchedulingModel model = Crew(out ann);
            LoadChart load = new LoadChart();
            load.GanttModel = model;
            load.Resource = ann;
            load.FirstVisibleTime = GanttSample.Start.AddDays(-1);
            using (TestForms.Show(load, 600, 200))
            {
                // The scale follows the load painted last.
                Assert.Equal(2.0, load.RealMaxScaleValue, 3);
                model.AutomaticResourceLeveling = true;
                load.Refresh();
                Assert.Equal(1.0, load.RealMaxScaleValue, 3);
            }
        }
    }
}
