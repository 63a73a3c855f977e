/*
 * Wraps the SharePoint SOAP web services in static methods. Each public method creates the
 * matching generated proxy, sets its Url and Credentials to an endpoint built from a shared host
 * string plus a fixed relative service path, makes one call, disposes the proxy and returns the
 * result. The two static host strings, set through WebServiceSharePointHost and
 * WebServiceAdminHost, are the only shared state; they start empty, so until they are set each
 * endpoint is just the relative path. Most methods return the service's XML or string reply
 * unchanged. A few turn typed proxy results into a new XmlDocument rooted at a SharePoint element,
 * using CreateXmlDocument, AddChildElement and the reflection-based StringValueOfObject.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using PrineNex.Common.Web;
using SharePointServices;
using SharePointServices.Administration;
using SharePointServices.Alerts;
using SharePointServices.DocumentWorkspace;
using SharePointServices.Forms;
using SharePointServices.Imaging;
using SharePointServices.ListDataRetrieval;
using SharePointServices.Lists;
using SharePointServices.Meetings;
using SharePointServices.Permissions;
using SharePointServices.SiteData;
using SharePointServices.Sites;
using SharePointServices.UsersAndGroups;
using SharePointServices.Versions;
using SharePointServices.Views;
using SharePointServices.Webs;
using SharePointServices.WebPartPages;
using System.Reflection;

namespace PrineNex.Common.SharePoint
{
    /// <summary>
    /// Wrapper functions that use the SharePoint web services.
    /// </summary>
    class SharePoint
    {
        /// <summary>
        /// Base address for the administration endpoint, read only by the Administration* methods.
        /// It is joined to AdminServiceName with no separator added, so it must carry its own
        /// trailing slash: a value H/ gives H/_vti_adm/admin.asmx, while H gives
        /// H_vti_adm/admin.asmx.
        /// </summary>
        static string AdminHost = "";
        /// <summary>
        /// Base address for every other wrapper except WebsGetWebCollection, which takes its base
        /// from its argument. Like AdminHost it is joined to the service paths by plain
        /// concatenation, so a trailing slash is required. Because it is static, a new value
        /// applies to every later call in the process, on any thread.
        /// </summary>
        static string SharePointHost = "";
        /// <summary>
        /// Paths relative to a host. Each _vti_bin entry is appended to SharePointHost by the
        /// wrappers below.
        /// </summary>
        const string AlertsServiceName = "_vti_bin/Alerts.asmx";
        const string FormsServiceName = "_vti_bin/Forms.asmx";
        const string ImagingServiceName = "_vti_bin/Imaging.asmx";
        const string ListsServiceName = "_vti_bin/Lists.asmx";
        const string MeetingsServiceName = "_vti_bin/Meetings.asmx";
        const string PermissionsServiceName = "_vti_bin/Permissions.asmx";
        const string SiteDataServiceName = "_vti_bin/SiteData.asmx";
        const string SitesServiceName = "_vti_bin/Sites.asmx";
        const string UserGroupServiceName = "_vti_bin/UserGroup.asmx";
        const string VersionsServiceName = "_vti_bin/Versions.asmx";
        const string ViewsServiceName = "_vti_bin/Views.asmx";
        const string WebPartPagesServiceName = "_vti_bin/WebPartPages.asmx";
        const string WebsServiceName = "_vti_bin/Webs.asmx";
        const string DwsServiceName = "_vti_bin/DWS.asmx";
        /// <summary>
        /// Holds the same path as UserGroupServiceName. The UserGroup wrappers build their endpoint
        /// from UserGroupServiceName.
        /// </summary>
        const string UsersAndGroupsServiceName = "_vti_bin/UserGroup.asmx";
        /// <summary>
        /// Both DspSts constants hold the same path that ListDataRetrievalQuery writes out as a
        /// literal string.
        /// </summary>
        const string ListsDataServiceName = "_vti_bin/DspSts.asmx";
        const string DataRetrievalServiceName = "_vti_bin/DspSts.asmx";
        /// <summary>
        /// Sits under _vti_adm rather than _vti_bin and is only ever joined to AdminHost, never to
        /// SharePointHost.
        /// </summary>
        const string AdminServiceName = "_vti_adm/admin.asmx";

        /// <summary>
        /// Element names for documents built from typed proxy results. Each document-building
        /// wrapper adds one or more of these as containers directly under the root.
        /// </summary>
        const string AlertsFailureName = "AlertsFailures";
        const string AlertsNodeName = "Alerts";
        const string SiteTemplateNodeName = "Templates";
        const string FoldersNodeName = "Folders";
        const string PropertiesNodeName = "Properties";
        const string ListsNodeNodeName = "Lists";
        const string WebsNodeName = "Webs";
        /// <summary>
        /// Root element name of every document CreateXmlDocument makes, so callers always find the
        /// converted results one level below a SharePoint element.
        /// </summary>
        const string RootElementName = "SharePoint";
        const string GroupsNodeName = "GroupsPerSite";
        const string UsersOfGroupsNodeName = "UsersOfGroups";
        const string RolesNodeName = "Roles";
        const string RolesUserNodeName = "RolesUsers";
        /// <summary>
        /// Attachments is the container, each Attachment element stands for one file, and the file
        /// name goes in a Name attribute rather than in element text.
        /// </summary>
        const string AttachmentsNodeName = "Attachments";
        const string AttachmentNodeName = "Attachment";
        const string AttachmentNameAttribute = "Name";

        /// <summary>
        /// Private constructor: the class offers only static members, so no instance is ever
        /// created from outside.
        /// </summary>
        SharePoint()
        {
        }

        /// <summary>
        /// Reads and writes the static AdminHost directly. There is no validation or normalisation,
        /// so the value must already end with a slash when it is assigned.
        /// </summary>
        public static string WebServiceAdminHost
        {
            get
            {
                return AdminHost;
            }
            set
            {
                AdminHost = value;
            }
        }
        /// <summary>
        /// Reads and writes the static SharePointHost. Setting it redirects every later wrapper
        /// call except WebsGetWebCollection, including calls already coded elsewhere that assume an
        /// earlier value.
        /// </summary>
        public static string WebServiceSharePointHost
        {
            get
            {
                return SharePointHost;
            }
            set
            {
                SharePointHost = value;
            }
        }

        /// <summary>
        /// Looks up credentials for the full endpoint URL rather than the bare host, so WebUtils
        /// gets exactly the address the proxy will call. Every wrapper calls it once per request;
        /// nothing is cached here.
        /// </summary>
        static ICredentials GetCredentials(string url)
        {
            return WebUtils.GetHttpCredentials(url);
        }

        /// <summary>
        /// Passes every argument through to the admin service's CreateSite and returns its string
        /// reply. The fixed locale identifier 1033 is inserted as the fourth argument, so callers
        /// cannot pick a different one through this method.
        /// </summary>
        public static string AdministrationCreateSite(string AbsoluteUrl,
            string Title, string Description, string WebTemplate, string OwnerLogin,
            string OwnerName, string OwnerEmail, string PortalUrl, string PortalName)
        {
            Admin administrationService = new Admin();
            // Credentials and Url are built from the same string, so the credential lookup and the
            // request always target one address. Exceptions raised by the service call are not
            // caught here and go straight to the caller.
            administrationService.Credentials = GetCredentials(AdminHost + AdminServiceName);
            administrationService.Url = (AdminHost + AdminServiceName);
            string returnValue = administrationService.CreateSite(AbsoluteUrl, Title,
                Description, 1033, WebTemplate, OwnerLogin,
                OwnerName, OwnerEmail, PortalUrl, PortalName);
            administrationService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns nothing. A caller learns of success only because no exception is thrown.
        /// </summary>
        public static void AdministrationDeleteSite(string AbsoluteUrl)
        {
            Admin administrationService = new Admin();
            administrationService.Credentials = GetCredentials(AdminHost + AdminServiceName);
            administrationService.Url = (AdminHost + AdminServiceName);
            administrationService.DeleteSite(AbsoluteUrl);
            administrationService.Dispose();
        }

        /// <summary>
        /// Uses the administration endpoint, so AdminHost must be set even if SharePointHost is
        /// not. The service's XmlNode is returned as received.
        /// </summary>
        public static XmlNode AdministrationGetLanguages()
        {
            Admin administrationService = new Admin();
            administrationService.Credentials = GetCredentials(AdminHost + AdminServiceName);
            administrationService.Url = (AdminHost + AdminServiceName);
            XmlNode returnValue = administrationService.GetLanguages();
            administrationService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Both arguments arrive as strings and are converted just before the call.
        /// </summary>
        public static void AdministrationRefreshConfigCache(string VirtualServerId,
            string AdminGroupChanged)
        {
            Admin administrationService = new Admin();
            administrationService.Credentials = GetCredentials(AdminHost + AdminServiceName);
            administrationService.Url = (AdminHost + AdminServiceName);
            // new Guid throws ArgumentNullException for null and FormatException for text not in a
            // Guid format. Convert.ToBoolean accepts True or False in any letter case, turns null
            // into false and throws FormatException for anything else, such as 1 or yes. Either
            // failure happens before any request is sent.
            administrationService.RefreshConfigCache(new Guid(VirtualServerId),
                Convert.ToBoolean(AdminGroupChanged));
            administrationService.Dispose();
        }
        /// <summary>
        /// Gives each document-building wrapper a fresh document whose only root is the SharePoint
        /// element. Callers attach their containers and converted objects beneath
        /// doc.DocumentElement.
        /// </summary>
        static XmlDocument CreateXmlDocument()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(RootElementName);
            doc.AppendChild(root);
            return doc;
        }
        /// <summary>
        /// Creates the element through the parent's OwnerDocument because a node can only be
        /// appended inside the document that created it. Returns the new child so callers can nest
        /// further elements under it.
        /// </summary>
        static XmlElement AddChildElement(XmlElement ParentElement, string ElementName)
        {
            XmlElement element = ParentElement.OwnerDocument.CreateElement(ElementName);
            ParentElement.AppendChild(element);
            return element;
        }
        /// <summary>
        /// Writes one proxy object into XML by reflection. A child element named by
        /// Object.ToString(), which for a type without its own override is the full type name, gets
        /// one attribute per public field, holding that field's value as text. Only fields are
        /// visited, not properties. Object must not be null. Returns ParentElement rather than the
        /// new element, and every caller ignores the result.
        /// </summary>
        static XmlNode StringValueOfObject(XmlElement ParentElement, object Object)
        {
            XmlElement element = AddChildElement(ParentElement, Object.ToString());
            // GetFields() with no binding flags returns public fields only, static ones included,
            // and reflection does not promise an order, so attribute order can vary.
            foreach (FieldInfo FieldInfo in Object.GetType().GetFields())
            {
                XmlAttribute attribute = ParentElement.OwnerDocument.CreateAttribute(FieldInfo.Name);
                element.Attributes.Append(attribute);
                // Convert.ToString maps a null field to an empty string and an array field to its
                // type name, such as System.String[]. Nested arrays are therefore not expanded
                // here; the callers walk them in their own loops.
                attribute.InnerText = Convert.ToString(FieldInfo.GetValue(Object));
            }
            return ParentElement;
        }
        /// <summary>
        /// Produces a document in which the root holds the AlertInfo element first and then an
        /// Alerts container with one element per Alert.
        /// </summary>
        public static XmlNode AlertsGetAlerts()
        {
            Alerts alertsService = new Alerts();
            alertsService.Credentials = GetCredentials(SharePointHost + AlertsServiceName);
            alertsService.Url = (SharePointHost + AlertsServiceName);
            AlertInfo alertInfo = alertsService.GetAlerts();
            XmlDocument doc = CreateXmlDocument();
            StringValueOfObject(doc.DocumentElement, alertInfo);
            XmlElement alerts = AddChildElement(doc.DocumentElement, AlertsNodeName);
            // A null Alerts array leaves the Alerts container present but empty instead of failing
            // the loop.
            if (alertInfo.Alerts != null)
            {
                foreach (Alert alert in alertInfo.Alerts)
                {
                    StringValueOfObject(alerts, alert);
                }
            }
            // Disposed only after the document is fully built. The document itself does not depend
            // on the proxy, so it stays usable after this.
            alertsService.Dispose();
            return doc;
        }

        /// <summary>
        /// Sends all ids in one request. The result has an AlertsFailures container with one
        /// element per DeleteFailure the service returns, so an empty array gives an empty
        /// container.
        /// </summary>
        public static XmlNode AlertsDeleteAlerts(string[] Ids)
        {
            Alerts alertsService = new Alerts();
            alertsService.Credentials = GetCredentials(SharePointHost + AlertsServiceName);
            alertsService.Url = (SharePointHost + AlertsServiceName);
            DeleteFailure[] deleteFailures = alertsService.DeleteAlerts(Ids);
            XmlDocument doc = CreateXmlDocument();
            XmlElement failures = AddChildElement(doc.DocumentElement, AlertsFailureName);
            foreach (DeleteFailure failure in deleteFailures)
            {
                StringValueOfObject(failures, failure);
            }
            alertsService.Dispose();
            return doc;
        }

        /// <summary>
        /// Returns the XmlNode for FormUrl within ListName exactly as the Forms service gives it;
        /// no document is built here.
        /// </summary>
        public static XmlNode FormsGetForm(string ListName, string FormUrl)
        {
            Forms formsService = new Forms();
            formsService.Credentials = GetCredentials(SharePointHost + FormsServiceName);
            formsService.Url = (SharePointHost + FormsServiceName);
            XmlNode returnValue =  formsService.GetForm(ListName, FormUrl);
            formsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards ListName alone and returns the service's XmlNode unchanged.
        /// </summary>
        public static XmlNode FormsGetFormCollection(string ListName)
        {
            Forms formsService = new Forms();
            formsService.Credentials = GetCredentials(SharePointHost + FormsServiceName);
            formsService.Url = (SharePointHost + FormsServiceName);
            XmlNode returnValue = formsService.GetFormCollection(ListName);
            formsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// No arguments are sent, so what comes back depends only on the endpoint built from
        /// SharePointHost and the credentials found for it.
        /// </summary>
        public static XmlNode WebsGetAllSubWebCollection()
        {
            Webs websService = new Webs();
            websService.Credentials = GetCredentials(SharePointHost + WebsServiceName);
            websService.Url = (SharePointHost + WebsServiceName);
            XmlNode returnValue = websService.GetAllSubWebCollection();
            websService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Same pattern as the other Webs calls: one request to SharePointHost plus
        /// WebsServiceName, with the reply passed back as received.
        /// </summary>
        public static XmlNode WebsGetListTemplates()
        {
            Webs websService = new Webs();
            websService.Credentials = GetCredentials(SharePointHost + WebsServiceName);
            websService.Url = (SharePointHost + WebsServiceName);
            XmlNode returnValue = websService.GetListTemplates();
            websService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// WebUrl goes in the request body, while the endpoint still comes from SharePointHost, so
        /// both values shape the result.
        /// </summary>
        public static XmlNode WebsGetWeb(string WebUrl)
        {
            Webs websService = new Webs();
            websService.Credentials = GetCredentials(SharePointHost + WebsServiceName);
            websService.Url = (SharePointHost + WebsServiceName);
            XmlNode returnValue =  websService.GetWeb(WebUrl);
            websService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The only wrapper whose endpoint base comes from its argument instead of SharePointHost,
        /// so it can list webs under any site without changing shared state. A null CurrentSite
        /// throws NullReferenceException at EndsWith.
        /// </summary>
        public static XmlNode WebsGetWebCollection(string CurrentSite)
        {
            Webs websService = new Webs();
            // Adds the missing separator before the relative path is appended: a site S gives
            // S/_vti_bin/Webs.asmx, and an input already ending in / is left as it is, so no
            // double slash appears.
            if (!CurrentSite.EndsWith("/"))
            {
                CurrentSite += "/";
            }
            websService.Credentials = GetCredentials(CurrentSite + WebsServiceName);
            websService.Url = (CurrentSite + WebsServiceName);
            XmlNode returnValue =  websService.GetWebCollection();
            websService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Sends PageUrl to the Webs service on SharePointHost and returns the service's string
        /// reply without inspecting it.
        /// </summary>
        public static string WebsWebUrlFromPageUrl(string PageUrl)
        {
            Webs websService = new Webs();
            websService.Credentials = GetCredentials(SharePointHost + WebsServiceName);
            websService.Url = (SharePointHost + WebsServiceName);
            string returnValue = websService.WebUrlFromPageUrl(PageUrl);
            websService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards FileName and returns the Versions service's XmlNode reply unchanged.
        /// </summary>
        public static XmlNode VersionsDeleteAllVersions(string FileName)
        {
            // The Versions type is written out in full because
            // SharePointServices.ListDataRetrieval, also imported, declares a Versions type too
            // (used in ListDataRetrievalQuery), so the bare name would be ambiguous.
            SharePointServices.Versions.Versions versionsService = new SharePointServices.Versions.Versions();
            versionsService.Credentials = GetCredentials(SharePointHost + VersionsServiceName);
            versionsService.Url = (SharePointHost + VersionsServiceName);
            XmlNode returnValue =  versionsService.DeleteAllVersions(FileName);
            versionsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// FileName and VersionName are forwarded as given; no check ties the version name to an
        /// existing version before the call.
        /// </summary>
        public static XmlNode VersionsDeleteVersion(string FileName,
            string VersionName)
        {
            SharePointServices.Versions.Versions versionsService = new SharePointServices.Versions.Versions();
            versionsService.Credentials = GetCredentials(SharePointHost + VersionsServiceName);
            versionsService.Url = (SharePointHost + VersionsServiceName);
            XmlNode returnValue =  versionsService.DeleteVersion(FileName, VersionName);
            versionsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns the Versions service's XmlNode for FileName as received.
        /// </summary>
        public static XmlNode VersionsGetVersions(string FileName)
        {
            SharePointServices.Versions.Versions versionsService = new SharePointServices.Versions.Versions();
            versionsService.Credentials = GetCredentials(SharePointHost + VersionsServiceName);
            versionsService.Url = (SharePointHost + VersionsServiceName);
            XmlNode returnValue =  versionsService.GetVersions(FileName);
            versionsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Same shape as VersionsDeleteVersion: both strings go through unchanged and the service's
        /// XmlNode comes back.
        /// </summary>
        public static XmlNode VersionsRestoreVersion(string FileName,
            string VersionName)
        {
            SharePointServices.Versions.Versions versionsService = new SharePointServices.Versions.Versions();
            versionsService.Credentials = GetCredentials(SharePointHost + VersionsServiceName);
            versionsService.Url = (SharePointHost + VersionsServiceName);
            XmlNode returnValue =  versionsService.RestoreVersion(FileName, VersionName);
            versionsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The template array arrives through an out parameter and only that array is used. Each
        /// Template becomes one element under a Templates container in the returned document.
        /// </summary>
        public static XmlNode SitesGetSiteTemplates(uint LCID)
        {
            Template[] templates;
            Sites sitesService = new Sites();
            sitesService.Credentials = GetCredentials(SharePointHost + SitesServiceName);
            sitesService.Url = (SharePointHost + SitesServiceName);
            sitesService.GetSiteTemplates(LCID, out templates);

            XmlDocument doc = CreateXmlDocument();
            XmlElement siteTemplates = AddChildElement(doc.DocumentElement, SiteTemplateNodeName);
            // The loop runs directly over the array that the call filled in.
            foreach (Template template in templates)
            {
                StringValueOfObject(siteTemplates, template);
            }
            sitesService.Dispose();
            return doc;
        }

        /// <summary>
        /// Each Dws wrapper returns the service's raw string reply without parsing it; callers read
        /// any result or error data out of that string themselves.
        /// </summary>
        public static string DwsCanCreateDwsUrl(string Url)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.CanCreateDwsUrl(Url);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// All four strings are forwarded positionally as Name, Users, Title and Documents, so
        /// callers must pass them already formatted as the service expects.
        /// </summary>
        public static string DwsCreateDws(string Name, string Users, string Title,
            string Documents)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.CreateDws(Name, Users, Title, Documents);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// FolderUrl goes through as given, with no path handling on this side.
        /// </summary>
        public static string DwsCreateFolder(string FolderUrl)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.CreateFolder(FolderUrl);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The call carries no arguments, so which workspace it acts on depends only on the
        /// endpoint built from SharePointHost.
        /// </summary>
        public static string DwsDeleteDws()
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.DeleteDws();
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Mirror of DwsCreateFolder: one string in, the service's reply string out.
        /// </summary>
        public static string DwsDeleteFolder(string FolderUrl)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.DeleteFolder(FolderUrl);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Looks up by DocumentId and returns the reply string untouched.
        /// </summary>
        public static string DwsFindDwsDoc(string DocumentId)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.FindDwsDoc(DocumentId);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// DocumentUrl and LastUpdate are both passed as strings; no date parsing or formatting
        /// happens here.
        /// </summary>
        public static string DwsGetDwsData(string DocumentUrl, string LastUpdate)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.GetDwsData(DocumentUrl, LastUpdate);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Minimal is passed straight through as a bool alongside the two identifying strings.
        /// </summary>
        public static string DwsGetDwsMetaData(string DocumentUrl, string DocumentId,
            bool Minimal)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.GetDwsMetaData(DocumentUrl, DocumentId, Minimal);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// UserId is forwarded as a string, and the workspace is again taken from the
        /// SharePointHost endpoint.
        /// </summary>
        public static string DwsRemoveDwsUser(string UserId)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.RemoveDwsUser(UserId);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Only the new Title is sent; the workspace being renamed is identified by the endpoint
        /// alone.
        /// </summary>
        public static string DwsRenameDws(string Title)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue = dwsService.RenameDws(Title);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Updates and MeetingInstance are forwarded as opaque strings and the reply string is
        /// returned.
        /// </summary>
        public static string DwsUpdateDwsData(string Updates, string MeetingInstance)
        {
            Dws dwsService = new Dws();
            dwsService.Credentials = GetCredentials(SharePointHost + DwsServiceName);
            dwsService.Url = (SharePointHost + DwsServiceName);
            string returnValue =  dwsService.UpdateDwsData(Updates, MeetingInstance);
            dwsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// All five values, including the integer PermissionMask, go to AddPermission unchanged.
        /// Returns nothing, so failure shows up only as an exception.
        /// </summary>
        public static void PermissionsAddPermission(string ObjectName, string ObjectType,
            string PermissionIdentitifer, string PermissionType, int PermissionMask)
        {
            Permissions permissionService = new Permissions();
            permissionService.Credentials = GetCredentials(SharePointHost + PermissionsServiceName);
            permissionService.Url = (SharePointHost + PermissionsServiceName);
            permissionService.AddPermission(ObjectName, ObjectType, PermissionIdentitifer,
                PermissionType, PermissionMask);
            permissionService.Dispose();
        }

        /// <summary>
        /// PermissionInfoXml is sent as the caller's XmlNode itself; no copy or validation happens
        /// here.
        /// </summary>
        public static void PermissionsAddPermissionCollection(string ObjectName,
            string ObjectType, XmlNode PermissionInfoXml)
        {
            Permissions permissionService = new Permissions();
            permissionService.Credentials = GetCredentials(SharePointHost + PermissionsServiceName);
            permissionService.Url = (SharePointHost + PermissionsServiceName);
            permissionService.AddPermissionCollection(ObjectName, ObjectType, PermissionInfoXml);
            permissionService.Dispose();
        }

        /// <summary>
        /// Returns the Permissions service's XmlNode for the named object and type exactly as
        /// received.
        /// </summary>
        public static XmlNode PermissionsGetPermissionCollection(string ObjectName,
            string ObjectType)
        {
            Permissions permissionService = new Permissions();
            permissionService.Credentials = GetCredentials(SharePointHost + PermissionsServiceName);
            permissionService.Url = (SharePointHost + PermissionsServiceName);
            XmlNode returnValue = permissionService.GetPermissionCollection(ObjectName, ObjectType);
            permissionService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Parameters correspond to AddPermission without the mask and are forwarded unchanged.
        /// </summary>
        public static void PermissionsRemovePermission(string ObjectName, string ObjectType,
            string PermissionIdentifier, string PermissionType)
        {
            Permissions permissionService = new Permissions();
            permissionService.Credentials = GetCredentials(SharePointHost + PermissionsServiceName);
            permissionService.Url = (SharePointHost + PermissionsServiceName);
            permissionService.RemovePermission(ObjectName, ObjectType,
                PermissionIdentifier, PermissionType);
            permissionService.Dispose();
        }

        /// <summary>
        /// MemberIdsXml is passed through as given, so its content must already match what the
        /// service expects.
        /// </summary>
        public static void PermissionsRemovePermissionCollection(string ObjectName,
            string ObjectType, XmlNode MemberIdsXml)
        {
            Permissions permissionService = new Permissions();
            permissionService.Credentials = GetCredentials(SharePointHost + PermissionsServiceName);
            permissionService.Url = (SharePointHost + PermissionsServiceName);
            permissionService.RemovePermissionCollection(ObjectName, ObjectType, MemberIdsXml);
            permissionService.Dispose();
        }

        /// <summary>
        /// Same argument list as PermissionsAddPermission; only the service operation called
        /// differs.
        /// </summary>
        public static void PermissionsUpdatePermission(string ObjectName, string ObjectType,
            string PermissionIdentifier, string PermissionType, int PermissionMask)
        {
            Permissions permissionService = new Permissions();
            permissionService.Credentials = GetCredentials(SharePointHost + PermissionsServiceName);
            permissionService.Url = (SharePointHost + PermissionsServiceName);
            permissionService.UpdatePermission(ObjectName, ObjectType, PermissionIdentifier,
                PermissionType, PermissionMask);
            permissionService.Dispose();
        }

        /// <summary>
        /// The folder entries come back through an out array of _sFPUrl. Each one becomes an
        /// element under a Folders container, and a null array leaves the container empty.
        /// </summary>
        public static XmlNode SiteDataEnumerateFolder(string FolderUrl)
        {
            _sFPUrl[] folderUrls;
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            siteData.EnumerateFolder(FolderUrl, out folderUrls);
            XmlDocument doc = CreateXmlDocument();
            XmlElement folders = AddChildElement(doc.DocumentElement, FoldersNodeName);
            if (folderUrls != null)
            {
                foreach (_sFPUrl folderUrl in folderUrls)
                {
                    StringValueOfObject(folders, folderUrl);
                }
            }
            siteData.Dispose();
            return doc;
        }

        /// <summary>
        /// Builds a document with an Attachments container holding one Attachment element per
        /// returned name, each with the name in its Name attribute; a null array gives an empty
        /// container. For example, names a.txt and b.png give two Attachment elements in that
        /// order.
        /// </summary>
        public static XmlNode SiteDataGetAttachments(string ListName, string ItemId)
        {
            string[] attachments;
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            siteData.GetAttachments(ListName, ItemId, out attachments);
            XmlDocument doc = CreateXmlDocument();
            XmlElement attachmentNodes = AddChildElement(doc.DocumentElement, AttachmentsNodeName);
            if (attachments != null)
            {
                foreach (string attachment in attachments)
                {
                    // Plain strings have no fields to reflect over, so this loop builds elements
                    // by hand instead of calling StringValueOfObject.
                    XmlElement element = attachmentNodes.OwnerDocument.CreateElement(AttachmentNodeName);
                    attachmentNodes.AppendChild(element);
                    // Despite its name, parent is the Name attribute of the new element. Setting
                    // InnerText stores the name as literal text, and characters such as & or < are
                    // escaped when the document is written.
                    XmlAttribute parent = attachmentNodes.OwnerDocument.CreateAttribute(AttachmentNameAttribute);
                    element.Attributes.Append(parent);
                    parent.InnerText = attachment;
                }
            }
            siteData.Dispose();
            return doc;
        }

        /// <summary>
        /// The root gets the list metadata element first and then a Properties container with one
        /// element per _sProperty, so both out values end up in one document.
        /// </summary>
        public static XmlNode SiteDataGetList(string ListName)
        {
            _sListMetadata metaData;
            _sProperty[] properties;
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            siteData.GetList(ListName, out metaData, out properties);
            XmlDocument doc = CreateXmlDocument();
            StringValueOfObject(doc.DocumentElement, metaData);
            XmlElement props = AddChildElement(doc.DocumentElement, PropertiesNodeName);
            // Walks the properties array straight from the call.
            foreach (_sProperty property in properties)
            {
                StringValueOfObject(props, property);
            }
            siteData.Dispose();
            return doc;
        }

        /// <summary>
        /// Each _sList from the out array becomes one element under a Lists container; a null array
        /// leaves the container empty.
        /// </summary>
        public static XmlNode SiteDataGetListCollection()
        {
            _sList[] lists;
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            siteData.GetListCollection(out lists);
            XmlDocument doc = CreateXmlDocument();
            XmlElement listNodes = AddChildElement(doc.DocumentElement, ListsNodeNodeName);
            if (lists != null)
            {
                foreach (_sList sList in lists)
                    StringValueOfObject(listNodes, sList);
            }
            siteData.Dispose();
            return doc;
        }

        /// <summary>
        /// RowLimit is a uint here, and the reply is a string rather than an XmlNode, so callers
        /// parse it themselves if needed.
        /// </summary>
        public static string SiteDataGetListItems(string ListGUID,
            string QueryWhereClauseXml, string ViewFieldsXml, uint RowLimit)
        {
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            string returnValue = siteData.GetListItems(ListGUID,
                QueryWhereClauseXml, ViewFieldsXml, RowLimit);
            siteData.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Combines the five out values of GetSite into one document: the site metadata element,
        /// then Webs, GroupsPerSite and UsersOfGroups containers in that order. vUserInfo is
        /// received but not written into the document.
        /// </summary>
        public static XmlNode SiteDataGetSite()
        {
            _sSiteMetadata metaData;
            _sWebWithTime[] webWithTime;
            string[] pUserInfo;
            string vGroups, vUserInfo;
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            siteData.GetSite(out metaData, out webWithTime, out vUserInfo, out vGroups, out pUserInfo);
            XmlDocument doc = CreateXmlDocument();
            StringValueOfObject(doc.DocumentElement, metaData);
            XmlElement webs = AddChildElement(doc.DocumentElement, WebsNodeName);
            XmlElement groupsPerSite = AddChildElement(doc.DocumentElement, GroupsNodeName);
            XmlElement usersOfgroupsNode = AddChildElement(doc.DocumentElement, UsersOfGroupsNodeName);

            // A null web array leaves the Webs container empty.
            if (webWithTime != null)
            {
                foreach (_sWebWithTime webTime in webWithTime)
                {
                    StringValueOfObject(webs, webTime);
                }
            }

            // InnerXml parses vGroups as an XML fragment and replaces whatever GroupsPerSite held;
            // malformed markup throws XmlException, and the document is then not returned.
            groupsPerSite.InnerXml = vGroups;

            // Each pass writes the existing children back out as markup, adds the next fragment
            // and parses the whole string again. Every entry must therefore be well-formed on its
            // own, and entries keep their order: entries A then B leave A's nodes before B's.
            foreach (string singleMember in pUserInfo)
            {
                usersOfgroupsNode.InnerXml = usersOfgroupsNode.InnerXml + singleMember;
            }

            siteData.Dispose();
            return doc;
        }

        /// <summary>
        /// Returns a two-element array with the site URL at index 0 and the web URL at index 1, the
        /// same order as the out parameters.
        /// </summary>
        public static string[] SiteDataGetSiteAndWeb(string Url)
        {
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            string webUrl, siteUrl;
            siteData.GetSiteAndWeb(Url, out siteUrl, out webUrl);
            // Disposed before the array is built because both values are already plain strings
            // held locally.
            siteData.Dispose();
            return new string[] { siteUrl, webUrl };
        }

        /// <summary>
        /// Takes the seven out values of GetWeb and lays them out under the root: the web metadata
        /// element, then Webs, Lists, Folders, GroupsPerSite, Roles and RolesUsers containers, in
        /// that order.
        /// </summary>
        public static XmlNode SiteDataGetWeb()
        {
            _sWebMetadata metaData;
            _sWebWithTime[] webs;
            _sListWithTime[] lists;
            _sFPUrl[] fPUrls;
            string[] pUserInfo, pGroups;
            string vUserInfo;
            SiteData siteData = new SiteData();
            siteData.Credentials = GetCredentials(SharePointHost + SiteDataServiceName);
            siteData.Url = (SharePointHost + SiteDataServiceName);
            siteData.GetWeb(out metaData, out webs, out lists, out fPUrls, out vUserInfo, out pUserInfo, out pGroups);
            XmlDocument doc = CreateXmlDocument();
            StringValueOfObject(doc.DocumentElement, metaData);
            XmlElement webNodes = AddChildElement(doc.DocumentElement, WebsNodeName);
            XmlElement listNodes = AddChildElement(doc.DocumentElement, ListsNodeNodeName);
            XmlElement folders = AddChildElement(doc.DocumentElement, FoldersNodeName);
            XmlElement groupsPerSite = AddChildElement(doc.DocumentElement, GroupsNodeName);
            XmlElement roleNodes = AddChildElement(doc.DocumentElement, RolesNodeName);
            XmlElement rolesOfUsers = AddChildElement(doc.DocumentElement, RolesUserNodeName);
            // Each typed array below is null-checked, and a null one leaves its container empty
            // while the rest of the document is still filled.
            if (webs != null)
            {
                foreach (_sWebWithTime sWebTime in webs)
                {
                    StringValueOfObject(webNodes, sWebTime);
                }
            }
            if (lists != null)
            {
                foreach (_sListWithTime sList in lists)
                {
                    StringValueOfObject(listNodes, sList);
                }
            }
            if (fPUrls != null)
            {
                foreach (_sFPUrl sfpUrl in fPUrls)
                {
                    StringValueOfObject(folders, sfpUrl);
                }
            }
            // RolesUsers first receives vUserInfo as parsed markup, and the pUserInfo fragments
            // are then appended after it, so this element mixes both sources with vUserInfo first.
            rolesOfUsers.InnerXml = vUserInfo;
            foreach (string singleMember in pUserInfo)
            {
                rolesOfUsers.InnerXml = rolesOfUsers.InnerXml + singleMember;
            }
            // Group fragments accumulate in GroupsPerSite the same way: reparse on every pass,
            // original order kept.
            if (pGroups != null)
            {
                foreach (string singleMember in pGroups)
                {
                    groupsPerSite.InnerXml = groupsPerSite.InnerXml + singleMember;
                }
            }
            siteData.Dispose();
            return doc;
        }

        /// <summary>
        /// Url is forwarded and the Imaging service's XmlNode returned unchanged.
        /// </summary>
        public static XmlNode ImagingCheckSubwebAndList(string Url)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.CheckSubwebAndList(Url);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// ListName and ParentFolder go through as strings; the new folder's details come back in
        /// the reply node.
        /// </summary>
        public static XmlNode ImagingCreateNewFolder(string ListName,
            string ParentFolder)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.CreateNewFolder(ListName, ParentFolder);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The whole ItemFileNames array is sent in one request rather than one call per file.
        /// </summary>
        public static XmlNode ImagingDelete(string ListName, string Folder,
            string[] ItemFileNames)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.Delete(ListName, Folder, ItemFileNames);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// DownloadType is a uint passed through without range checks, and
        /// FetchOriginalIfTypeNotAvailable is forwarded as given.
        /// </summary>
        public static XmlNode ImagingDownload(string ListName, string Folder, string[] ItemFileNames,
            uint DownloadType, bool FetchOriginalIfTypeNotAvailable)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.Download(ListName, Folder, ItemFileNames, DownloadType,
                FetchOriginalIfTypeNotAvailable);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Ids is a uint array sent as is; an empty array is still sent as one request.
        /// </summary>
        public static XmlNode ImagingGetItemsByIds(string ListName, uint[] Ids)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.GetItemsByIds(ListName, Ids);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Same arguments as ImagingDelete, but the call fetches item data instead of removing
        /// items.
        /// </summary>
        public static XmlNode ImagingGetItemsXMLData(string ListName,
            string Folder, string[] ItemFileNames)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.GetItemsXMLData(ListName, Folder, ItemFileNames);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Lists items of ListName within Folder through the Imaging endpoint and returns the
        /// XmlNode as received.
        /// </summary>
        public static XmlNode ImagingGetListItems(string ListName, string Folder)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.GetListItems(ListName, Folder);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Takes no arguments; the site searched is fixed by the SharePointHost endpoint.
        /// </summary>
        public static XmlNode ImagingListPictureLibrary()
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.ListPictureLibrary();
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Request is an XmlElement supplied by the caller and passed through as it is.
        /// </summary>
        public static XmlNode ImagingRename(string ListName, string Folder,
            XmlElement Request)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            XmlNode returnValue =  imagingService.Rename(ListName, Folder, Request);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Reads SourceFileName from local disk and uploads its bytes under DestinationFileName, so
        /// the local and server names are independent.
        /// </summary>
        public static XmlNode ImagingUpload(string ListName, string Folder,
            string SourceFileName, string DestinationFileName, bool OverwriteIfExists)
        {
            Imaging imagingService = new Imaging();
            imagingService.Credentials = GetCredentials(SharePointHost + ImagingServiceName);
            imagingService.Url = (SharePointHost + ImagingServiceName);
            // The whole file is loaded into memory as one array sized to the stream length, so
            // file size is limited by available memory and by the maximum array size.
            FileStream fileStream = new FileStream(SourceFileName, FileMode.Open, FileAccess.Read);
            byte[] fileContents = new byte[fileStream.Length];
            fileStream.Read(fileContents, 0, fileContents.Length);
            // The file is closed before the network call, so the local file is not held open while
            // the upload runs.
            fileStream.Close();
            XmlNode returnValue = imagingService.Upload(ListName, Folder, fileContents,
                DestinationFileName, OverwriteIfExists);
            imagingService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Builds a DSP query: DataItemToQuery becomes the select value and WhereClause the Where
        /// node, and both go in one QueryRequest. Returns the service's XmlNode unchanged.
        /// </summary>
        public static XmlNode ListDataRetrievalQuery(string ServiceVersion,
            string DataItemToQuery, XmlNode WhereClause)
        {
            StsAdapter listDateRetrievalService = new StsAdapter();
            // The DspSts path is written as a literal here; it equals ListsDataServiceName and
            // DataRetrievalServiceName, so a change to those constants does not reach this method.
            listDateRetrievalService.Credentials = GetCredentials(SharePointHost + "_vti_bin/DspSts.asmx");
            listDateRetrievalService.Url = (SharePointHost + "_vti_bin/DspSts.asmx");
            SharePointServices.ListDataRetrieval.Versions versions = new SharePointServices.ListDataRetrieval.Versions();
            // Only the single caller-given version string is offered.
            versions.version = new string[] { ServiceVersion };
            listDateRetrievalService.versions = versions;
            RequestHeader requestHeader = new RequestHeader();
            // The request header marks this as a content document using the query method; it is
            // set on the proxy before Query so it goes out with that call.
            requestHeader.document = DocumentType.content;
            requestHeader.method = MethodType.query;
            listDateRetrievalService.request = requestHeader;
            QueryRequest queryRequest = new QueryRequest();
            DSQuery dsQuery = new DSQuery();
            dsQuery.select = DataItemToQuery;
            queryRequest.dsQuery = dsQuery;
            DspQuery dspQuery = new DspQuery();
            dspQuery.Where = WhereClause;
            // Query is set through queryRequest.dsQuery, which is the same object as dsQuery
            // assigned just above.
            queryRequest.dsQuery.Query = dspQuery;
            XmlNode returnValue =  listDateRetrievalService.Query(queryRequest);
            listDateRetrievalService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// All seven arguments are forwarded positionally to AddView, including RowLimit as an
        /// XmlNode and Type as a string, and the reply node is returned.
        /// </summary>
        public static XmlNode ViewsAddView(string ListName, string ViewName,
            XmlNode ViewFields, XmlNode Query, XmlNode RowLimit,
            string Type, bool MakeViewDefault)
        {
            Views viewsService = new Views();
            viewsService.Credentials = GetCredentials(SharePointHost + ViewsServiceName);
            viewsService.Url = (SharePointHost + ViewsServiceName);
            XmlNode returnValue =  viewsService.AddView(ListName, ViewName, ViewFields, Query, RowLimit,
                Type, MakeViewDefault);
            viewsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns nothing; ViewGUID is sent as a string with no format check on this side.
        /// </summary>
        public static void ViewsDeleteView(string ListName, string ViewGUID)
        {
            Views viewsService = new Views();
            viewsService.Credentials = GetCredentials(SharePointHost + ViewsServiceName);
            viewsService.Url = (SharePointHost + ViewsServiceName);
            viewsService.DeleteView(ListName, ViewGUID);
            viewsService.Dispose();
        }

        /// <summary>
        /// Returns the definition node for one view of ListName as received.
        /// </summary>
        public static XmlNode ViewsGetView(string ListName, string ViewGUID)
        {
            Views viewsService = new Views();
            viewsService.Credentials = GetCredentials(SharePointHost + ViewsServiceName);
            viewsService.Url = (SharePointHost + ViewsServiceName);
            XmlNode returnValue =  viewsService.GetView(ListName, ViewGUID);
            viewsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards ListName alone and returns the service's node.
        /// </summary>
        public static XmlNode ViewsGetViewCollection(string ListName)
        {
            Views viewsService = new Views();
            viewsService.Credentials = GetCredentials(SharePointHost + ViewsServiceName);
            viewsService.Url = (SharePointHost + ViewsServiceName);
            XmlNode returnValue =  viewsService.GetViewCollection(ListName);
            viewsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Same arguments as ViewsGetView, calling the service's GetViewHtml instead.
        /// </summary>
        public static XmlNode ViewsGetViewHtml(string ListName, string ViewGUID)
        {
            Views viewsService = new Views();
            viewsService.Credentials = GetCredentials(SharePointHost + ViewsServiceName);
            viewsService.Url = (SharePointHost + ViewsServiceName);
            XmlNode returnValue =  viewsService.GetViewHtml(ListName, ViewGUID);
            viewsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Eight arguments pass straight through in this order; any XmlNode left null is forwarded
        /// as null.
        /// </summary>
        public static XmlNode ViewsUpdateView(string ListName, string ViewGUID,
            XmlNode ViewProperties, XmlNode Query, XmlNode ViewFields,
            XmlNode Aggregations, XmlNode Formats, XmlNode RowLimit)
        {
            Views viewsService = new Views();
            viewsService.Credentials = GetCredentials(SharePointHost + ViewsServiceName);
            viewsService.Url = (SharePointHost + ViewsServiceName);
            XmlNode returnValue =  viewsService.UpdateView(ListName, ViewGUID, ViewProperties, Query,
                ViewFields, Aggregations, Formats, RowLimit);
            viewsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// All fourteen arguments are forwarded positionally in the same order, so a swapped pair
        /// of XmlNode parameters would still compile and would be sent to the wrong fields.
        /// </summary>
        public static XmlNode ViewsUpdateViewHtml(string ListName, string ViewGUID,
            XmlNode ViewProperties, XmlNode Toolbar, XmlNode ViewHeader, XmlNode ViewBody,
            XmlNode ViewFooter, XmlNode ViewEmpty, XmlNode RowLimitExceed, XmlNode Query,
            XmlNode ViewFields, XmlNode Aggregations, XmlNode Formats, XmlNode RowLimit)
        {
            Views viewsService = new Views();
            viewsService.Credentials = GetCredentials(SharePointHost + ViewsServiceName);
            viewsService.Url = (SharePointHost + ViewsServiceName);
            XmlNode returnValue =  viewsService.UpdateViewHtml(ListName, ViewGUID, ViewProperties,
                Toolbar, ViewHeader, ViewBody, ViewFooter, ViewEmpty, RowLimitExceed, Query, ViewFields,
                Aggregations, Formats, RowLimit);
            viewsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Storage arrives as a uint and is cast to the proxy's Storage enum. The C# cast performs
        /// no range check, so a number outside the defined members is sent as an undefined enum
        /// value.
        /// </summary>
        public static Guid WebPartPagesAddWebPart(string PageUrl, string WebPartXml, uint Storage)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            Guid returnValue =  webPartPagesService.AddWebPart(PageUrl, WebPartXml, (Storage)Storage);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Same uint-to-Storage cast as WebPartPagesAddWebPart; StorageKey picks the part to
        /// delete.
        /// </summary>
        public static void WebPartPagesDeleteWebPart(string PageUrl, Guid StorageKey, uint Storage)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            webPartPagesService.DeleteWebPart(PageUrl, StorageKey, (Storage)Storage);
            webPartPagesService.Dispose();
        }

        /// <summary>
        /// Returns the service's string for the part identified by StorageKey, using the same
        /// unchecked Storage cast.
        /// </summary>
        public static string WebPartPagesGetWebPart(string PageUrl, Guid StorageKey, uint Storage)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            string returnValue =  webPartPagesService.GetWebPart(PageUrl, StorageKey, (Storage)Storage);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// All six strings, including LCID as text, go through positionally and the reply string is
        /// returned.
        /// </summary>
        public static string WebPartPagesGetWebPartCrossPageCompatibility(
            string SourcePageUrl, string SourcePageContents, string TargetPageUrl,
            string TargetPageContents, string ProviderPartID, string LCID)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            string returnValue =  webPartPagesService.GetWebPartCrossPageCompatibility(SourcePageUrl,
                SourcePageContents, TargetPageUrl, TargetPageContents, ProviderPartID, LCID);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The public name differs from the service operation it calls,
        /// GetWebPartPageConnectionInfo; the four arguments are forwarded unchanged.
        /// </summary>
        public static string WebPartPagesGetWebPartConnectionInfo(
            string SourcePageUrl, string SourcePageContents, string ProviderPartID, string LCID)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            string returnValue =  webPartPagesService.GetWebPartPageConnectionInfo(SourcePageUrl,
                SourcePageContents, ProviderPartID, LCID);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns the page document string for PageUrl as the service sends it.
        /// </summary>
        public static string WebPartPagesGetWebPartPageDocument(string PageUrl)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            string returnValue =  webPartPagesService.GetWebPartPageDocument(PageUrl);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns an XmlNode, unlike most other WebPartPages wrappers that return strings; Storage
        /// is cast the same unchecked way.
        /// </summary>
        public static XmlNode WebPartPagesGetWebPartProperties(string PageUrl, uint Storage)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            XmlNode returnValue =  webPartPagesService.GetWebPartProperties(PageUrl, (Storage)Storage);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// QueryXml is sent as a string and the reply string is returned without parsing.
        /// </summary>
        public static string WebPartPagesGetXmlDataFromDataSource(string QueryXml)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            string returnValue =  webPartPagesService.GetXmlDataFromDataSource(QueryXml);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// WebPartXml goes through as a string and the service's rendered string comes back.
        /// </summary>
        public static string WebPartPagesRenderWebPartForEdit(string WebPartXml)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            string returnValue =  webPartPagesService.RenderWebPartForEdit(WebPartXml);
            webPartPagesService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns nothing; the StorageKey, WebPartXml and cast Storage value are forwarded as
        /// given.
        /// </summary>
        public static void WebPartPagesSaveWebPart(string PageUrl, Guid StorageKey,
            string WebPartXml, uint Storage)
        {
            WebPartPagesWebService webPartPagesService = new WebPartPagesWebService();
            webPartPagesService.Credentials = GetCredentials(SharePointHost + WebPartPagesServiceName);
            webPartPagesService.Url = (SharePointHost + WebPartPagesServiceName);
            webPartPagesService.SaveWebPart(PageUrl, StorageKey, WebPartXml, (Storage)Storage);
            webPartPagesService.Dispose();
        }

        /// <summary>
        /// Nine arguments are forwarded positionally, with the DateTime values passed as the
        /// caller's DateTime instances; no time zone adjustment happens here.
        /// </summary>
        public static XmlNode MeetingsAddMeeting(string OrganizerEmail, string MeetingID,
            uint Sequence, DateTime DateStamp, string Title, string Location,
            DateTime StartDate, DateTime EndDate, bool NonGeorgian)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            XmlNode returnValue =  meetingsService.AddMeeting(OrganizerEmail, MeetingID, Sequence,
                DateStamp, Title, Location, StartDate, EndDate, NonGeorgian);
            meetingsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// ICalFileName is a local path. Its contents, not the path, are sent to the service.
        /// </summary>
        public static XmlNode MeetingsAddMeetingFromICal(string OrganizerEmail,
            string ICalFileName)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            // The true argument makes StreamReader detect the encoding from a byte order mark. The
            // whole file is read into one string and the reader is closed before the request is
            // made.
            StreamReader sr = new StreamReader(ICalFileName, true);
            string iCal = sr.ReadToEnd();
            sr.Close();
            XmlNode returnValue =  meetingsService.AddMeetingFromICal(OrganizerEmail, iCal);
            meetingsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Creates the workspace with a freshly constructed TimeZoneInf left at its default values,
        /// so callers cannot pass time zone data through this method.
        /// </summary>
        public static XmlNode MeetingsCreateWorkspace(string Title, string TemplateName,
            uint LCID)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            XmlNode returnValue =  meetingsService.CreateWorkspace(Title, TemplateName, LCID, new TimeZoneInf());
            meetingsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Sends no arguments, so the workspace it deletes is the one addressed by the
        /// SharePointHost endpoint.
        /// </summary>
        public static void MeetingsDeleteWorkspace()
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            meetingsService.DeleteWorkspace();
            meetingsService.Dispose();
        }

        /// <summary>
        /// The bool is forwarded and the reply node returned as received.
        /// </summary>
        public static XmlNode MeetingsGetMeetingWorkspaces(bool RecurringMeetingWorkspace)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            XmlNode returnValue =  meetingsService.GetMeetingWorkspaces(RecurringMeetingWorkspace);
            meetingsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// RequestFlag and LCID are both uint values passed without checks.
        /// </summary>
        public static XmlNode MeetingsGetMeetingsInformation(uint RequestFlag,
            uint LCID)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            XmlNode returnValue =  meetingsService.GetMeetingsInformation(RequestFlag, LCID);
            meetingsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Five values forwarded positionally; CancelMeeting is passed through as a bool.
        /// </summary>
        public static void MeetingsRemoveMeeting(uint RecurrenceID, string MeetingGUID,
            uint Sequence, DateTime DateStamp, bool CancelMeeting)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            meetingsService.RemoveMeeting(RecurrenceID, MeetingGUID, Sequence,
                DateStamp, CancelMeeting);
            meetingsService.Dispose();
        }

        /// <summary>
        /// Only MeetingID is sent; returns nothing.
        /// </summary>
        public static void MeetingsRestoreMeeting(string MeetingID)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            meetingsService.RestoreMeeting(MeetingID);
            meetingsService.Dispose();
        }

        /// <summary>
        /// AttendeeResponse arrives as a uint and is cast to the proxy's AttendeeResponse enum
        /// without a range check, so an undefined number is sent as it is.
        /// </summary>
        public static void MeetingsSetAttendeeResponse(string AttendeeEmail, uint RecurrenceId,
            string MeetingID, uint Sequence, DateTime OrganizerCriticalChange, DateTime AttendeeCriticalChange,
            uint AttendeeResponse)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            meetingsService.SetAttendeeResponse(AttendeeEmail, RecurrenceId, MeetingID, Sequence,
                OrganizerCriticalChange, AttendeeCriticalChange, (AttendeeResponse)AttendeeResponse);
            meetingsService.Dispose();
        }

        /// <summary>
        /// Only the title is sent; the target workspace comes from the endpoint.
        /// </summary>
        public static void MeetingsSetWorkspaceTitle(string Title)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            meetingsService.SetWorkspaceTitle(Title);
            meetingsService.Dispose();
        }

        /// <summary>
        /// Same fields as MeetingsAddMeeting without the organizer email; all eight are forwarded
        /// positionally.
        /// </summary>
        public static void MeetingsUpdateMeeting(string MeetingID, uint Sequence, DateTime DateStamp,
            string Title, string Location, DateTime StartDate, DateTime EndDate, bool NonGeorgian)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            meetingsService.UpdateMeeting(MeetingID, Sequence, DateStamp, Title, Location,
                StartDate, EndDate, NonGeorgian);
            meetingsService.Dispose();
        }

        /// <summary>
        /// Reads the iCal file the same way as MeetingsAddMeetingFromICal, with byte-order-mark
        /// detection, then sends its text with IgnoreAttendees.
        /// </summary>
        public static XmlNode MeetingsUpdateMeetingFromICal(string ICalFileName,
            bool IgnoreAttendees)
        {
            Meetings meetingsService = new Meetings();
            meetingsService.Credentials = GetCredentials(SharePointHost + MeetingsServiceName);
            meetingsService.Url = (SharePointHost + MeetingsServiceName);
            StreamReader sr = new StreamReader(ICalFileName, true);
            string iCal = sr.ReadToEnd();
            sr.Close();
            XmlNode returnValue =  meetingsService.UpdateMeetingFromICal(iCal, IgnoreAttendees);
            meetingsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Reads the local file fully into memory before sending it; the item is picked by ListName
        /// and ListItemID.
        /// </summary>
        public static string ListsAddAttachment(string ListName, string ListItemID,
            string FileName)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            // The file is opened read-only and closed before the web request, so it is not locked
            // during the call.
            FileStream fileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read);
            byte[] attachment = new byte[fileStream.Length];
            fileStream.Read(attachment, 0, attachment.Length);
            fileStream.Close();

            // FileName is the local path that was read. Only its file name part is sent to the
            // server as the attachment name.
            string returnValue = listsService.AddAttachment(ListName, ListItemID, Path.GetFileName(FileName), attachment);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The parameter is named Desctiption; it is forwarded as the list description together
        /// with the integer TemplateID.
        /// </summary>
        public static XmlNode ListsAddList(string ListName, string Desctiption,
            int TemplateID)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.AddList(ListName, Desctiption, TemplateID);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// AttachmentUrl names the attachment to remove; returns nothing.
        /// </summary>
        public static void ListsDeleteAttachment(string ListName, string ListItemID,
            string AttachmentUrl)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            listsService.DeleteAttachment(ListName, ListItemID, AttachmentUrl);
            listsService.Dispose();
        }

        /// <summary>
        /// Only ListName is sent; returns nothing, so success means no exception.
        /// </summary>
        public static void ListsDeleteList(string ListName)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            listsService.DeleteList(ListName);
            listsService.Dispose();
        }

        /// <summary>
        /// Returns the Lists service's attachment node as received; compare SiteDataGetAttachments,
        /// which builds its own document.
        /// </summary>
        public static XmlNode ListsGetAttachmentCollection(string ListName,
            string ListItemID)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.GetAttachmentCollection(ListName, ListItemID);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards ListName and returns the Lists service's XmlNode unchanged.
        /// </summary>
        public static XmlNode ListsGetList(string ListName)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.GetList(ListName);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// ViewName is sent alongside ListName in one request.
        /// </summary>
        public static XmlNode ListsGetListAndView(string ListName, string ViewName)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.GetListAndView(ListName, ViewName);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// No arguments are sent; the lists returned are those of the web addressed by
        /// SharePointHost.
        /// </summary>
        public static XmlNode ListsGetListCollection()
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.GetListCollection();
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Since is a string and is passed as is, with no date parsing here; ViewFields and
        /// Contains pass through as XmlNodes.
        /// </summary>
        public static XmlNode ListsGetListItemChanges(string ListName,
            XmlNode ViewFields, string Since, XmlNode Contains)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.GetListItemChanges(ListName, ViewFields, Since, Contains);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// RowLimit is a string here, unlike the uint in SiteDataGetListItems; all six arguments go
        /// through positionally.
        /// </summary>
        public static XmlNode ListsGetListItems(string ListName, string ViewGUID,
            XmlNode Query, XmlNode ViewFields, string RowLimit, XmlNode QueryOptions)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.GetListItems(ListName, ViewGUID, Query,
                ViewFields, RowLimit, QueryOptions);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The three field XmlNodes and ListVersion are forwarded untouched to UpdateList.
        /// </summary>
        public static XmlNode ListsUpdateList(string ListName, XmlNode ListProperties,
            XmlNode NewFields, XmlNode UpdateFields, XmlNode DeleteFields, string ListVersion)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.UpdateList(ListName, ListProperties,
                NewFields, UpdateFields, DeleteFields, ListVersion);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Updates is the caller's XmlNode, sent as given; the reply node is returned without
        /// inspection.
        /// </summary>
        public static XmlNode ListsUpdateListItems(string ListName,
            XmlNode Updates)
        {
            Lists listsService = new Lists();
            listsService.Credentials = GetCredentials(SharePointHost + ListsServiceName);
            listsService.Url = (SharePointHost + ListsServiceName);
            XmlNode returnValue =  listsService.UpdateListItems(ListName, Updates);
            listsService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// All five strings go to AddGroup positionally; returns nothing.
        /// </summary>
        public static void UserGroupAddGroup(string GroupName, string OwnerIdentifier,
            string OwnerType, string DefaultUserLoginName, string Description)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.AddGroup(GroupName, OwnerIdentifier, OwnerType,
                DefaultUserLoginName, Description);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Forwards RoleName and GroupName in that order to AddGroupToRole.
        /// </summary>
        public static void UserGroupAddGroupToRole(string RoleName, string GroupName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.AddGroupToRole(RoleName, GroupName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// PermissionMask is an int forwarded as is.
        /// </summary>
        public static void UserGroupAddRole(string RoleName, string Description,
            int PermissionMask)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.AddRole(RoleName, Description, PermissionMask);
            userGroupService.Dispose();
        }

        /// <summary>
        /// UserInfo is an XmlNode sent unchanged, so all users in it go in one request.
        /// </summary>
        public static void UserGroupAddUserCollectionToGroup(string GroupName,
            XmlNode UserInfo)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.AddUserCollectionToGroup(GroupName, UserInfo);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Same as UserGroupAddUserCollectionToGroup but targets a role.
        /// </summary>
        public static void UserGroupAddUserCollectionToRole(string RoleName,
            XmlNode UserInfo)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.AddUserCollectionToRole(RoleName, UserInfo);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Five user strings forwarded positionally to AddUserToGroup; returns nothing.
        /// </summary>
        public static void UserGroupAddUserToGroup(string GroupName, string UserName,
            string UserLoginName, string UserEmail,
            string UserNotes)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.AddUserToGroup(GroupName, UserName,
                UserLoginName, UserEmail, UserNotes);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Mirrors UserGroupAddUserToGroup with RoleName in place of GroupName.
        /// </summary>
        public static void UserGroupAddUserToRole(string RoleName, string UserName,
            string UserLoginName, string UserEmail, string UserNotes)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.AddUserToRole(RoleName, UserName, UserLoginName,
                UserEmail, UserNotes);
            userGroupService.Dispose();
        }

        /// <summary>
        /// No arguments; results depend on the SharePointHost endpoint.
        /// </summary>
        public static XmlNode UserGroupGetAllUserCollectionFromWeb()
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue = userGroupService.GetAllUserCollectionFromWeb();
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// GroupNames is an XmlNode the caller prepares; the reply node is returned unchanged.
        /// </summary>
        public static XmlNode UserGroupGetGroupCollection(XmlNode GroupNames)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetGroupCollection(GroupNames);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards RoleName and returns the service's node.
        /// </summary>
        public static XmlNode UserGroupGetGroupCollectionFromRole(string RoleName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetGroupCollectionFromRole(RoleName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Takes no arguments and returns the service's node as received.
        /// </summary>
        public static XmlNode UserGroupGetGroupCollectionFromSite()
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetGroupCollectionFromSite();
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards UserLoginName and returns the reply node.
        /// </summary>
        public static XmlNode UserGroupGetGroupCollectionFromUser(string UserLoginName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetGroupCollectionFromUser(UserLoginName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Same no-argument pattern as UserGroupGetGroupCollectionFromSite, calling
        /// GetGroupCollectionFromWeb.
        /// </summary>
        public static XmlNode UserGroupGetGroupCollectionFromWeb()
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetGroupCollectionFromWeb();
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns the node for one named group.
        /// </summary>
        public static XmlNode UserGroupGetGroupInfo(string GroupName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetGroupInfo(GroupName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// RoleNames is an XmlNode passed through unchanged.
        /// </summary>
        public static XmlNode UserGroupGetRoleCollection(XmlNode RoleNames)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetRoleCollection(RoleNames);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards GroupName and returns the reply node.
        /// </summary>
        public static XmlNode UserGroupGetRoleCollectionFromGroup(string GroupName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetRoleCollectionFromGroup(GroupName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards UserLoginName and returns the reply node.
        /// </summary>
        public static XmlNode UserGroupGetRoleCollectionFromUser(string UserLoginName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetRoleCollectionFromUser(UserLoginName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// No arguments; the endpoint decides the scope.
        /// </summary>
        public static XmlNode UserGroupGetRoleCollectionFromWeb()
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetRoleCollectionFromWeb();
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns the node for one named role.
        /// </summary>
        public static XmlNode UserGroupGetRoleInfo(string RoleName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetRoleInfo(RoleName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// The parameter is named UserLonginNames; it is an XmlNode sent as given.
        /// </summary>
        public static XmlNode UserGroupGetUserCollection(XmlNode UserLonginNames)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetUserCollection(UserLonginNames);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards RoleName and returns the reply node.
        /// </summary>
        public static XmlNode UserGroupGetUserCollectionFromRole(string RoleName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetUserCollectionFromRole(RoleName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards GroupName and returns the reply node.
        /// </summary>
        public static XmlNode UserGroupGetUserCollectionFromGroup(string GroupName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetUserCollectionFromGroup(GroupName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Takes no arguments; the endpoint decides the scope.
        /// </summary>
        public static XmlNode UserGroupGetUserCollectionFromSite()
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetUserCollectionFromSite();
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Same pattern, calling GetUserCollectionFromWeb.
        /// </summary>
        public static XmlNode UserGroupGetUserCollectionFromWeb()
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetUserCollectionFromWeb();
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Forwards one login name and returns the reply node.
        /// </summary>
        public static XmlNode UserGroupGetUserInfo(string UserLoginName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetUserInfo(UserLoginName);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Email is an XmlNode rather than a string, so callers wrap the addresses in XML before
        /// calling.
        /// </summary>
        public static XmlNode UserGroupGetUserLoginFromEmail(XmlNode Email)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            XmlNode returnValue =  userGroupService.GetUserLoginFromEmail(Email);
            userGroupService.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Returns nothing; only GroupName is sent.
        /// </summary>
        public static void UserGroupRemoveGroup(string GroupName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveGroup(GroupName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Returns nothing; only RoleName is sent.
        /// </summary>
        public static void UserGroupRemoveRole(string RoleName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveRole(RoleName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Arguments go in the order RoleName then GroupName, matching UserGroupAddGroupToRole.
        /// </summary>
        public static void UserGroupRemoveGroupFromRole(string RoleName, string GroupName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveGroupFromRole(RoleName, GroupName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// UserLoginNames is an XmlNode sent unchanged in one request.
        /// </summary>
        public static void UserGroupRemoveUserCollectionFromGroup(string GroupName,
            XmlNode UserLoginNames)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveUserCollectionFromGroup(GroupName, UserLoginNames);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Role counterpart of UserGroupRemoveUserCollectionFromGroup.
        /// </summary>
        public static void UserGroupRemoveUserCollectionFromRole(string RoleName,
            XmlNode UserLoginNames)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveUserCollectionFromRole(RoleName, UserLoginNames);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Only the XmlNode of login names is sent; the site comes from the endpoint.
        /// </summary>
        public static void UserGroupRemoveUserCollectionFromSite(XmlNode UserLoginNames)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveUserCollectionFromSite(UserLoginNames);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Forwards GroupName and UserLoginName; returns nothing.
        /// </summary>
        public static void UserGroupRemoveUserFromGroup(string GroupName,
            string UserLoginName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveUserFromGroup(GroupName, UserLoginName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Forwards RoleName and UserLoginName; returns nothing.
        /// </summary>
        public static void UserGroupRemoveUserFromRole(string RoleName, string UserLoginName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveUserFromRole(RoleName, UserLoginName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Only the login name is sent; the site comes from the SharePointHost endpoint.
        /// </summary>
        public static void UserGroupRemoveUserFromSite(string UserLoginName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveUserFromSite(UserLoginName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// Same as UserGroupRemoveUserFromSite but calls RemoveUserFromWeb.
        /// </summary>
        public static void UserGroupRemoveUserFromWeb(string UserLoginName)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.RemoveUserFromWeb(UserLoginName);
            userGroupService.Dispose();
        }

        /// <summary>
        /// OldGroupName picks the group and NewGroupName is sent alongside it; all five strings are
        /// forwarded positionally.
        /// </summary>
        public static void UserGroupUpdateGroupInfo(string OldGroupName, string NewGroupName,
            string OwnerIdentifier, string OwnerType, string Description)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.UpdateGroupInfo(OldGroupName, NewGroupName, OwnerIdentifier,
                OwnerType, Description);
            userGroupService.Dispose();
        }

        /// <summary>
        /// OldRoleName picks the role; the new name, description and integer mask are forwarded
        /// unchanged.
        /// </summary>
        public static void UserGroupUpdateRoleInfo(string OldRoleName, string NewRoleName,
            string Description, int PermissionMask)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.UpdateRoleInfo(OldRoleName, NewRoleName,
                Description, PermissionMask);
            userGroupService.Dispose();
        }

        /// <summary>
        /// UserLoginName identifies the user; the other three strings are forwarded as the new
        /// values.
        /// </summary>
        public static void UserGroupUpdateUserInfo(string UserLoginName, string UserName,
            string UserEmail, string UserNotes)
        {
            UserGroup userGroupService = new UserGroup();
            userGroupService.Credentials = GetCredentials(SharePointHost + UserGroupServiceName);
            userGroupService.Url = (SharePointHost + UserGroupServiceName);
            userGroupService.UpdateUserInfo(UserLoginName, UserName, UserEmail,
                UserNotes);
            userGroupService.Dispose();
        }

    }
}
