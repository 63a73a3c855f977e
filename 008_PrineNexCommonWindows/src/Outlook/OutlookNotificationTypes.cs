namespace PrineNex.Common.Windows.Outlook
{
    using System;

    /// <summary>
    /// Options for notifications
    /// </summary>
    [Flags()]
    public enum OutlookNotificationTypes
    {
        /// <summary>
        /// Flags that can be combined; None is zero.
        /// </summary>
        None = 0,
        Email = 1,
        Task = 2,
        TaskRequest = 4, // Task TaskUpdate TaskAccept TaskDecline
        Appointment = 8,
        AppointmentRequest = 16, // Appointment AppointmentUpdate AppointmentAccept AppointmentDecline
        /// <summary>
        /// An e-mail with its image sources rewritten; a flag of its own.
        /// </summary>
        HTMLEmail = 32
    }
}
