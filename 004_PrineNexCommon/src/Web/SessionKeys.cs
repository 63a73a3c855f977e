/*
 * Names the string keys under which values are stored in and read from session state, grouped
 * loosely by feature: database configuration, option lists, related-object selections, identity
 * and credentials, and page state. Every key except PROJECTINTRO is a compile-time constant, so
 * its text is copied into each assembly that uses it, and changing one means rebuilding those
 * callers. Two keys with equal text would address the same session entry.
 */
using System;

namespace PrineNex.Common.Web
{
    /// <summary>
    /// This class represents keys for session state.
    /// </summary>
    public class SessionKeys
    {
		/// <summary>
		/// The suffixed keys extend the DBCONF text with an underscore, so all three stay separate
		/// entries despite the shared prefix.
		/// </summary>
		public const string DBCONF = "DBCONF";
		public const string DBCONF_DBTYPE = "DBCONF_DBTYPE";
		public const string DBCONF_CONNECTIONSTRING = "DBCONF_CONNECTIONSTRING";

		/// <summary>
		/// The stored text differs from the constant name, so session data written through this key
		/// sits under "AzureAccount", not under the name.
		/// </summary>
		public const string AZZUREACCOUNT_SESSION_KEY = "AzureAccount";
		public const string CLOSEOPTIONS = "CloseOptions";

		public const string DOCUMENTSTRUCTURECONFIGURATION = "DocumentStructureConfiguration";
		public const string CUSTOMERNUMBERCONFIGURATION = "CustomerNumberConfiguration";
		public const string PROJECTNUMBERCONFIGURATION = "ProjectNumberConfiguration";
		public const string OTHERCONFIGURATION = "OtherConfigurationOptions";

		public const string CURRENTWORKPACKAGES = "CurrentWorkPackages";

		/// <summary>
		/// Unlike its neighbours, this value repeats the constant name and does not end in
		/// OptionsSessionKey, so code using the literal must match it exactly.
		/// </summary>
		public const string CALENDAROPTIONSKEY = "CALENDAROPTIONSKEY";
		public const string BUDGETPOSITIONOPTIONSKEY = "BudgetPositionOptionsSessionKey";
		public const string BUDGETSTATUSOPTIONSKEY = "BudgetStatusOptionsSessionKey";
		public const string CATEGORYOPTIONSKEY = "CategoryOptionsSessionKey";
		public const string CURRENTDELETEDPRICESOPTIONSKEY = "CurrentDeletedPricesOptionsSessionKey";
		public const string CURRENTNEWPRICESOPTIONSKEY = "CurrentNewPricesOptionsSessionKey";
		public const string NEWASSIGNMENTOPTIONSKEY = "NewAssignmentOptionsSessionKey";
        public const string CUSTOMEXPANDDEFAULTOPTIONSKEY = "CustomExpandDefaultOptionsSessionKey";

        
        /// <summary>
        /// These constant names contain POSITIONST while the stored texts read Positions, and only
        /// the text identifies the session entry.
        /// </summary>
        public const string CURRENTNEWPOSITIONSTOPTIONSKEY = "CurrentNewPositionsOptionsSessionKey";
		public const string CURRENTDELETEDPOSITIONSTOPTIONSKEY = "CurrentDeletedPositionsOptionsSessionKey";
		public const string CURRENTROLEPERMISSIONOPTIONSKEY = "CurrentRolePermissionOptionsSessionKey";
		public const string CURRENTUSERPERMISSIONOPTIONSKEY = "CurrentUserPermissionOptionsSessionKey";
        public const string NEWPRESETOPTIONSKEY = "NewPresetOptionsSessionKey";
        public const string CUSTOMEROPTIONSKEY = "CustomerOptionsSessionKey";
        public const string MAPPEROPTIONSKEY = "MapperOptionsSessionKey";
        public const string DIVISIONOPTIONSKEY = "DivisionOptionsSessionKey";
        public const string FOLDERSTRUCTUREOPTIONSKEY = "FolderStructureOptionsSessionKey";
        public const string GROUPOPTIONSKEY = "GroupOptionsSessionKey";
        public const string MASTERLICENSEOPTIONSKEY = "MasterLicenseOptionsSessionKey";
        public const string MINDMAPOPTIONSKEY = "MindMapOptionsSessionKey";
        public const string ALLOCATEDOPTIONSKEY = "AllocatedOptionsSessionKey";
        public const string OVERALLOCATEDOPTIONSKEY = "OverAllocatedOptionsSessionKey";
        public const string NOTIFICATIONSOPTIONSKEY = "NotificationsOptionsSessionKey";
        public const string EMAILTEMPLATESOPTIONSKEY = "EmailTemplatesOptionsSessionKey";
        public const string USERPERMISSIONOPTIONSKEY = "UserPermissionOptionsSessionKey";
        public const string SINGLEPERMISSIONOPTIONSKEY = "SinglePermissionOptionsSessionKey";
        public const string ROLEPERMISSIONOPTIONSKEY = "RolePermissionOptionsSessionKey";
        /// <summary>
        /// The stored text is spelled Tempaltes. Data already in session under this key is
        /// reachable only with that exact spelling, so changing it leaves existing entries
        /// unreachable.
        /// </summary>
        public const string TEMPLATESONOPTIONSKEY = "TempaltesOptionsSessionKey";
        public const string PROJECTSTATESONOPTIONSKEY = "ProjectStatesOptionsSessionKey";
        public const string REPORTSONOPTIONSKEY = "ReportsOptionsSessionKey";
        public const string SKILLSONOPTIONSKEY = "SkillsOptionsSessionKey";
        public const string SKILLCONTACTSONOPTIONSKEY = "SkillContactsOptionsSessionKey";

        public const string OVERALLOCATEDMAXOPTIONSKEY = "OverAllocatedMaxOptionsSessionKey";
        public const string BUDGETPRESETSOPTIONSKEY = "BudgetPresetsOptionsSessionKey";

        /// <summary>
        /// This key is declared static rather than const, so its value is read from this field at
        /// run time and can be reassigned, which would move every later lookup to a different
        /// session entry.
        /// </summary>
        public static string PROJECTINTRO = "PROJECTINTRO";

		public const string LASTEXCEPTION = "LastException";

		public const string DOCUMENTSTODELETE = "DocumentsToDelete";

		public const string GRIDMODIFYACTIONRESULT = "GridModifyActionResult";
		
		/// <summary>
		/// The stored text reads Slected, and writers and readers stay consistent only by using
		/// this constant.
		/// </summary>
		public const String ADDRESSBOOKSELECTEDCONTACTS = "AddressBookSlectedContacts";

		public const String CURRENTADDRESSBOOK = "CurrentAddressBook";

		public const String CONTACTFROMAUTHTICKET = "ContactFromAuthTicket";
		
		/// <summary>
		/// WINDOWSIDENTITY and WINDOWSTOKEN map to short texts that differ from their names, so
		/// search for the text when tracing stored values.
		/// </summary>
		public const string WINDOWSIDENTITY = "WinUser";

		public const String WINDOWSTOKEN = "WinToken";

		public const string NETWORKCREDENTIAL = "NetworkCredential";

        public const string RESOURCEMANAGER = "ResourceManager";

        public const string RESOURCEMANAGERLANGUAGE = "ResourceManagerLanguage";

		public const string TEMPORARYOFFDAYS = "TemporaryOffDays";

		public const string TEMPORARYWORKINGTIMES = "TemporaryWorkingTimes";

		public const string PERSISTENCEMANAGER = "PersistenceManager";

		public const string CULTUREMANAGER = "CultureManager";
		
		/// <summary>
		/// This is the only key named in mixed case, and its stored text equals its name.
		/// </summary>
		public const string ExchangeWebServices = "ExchangeWebServices";
		
		public const string BREADCRUMBPROJECTSUBDIALOG = "breadcrumb_Project_subdialog";
		
		public const string DISPOSEPROJECT = "DisposeProject";
		
		public const string PAGEEXCEPTION = "PageException";
		
		public const string SELECTEDCONTACTS = "SelectedContacts";
		
		public const String WORKPACKAGELIST = "WorkPackageList";

		public const String SELECTEDACTIONFORDOCUMENT = "SelectedActionForDocument";

		/// <summary>
		/// The name says RELATEDDOCUMENTS but the stored text is SelectedDocuments, so a new key
		/// with that text would share this entry.
		/// </summary>
		public const String RELATEDDOCUMENTS = "SelectedDocuments";
        public const String RELATEDACTIONS = "RelatedActions";
		public const String RELATEDMINDMAPNODES = "RelatedMindmapNodes";
		public const String RELATEDPLANNINGS = "RelatedPlannings";
		/// <summary>
		/// The temporary and permanent keys differ only by the Temporary prefix in their texts,
		/// which keeps the two entries apart.
		/// </summary>
		public const String TEMPORARYRELATEDBUSINESSOBJECTS = "TemporaryRelatedBusinessObjects";
		public const string RELATEDBUSINESSOBJECTS = "RelatedBusinessObjects";
		
		public const string ADDRESSBOOKS = "Addressbooks";
		public const string CURRENTADDRESSBOOKID = "CURRENTADDRESSBOOKID";
		/// <summary>
		/// The constant name and the stored text share no word, so trace stored data by the value,
		/// not the name.
		/// </summary>
		public const string INLOOXUSERNAME = "GarraToUserName";

		public const string CLIENTS = "Clients";
		public const string CURRENTVIEWS = "CurrentViews";
		public const string REPORTFILTERS = "ReportFilters";

		public const string CLONEDPLANNINGRESOURCES = "ClonedPlanningResources";
		public const string DEPENDENCYERROR = "DependencyError";
		public const string CLONEDPLANNINGLINKS = "ClonedPlanningLinks";
		public const string NOTIFICATIONERROR = "PlanningNotificationError";

		/// <summary>
		/// The name carries SELLECTED, while the stored text is CurrentSelectedProject.
		/// </summary>
		public const string CURRENTSELLECTEDPROJECTID = "CurrentSelectedProject";

		public const string PROJECTSAVEONLY = "ProjectSaveOnly";

		public const String CURRENTADDRESSBOOKS = "CurrentAddressBooks";

		public const String CURRENTBUSINESSOBJECT = "CurrentBusinessObject";

		public const String CURRENTOPTIONID = "CurrentOptionId";

		public const String PAGEBUSINESSOBJECT = "PageBusinessObject";

		public const String SELECTEDPLANNINGDEPENDENCIES = "SelectedPlanningDependencies";

		public const String AVAILABLEPLANNINGDEPENDENCIES = "AvailablePlanningDependencies";

		public const String PASSWORDRESETREQUEST = "PasswordResetRequest";

        public const string SESSIONLOCKING = "HTTPSESSION_LOCKED";

		public const string CLIENTTIMEZONEOFFSET = "CLIENTTIMEZONEOFFSET";
        
        public const string INNERUSERCONTROLURL = "INNERUSERCONTROLURL";
		
	}
}
