namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// The kind of element a notification template is for (Notification.ElementType).
    /// </summary>
    public enum NotificationElementTypes
    {
        Project = 0,
        Action = 1
    }

    /// <summary>
    /// The event a notification template is sent on (Notification.EventType).
    /// </summary>
    public enum NotificationEventTypes
    {
        Created = 0,
        Changed = 1,
        Due = 2
    }
}
