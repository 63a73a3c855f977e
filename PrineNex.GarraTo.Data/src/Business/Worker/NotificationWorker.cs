using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Telemetry;
using PrineNex.GarraTo.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Configuration;

namespace PrineNex.GarraTo.Data.Business.Worker
{
    /// <summary>
    /// Sends the queued notifications that are due as mail, round after round, until its token is
    /// cancelled. A mail is its Notification template filled with the fields of the element it is
    /// about: the template's first line is the subject, the rest the body, and "{Field}" stands for
    /// the element's property of that name. Failures are written through EventLogger: one that
    /// stops a single notification leaves it queued for the next round, one that stops a round
    /// ends only that round.
    /// </summary>
    public static class NotificationWorker
    {
        private static readonly Regex Placeholder = new Regex(@"\{(\w+)\}");

        public static void Run(NotificationWorkerConfig config)
        {
            while (!config.CancellationToken.IsCancellationRequested)
            {
                try
                {
                    SendDueNotifications(config);
                }
                catch (Exception e)
                {
                    EventLogger.WriteEntry(e);
                }

                config.CancellationToken.WaitHandle.WaitOne(config.Interval);
            }
        }

        private static void SendDueNotifications(NotificationWorkerConfig config)
        {
            DatabaseConfiguration database = config.DatabaseConfiguration;
            using (var persistenceManager = new BusinessObjectPersistenceManager(database.ProviderName, database.ConnectionString))
            {
                DateTime now = DateTime.Now;
                List<QueuedNotification> due = persistenceManager.LoadAll<QueuedNotification>()
                                                                 .Where(q => q.SentDate == null && q.DueDate <= now)
                                                                 .OrderBy(q => q.DueDate)
                                                                 .ToList();
                if (due.Count == 0)
                {
                    return;
                }

                Dictionary<Guid, Notification> templates = persistenceManager.LoadAll<Notification>().ToDictionary(n => n.NotificationId);
                Dictionary<Guid, Project> projects = null;

                foreach (QueuedNotification queued in due)
                {
                    if (config.CancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    try
                    {
                        Notification template;
                        if (!templates.TryGetValue(queued.NotificationId, out template))
                        {
                            throw new InvalidOperationException("Queued notification " + queued.QueuedNotificationId + " names the template " + queued.NotificationId + ", which does not exist.");
                        }

                        object element;
                        switch ((NotificationElementTypes)template.ElementType)
                        {
                            case NotificationElementTypes.Project:
                                projects = projects ?? persistenceManager.LoadAll<Project>().ToDictionary(p => p.ProjectId);
                                Project project;
                                projects.TryGetValue(queued.ElementId, out project);
                                element = project;
                                break;
                            default:
                                throw new NotSupportedException("Queued notification " + queued.QueuedNotificationId + ": the data layer holds no elements of type " + (NotificationElementTypes)template.ElementType + ".");
                        }

                        if (element == null)
                        {
                            throw new InvalidOperationException("Queued notification " + queued.QueuedNotificationId + " is about the element " + queued.ElementId + ", which does not exist.");
                        }

                        string subject;
                        string body;
                        Compose(template, element, out subject, out body);
                        config.Notification.Send(queued.Recipient, subject, body);

                        queued.SentDate = DateTime.Now;
                        queued.ObjectState = BusinessObjectState.Modified;
                        persistenceManager.Add(queued);
                        persistenceManager.UpdateData();
                    }
                    catch (Exception e)
                    {
                        EventLogger.WriteEntry(e);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the template with the element's fields. A date is written as a short date of the
        /// current culture, an empty field as nothing; a name the element has no property for stays
        /// as written.
        /// </summary>
        private static void Compose(Notification template, object element, out string subject, out string body)
        {
            if (template.Data == null || template.Data.Length == 0)
            {
                throw new InvalidOperationException("The notification template " + template.NotificationId + " has no text.");
            }

            string text = Encoding.UTF8.GetString(template.Data).TrimStart('\uFEFF').Replace("\r\n", "\n");
            text = Placeholder.Replace(text, match =>
            {
                PropertyInfo property = element.GetType().GetProperty(match.Groups[1].Value, BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                {
                    return match.Value;
                }

                object value = property.GetValue(element, null);
                if (value is DateTime)
                {
                    return ((DateTime)value).ToString("d", CultureInfo.CurrentCulture);
                }

                return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
            });

            int lineEnd = text.IndexOf('\n');
            subject = (lineEnd < 0 ? text : text.Substring(0, lineEnd)).Trim();
            body = lineEnd < 0 ? string.Empty : text.Substring(lineEnd + 1);
        }
    }
}
