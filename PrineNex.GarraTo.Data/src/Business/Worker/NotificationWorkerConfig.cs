using System;
using System.Threading;
using PrineNex.Common.Windows.Web.Notification;
using PrineNex.GarraTo.Data.Configuration;

namespace PrineNex.GarraTo.Data.Business.Worker
{
    /// <summary>
    /// What a NotificationWorker runs with: the token that ends it, the mail sender, the database
    /// holding the templates and queued notifications, and the time between two rounds.
    /// </summary>
    public class NotificationWorkerConfig
    {
        /// <param name="interval">Time between two rounds; null for one minute.</param>
        public NotificationWorkerConfig(CancellationToken cancellationToken, SmtpNotification notification, DatabaseConfiguration databaseConfiguration, TimeSpan? interval = null)
        {
            CancellationToken = cancellationToken;
            Notification = notification;
            DatabaseConfiguration = databaseConfiguration;
            Interval = interval ?? TimeSpan.FromMinutes(1);
        }

        public CancellationToken CancellationToken { get; private set; }

        public SmtpNotification Notification { get; private set; }

        public DatabaseConfiguration DatabaseConfiguration { get; private set; }

        public TimeSpan Interval { get; private set; }
    }
}
