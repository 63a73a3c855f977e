using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.Tests.Common
{
    /// <summary>
    /// A small business object in the form the data layer writes them: columns are properties
    /// over named fields, and setters report their changes.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(TestTask))]
    public class TestTask : BusinessObject
    {
        private Guid _taskId = Guid.NewGuid();
        private string _name;
        private int? _effort;

        [ColumnInfo(true, false)]
        [FieldName("_taskId")]
        public Guid TaskId
        {
            get { return _taskId; }
            set { _taskId = value; }
        }

        [ColumnInfo(false, true, 100)]
        [FieldName("_name")]
        [MemberVisibility(Section.Report | Section.Api)]
        public string Name
        {
            get { return _name; }
            set { Set("Name", ref _name, value); }
        }

        [ColumnInfo(false, true)]
        [FieldName("_effort")]
        public int? Effort
        {
            get { return _effort; }
            set { Set("Effort", ref _effort, value); }
        }

        private void Set<T>(string propertyName, ref T field, T value)
        {
            T oldValue = field;
            OnPropertyValueChanging(new BusinessObjectPropertyValueChangingEventArgs(propertyName, oldValue, value));
            field = value;
            OnPropertyValueChanged(new BusinessObjectPropertyValueChangedEventArgs(propertyName, oldValue, value));
        }

        protected override void LockObject()
        {
        }

        protected override void UnlockObject()
        {
        }
    }
}
