using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A report layout offered in the parts of the program its four ShowIn flags name.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(Report))]
    public class Report : GarraToBusinessObject
    {
        private Guid _reportId;
        private string _name;
        private byte[] _data;
        private bool _showInActions;
        private bool _showInPlanning;
        private bool _showInDocuments;
        private bool _showInBudgets;

        [ColumnInfo(true, false)]
        [FieldName("_reportId")]
        public Guid ReportId
        {
            get { return _reportId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_data")]
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_showInActions")]
        public bool ShowInActions
        {
            get { return _showInActions; }
            set { _showInActions = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_showInPlanning")]
        public bool ShowInPlanning
        {
            get { return _showInPlanning; }
            set { _showInPlanning = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_showInDocuments")]
        public bool ShowInDocuments
        {
            get { return _showInDocuments; }
            set { _showInDocuments = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_showInBudgets")]
        public bool ShowInBudgets
        {
            get { return _showInBudgets; }
            set { _showInBudgets = value; }
        }
    }
}
