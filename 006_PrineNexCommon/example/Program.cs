using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;

namespace GanttExample
{
    /// <summary>
    /// Schedules a small project (links, a date constraint, two people levelled) and shows it:
    /// the Gantt chart above, the people's schedule and Ann's load below.
    /// <c>GanttExample.exe --png file.png</c> saves the window as an image and exits.
    /// </summary>
    internal static class Program
    {
        private static SchedulingActivity Task(ProjectSchedulingModel model, IActivityCollection parent, string name, double hours)
        {
            SchedulingActivity task = (SchedulingActivity)model.NewActivity();
            task.Name = name;
            task.Duration = TimeSpan.FromHours(hours);
            parent.Add(task);
            return task;
        }

        private static ProjectSchedulingModel Project()
        {
            ProjectSchedulingModel model = new ProjectSchedulingModel();
            model.StartDate = new DateTime(2024, 1, 8, 8, 0, 0);
            model.BeginScheduleSession();
            SchedulingActivity release = (SchedulingActivity)model.NewActivity();
            release.Name = "Release 1.0";
            model.Activities.Add(release);
            SchedulingActivity design = Task(model, release.ChildActivities, "Design", 16);
            SchedulingActivity build = Task(model, release.ChildActivities, "Build", 32);
            SchedulingActivity docs = Task(model, release.ChildActivities, "Write docs", 16);
            SchedulingActivity test = Task(model, release.ChildActivities, "Test", 16);
            SchedulingActivity ship = Task(model, release.ChildActivities, "Ship", 0);
            ship.Milestone = true;
            docs.ConstraintDate = new DateTime(2024, 1, 10, 8, 0, 0);
            docs.Constraint = ActivityConstraintType.StartNoEarlierThan;
            model.Constraints.AddRange(new[]
            {
                model.NewConstraint(design, build, ConstraintType.EndToStart),
                model.NewConstraint(build, test, ConstraintType.EndToStart),
                model.NewConstraint(test, ship, ConstraintType.EndToStart),
                model.NewConstraint(docs, ship, ConstraintType.EndToStart)
            });
            IResource ann = model.NewResource();
            ann.Name = "Ann";
            IResource bob = model.NewResource();
            bob.Name = "Bob";
            model.Resources.AddRange(new[] { ann, bob });
            model.Reservations.AddRange(new[]
            {
                model.NewReservation(design, ann), model.NewReservation(build, bob),
                model.NewReservation(docs, ann), model.NewReservation(test, ann)
            });
            model.EndScheduleSession();
            return model;
        }

        private static T Chart<T>(ProjectSchedulingModel model) where T : HierarchyChart, new()
        {
            T chart = new T();
            chart.Dock = DockStyle.Fill;
            chart.GanttModel = model;
            TypeDescriptor.GetProperties(chart)["TableColumns"].ResetValue(chart);
            chart.FirstVisibleTime = model.StartDate.AddDays(-1);
            chart.GanttTable.PreferredHeaderHeight = chart.TimeScale.PreferredHeight;
            return chart;
        }

        [STAThread]
        private static void Main(string[] args)
        {
            ProjectSchedulingModel model = Project();
            Form form = new Form { Text = "Project schedule", Width = 1000, Height = 600 };
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            form.Load += delegate { split.SplitterDistance = 250; };
            GanttChart gantt = Chart<GanttChart>(model);
            split.Panel1.Controls.Add(gantt);
            ScheduleChart schedule = Chart<ScheduleChart>(model);
            LoadChart load = new LoadChart { Dock = DockStyle.Bottom, Height = 100 };
            load.Resource = model.Resources[0];
            load.FirstVisibleTime = model.StartDate.AddDays(-1);
            split.Panel2.Controls.Add(schedule);
            split.Panel2.Controls.Add(load);
            form.Controls.Add(split);

            foreach (IActivity task in model.Activities[0].ChildActivities)
                Console.WriteLine("{0,-12} {1:ddd dd.MM HH:mm} - {2:ddd dd.MM HH:mm}{3}", task.Name, task.StartTime, task.EndTime,
                    ((SchedulingActivity)task).Critical ? "  critical" : "");

            if (args.Length == 2 && args[0] == "--png")
            {
                form.Shown += delegate
                {
                    Application.DoEvents();
                    using (Bitmap image = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                    using (Graphics g = Graphics.FromImage(image))
                    {
                        g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, image.Size);
                        image.Save(args[1], ImageFormat.Png);
                    }
                    Console.WriteLine("saved " + args[1]);
                    form.Close();
                };
            }
            Application.Run(form);
        }
    }
}
