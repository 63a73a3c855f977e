using System;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.GarraTo.Data.BusinessObjects;

namespace PrineNex.GarraTo.Data.Business.Worker
{
    /// <summary>
    /// One notification mail waiting to be sent by the NotificationWorker: the template
    /// (Notification) to send, the element it is about, the recipient and the time from which it is
    /// due. SentDate stays empty until the mail has gone out.
    /// </summary>
    [Serializable]
    [TableInfo(typeof(QueuedNotification))]
    public class QueuedNotification : GarraToBusinessObject
    {
        private Guid _queuedNotificationId;
        private Guid _notificationId;
        private Guid _elementId;
        private string _recipient;
        private DateTime _dueDate;
        private DateTime? _sentDate;

        [ColumnInfo(true, false)]
        [FieldName("_queuedNotificationId")]
        public Guid QueuedNotificationId
        {
            get { return _queuedNotificationId; }
            set { SetPrimaryKeyValue(value); }
        }

        /// <summary>
        /// Key of the Notification template; its ElementType says what ElementId is.
        /// </summary>
        [ColumnInfo(false, false)]
        [FieldName("_notificationId")]
        public Guid NotificationId
        {
            get { return _notificationId; }
            set { _notificationId = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_elementId")]
        public Guid ElementId
        {
            get { return _elementId; }
            set { _elementId = value; }
        }

        [ColumnInfo(false, false, 255)]
        [FieldName("_recipient")]
        public string Recipient
        {
            get { return _recipient; }
            set { _recipient = value; }
        }

        [ColumnInfo(false, false)]
        [FieldName("_dueDate")]
        public DateTime DueDate
        {
            get { return _dueDate; }
            set { _dueDate = value; }
        }

        [ColumnInfo(false, true)]
        [FieldName("_sentDate")]
        public DateTime? SentDate
        {
            get { return _sentDate; }
            set { _sentDate = value; }
        }
    }
}
