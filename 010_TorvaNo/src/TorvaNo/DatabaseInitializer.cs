/*
 * Seeds a new or existing database for TorvaNo. InitializeDatabase selects the database provider
 * and connection from its arguments and reads the stored master licenses. It registers the given
 * license if its key is new. Only when no license row existed yet does it queue default data
 * through the Create* helpers: working times, budget templates and prices, role permissions,
 * configuration keys, groups, states, categories, notifications and reports. Rows go into two
 * persistence managers that are saved one after the other, and the first is saved before the
 * second is filled. Every localized text, and some paths, depends on IsoCode: "de" gives German,
 * any other language gives English.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Globalization;

using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.SQL;
using PrineNex.Common.SetupUtils;

using PrineNex.GarraTo.Data.Configuration;
using PrineNex.GarraTo.Data.Utils;
using PrineNex.GarraTo.Data.BusinessObjects;

namespace TorvaNo
{
  /// <summary>
  /// Initializes an GarraTo database
  /// </summary>
  partial class DatabaseInitializer
  {
    /// <summary>
    /// Lower-case two-letter language of the current culture, for example "de" for a German culture
    /// and "en" for an English one. Every helper compares it only with "de", so a French culture
    /// ("fr") gets the English texts.
    /// </summary>
    public static string IsoCode
    {
      get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower(); }
    }

    /// <summary>
    /// Returns an empty string on success, or the message of the first exception thrown anywhere in
    /// the setup. Nothing is rethrown, so callers must test the returned string to detect failure.
    /// </summary>
    internal static string InitializeDatabase(string servername, string database, bool integratedSecurity, string username, string password, string additional, string masterlicense, string dbProviderName)
    {
      string returnString = "";

      try
      {
        // dbProviderName must be the numeric value of a DBMSType, such as "1". Text that is not a
        // number makes Convert.ToInt16 throw, and the method then returns that message before
        // anything touches the database.
        DBMSType type = (DBMSType)Convert.ToInt16(dbProviderName);

        // These static setup values are assigned before the license loader or any persistence
        // manager below is created.
        DataBaseConfiguration.SetupProviderName = DatabaseConnection.GetProviderName(type);
        DataBaseConfiguration.SetupConnectionString = DatabaseConnection.GetConnectionString(servername, database, integratedSecurity, username, password, additional, type, false, false);

        // Create initial data
        BusinessObjectPersistenceManager persistenceManager = PersistenceManagerUtils.GetNewPersistenceManager();

        // The `as` cast yields null if the loader returns another list type, and the Count below
        // would then throw. That exception is caught and its message returned.
        var masterlicenseKeyfound = MasterLicense.GetLoader().LoadAllEntries() as BusinessObjectList<MasterLicense>;

        // Any master license row at all marks the database as already seeded, whatever its key.
        // This flag alone decides whether the default data below is created.
        bool licenseAlreadyExisted = masterlicenseKeyfound.Count > 0;
        MasterLicense license = new MasterLicense(masterlicense);

        // Linear search for the new key among the stored licenses, stopping at the first match.
        bool licenseAlreadyExistsInSQL = false;
        foreach (MasterLicense masterLicenseInSQL in masterlicenseKeyfound)
        {
          if (masterLicenseInSQL.LicenseKey == license.LicenseKey)
          {
            licenseAlreadyExistsInSQL = true;
            break;
          }
        }

        // Only the Add belongs to this if. Example: with stored key X, a new key X adds nothing,
        // while a new key Y adds Y. The block that follows depends only on licenseAlreadyExisted.
        if (!licenseAlreadyExistsInSQL)
        persistenceManager.Add(license);
          // Example: an empty license table gives Count 0, so the license is added and every
          // default set is queued. The template prices and group relations refer to the template
          // key set in CreateBudgetPositionTemplates. The relations also refer to group keys that
          // CreateGroups only adds later. All of these stay pending in the same manager until
          // UpdateData.
          if (!licenseAlreadyExisted)
          {
            CreateWorkingTimeEntries(persistenceManager);
            CreateBudgetPositionTemplates(persistenceManager);
            CreateBudgetPositionTemplateGroupRelations(persistenceManager);
            CreateBudgetPositionTemplatePrice(persistenceManager);
            CreateRolePermissions(persistenceManager);
            CreateConfigurations(persistenceManager);
            CreateGroups(persistenceManager);
            CreateBudgetStates(persistenceManager);
            CreateCategories(persistenceManager);
            CreateProjectStates(persistenceManager);
          }

        // Writes the license and any queued defaults. When the license already existed and the key
        // matched, nothing is pending.
        persistenceManager.UpdateData();

        // Notifications and reports go in a second manager, saved only after the first one has
        // been written. If this part throws, the data from the first batch is already stored, and
        // the caller still receives the error message.
        using (BusinessObjectPersistenceManager persistenceManager2 = PersistenceManagerUtils.GetNewPersistenceManager())
        {
          // Uses the same flag as above, so notifications and reports are created only together
          // with the other defaults.
          if (!licenseAlreadyExisted)
          {
            CreateNotifications(persistenceManager2);
            CreateReports(persistenceManager2);
          }

          persistenceManager2.UpdateData();
        }
      }
      catch (Exception ex)
      {
        // Only the message is kept; the stack trace and inner exceptions are dropped.
        returnString = ex.Message;
      }

      return returnString;
    }

    #region private helper methods

    /// <summary>
    /// Gets the path of the GarraTo application support files.
    /// </summary>
    private static string GetSupportDirectory()
    {
      // Directory of the assembly that contains DatabaseInitializer, used as the location of the
      // report files. A backslash is appended if it is not already there.
      string fullPath = Path.GetDirectoryName(typeof(DatabaseInitializer).Assembly.Location);

      if (!fullPath.EndsWith("\\"))
        fullPath += "\\";

      return fullPath;
    }

    #region CreateReports()

    /// <summary>
    /// Queues twelve reports, each with a fresh random key. The four flags are showInActions,
    /// showInPlanning, showInDocuments and showInBudgets. For example, "activities" appears only in
    /// actions, "budget", "controlling" and "sales" only in budgets, "planning" only in planning,
    /// and "letter" in none of them.
    /// </summary>
    private static void CreateReports(BusinessObjectPersistenceManager persistenceManager)
    {
      CreateReport(Guid.NewGuid(), "activities", IsoCode.Equals("de") ? "Vorgangsliste" : "Activity List", true, false, false, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "budget", IsoCode.Equals("de") ? "Kosten / Kalkulation / Rechnung" : "Expenses / Calculations / Invoice", false, false, false, true, persistenceManager);
      CreateReport(Guid.NewGuid(), "controlling", IsoCode.Equals("de") ? "Budgetübersicht" : "Budget Overview", false, false, false, true, persistenceManager);
      CreateReport(Guid.NewGuid(), "documents", IsoCode.Equals("de") ? "Dokumentenliste" : "Document List", false, false, true, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "letter", IsoCode.Equals("de") ? "Anschreiben" : "Letter", false, false, false, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "meeting", IsoCode.Equals("de") ? "Besprechung" : "Meeting", false, false, true, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "memo", IsoCode.Equals("de") ? "Memo" : "Memo", false, false, true, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "msg_end", IsoCode.Equals("de") ? "Projektabschluss" : "Project Completion", false, false, true, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "msg_start", IsoCode.Equals("de") ? "Projektbeginn" : "Project Kickoff", false, false, true, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "msg_status", IsoCode.Equals("de") ? "Projektstatus" : "Project Status", false, false, true, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "planning", IsoCode.Equals("de") ? "Planungsübersicht" : "Planning Overview", false, true, false, false, persistenceManager);
      CreateReport(Guid.NewGuid(), "sales", IsoCode.Equals("de") ? "Umsatzliste" : "Turnover List", false, false, false, true, persistenceManager);
    }

    /// <summary>
    /// Loads a report file from the support directory and queues it as a Report. The file name is
    /// fileNamePart followed by an ending that depends on IsoCode. For example, "letter" with
    /// IsoCode "de" reads the file whose name starts "letter.de." and has the report extension. Any
    /// other language reads the file without ".de".
    /// </summary>
    private static void CreateReport(Guid guid, string fileNamePart, string name, bool showInActions, bool showInPlanning, bool showInDocuments, bool showInBudgets, BusinessObjectPersistenceManager persistenceManager)
    {
      string ending = ".inlooxreport";

      if (IsoCode.Equals("de"))
        ending = ".de.inlooxreport";

      // Built with a zero handle (new IntPtr() is IntPtr.Zero); it is used here only to read the
      // file into bytes.
      NotificationUtils notUtils= new NotificationUtils(new System.IntPtr());
      byte[] fileToByteArray = notUtils.GetFileAsByteArray(GetSupportDirectory() + "\\" + fileNamePart + ending);

      PrineNex.GarraTo.Data.BusinessObjects.Report report = new PrineNex.GarraTo.Data.BusinessObjects.Report();

      // The key comes from the caller. CreateReports passes Guid.NewGuid(), so unlike the other
      // seeded rows, reports get a different key on every run.
      report.SetPrimaryKeyValue(guid);
      report.Data = fileToByteArray;
      report.Name = name;
      report.ShowInActions = showInActions;
      report.ShowInPlanning = showInPlanning;
      report.ShowInDocuments = showInDocuments;
      report.ShowInBudgets = showInBudgets;

      persistenceManager.Add(report);
    }

    #endregion
    #region CreateNotifications()

    /// <summary>
    /// Queues one notification with the given key, content bytes, and event and element type
    /// numbers, all stored unchanged.
    /// </summary>
    private static void CreateNotification(Guid guid, byte[] data, int eventType, int elementType, BusinessObjectPersistenceManager persistenceManager)
    {
      Notification notification = new Notification();
      
      notification.SetPrimaryKeyValue(guid);
      notification.Data = data;
      notification.EventType = eventType;
      notification.ElementType = elementType;

      persistenceManager.Add(notification);
    }

    #endregion
    #region CreateProjectStates()

    /// <summary>
    /// Three project states. The number in each name gives the display order 1, 2, 3, while
    /// OrdinalPosition is 0, 1, 2 in the same order: Open at 0 with progress 0, Completed at 1 and
    /// Cancelled at 2, both with progress 100.
    /// </summary>
    private static void CreateProjectStates(BusinessObjectPersistenceManager persistenceManager)
    {
      ProjectStatus projectState = new ProjectStatus();

      projectState.SetPrimaryKeyValue(new Guid("60214635-fd68-47b8-b132-094df760c3d5"));
      projectState.Name = (IsoCode.Equals("de") ? "2 Fertiggestellt" : "2 Completed");
      projectState.Progress = 100;
      projectState.OrdinalPosition = 1;

      persistenceManager.Add(projectState);

      projectState = new ProjectStatus();
      projectState.SetPrimaryKeyValue(new Guid("c08d45c3-4756-433e-828a-1d57b0c14473"));

      projectState.Name = (IsoCode.Equals("de") ? "1 In Bearbeitung" : "1 Open");
      projectState.Progress = 0;
      projectState.OrdinalPosition = 0;
 
      persistenceManager.Add(projectState);

      projectState = new ProjectStatus();

      projectState.SetPrimaryKeyValue(new Guid("bf2c0966-54cb-410e-a774-b10be414b10b"));

      projectState.Name = (IsoCode.Equals("de") ? "3 Abgebrochen" : "3 Cancelled");
      projectState.Progress = 100;
      projectState.OrdinalPosition = 2;

      persistenceManager.Add(projectState);
    }

    #endregion
    #region CreateCategories()

    /// <summary>
    /// Three categories with fixed keys, localized names and no other fields set.
    /// </summary>
    private static void CreateCategories(BusinessObjectPersistenceManager persistenceManager)
    {
      Category category = new Category();
      category.SetPrimaryKeyValue(new Guid("36ec8bc8-07b5-4ada-94a7-6d7612c84377"));

      category.Name = (IsoCode.Equals("de") ? "Wiederkehrendes Projekt" : "Recurring Project");

      persistenceManager.Add(category);

      category = new Category();
      category.SetPrimaryKeyValue(new Guid("a7103ba7-6c71-42f3-a755-cfe273073dad"));

      category.Name = (IsoCode.Equals("de") ? "Schlüsselprojekt" : "Key Project");

      persistenceManager.Add(category);

      category = new Category();
      category.SetPrimaryKeyValue(new Guid("6a2fea11-35b7-4ca8-bf6e-f8d1c3ddfa3e"));

      category.Name = (IsoCode.Equals("de") ? "Neugeschäft" : "New Business");

      persistenceManager.Add(category);
    }

    #endregion
    #region CreateBudgetStates()

    /// <summary>
    /// Three budget states with fixed keys, named Accepted, Rejected and Open (or their German
    /// forms).
    /// </summary>
    private static void CreateBudgetStates(BusinessObjectPersistenceManager persistenceManager)
    {
      BudgetState budgetState = new BudgetState();
      budgetState.SetPrimaryKeyValue(new Guid("6a2922ec-9f9a-49a6-b801-3e350e79eccc"));

      budgetState.Name = (IsoCode.Equals("de") ? "Genehmigt" : "Accepted");

      persistenceManager.Add(budgetState);

      budgetState = new BudgetState();

      budgetState.SetPrimaryKeyValue(new Guid("102b0e62-c131-4f29-8f72-7e8122f4dbd8"));

      budgetState.Name = (IsoCode.Equals("de") ? "Abgelehnt" : "Rejected");

      persistenceManager.Add(budgetState);

      budgetState = new BudgetState();

      budgetState.SetPrimaryKeyValue(new Guid("f48f024c-1489-441d-bb37-c355ff221ffa"));

      budgetState.Name = (IsoCode.Equals("de") ? "Offen" : "Open");

      persistenceManager.Add(budgetState);
    }

    #endregion
    #region CreateGroups()

    /// <summary>
    /// Four employee groups with fixed keys; two of these keys are used again in
    /// CreateBudgetPositionTemplateGroupRelations. OrdinalPosition orders them Consulting 0,
    /// Production 1, Maintenance 2, Design 3. Maintenance has prices of 30 and 50; the other three
    /// have 40 and 60.
    /// </summary>
    private static void CreateGroups(BusinessObjectPersistenceManager persistenceManager)
    {
      Group employeeGroup = new Group();
      employeeGroup.SetPrimaryKeyValue(new Guid("9afb036f-97f9-4b41-ba3a-5dab618e6ace"));

      employeeGroup.Name = (IsoCode.Equals("de") ? "Entwurf" : "Design");
      employeeGroup.PurchasePrice = 40;
      employeeGroup.DispositionPrice = 60;
      employeeGroup.OrdinalPosition = 3;

      persistenceManager.Add(employeeGroup);

      employeeGroup = new Group();
      employeeGroup.SetPrimaryKeyValue(new Guid("42b78bdc-0974-4961-a92d-97f4d2ebde64"));

      employeeGroup.Name = (IsoCode.Equals("de") ? "Produktion" : "Production");
      employeeGroup.PurchasePrice = 40;
      employeeGroup.DispositionPrice = 60;
      employeeGroup.OrdinalPosition = 1;

      persistenceManager.Add(employeeGroup);

      employeeGroup = new Group();
      employeeGroup.SetPrimaryKeyValue(new Guid("cf21f393-3677-4dd8-a671-ba93a19d62d1"));

      employeeGroup.Name = (IsoCode.Equals("de") ? "Beratung" : "Consulting");
      employeeGroup.PurchasePrice = 40;
      employeeGroup.DispositionPrice = 60;
      employeeGroup.OrdinalPosition = 0;

      persistenceManager.Add(employeeGroup);

      employeeGroup = new Group();

      employeeGroup.SetPrimaryKeyValue(new Guid("e4665ff6-36bd-42e3-b265-e1773aff28ca"));
      employeeGroup.Name = (IsoCode.Equals("de") ? "Wartung" : "Maintenance");
      employeeGroup.PurchasePrice = 30;
      employeeGroup.DispositionPrice = 50;
      employeeGroup.OrdinalPosition = 2;

      persistenceManager.Add(employeeGroup);
    }

    #endregion
    #region CreateConfigurations()

    /// <summary>
    /// Queues string key/value settings with fixed keys. All values are stored as text, so flags
    /// are "0" or "1" and numbers are digit strings.
    /// </summary>
    private static void CreateConfigurations(BusinessObjectPersistenceManager persistenceManager)
    {
      // Prefix text is the current four-digit year followed by a dash. It matches the prefix rule
      // "^\d{4}-$" queued below.
      CreateConfiguration(new Guid("d12f505d-62b9-445f-b468-007ca77de47d"), "ProjectNumber_Prefix_FixText", DateTime.Now.Year.ToString() + "-", persistenceManager);
      CreateConfiguration(new Guid("84d23b39-3312-4c87-a45f-06233f08e64d"), "Document_FileServer", "1", persistenceManager);
      CreateConfiguration(new Guid("646e4a76-5ff8-48c7-a880-121bdbc7ffc4"), "Document_SharePointPath", "http://companyweb/", persistenceManager);
      CreateConfiguration(new Guid("6136713a-f7d7-4fd6-90ba-179e2d0ebab3"), "Min_Required_Client_Minor", "5", persistenceManager);
      CreateConfiguration(new Guid("65176570-2e85-4e15-81bc-2a51b3c36c89"), "ProjectNumber_Incremential_BeginNumber", "1", persistenceManager);
      CreateConfiguration(new Guid("f05a6528-41ed-43a3-b441-2e8c45a0febd"), "ProjectNumber_Prefix_RegexDefault", DateTime.Now.Year.ToString() + "-", persistenceManager);
      CreateConfiguration(new Guid("d76aa177-a7a4-487c-8316-2f67c79f74cb"), "Min_Required_Client_Major", "5", persistenceManager);
      CreateConfiguration(new Guid("e65cc224-64ba-4fac-819c-3d7e0951c4bc"), "Document_AutomaticallyUpdate", "0", persistenceManager);
      CreateConfiguration(new Guid("61b2683b-daaf-4c56-81b2-3de6db2c0d2a"), "Document_SharePoint", "0", persistenceManager);
      // The doubled backslash in the C# literal gives the stored pattern ^\d{4}-$: exactly four
      // digits followed by a dash.
      CreateConfiguration(new Guid("16916ae0-cbd2-406e-b91d-3fc7187b1cc4"), "ProjectNumber_Prefix_RegexRule", "^\\d{4}-$", persistenceManager);
      CreateConfiguration(new Guid("ac44cd39-ff70-4ffd-99af-408d0ee93aee"), "WorkingHoursPerDay", "8", persistenceManager);
      CreateConfiguration(new Guid("6df1aa66-e676-4178-9da0-44a2e372cbae"), "Documents_Store_FileServer", "", persistenceManager);
      CreateConfiguration(new Guid("9e5b77c8-ff4d-4f56-af0e-479fe27410ec"), "ProjectNumber_Incremential_Enabled", "1", persistenceManager);
      CreateConfiguration(new Guid("e8566026-fd9e-455c-913e-4a7ddea766b3"), "Document_LibraryRule", "<COMPANY_NAME>", persistenceManager);
      CreateConfiguration(new Guid("f1a4edc6-73e8-4175-bb80-50341a7c4bdb"), "ProjectNumber_Suffix_Enabled", "0", persistenceManager);
      CreateConfiguration(new Guid("3ea138bb-6b9d-4d3e-8e15-54b8d24eb87c"), "ProjectNumber_Suffix_RegexDefault", "-11", persistenceManager);
      CreateConfiguration(new Guid("78f0eab0-dc40-484f-ba83-6b1b081aa5fe"), "ProjectNumber_Suffix_Type", "4", persistenceManager);
      CreateConfiguration(new Guid("ee67868c-db1f-49d3-8c66-98d793962deb"), "Document_SubfolderRule", "<PROJECT_NUMBER> <PROJECT_NAME>", persistenceManager);
      CreateConfiguration(new Guid("6f1053b7-b257-4df3-8c87-d7323b7a7e62"), "ProjectNumber_Prefix_Enabled", "1", persistenceManager);
      CreateConfiguration(new Guid("b90d8fe2-030e-4700-af54-d7cb6e5da881"), "ProjectNumber_Incremential_Digits", "4", persistenceManager);
      // Stored pattern -\w{2}: a dash and two word characters. The suffix fix text built below,
      // for example "-DE" from IsoCode "de", has this form.
      CreateConfiguration(new Guid("0e3f6b9a-abea-42cd-b10a-e98294eddf8d"), "ProjectNumber_Suffix_RegexRule", "-\\w{2}", persistenceManager);
      CreateConfiguration(new Guid("4f0ff403-51f5-4de2-ace8-ea6180944aaa"), "ProjectNumber_Prefix_Type", "4", persistenceManager);
      CreateConfiguration(new Guid("13168420-661e-4147-a445-fa7e783a3452"), "Document_FolderPathRule", "<COMPANY_NAME>\\<PROJECT_NUMBER> <PROJECT_NAME>", persistenceManager);
      
      // Taken from the culture of the running setup process, not from the database server.
      string symbol = CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
      
      // Only a euro sign, and only when SQL.DbType is MSSQL, is replaced by the text "EUR". Every
      // other symbol, and the euro sign with any other database type, is stored as is.
      if (symbol == "€" && SQL.DbType == DBMSType.MSSQL)
        symbol = "EUR";

      CreateConfiguration(new Guid("aeddc360-cdc9-48e9-be09-f7aa1b7cfb3d"), "Currency_Symbol", symbol, persistenceManager);
      CreateConfiguration(new Guid("062f49a8-2caa-11dd-b69c-dcf155d89593"), "Currency_Digits", "2", persistenceManager);

      string dir = IsoCode.Equals("de") ? @"C:\Projekte" : @"C:\Projects";

      // "-" plus the upper-case language code, for example "-DE" for "de" or "-EN" for "en".
      CreateConfiguration(new Guid("6021d76f-9f79-49d1-8f3b-296ebf185fe7"), "ProjectNumber_Suffix_FixText", "-" + IsoCode.ToUpper(), persistenceManager);

      CreateConfiguration(new Guid("2043c2ef-cefc-4b5d-a680-31e55d6468d9"), "Document_FileServerPath", dir, persistenceManager);
    }

    /// <summary>
    /// Queues one Configuration row. The fixed key lets each setting keep the same identity in
    /// every database seeded this way.
    /// </summary>
    private static void CreateConfiguration(Guid guid, string key, string value, BusinessObjectPersistenceManager persistenceManager)
    {
      Configuration configuration = new Configuration();
      configuration.SetPrimaryKeyValue(guid);
      configuration.Key = key;
      configuration.Value = value;

      persistenceManager.Add(configuration);
    }

    #endregion
    #region CreateRolePermissions()

    /// <summary>
    /// Five role permission rows, one per RoleType value (8, 4, 32, 2 and 16). Type 2 gets all
    /// sixteen flags true; types 8, 32 and 16 get all false; type 4 gets a mix.
    /// </summary>
    private static void CreateRolePermissions(BusinessObjectPersistenceManager persistenceManager)
    {
      CreateRolePermission(persistenceManager, new Guid("095f450e-bcb7-41fb-a68a-4096779223de"), 8,
                                                     false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);

      // Type 4 in parameter order: project read and modify, but not delete or lock; no contact
      // modify; manage, planning and document access; no budget access; report read; manage
      // modify; no planning modify; document modify; no budget modify; action access and action
      // modify.
      CreateRolePermission(persistenceManager, new Guid("04445dd7-6e20-44e8-80dd-52f96627290d"), 4,
                                                     true, true, false, false, false, true, true, true, false, true, true, false, true, false, true, true);

      CreateRolePermission(persistenceManager, new Guid("d1497d92-0b70-4a17-87ff-6dd883a53ea5"), 32,
                                                     false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);

      CreateRolePermission(persistenceManager, new Guid("b3392767-0128-42ee-a948-a2e79499c859"), 2,
                                                     true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true);

      CreateRolePermission(persistenceManager, new Guid("b98d96c8-4ded-49ff-b0da-fe25b150bbd8"), 16,
                                                     false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false);
    }

    /// <summary>
    /// The sixteen bool parameters are positional and all of one type. If two arguments are swapped
    /// the code still compiles, and the wrong permission is stored without warning. Each flag is
    /// copied to the property of the same name; acitionModify goes to ActionModify.
    /// </summary>
    private static void CreateRolePermission(BusinessObjectPersistenceManager persistenceManager, Guid g, short RoleType, bool projectRead, bool projectModify, bool projectDelete, bool projectLock, bool contactModify, bool manageAccess,
                                              bool planningAccess, bool documentAccess, bool budgetAccess, bool reportRead, bool manageModify, bool planningModify, bool documentModify,
                                              bool budgetModify, bool actionAccess, bool acitionModify)
    {
      RolePermission rolePermission = new RolePermission();
      rolePermission.SetPrimaryKeyValue(g);

      rolePermission.RoleType = RoleType;

      rolePermission.ProjectRead = projectRead;
      rolePermission.ProjectModify = projectModify;
      rolePermission.ProjectDelete = projectDelete;
      rolePermission.ProjectLock = projectLock;

      rolePermission.ContactModify = contactModify;

      rolePermission.ManageAccess = manageAccess;
      rolePermission.PlanningAccess = planningAccess;
      rolePermission.DocumentAccess = documentAccess;
      rolePermission.BudgetAccess = budgetAccess;

      rolePermission.ReportRead = reportRead;

      rolePermission.ManageModify = manageModify;
      rolePermission.PlanningModify = planningModify;
      rolePermission.DocumentModify = documentModify;
      rolePermission.BudgetModify = budgetModify;

      rolePermission.ActionAccess = actionAccess;
      rolePermission.ActionModify = acitionModify;

      persistenceManager.Add(rolePermission);
    }

    #endregion
    #region CreateBudgetPositionTemplatePrice()

    /// <summary>
    /// Three prices for the single budget position template, one per unit: Minute at 1 and 2, Day
    /// at 350 and 500, and Hour at 40 and 60 (purchase and disposition price). The hourly price
    /// equals the default group price of 40 and 60.
    /// </summary>
    private static void CreateBudgetPositionTemplatePrice(BusinessObjectPersistenceManager persistenceManager)
    {
      BudgetPositionTemplatePrice budgetPositionTemplatePrice = new BudgetPositionTemplatePrice();

      budgetPositionTemplatePrice.SetPrimaryKeyValue(new Guid("22ddc30b-e6b1-41bd-81a2-6b3a33cf1b15"));
      budgetPositionTemplatePrice.BudgetPositionTemplateId = new Guid("a4f9feee-80b2-4269-ba68-1fc6e6bd34cb");
      // Both branches give "Minute", so this unit is the same in every language.
      budgetPositionTemplatePrice.Unit = (IsoCode.Equals("de") ? "Minute" : "Minute");
      budgetPositionTemplatePrice.PurchasePricePerUnit = 1;
      budgetPositionTemplatePrice.DispositionPricePerUnit = 2;
      persistenceManager.Add(budgetPositionTemplatePrice);

      budgetPositionTemplatePrice = new BudgetPositionTemplatePrice();
      budgetPositionTemplatePrice.SetPrimaryKeyValue(new Guid("bd5f8197-d1f1-47c7-a811-a6eb4d21c970"));
      budgetPositionTemplatePrice.BudgetPositionTemplateId = new Guid("a4f9feee-80b2-4269-ba68-1fc6e6bd34cb");
      budgetPositionTemplatePrice.Unit = (IsoCode.Equals("de") ? "Tag" : "Day");
      budgetPositionTemplatePrice.PurchasePricePerUnit = 350;
      budgetPositionTemplatePrice.DispositionPricePerUnit = 500;

      persistenceManager.Add(budgetPositionTemplatePrice);

      budgetPositionTemplatePrice = new BudgetPositionTemplatePrice();

      budgetPositionTemplatePrice.SetPrimaryKeyValue(new Guid("84463a0d-6a8a-4f12-a4b6-f79c4531ae0d"));
      budgetPositionTemplatePrice.BudgetPositionTemplateId = new Guid("a4f9feee-80b2-4269-ba68-1fc6e6bd34cb");
      budgetPositionTemplatePrice.Unit = (IsoCode.Equals("de") ? "Stunde" : "Hour");
      budgetPositionTemplatePrice.PurchasePricePerUnit = 40;
      budgetPositionTemplatePrice.DispositionPricePerUnit = 60;

      persistenceManager.Add(budgetPositionTemplatePrice);
    }

    #endregion
    #region CreateBudgetPositionTemplateGroupRelations()

    /// <summary>
    /// Links the sample template to two groups by key: the key set for Production and the key set
    /// for Consulting in CreateGroups. Design and Maintenance are not linked.
    /// </summary>
    private static void CreateBudgetPositionTemplateGroupRelations(BusinessObjectPersistenceManager persistenceManager)
    {
      BudgetPositionTemplateGroup budgetPositionTemplateGroup = new BudgetPositionTemplateGroup();

      budgetPositionTemplateGroup.SetPrimaryKeyValue(new Guid("f49afd3d-71bd-4a1c-9b91-121e811c19f9"));

      budgetPositionTemplateGroup.BudgetPositionTemplateId = new Guid("a4f9feee-80b2-4269-ba68-1fc6e6bd34cb");
      budgetPositionTemplateGroup.GroupId = new Guid("42b78bdc-0974-4961-a92d-97f4d2ebde64");
      persistenceManager.Add(budgetPositionTemplateGroup);

      budgetPositionTemplateGroup = new BudgetPositionTemplateGroup();

      budgetPositionTemplateGroup.SetPrimaryKeyValue(new Guid("3f21d2f7-7024-4cae-ba23-afe6976bdcc0"));

      budgetPositionTemplateGroup.BudgetPositionTemplateId = new Guid("a4f9feee-80b2-4269-ba68-1fc6e6bd34cb");
      budgetPositionTemplateGroup.GroupId = new Guid("cf21f393-3677-4dd8-a671-ba93a19d62d1");
      persistenceManager.Add(budgetPositionTemplateGroup);
    }

    #endregion
    #region CreateBudgetPositionTemplates()

    /// <summary>
    /// The one budget position template. Its fixed key is the BudgetPositionTemplateId used by the
    /// group relations and prices queued after it.
    /// </summary>
    private static void CreateBudgetPositionTemplates(BusinessObjectPersistenceManager persistenceManager)
    {
      BudgetPositionTemplate budgetPositionTemplate = new BudgetPositionTemplate();

      budgetPositionTemplate.SetPrimaryKeyValue(new Guid("a4f9feee-80b2-4269-ba68-1fc6e6bd34cb"));

      budgetPositionTemplate.ShortDescription = (IsoCode.Equals("de") ? "Beispielposten" : "Sample Asset");
      budgetPositionTemplate.LongDescription = (IsoCode.Equals("de") ? "Postenbeschreibung" : "Description of the asset");
      budgetPositionTemplate.Quantity = 1;

      persistenceManager.Add(budgetPositionTemplate);
    }

    #endregion

    private static void CreateSampleProject(BusinessObjectPersistenceManager persistenceManager)
    {
      Project project = new Project();

      project.Name = (IsoCode.Equals("de") ? "Demoprojekt" : "Sample Project");
      project.Client = (IsoCode.Equals("de") ? "Demokunde" : "Sample Customer");

      project.StartDate = DateTime.Now;
      project.EndDate = DateTime.Now.AddDays(30);
      project.Note = (IsoCode.Equals("de") ? "Fügen Sie ihre Notizen hier ein" : "Enter your notes here");
      project.Number = "2007-0001";

      persistenceManager.Add((project));
    }

    #endregion
    #region CreateWorkingTimeEntries()

    /// <summary>
    /// Seven rows, WeekDay 0 to 6, all from 8:00 to 16:00 on the fixed date 1 Jan 1900. That is 8
    /// hours, the same as the seeded WorkingHoursPerDay value. WeekDay 0 and 6 are not work days.
    /// OrdinalPosition lists WeekDay 1 first (0) through WeekDay 6 (5), then WeekDay 0 last (6).
    /// </summary>
    private static void CreateWorkingTimeEntries(BusinessObjectPersistenceManager persistenceManager)
    {
      WorkingTime workingTime = new WorkingTime();

      workingTime.SetPrimaryKeyValue(new Guid("7bec9bc5-75e9-4206-889a-33720cb1cbda"));
      workingTime.WeekDay = 0;
      workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
      workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
      workingTime.IsWorkDay = false;
      workingTime.OrdinalPosition = 6;

      persistenceManager.Add(workingTime);

      workingTime = new WorkingTime();
      workingTime.SetPrimaryKeyValue(new Guid("d464887e-f29f-4771-9b9d-6ddc5eb0bbb5"));
      workingTime.WeekDay = 1;
      workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
      workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
      workingTime.IsWorkDay = true;
      workingTime.OrdinalPosition = 0;

      persistenceManager.Add(workingTime);

      workingTime = new WorkingTime();

      workingTime.SetPrimaryKeyValue(new Guid("304d9302-3a10-4187-a4b1-7b7c3c49bd49"));
      workingTime.WeekDay = 2;
      workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
      workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
      workingTime.IsWorkDay = true;
      workingTime.OrdinalPosition = 1;

      persistenceManager.Add(workingTime);

      workingTime = new WorkingTime();
      workingTime.SetPrimaryKeyValue(new Guid("d67451c4-a43a-426a-8093-7c0ef7cb967f"));
      workingTime.WeekDay = 3;
      workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
      workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
      workingTime.IsWorkDay = true;
      workingTime.OrdinalPosition = 2;

      persistenceManager.Add(workingTime);

      workingTime = new WorkingTime();
      workingTime.SetPrimaryKeyValue(new Guid("6dc5b275-4e58-43d4-a408-83967cd62198"));
      workingTime.WeekDay = 4;
      workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
      workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
      workingTime.IsWorkDay = true;
      workingTime.OrdinalPosition = 3;

      persistenceManager.Add(workingTime);

      workingTime = new WorkingTime();
      workingTime.SetPrimaryKeyValue(new Guid("10770461-0c99-4906-8fd8-cbff988e08a6"));
      workingTime.WeekDay = 5;
      workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
      workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
      workingTime.IsWorkDay = true;
      workingTime.OrdinalPosition = 4;

      persistenceManager.Add(workingTime);

      workingTime = new WorkingTime();
      workingTime.SetPrimaryKeyValue(new Guid("9e4d56db-0ab9-43b2-ac51-e459ab103999"));
      workingTime.WeekDay = 6;
      workingTime.StartTime = new DateTime(1900, 1, 1, 8, 0, 0);
      workingTime.EndTime = new DateTime(1900, 1, 1, 16, 0, 0);
      workingTime.IsWorkDay = false;
      workingTime.OrdinalPosition = 5;

      persistenceManager.Add(workingTime);
    }

    #endregion
  }
}
