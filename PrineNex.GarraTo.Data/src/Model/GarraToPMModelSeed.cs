using System;
using System.Globalization;
using System.IO;
using PrineNex.Common.Data.SQL;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// The default data of a new GarraTo database, the same rows (under the same fixed keys) a new
    /// installation gets from the TorvaNo setup program. Only "de" selects German names and
    /// template files; every other language gets English.
    /// </summary>
    internal class GarraToPMModelSeed
    {
        private readonly CultureInfo _culture;
        private readonly DBMSType _dbType;
        private readonly bool _german;

        public GarraToPMModelSeed(CultureInfo culture, DBMSType dbType)
        {
            _culture = culture ?? CultureInfo.CurrentCulture;
            _dbType = dbType;
            _german = IsoCode == "de";
        }

        private string IsoCode
        {
            get { return _culture.TwoLetterISOLanguageName.ToLower(); }
        }

        /// <summary>
        /// Queues the default rows; timeZoneInfo (when given) is kept as a configuration entry.
        /// </summary>
        public void AddDefaults(BusinessObjectPersistenceManager persistenceManager, TimeZoneInfo timeZoneInfo)
        {
            AddWorkingTimes(persistenceManager);
            AddBudgetPositionTemplates(persistenceManager);
            AddConfigurations(persistenceManager, timeZoneInfo);
            AddRolePermissions(persistenceManager);
            AddGroups(persistenceManager);
            AddNamed<BudgetState>(persistenceManager, "6a2922ec-9f9a-49a6-b801-3e350e79eccc", T("Genehmigt", "Accepted"));
            AddNamed<BudgetState>(persistenceManager, "102b0e62-c131-4f29-8f72-7e8122f4dbd8", T("Abgelehnt", "Rejected"));
            AddNamed<BudgetState>(persistenceManager, "f48f024c-1489-441d-bb37-c355ff221ffa", T("Offen", "Open"));
            AddNamed<Category>(persistenceManager, "36ec8bc8-07b5-4ada-94a7-6d7612c84377", T("Wiederkehrendes Projekt", "Recurring Project"));
            AddNamed<Category>(persistenceManager, "a7103ba7-6c71-42f3-a755-cfe273073dad", T("Schlüsselprojekt", "Key Project"));
            AddNamed<Category>(persistenceManager, "6a2fea11-35b7-4ca8-bf6e-f8d1c3ddfa3e", T("Neugeschäft", "New Business"));
            AddProjectStatus(persistenceManager, "60214635-fd68-47b8-b132-094df760c3d5", T("2 Fertiggestellt", "2 Completed"), 100, 1);
            AddProjectStatus(persistenceManager, "c08d45c3-4756-433e-828a-1d57b0c14473", T("1 In Bearbeitung", "1 Open"), 0, 0);
            AddProjectStatus(persistenceManager, "bf2c0966-54cb-410e-a774-b10be414b10b", T("3 Abgebrochen", "3 Cancelled"), 100, 2);
        }

        /// <summary>
        /// Queues the notification and report templates, read from supportDirectory
        /// ("notifications/project_created.txt", "activities.inlooxreport", with ".de" before the
        /// ending in German).
        /// </summary>
        public void AddTemplates(BusinessObjectPersistenceManager persistenceManager, string supportDirectory)
        {
            string notificationEnding = _german ? ".de.txt" : ".txt";
            AddNotification(persistenceManager, "f7d881bd-f335-4021-b923-3996a81d7efc", ReadFile(supportDirectory, "notifications", "project_created" + notificationEnding), NotificationEventTypes.Created, NotificationElementTypes.Project);
            AddNotification(persistenceManager, "365f6751-9e15-4dac-8053-bf52db269944", ReadFile(supportDirectory, "notifications", "project_changed" + notificationEnding), NotificationEventTypes.Changed, NotificationElementTypes.Project);
            AddNotification(persistenceManager, "c2276156-c3ff-4a3e-93a8-180e7e5aa913", ReadFile(supportDirectory, "notifications", "action_created" + notificationEnding), NotificationEventTypes.Created, NotificationElementTypes.Action);
            AddNotification(persistenceManager, "4008c4e7-fdc4-4f88-9236-4c1bd20b68fa", ReadFile(supportDirectory, "notifications", "action_changed" + notificationEnding), NotificationEventTypes.Changed, NotificationElementTypes.Action);
            AddNotification(persistenceManager, "5884a472-93b2-4832-b184-882a1df1137b", ReadFile(supportDirectory, "notifications", "action_due" + notificationEnding), NotificationEventTypes.Due, NotificationElementTypes.Action);

            // Flags: shown in actions, planning, documents, budgets.
            AddReport(persistenceManager, supportDirectory, "activities", T("Vorgangsliste", "Activity List"), true, false, false, false);
            AddReport(persistenceManager, supportDirectory, "budget", T("Kosten / Kalkulation / Rechnung", "Expenses / Calculations / Invoice"), false, false, false, true);
            AddReport(persistenceManager, supportDirectory, "controlling", T("Budgetübersicht", "Budget Overview"), false, false, false, true);
            AddReport(persistenceManager, supportDirectory, "documents", T("Dokumentenliste", "Document List"), false, false, true, false);
            AddReport(persistenceManager, supportDirectory, "letter", T("Anschreiben", "Letter"), false, false, false, false);
            AddReport(persistenceManager, supportDirectory, "meeting", T("Besprechung", "Meeting"), false, false, true, false);
            AddReport(persistenceManager, supportDirectory, "memo", "Memo", false, false, true, false);
            AddReport(persistenceManager, supportDirectory, "msg_end", T("Projektabschluss", "Project Completion"), false, false, true, false);
            AddReport(persistenceManager, supportDirectory, "msg_start", T("Projektbeginn", "Project Kickoff"), false, false, true, false);
            AddReport(persistenceManager, supportDirectory, "msg_status", T("Projektstatus", "Project Status"), false, false, true, false);
            AddReport(persistenceManager, supportDirectory, "planning", T("Planungsübersicht", "Planning Overview"), false, true, false, false);
            AddReport(persistenceManager, supportDirectory, "sales", T("Umsatzliste", "Turnover List"), false, false, false, true);
        }

        private string T(string german, string english)
        {
            return _german ? german : english;
        }

        private static T Keyed<T>(string key) where T : GarraToBusinessObject, new()
        {
            var businessObject = new T();
            businessObject.SetPrimaryKeyValue(new Guid(key));
            return businessObject;
        }

        /// <summary>
        /// Week days 0 to 6, 8:00 to 16:00 (on 1900-01-01, only the time counts); 0 and 6 are no
        /// work days. The list starts at day 1, so day 0 is last.
        /// </summary>
        private static void AddWorkingTimes(BusinessObjectPersistenceManager persistenceManager)
        {
            string[] keys =
            {
                "7bec9bc5-75e9-4206-889a-33720cb1cbda", "d464887e-f29f-4771-9b9d-6ddc5eb0bbb5", "304d9302-3a10-4187-a4b1-7b7c3c49bd49",
                "d67451c4-a43a-426a-8093-7c0ef7cb967f", "6dc5b275-4e58-43d4-a408-83967cd62198", "10770461-0c99-4906-8fd8-cbff988e08a6",
                "9e4d56db-0ab9-43b2-ac51-e459ab103999"
            };
            int[] ordinalPositions = { 6, 0, 1, 2, 3, 4, 5 };

            for (int weekDay = 0; weekDay < 7; weekDay++)
            {
                var workingTime = Keyed<WorkingTime>(keys[weekDay]);
                workingTime.WeekDay = weekDay;
                workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
                workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
                workingTime.IsWorkDay = weekDay != 0 && weekDay != 6;
                workingTime.OrdinalPosition = ordinalPositions[weekDay];
                persistenceManager.Add(workingTime);
            }
        }

        /// <summary>
        /// The sample template a4f9feee..., linked to the Production and Consulting groups, priced
        /// per minute, day and hour.
        /// </summary>
        private void AddBudgetPositionTemplates(BusinessObjectPersistenceManager persistenceManager)
        {
            var templateId = new Guid("a4f9feee-80b2-4269-ba68-1fc6e6bd34cb");
            var template = Keyed<BudgetPositionTemplate>(templateId.ToString());
            template.ShortDescription = T("Beispielposten", "Sample Asset");
            template.LongDescription = T("Postenbeschreibung", "Description of the asset");
            template.Quantity = 1;
            persistenceManager.Add(template);

            var production = Keyed<BudgetPositionTemplateGroup>("f49afd3d-71bd-4a1c-9b91-121e811c19f9");
            production.BudgetPositionTemplateId = templateId;
            production.GroupId = new Guid("42b78bdc-0974-4961-a92d-97f4d2ebde64");
            persistenceManager.Add(production);

            var consulting = Keyed<BudgetPositionTemplateGroup>("3f21d2f7-7024-4cae-ba23-afe6976bdcc0");
            consulting.BudgetPositionTemplateId = templateId;
            consulting.GroupId = new Guid("cf21f393-3677-4dd8-a671-ba93a19d62d1");
            persistenceManager.Add(consulting);

            AddPrice(persistenceManager, "22ddc30b-e6b1-41bd-81a2-6b3a33cf1b15", templateId, "Minute", 1, 2);
            AddPrice(persistenceManager, "bd5f8197-d1f1-47c7-a811-a6eb4d21c970", templateId, T("Tag", "Day"), 350, 500);
            AddPrice(persistenceManager, "84463a0d-6a8a-4f12-a4b6-f79c4531ae0d", templateId, T("Stunde", "Hour"), 40, 60);
        }

        private static void AddPrice(BusinessObjectPersistenceManager persistenceManager, string key, Guid templateId, string unit, double purchasePrice, double dispositionPrice)
        {
            var price = Keyed<BudgetPositionTemplatePrice>(key);
            price.BudgetPositionTemplateId = templateId;
            price.Unit = unit;
            price.PurchasePricePerUnit = purchasePrice;
            price.DispositionPricePerUnit = dispositionPrice;
            persistenceManager.Add(price);
        }

        private void AddConfigurations(BusinessObjectPersistenceManager persistenceManager, TimeZoneInfo timeZoneInfo)
        {
            string year = DateTime.Now.Year.ToString(CultureInfo.InvariantCulture);
            AddConfiguration(persistenceManager, "d12f505d-62b9-445f-b468-007ca77de47d", "ProjectNumber_Prefix_FixText", year + "-");
            AddConfiguration(persistenceManager, "84d23b39-3312-4c87-a45f-06233f08e64d", "Document_FileServer", "1");
            AddConfiguration(persistenceManager, "646e4a76-5ff8-48c7-a880-121bdbc7ffc4", "Document_SharePointPath", "http://companyweb/");
            AddConfiguration(persistenceManager, "6136713a-f7d7-4fd6-90ba-179e2d0ebab3", "Min_Required_Client_Minor", "5");
            AddConfiguration(persistenceManager, "65176570-2e85-4e15-81bc-2a51b3c36c89", "ProjectNumber_Incremential_BeginNumber", "1");
            AddConfiguration(persistenceManager, "f05a6528-41ed-43a3-b441-2e8c45a0febd", "ProjectNumber_Prefix_RegexDefault", year + "-");
            AddConfiguration(persistenceManager, "d76aa177-a7a4-487c-8316-2f67c79f74cb", "Min_Required_Client_Major", "5");
            AddConfiguration(persistenceManager, "e65cc224-64ba-4fac-819c-3d7e0951c4bc", "Document_AutomaticallyUpdate", "0");
            AddConfiguration(persistenceManager, "61b2683b-daaf-4c56-81b2-3de6db2c0d2a", "Document_SharePoint", "0");
            AddConfiguration(persistenceManager, "16916ae0-cbd2-406e-b91d-3fc7187b1cc4", "ProjectNumber_Prefix_RegexRule", "^\\d{4}-$");
            AddConfiguration(persistenceManager, "ac44cd39-ff70-4ffd-99af-408d0ee93aee", "WorkingHoursPerDay", "8");
            AddConfiguration(persistenceManager, "6df1aa66-e676-4178-9da0-44a2e372cbae", "Documents_Store_FileServer", "");
            AddConfiguration(persistenceManager, "9e5b77c8-ff4d-4f56-af0e-479fe27410ec", "ProjectNumber_Incremential_Enabled", "1");
            AddConfiguration(persistenceManager, "e8566026-fd9e-455c-913e-4a7ddea766b3", "Document_LibraryRule", "<COMPANY_NAME>");
            AddConfiguration(persistenceManager, "f1a4edc6-73e8-4175-bb80-50341a7c4bdb", "ProjectNumber_Suffix_Enabled", "0");
            AddConfiguration(persistenceManager, "3ea138bb-6b9d-4d3e-8e15-54b8d24eb87c", "ProjectNumber_Suffix_RegexDefault", "-11");
            AddConfiguration(persistenceManager, "78f0eab0-dc40-484f-ba83-6b1b081aa5fe", "ProjectNumber_Suffix_Type", "4");
            AddConfiguration(persistenceManager, "ee67868c-db1f-49d3-8c66-98d793962deb", "Document_SubfolderRule", "<PROJECT_NUMBER> <PROJECT_NAME>");
            AddConfiguration(persistenceManager, "6f1053b7-b257-4df3-8c87-d7323b7a7e62", "ProjectNumber_Prefix_Enabled", "1");
            AddConfiguration(persistenceManager, "b90d8fe2-030e-4700-af54-d7cb6e5da881", "ProjectNumber_Incremential_Digits", "4");
            AddConfiguration(persistenceManager, "0e3f6b9a-abea-42cd-b10a-e98294eddf8d", "ProjectNumber_Suffix_RegexRule", "-\\w{2}");
            AddConfiguration(persistenceManager, "4f0ff403-51f5-4de2-ace8-ea6180944aaa", "ProjectNumber_Prefix_Type", "4");
            AddConfiguration(persistenceManager, "13168420-661e-4147-a445-fa7e783a3452", "Document_FolderPathRule", "<COMPANY_NAME>\\<PROJECT_NUMBER> <PROJECT_NAME>");

            // SQL Server keeps the euro sign as the text "EUR".
            string symbol = _culture.NumberFormat.CurrencySymbol;
            if (symbol == "€" && _dbType == DBMSType.MSSQL)
            {
                symbol = "EUR";
            }

            AddConfiguration(persistenceManager, "aeddc360-cdc9-48e9-be09-f7aa1b7cfb3d", "Currency_Symbol", symbol);
            AddConfiguration(persistenceManager, "062f49a8-2caa-11dd-b69c-dcf155d89593", "Currency_Digits", "2");
            AddConfiguration(persistenceManager, "6021d76f-9f79-49d1-8f3b-296ebf185fe7", "ProjectNumber_Suffix_FixText", "-" + IsoCode.ToUpper());
            AddConfiguration(persistenceManager, "2043c2ef-cefc-4b5d-a680-31e55d6468d9", "Document_FileServerPath", T(@"C:\Projekte", @"C:\Projects"));

            if (timeZoneInfo != null)
            {
                AddConfiguration(persistenceManager, "5b0f3c0e-8d7a-4f55-9c1e-2f6c1a9e7d41", GarraToPMModel.TimeZoneConfigurationKey, timeZoneInfo.ToSerializedString());
            }
        }

        private static void AddConfiguration(BusinessObjectPersistenceManager persistenceManager, string key, string name, string value)
        {
            var configuration = Keyed<Configuration>(key);
            configuration.Key = name;
            configuration.Value = value;
            persistenceManager.Add(configuration);
        }

        /// <summary>
        /// Role types 8, 32 and 16 get no rights, 2 every right; 4 may work on projects (no
        /// delete, lock, contacts or budgets).
        /// </summary>
        private static void AddRolePermissions(BusinessObjectPersistenceManager persistenceManager)
        {
            bool[] none = new bool[16];
            bool[] all = { true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true };
            AddRolePermission(persistenceManager, "095f450e-bcb7-41fb-a68a-4096779223de", 8, none);
            AddRolePermission(persistenceManager, "04445dd7-6e20-44e8-80dd-52f96627290d", 4, new[] { true, true, false, false, false, true, true, true, false, true, true, false, true, false, true, true });
            AddRolePermission(persistenceManager, "d1497d92-0b70-4a17-87ff-6dd883a53ea5", 32, none);
            AddRolePermission(persistenceManager, "b3392767-0128-42ee-a948-a2e79499c859", 2, all);
            AddRolePermission(persistenceManager, "b98d96c8-4ded-49ff-b0da-fe25b150bbd8", 16, none);
        }

        /// <summary>
        /// rights in the order: project read, modify, delete, lock; contact modify; manage,
        /// planning, document, budget access; report read; manage, planning, document, budget
        /// modify; action access, modify.
        /// </summary>
        private static void AddRolePermission(BusinessObjectPersistenceManager persistenceManager, string key, short roleType, bool[] rights)
        {
            var rolePermission = Keyed<RolePermission>(key);
            rolePermission.RoleType = roleType;
            rolePermission.ProjectRead = rights[0];
            rolePermission.ProjectModify = rights[1];
            rolePermission.ProjectDelete = rights[2];
            rolePermission.ProjectLock = rights[3];
            rolePermission.ContactModify = rights[4];
            rolePermission.ManageAccess = rights[5];
            rolePermission.PlanningAccess = rights[6];
            rolePermission.DocumentAccess = rights[7];
            rolePermission.BudgetAccess = rights[8];
            rolePermission.ReportRead = rights[9];
            rolePermission.ManageModify = rights[10];
            rolePermission.PlanningModify = rights[11];
            rolePermission.DocumentModify = rights[12];
            rolePermission.BudgetModify = rights[13];
            rolePermission.ActionAccess = rights[14];
            rolePermission.ActionModify = rights[15];
            persistenceManager.Add(rolePermission);
        }

        private void AddGroups(BusinessObjectPersistenceManager persistenceManager)
        {
            AddGroup(persistenceManager, "9afb036f-97f9-4b41-ba3a-5dab618e6ace", T("Entwurf", "Design"), 40, 60, 3);
            AddGroup(persistenceManager, "42b78bdc-0974-4961-a92d-97f4d2ebde64", T("Produktion", "Production"), 40, 60, 1);
            AddGroup(persistenceManager, "cf21f393-3677-4dd8-a671-ba93a19d62d1", T("Beratung", "Consulting"), 40, 60, 0);
            AddGroup(persistenceManager, "e4665ff6-36bd-42e3-b265-e1773aff28ca", T("Wartung", "Maintenance"), 30, 50, 2);
        }

        private static void AddGroup(BusinessObjectPersistenceManager persistenceManager, string key, string name, double purchasePrice, double dispositionPrice, int ordinalPosition)
        {
            var group = Keyed<Group>(key);
            group.Name = name;
            group.PurchasePrice = purchasePrice;
            group.DispositionPrice = dispositionPrice;
            group.OrdinalPosition = ordinalPosition;
            persistenceManager.Add(group);
        }

        private static void AddNamed<T>(BusinessObjectPersistenceManager persistenceManager, string key, string name) where T : GarraToBusinessObject, new()
        {
            T businessObject = Keyed<T>(key);
            typeof(T).GetProperty("Name").SetValue(businessObject, name, null);
            persistenceManager.Add(businessObject);
        }

        private static void AddProjectStatus(BusinessObjectPersistenceManager persistenceManager, string key, string name, int progress, int ordinalPosition)
        {
            var projectStatus = Keyed<ProjectStatus>(key);
            projectStatus.Name = name;
            projectStatus.Progress = progress;
            projectStatus.OrdinalPosition = ordinalPosition;
            persistenceManager.Add(projectStatus);
        }

        private static void AddNotification(BusinessObjectPersistenceManager persistenceManager, string key, byte[] data, NotificationEventTypes eventType, NotificationElementTypes elementType)
        {
            var notification = Keyed<Notification>(key);
            notification.Data = data;
            notification.EventType = (int)eventType;
            notification.ElementType = (int)elementType;
            persistenceManager.Add(notification);
        }

        /// <summary>
        /// Reports get a random key.
        /// </summary>
        private void AddReport(BusinessObjectPersistenceManager persistenceManager, string supportDirectory, string fileNamePart, string name, bool showInActions, bool showInPlanning, bool showInDocuments, bool showInBudgets)
        {
            var report = new Report();
            report.Data = ReadFile(supportDirectory, fileNamePart + (_german ? ".de.inlooxreport" : ".inlooxreport"));
            report.Name = name;
            report.ShowInActions = showInActions;
            report.ShowInPlanning = showInPlanning;
            report.ShowInDocuments = showInDocuments;
            report.ShowInBudgets = showInBudgets;
            persistenceManager.Add(report);
        }

        private static byte[] ReadFile(params string[] pathParts)
        {
            string path = Path.Combine(pathParts);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }
    }
}
