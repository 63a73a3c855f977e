using System;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Data;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    public class SchedulerTests
    {
        // Job 6: links, calendar and critical path place the project.
        [Fact]
        public void LinksAndCalendarGiveDatesSlackAndCriticalPath()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            IActivity design = GanttSample.Find(model, "Design"), build = GanttSample.Find(model, "Build"),
                test = GanttSample.Find(model, "Test");
            SchedulingActivity docs = (SchedulingActivity)GanttSample.Find(model, "Docs");

            Assert.Equal(new DateTime(2024, 1, 9, 17, 0, 0), design.EndTime);
            Assert.Equal(new DateTime(2024, 1, 10, 8, 0, 0), build.StartTime);
            // Build ends Friday evening, so Test goes over the weekend to Monday.
            Assert.Equal(new DateTime(2024, 1, 15, 8, 0, 0), test.StartTime);
            Assert.Equal(new DateTime(2024, 1, 15, 17, 0, 0), model.EndDate);
            Assert.True(((SchedulingActivity)build).Critical);
            Assert.False(docs.Critical);
            // Docs may slip Thursday, Friday and Monday: three days of eight hours.
            Assert.Equal(TimeSpan.FromHours(24), docs.TotalSlack);
        }

        [Fact]
        public void StartNoEarlierThanConstraintDelaysTheSuccessors()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            SchedulingActivity build = (SchedulingActivity)GanttSample.Find(model, "Build");

            build.ConstraintDate = new DateTime(2024, 1, 11, 13, 0, 0);
            build.Constraint = ActivityConstraintType.StartNoEarlierThan;

            Assert.Equal(new DateTime(2024, 1, 11, 13, 0, 0), build.StartTime);
            Assert.Equal(new DateTime(2024, 1, 16, 13, 0, 0), GanttSample.Find(model, "Test").StartTime);
        }

        [Fact]
        public void LevelingDelaysTheLowerPriorityTaskOfAnOverallocatedResource()
        {
            ProjectSchedulingModel model = new ProjectSchedulingModel();
            model.StartDate = GanttSample.Start;
            model.BeginScheduleSession();
            SchedulingActivity a = GanttSample.Task(model, "A", 8), b = GanttSample.Task(model, "B", 8);
            b.Priority = 100;
            model.Activities.AddRange(new IActivity[] { a, b });
            IResource ann = model.NewResource();
            ann.Name = "Ann";
            model.Resources.Add(ann);
            model.Reservations.AddRange(new[] { model.NewReservation(a, ann), model.NewReservation(b, ann) });
            model.EndScheduleSession();

            Assert.Equal(GanttSample.Start, a.StartTime);
            Assert.Equal(new DateTime(2024, 1, 9, 8, 0, 0), b.StartTime);
            Assert.True(b.LevelingDelay > TimeSpan.Zero);

            model.ClearLeveling();
            Assert.Equal(GanttSample.Start, b.StartTime);
        }

        [Fact]
        public void FreeSlackOfALeveledTaskCountsFromItsLeveledStart()
        {
            ProjectSchedulingModel model = new ProjectSchedulingModel();
            model.StartDate = GanttSample.Start;
            model.BeginScheduleSession();
            SchedulingActivity a = GanttSample.Task(model, "A", 8), b = GanttSample.Task(model, "B", 8),
                c = GanttSample.Task(model, "C", 8), d = GanttSample.Task(model, "D", 40);
            model.Activities.AddRange(new IActivity[] { a, b, c, d });
            GanttSample.Link(model, a, d);
            model.Constraints.Add(model.NewConstraint(b, c, ConstraintType.StartToStart));
            IResource ann = model.NewResource();
            ann.Name = "Ann";
            model.Resources.Add(ann);
            model.Reservations.AddRange(new[] { model.NewReservation(a, ann), model.NewReservation(b, ann) });
            model.EndScheduleSession();

            // Ann works on A first, so B is leveled to Tuesday; C starts with B, which has no free
            // slack.
            Assert.Equal(new DateTime(2024, 1, 9, 8, 0, 0), c.StartTime);
            Assert.Equal(TimeSpan.Zero, b.FreeSlack);
        }

        [Fact]
        public void NonWorkingDayOfTheCalendarIsSkipped()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            // Wednesday off: Build starts Thursday.
            model.Calendar.SetNonWorking(new DateTime(2024, 1, 10), new DateTime(2024, 1, 10));

            Assert.Equal(new DateTime(2024, 1, 11, 8, 0, 0), GanttSample.Find(model, "Build").StartTime);
        }

        // Inside working hours the previous non-working time is where that work began, back over
        // a shift that runs on from the day before; a time off work is returned as it is.
        [Fact]
        public void PreviousNonWorkingTimeIsWhereTheCurrentWorkBegan()
        {
            WorkCalendar calendar = GanttSample.Project().Calendar;
            Assert.Equal(new DateTime(2024, 1, 9, 8, 0, 0), calendar.PreviousNonWorkingTime(new DateTime(2024, 1, 9, 10, 0, 0)));
            Assert.Equal(new DateTime(2024, 1, 9, 12, 30, 0), calendar.PreviousNonWorkingTime(new DateTime(2024, 1, 9, 12, 30, 0)));
            Assert.Equal(new DateTime(2024, 1, 9, 23, 0, 0), WorkCalendar.NightShift.PreviousNonWorkingTime(new DateTime(2024, 1, 10, 2, 0, 0)));
        }

        [Fact]
        public void CyclicLinkIsRefused()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            IActivity design = GanttSample.Find(model, "Design"), test = GanttSample.Find(model, "Test");

            Assert.Throws<BadConstraintPathException>(() => GanttSample.Link(model, test, design));
            Assert.Equal(3, model.Constraints.Count);
        }

        [Fact]
        public void MovedTaskKeepsItsWorkAndAStretchedTaskGetsMoreWork()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            SchedulingActivity docs = (SchedulingActivity)GanttSample.Find(model, "Docs");

            // Eight hours from Friday 13:00: four on Friday, four on Monday morning.
            docs.StartTime = new DateTime(2024, 1, 12, 13, 0, 0);
            Assert.Equal(new DateTime(2024, 1, 15, 12, 0, 0), docs.EndTime);
            Assert.Equal(TimeSpan.FromHours(8), docs.Duration);

            docs.EndTime = new DateTime(2024, 1, 15, 17, 0, 0);
            Assert.Equal(TimeSpan.FromHours(12), docs.Duration);
        }
    }
}
