using System;

using PrineNex.GarraTo.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Utils;

namespace TorvaNo
{
  partial class DatabaseInitializer
  {
    #region CreateNotifications()

    /// <summary>
    /// One mail template per element and event, under fixed keys. Each template is read from the
    /// notifications folder next to the program: "project_created.txt", or
    /// "project_created.de.txt" when the language is "de". Its first line is the subject, the rest
    /// the body. A missing file leaves that notification without data.
    /// </summary>
    private static void CreateNotifications(BusinessObjectPersistenceManager persistenceManager)
    {
      CreateNotificationFromFile(new Guid("f7d881bd-f335-4021-b923-3996a81d7efc"), "project_created", NotificationEventTypes.Created, NotificationElementTypes.Project, persistenceManager);
      CreateNotificationFromFile(new Guid("365f6751-9e15-4dac-8053-bf52db269944"), "project_changed", NotificationEventTypes.Changed, NotificationElementTypes.Project, persistenceManager);
      CreateNotificationFromFile(new Guid("c2276156-c3ff-4a3e-93a8-180e7e5aa913"), "action_created", NotificationEventTypes.Created, NotificationElementTypes.Action, persistenceManager);
      CreateNotificationFromFile(new Guid("4008c4e7-fdc4-4f88-9236-4c1bd20b68fa"), "action_changed", NotificationEventTypes.Changed, NotificationElementTypes.Action, persistenceManager);
      CreateNotificationFromFile(new Guid("5884a472-93b2-4832-b184-882a1df1137b"), "action_due", NotificationEventTypes.Due, NotificationElementTypes.Action, persistenceManager);
    }

    private static void CreateNotificationFromFile(Guid guid, string fileNamePart, NotificationEventTypes eventType, NotificationElementTypes elementType, BusinessObjectPersistenceManager persistenceManager)
    {
      string ending = IsoCode.Equals("de") ? ".de.txt" : ".txt";

      NotificationUtils notUtils = new NotificationUtils(new System.IntPtr());
      byte[] data = notUtils.GetFileAsByteArray(GetSupportDirectory() + "notifications\\" + fileNamePart + ending);

      CreateNotification(guid, data, (int)eventType, (int)elementType, persistenceManager);
    }

    #endregion
  }
}
