using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A project.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(Project))]
    public class Project : GarraToBusinessObject
    {
        private Guid _projectId;
        private string _name;
        private string _client;
        private string _number;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private string _note;

        [ColumnInfo(true, false)]
        [FieldName("_projectId")]
        public Guid ProjectId
        {
            get { return _projectId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ColumnInfo(false, true, 255)]
        [FieldName("_client")]
        public string Client
        {
            get { return _client; }
            set { _client = value; }
        }

        [ColumnInfo(false, true, 50)]
        [FieldName("_number")]
        public string Number
        {
            get { return _number; }
            set { _number = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_startDate")]
        public DateTime? StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_endDate")]
        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_note")]
        public string Note
        {
            get { return _note; }
            set { _note = value; }
        }
    }
}
