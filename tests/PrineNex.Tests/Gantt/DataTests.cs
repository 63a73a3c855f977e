using System;
using System.Data;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Gantt.Windows.Forms;
using Xunit;

namespace PrineNex.Tests.Gantt
{
    [Collection("Gantt WinForms")]
    public class DataTests
    {
        private static DataSet Plan()
        {
            DataSet set = new DataSet();
            DataTable tasks = set.Tables.Add("Tasks");
            tasks.Columns.Add("ID");
            tasks.Columns.Add("Parent");
            tasks.Columns.Add("Name");
            tasks.Columns.Add("Start", typeof(DateTime));
            tasks.Columns.Add("End", typeof(DateTime));
            tasks.Rows.Add("T1", null, "Release", new DateTime(2024, 1, 8), new DateTime(2024, 1, 12));
            tasks.Rows.Add("T2", "T1", "Code", new DateTime(2024, 1, 8), new DateTime(2024, 1, 10));
            tasks.Rows.Add("T3", "T1", "Ship", new DateTime(2024, 1, 10), new DateTime(2024, 1, 12));
            DataTable links = set.Tables.Add("Links");
            links.Columns.Add("From");
            links.Columns.Add("To");
            links.Rows.Add("T2", "T3");
            set.AcceptChanges();
            return set;
        }

        // Job 7: a model read from a DataSet, changed, undone and written back; activities
        // copied and pasted through the clipboard.
        [Fact]
        public void DataSetToModelWithUndoAndClipboard()
        {
            DataSet set = Plan();
            SimpleGanttModel model = new SimpleGanttModel();
            GenericGanttModelAdapter adapter = new GenericGanttModelAdapter();
            adapter.GanttModel = model;
            adapter.ActivitiesTableName = "Tasks";
            adapter.ActivityIDColumnName = "ID";
            adapter.ActivityParentIDColumnName = "Parent";
            adapter.ActivityProperties.Add(new GenericGanttModelAdapter.ColumnMapping("Name", "Name"));
            adapter.ActivityProperties.Add(new GenericGanttModelAdapter.ColumnMapping("Start", "StartTime"));
            adapter.ActivityProperties.Add(new GenericGanttModelAdapter.ColumnMapping("End", "EndTime"));
            adapter.ConstraintsTableName = "Links";
            adapter.ConstraintFromActivityIDColumnName = "From";
            adapter.ConstraintToActivityIDColumnName = "To";

            adapter.Update(set);
            IActivity release = model.FindActivity("T1"), code = model.FindActivity("T2");
            Assert.Single(model.Activities);
            Assert.Equal(2, release.ChildActivities.Count);
            Assert.NotNull(model.FindConstraint("T2", "T3"));

            GanttModelUndoManager undo = new GanttModelUndoManager(model);
            code.Name = "Code and test";
            code.EndTime = new DateTime(2024, 1, 11);
            undo.Undo();
            Assert.Equal(new DateTime(2024, 1, 10), code.EndTime);
            undo.Undo();
            Assert.Equal("Code", code.Name);
            undo.Redo();
            Assert.Equal("Code and test", code.Name);

            adapter.Fill(set);
            DataRow row = set.Tables["Tasks"].Select("ID = 'T2'")[0];
            Assert.Equal("Code and test", row["Name"]);
            Assert.Equal(DataRowState.Modified, row.RowState);

            // The copy pasted back gets new identifiers and keeps the link between its activities.
            GanttClipboard.CopyToClipboard(new[] { release });
            IConstraint[] links;
            IActivity[] pasted = GanttClipboard.GetActivities(model, out links);
            Assert.Single(pasted);
            Assert.Equal("Release", pasted[0].Name);
            Assert.Equal(new[] { "Code and test", "Ship" }, new[] { pasted[0].ChildActivities[0].Name, pasted[0].ChildActivities[1].Name });
            model.Activities.AddRange(pasted);
            model.Constraints.AddRange(links);
            Assert.Equal(2, model.Activities.Count);
            Assert.NotEqual("T1", pasted[0].ID);
            Assert.Equal(2, model.Constraints.Count);
        }

        [Fact]
        public void SummaryFollowsItsChildAndOneUndoRestoresBoth()
        {
            SimpleGanttModel model = new SimpleGanttModel();
            IActivity release = model.NewActivity(), code = model.NewActivity();
            code.TimeInterval = new PrineNex.Common.Gantt.DateTimeInterval(new DateTime(2024, 1, 8), new DateTime(2024, 1, 10));
            release.ChildActivities.Add(code);
            model.Activities.Add(release);
            Assert.Equal(new DateTime(2024, 1, 10), release.EndTime);
            GanttModelUndoManager undo = new GanttModelUndoManager(model);

            code.EndTime = new DateTime(2024, 1, 15);
            Assert.Equal(new DateTime(2024, 1, 15), release.EndTime);

            undo.Undo();
            Assert.Equal(new DateTime(2024, 1, 10), code.EndTime);
            Assert.Equal(new DateTime(2024, 1, 10), release.EndTime);
            Assert.False(undo.CanUndo);
        }

        // Empty holds no time: a span gathered from it, or joined with it, keeps the activities'
        // own bounds.
        [Fact]
        public void UnionWithTheEmptyIntervalKeepsTheRealBounds()
        {
            ProjectSchedulingModel model = GanttSample.Project();
            IActivity design = GanttSample.Find(model, "Design"), test = GanttSample.Find(model, "Test");
            PrineNex.Common.Gantt.DateTimeInterval span = PrineNex.Common.Gantt.DateTimeInterval.Empty;
            span.Union(design.TimeInterval);
            span.Union(test.TimeInterval);
            Assert.Equal(new PrineNex.Common.Gantt.DateTimeInterval(design.StartTime, test.EndTime), span);

            span.Union(PrineNex.Common.Gantt.DateTimeInterval.Empty);
            Assert.Equal(design.StartTime, span.Start);
        }

        // After an activity leaves the model, Fill marks its rows Deleted; a second Fill and an
        // Update from the same tables pass over those rows.
        [Fact]
        public void RefillAndUpdateSkipTheRowsDeletedByAnEarlierFill()
        {
            DataSet set = Plan();
            SimpleGanttModel model = new SimpleGanttModel();
            GenericGanttModelAdapter adapter = new GenericGanttModelAdapter();
            adapter.GanttModel = model;
            adapter.ActivitiesTableName = "Tasks";
            adapter.ActivityIDColumnName = "ID";
            adapter.ActivityParentIDColumnName = "Parent";
            adapter.ActivityProperties.Add(new GenericGanttModelAdapter.ColumnMapping("Name", "Name"));
            adapter.ConstraintsTableName = "Links";
            adapter.ConstraintFromActivityIDColumnName = "From";
            adapter.ConstraintToActivityIDColumnName = "To";
            adapter.Update(set);
            IActivity release = model.FindActivity("T1");
            release.ChildActivities.Remove(model.FindActivity("T3"));

            adapter.Fill(set);
            Assert.Equal(DataRowState.Deleted, set.Tables["Links"].Rows[0].RowState);
            adapter.Fill(set);
            adapter.Update(set);

            Assert.Single(model.Activities);
            Assert.Equal("Code", Assert.Single(model.FindActivity("T1").ChildActivities).Name);
            Assert.Empty(model.Constraints);
        }

        // A model-wide change clears the undo history, but a macro open at that time, a caller's
        // or a drag's, still ends; later edits are undone as usual.
        [Fact]
        public void MacroOpenWhenTheModelResetsStillEnds()
        {
            SimpleGanttModel model = new SimpleGanttModel();
            IActivity code = model.NewActivity();
            code.Name = "Code";
            model.Activities.Add(code);
            GanttModelUndoManager undo = new GanttModelUndoManager(model);

            undo.BeginMacro();
            code.Name = "Code and test";
            model.BeginUpdate();
            model.EndUpdate();
            undo.EndMacro();
            code.Adjusting = true;
            model.BeginUpdate();
            model.EndUpdate();
            code.Adjusting = false;

            Assert.False(undo.IsInMacro);
            Assert.False(undo.CanUndo);
            code.Name = "Build";
            undo.Undo();
            Assert.Equal("Code and test", code.Name);
        }

        // The model's Changing events may cancel a change or replace its value, for property
        // changes and for additions alike; an item made by another model is refused.
        [Fact]
        public void ChangingHandlersCancelOrReplaceAndForeignItemsAreRefused()
        {
            SimpleGanttModel model = new SimpleGanttModel();
            IResource ann = model.NewResource();
            model.Resources.Add(ann);
            model.ResourcesChanging += (s, e) =>
            {
                if (e.Property == "Name")
                    e.Value = ((string)e.Value).Trim();
                e.Cancel = e.Property == "MaxUnits" || e.Action == ResourcesAction.Add;
            };
            ann.Name = " Ann ";
            ann.MaxUnits = 2f;
            model.Resources.Add(model.NewResource());
            Assert.Equal("Ann", ann.Name);
            Assert.Equal(1f, ann.MaxUnits);
            Assert.Single(model.Resources);

            IActivity foreign = new SimpleGanttModel().NewActivity();
            Assert.Throws<ArgumentException>(() => model.Activities.Add(foreign));
            Assert.Throws<ArgumentException>(() => model.Constraints.Add(new SimpleGanttModel().NewConstraint(foreign, new SimpleGanttModel().NewActivity(), ConstraintType.EndToStart)));
        }
    }
}
