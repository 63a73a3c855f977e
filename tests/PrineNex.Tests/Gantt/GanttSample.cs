using System;
using System.Drawing;
using PrineNex.Common.Gantt;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    // The WinForms tests share one display: they run one at a time.
    [CollectionDefinition("Gantt WinForms", DisableParallelization = true)]
    public class GanttWinFormsCollection
    {
    }

    /// <summary>A small scheduled project, and helpers to show controls and replay mouse input.</summary>
    internal static class GanttSample
    {
        // Monday 8 January 2024, 08:00: the first working time of the standard calendar that week.
        public static readonly DateTime Start = new DateTime(2024, 1, 8, 8, 0, 0);

        public static SchedulingActivity Task(ProjectSchedulingModel model, string name, double hours)
        {
            SchedulingActivity a = (SchedulingActivity)model.NewActivity();
            a.Name = name;
            a.Duration = TimeSpan.FromHours(hours);
            return a;
        }

        /// <summary>Design (16h) then Build (24h) then Test (8h); Docs (8h) after Design.</summary>
        public static ProjectSchedulingModel Project()
        {
            ProjectSchedulingModel model = new ProjectSchedulingModel();
            model.StartDate = Start;
            model.BeginScheduleSession();
            SchedulingActivity design = Task(model, "Design", 16), build = Task(model, "Build", 24),
                test = Task(model, "Test", 8), docs = Task(model, "Docs", 8);
            model.Activities.AddRange(new IActivity[] { design, build, test, docs });
            Link(model, design, build);
            Link(model, build, test);
            Link(model, design, docs);
            model.EndScheduleSession();
            return model;
        }

        public static IConstraint Link(IGanttModel model, IActivity from, IActivity to)
        {
            IConstraint c = model.NewConstraint(from, to, ConstraintType.EndToStart);
            model.Constraints.Add(c);
            return c;
        }

        public static IActivity Find(IGanttModel model, string name)
        {
            foreach (IActivity a in model.Activities)
                if (a.Name == name)
                    return a;
            return null;
        }

        /// <summary>
        /// With ghost editing, drags the start edge of a bar 30 pixels to the right; returns the
        /// interval that BeforeEditActivity reported.
        /// </summary>
        public static DateTimeInterval DragStartEdge(GanttSheet sheet, RectangleF bar)
        {
            sheet.InstantEditing = false;
            DateTimeInterval edited = DateTimeInterval.Empty;
            sheet.BeforeEditActivity += (s, e) => edited = e.NewTimeInterval;
            int x = (int)bar.Left + 1, y = (int)(bar.Top + bar.Height / 2);
            TestForms.Mouse(sheet, "OnMouseDown", x, y);
            TestForms.Mouse(sheet, "OnMouseMove", x + 10, y);
            TestForms.Mouse(sheet, "OnMouseMove", x + 30, y);
            TestForms.Mouse(sheet, "OnMouseUp", x + 30, y);
            return edited;
        }
    }
}
