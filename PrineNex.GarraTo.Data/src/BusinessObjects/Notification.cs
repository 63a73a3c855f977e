using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// A notification template (mail text) for one event on one kind of element.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(Notification))]
    public class Notification : GarraToBusinessObject
    {
        private Guid _notificationId;
        private byte[] _data;
        private int _eventType;
        private int _elementType;

        [ColumnInfo(true, false)]
        [FieldName("_notificationId")]
        public Guid NotificationId
        {
            get { return _notificationId; }
            set { SetPrimaryKeyValue(value); }
        }

        [ColumnInfo(false, true)]
        [FieldName("_data")]
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_eventType")]
        public int EventType
        {
            get { return _eventType; }
            set { _eventType = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_elementType")]
        public int ElementType
        {
            get { return _elementType; }
            set { _elementType = value; }
        }
    }
}
