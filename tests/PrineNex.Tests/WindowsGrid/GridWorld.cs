using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Outlook;
using Xunit;

namespace PrineNex.Tests.WindowsGrid
{
    /// <summary>
    /// A task as the grids show it: the prompt names become the columns ("ParentId" never does,
    /// since names ending in "id" are left out).
    /// </summary>
    [Serializable]
    [TableInfo(typeof(GridTask))]
    public class GridTask : BusinessObject
    {
        private Guid _taskId = Guid.NewGuid();
        private string _name;
        private double _effort;
        private string _category;
        private Guid? _parentId;
        private DateTime _start;
        private bool _done;

        [ColumnInfo(true, false)]
        [FieldName("_taskId")]
        public Guid TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        [ColumnInfo(false, true, 100)]
        [FieldName("_name")]
        [PromptName("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_effort")]
        [PromptName("Effort")]
        public double Effort
        {
            get { return _effort; }
            set { _effort = value; }
        }

        [ColumnInfo(false, true, 100)]
        [FieldName("_category")]
        [PromptName("Category")]
        public string Category
        {
            get { return _category; }
            set { _category = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_parentId")]
        [PromptName("ParentId")]
        public Guid? ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_start")]
        public DateTime Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public DateTime End
        {
            get { return _start.AddMinutes(50); }
        }

        [ColumnInfo(false, true)]
        [FieldName("_done")]
        public bool Done
        {
            get { return _done; }
            set { _done = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        protected override void LockObject()
        {
        }

        protected override void UnlockObject()
        {
        }
    }

    /// <summary>
    /// The grid tests create WinForms controls, which Mono's WinForms does not allow on several
    /// threads at once, so they run one after another and apart from other tests.
    /// </summary>
    [CollectionDefinition("WindowsGrid WinForms", DisableParallelization = true)]
    public class WindowsGridCollection
    {
    }

    internal static class GridWorld
    {
        public static BusinessObjectList<GridTask> Tasks(params string[] names)
        {
            var list = new BusinessObjectList<GridTask>();
            for (int i = 0; i < names.Length; i++)
            {
                list.Add(new GridTask { Name = names[i], Effort = (i + 1) * 10, Category = i % 2 == 0 ? "Build" : "Plan", Start = DateTime.Today.AddHours(8 + i) });
            }
            return list;
        }

        /// <summary>
        /// Runs the body on a new STA thread with the Outlook style and the invoker set up there, and
        /// rethrows what it threw.
        /// </summary>
        public static void OnSta(Action body)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    OutlookAppConfig.SetCurrrentOutlookInformation("16.0.4266.1001", "White", "Tests");
                    IQAppDomain._invoker = null;
                    IQAppDomain.Register();
                    body();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }
    }
}
