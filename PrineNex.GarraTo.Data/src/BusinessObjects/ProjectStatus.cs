using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A state a project can be in, with the progress it stands for.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(ProjectStatus))]
    public class ProjectStatus : GarraToBusinessObject
    {
        private Guid _projectStatusId;
        private string _name;
        private int _progress;
        private int _ordinalPosition;

        [ColumnInfo(true, false)]
        [FieldName("_projectStatusId")]
        public Guid ProjectStatusId
        {
            get { return _projectStatusId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_progress")]
        public int Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_ordinalPosition")]
        public int OrdinalPosition
        {
            get { return _ordinalPosition; }
            set { _ordinalPosition = value; }
        }
    }
}
