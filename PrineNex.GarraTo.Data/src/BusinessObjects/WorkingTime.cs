using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// The working hours of one week day (0 to 6); only the time of day of StartTime and EndTime
    /// counts.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(WorkingTime))]
    public class WorkingTime : GarraToBusinessObject
    {
        private Guid _workingTimeId;
        private int _weekDay;
        private DateTime _startTime;
        private DateTime _endTime;
        private bool _isWorkDay;
        private int _ordinalPosition;

        [ColumnInfo(true, false)]
        [FieldName("_workingTimeId")]
        public Guid WorkingTimeId
        {
            get { return _workingTimeId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, false)]
        [FieldName("_weekDay")]
        public int WeekDay
        {
            get { return _weekDay; }
            set { _weekDay = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_startTime")]
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_endTime")]
        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_isWorkDay")]
        public bool IsWorkDay
        {
            get { return _isWorkDay; }
            set { _isWorkDay = value; }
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
