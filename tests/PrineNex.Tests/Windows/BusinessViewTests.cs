using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Windows.Forms;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Views;
using PrineNex.Tests.Common;
using Xunit;

namespace PrineNex.Tests.Windows
{
    [Collection("Windows WinForms")]
    public class BusinessViewTests
    {
        /// <summary>A data model that records what the views add and save.</summary>
        public class RecordingDataModel : IDataModel
        {
            public readonly List<BusinessObject> Added = new List<BusinessObject>();
            public int Saves;

            public bool IsFaultState { get { return false; } }
            public DbSet<T> GetQueryable<T>() where T : class { throw new NotSupportedException(); }
            public DbSet GetQueryable(Type type) { throw new NotSupportedException(); }
            public BusinessObjectDataLoader<T> GetLoader<T>() where T : BusinessObject { throw new NotSupportedException(); }
            public BusinessObjectDataTypeLoader GetTypeLoader() { throw new NotSupportedException(); }
            public void Add(BusinessObject businessObject) { Added.Add(businessObject); }
            public void Delete(BusinessObject businessObject) { Added.Remove(businessObject); }
            public int SaveChanges() { return ++Saves; }
            public void Dispose() { }
        }

        /// <summary>A record whose name is required.</summary>
        [TableInfo(typeof(RequiredNameTask))]
        public class RequiredNameTask : BusinessObject
        {
            [ColumnInfo(false, false, 20)]
            public string Name { get; set; }
            protected override void LockObject() { }
            protected override void UnlockObject() { }
        }

        public class TaskDialog : IQBusinessObjectDialog
        {
            public IQBusinessObjectTextBox TxtName;

            public TaskDialog(IDataModel model, BusinessObject task) : base(model, task) { }

            protected override void InitializeComponent()
            {
                base.InitializeComponent();
                TxtName = new IQBusinessObjectTextBox { Name = "txtName", TextMember = "Name", ErrorMessage = "Name is required", Dock = DockStyle.Top };
                Controls.Add(TxtName);
                Name = "TaskDialog";
            }
        }

        /// <summary>A record with a name and an effort and no custom fields, for merging.</summary>
        [TableInfo(typeof(MergeTask))]
        public class MergeTask : BusinessObject
        {
            private string _name;

            [ColumnInfo(false, true, 100)]
            public string Name
            {
                get { return _name; }
                set
                {
                    string old = _name;
                    OnPropertyValueChanging(new BusinessObjectPropertyValueChangingEventArgs("Name", old, value));
                    _name = value;
                    OnPropertyValueChanged(new BusinessObjectPropertyValueChangedEventArgs("Name", old, value));
                }
            }

            [ColumnInfo(false, true)]
            public int? Effort { get; set; }
            public override IObserverList CustomExpands { get { return new ObserverList<ICustomExpand>(); } }
            protected override void LockObject() { }
            protected override void UnlockObject() { }
        }

        public class TasksForm : IQBusinessObjectForm
        {
            public IQBusinessObjectTextBox TxtName;

            public TasksForm(IDataModel model, IMergableCollection tasks) : base(model, tasks) { }

            protected override void InitializeComponent()
            {
                base.InitializeComponent();
                TxtName = new IQBusinessObjectTextBox { Name = "txtName", TextMember = "Name", Dock = DockStyle.Top };
                Controls.Add(TxtName);
                Name = "TasksForm";
            }
        }

        public BusinessViewTests()
        {
            WindowsSample.EnsureRegistry();
            IQAppDomain.Register();
        }

        // Job 2: the dialog shows the object's values, takes the edits back into it and saves it.
        [Fact]
        public void DialogBindsEditsAndSaves()
        {
            RecordingDataModel model = new RecordingDataModel();
            TestTask task = new TestTask { Name = "Draft" };
            using (TaskDialog dialog = new TaskDialog(model, task))
            {
                dialog.Show();
                Application.DoEvents();
                Assert.Equal("Draft", dialog.TxtName.Text);

                dialog.TxtName.Text = "Final";
                dialog.Buffer();
                Assert.Equal("Final", task.Name);
                Assert.Contains(task, model.Added);

                dialog.Save();
                Assert.Equal(1, model.Saves);
            }
        }

        // Saving straight away, without buffering first, keeps the user's edits.
        [Fact]
        public void DialogSaveAndCloseKeepsTheEdits()
        {
            RecordingDataModel model = new RecordingDataModel();
            TestTask task = new TestTask { Name = "Draft" };
            using (TaskDialog dialog = new TaskDialog(model, task))
            {
                dialog.Show();
                Application.DoEvents();

                dialog.TxtName.Text = "Final";
                dialog.SaveAndClose();

                Assert.Equal("Final", task.Name);
                Assert.Contains(task, model.Added);
                Assert.Equal(1, model.Saves);
            }
        }

        // Job 2: a required field left empty makes the view invalid, so nothing is saved.
        [Fact]
        public void EmptyRequiredFieldBlocksSaving()
        {
            RecordingDataModel model = new RecordingDataModel();
            using (TaskDialog dialog = new TaskDialog(model, new RequiredNameTask { Name = "Kept" }))
            {
                dialog.Show();
                Application.DoEvents();
                dialog.TxtName.Text = string.Empty;

                dialog.SaveAndClose();

                Assert.Equal(0, model.Saves);
                Assert.Equal("Name is required", dialog.CurrentErrorProvider.GetError(dialog.TxtName));
                Assert.True(dialog.Visible);
            }
        }

        // Job 2: a form over several objects edits their shared values and writes them into each.
        [Fact]
        public void FormOverAListWritesTheEditToEveryObject()
        {
            RecordingDataModel model = new RecordingDataModel();
            MergeTask first = new MergeTask { Name = "Same", Effort = 1 }, second = new MergeTask { Name = "Same", Effort = 2 };
            BusinessObjectList<MergeTask> tasks = new BusinessObjectList<MergeTask> { first, second };
            using (TasksForm form = new TasksForm(model, tasks))
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal("Same", form.TxtName.Text);

                form.TxtName.Text = "Renamed";
                form.Buffer();

                Assert.Equal("Renamed", first.Name);
                Assert.Equal("Renamed", second.Name);
                Assert.Equal(2, second.Effort);
                Assert.Equal(2, model.Added.Count);
            }
        }
    }
}
