using System;
using System.Drawing;
using System.Linq;
using DevExpress.XtraScheduler;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Controls.Calendar;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    [Collection("WindowsGrid WinForms")]
    public class CalendarTests
    {
        private static readonly AppointmentMappingInfo Mapping = new AppointmentMappingInfo { Start = "Start", End = "End", Subject = "Name", AppointmentId = "TaskId" };

        // Job 5: tasks become appointments through the mapping; selection follows the business
        // objects across a new bind, and the calendar finds the task under the mouse.
        [Fact]
        public void TasksMapToAppointmentsAndKeepSelection()
        {
            GridWorld.OnSta(() =>
            {
                var tasks = GridWorld.Tasks("a", "b", "c");
                tasks[2].Done = true;
                var custom = new AppointmentCustomFieldMappingCollection();
                custom.Add(new AppointmentCustomFieldMapping("Done", "Done", IQSchedulerControl.getFieldValueType(typeof(bool))));

                using (var calendar = new IQSchedulerControl { Size = new Size(700, 400) })
                {
                    calendar.DataBind(tasks, Mapping, custom);
                    calendar.SelectDate(tasks[0].Start);

                    Assert.Equal(3, calendar.ActiveView.GetAppointments().Count);
                    Assert.Equal(true, calendar.DataSource.Appointments.GetAppointmentById(tasks[2].TaskId).CustomFields["Done"]);
                    Assert.Equal("b", calendar.DataSource.Appointments.GetAppointmentById(tasks[1].TaskId).Subject);

                    calendar.SetSelectedBusinessObject(tasks[1]);
                    calendar.DataBind(tasks, Mapping, null);
                    Assert.Same(tasks[1], calendar.GetSelectedBusinessObject<GridTask>());

                    var hovered = Enumerable.Range(0, 70).SelectMany(x => Enumerable.Range(0, 40).Select(y => new Point(x * 10, y * 10)))
                        .Select(p => calendar.GetBusinessObjectAt<GridTask>(p)).FirstOrDefault(t => t != null);
                    Assert.Same(tasks[0], hovered);

                    calendar.SetSelectedBusinessObject(Guid.NewGuid());
                    Assert.Null(calendar.GetSelectedBusinessObject<GridTask>());
                }
            });
        }

        // The timeline keeps three neighbouring scales per zoom level; an unknown level keeps the
        // default year, quarter and month. The week scale shows ISO week numbers.
        [Fact]
        public void TimelineZoomLevelsAndWeekNumbers()
        {
            GridWorld.OnSta(() =>
            {
                using (var calendar = new IQSchedulerControl())
                {
                    calendar.DataBind(GridWorld.Tasks(), Mapping, null);
                    calendar.RestoreTimeLineZoomLevel(2);
                    Assert.Equal(2, calendar.GetTimeLineZoomLevel());
                    Assert.Equal(new[] { false, false, true, true, true, false, false }, calendar.TimelineView.Scales.Select(s => s.Enabled));
                    calendar.RestoreTimeLineZoomLevel(9);
                    Assert.Equal(0, calendar.GetTimeLineZoomLevel());

                    calendar.SelectDate(new DateTime(2024, 5, 15, 13, 0, 0));
                    calendar.ApplyWeekView();
                    var days = calendar.DayView.GetVisibleIntervals();
                    Assert.Equal(SchedulerViewType.Day, calendar.ActiveViewType);
                    Assert.Equal(new DateTime(2024, 5, 13), days.Start);
                    Assert.Equal(7, days.Count);
                }

                Assert.Equal("W1", new IQWeekNumberScale().FormatCaption(new DateTime(2024, 1, 1), new DateTime(2024, 1, 8)));
                Assert.Equal("W53", new IQWeekNumberScale().FormatCaption(new DateTime(2021, 1, 1), new DateTime(2021, 1, 4)));
            });
        }
    }
}
