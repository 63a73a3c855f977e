// Stand-in for the SharePoint web services: the site data service (_vti_bin/SiteData.asmx),
// describing the in-memory site, web, lists, folders and items. Results are plain classes with
// public fields; each call with out parameters returns 0.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.SiteData
{
    /// <summary>A file or folder: its web-relative URL.</summary>
    public class _sFPUrl
    {
        public string Url;
        public DateTime LastModified;
        public bool IsFolder;
    }

    public class _sList
    {
        /// <summary>The list's ID in upper case within braces.</summary>
        public string InternalName;
        public string Title;
        public string Description;
        /// <summary>"DocumentLibrary" or "GenericList".</summary>
        public string BaseType;
        public string BaseTemplate;
        public string DefaultViewUrl;
        public string LastModified;
        public bool InheritedSecurity;
    }

    public class _sListMetadata
    {
        public string Title;
        public string Description;
        public string BaseType;
        public string BaseTemplate;
        public string DefaultViewUrl;
        public string RootFolder;
        public int ItemCount;
        public DateTime LastModified;
        public bool InheritedSecurity;
    }

    public class _sProperty
    {
        public string Name;
        public string Title;
        public string Type;
    }

    public class _sSiteMetadata
    {
        public string Url;
        public DateTime LastModified;
        public string PortalUrl;
        public string PortalName;
        public string RootWebId;
        public bool UserIsSiteAdmin;
    }

    public class _sWebWithTime
    {
        public string Url;
        public DateTime LastModified;
    }

    public class _sWebMetadata
    {
        public string Title;
        public string Description;
        public string Url;
        public string WebID;
        public string Template;
        public uint Language;
        public DateTime LastModified;
        public bool InheritedSecurity;
    }

    public class _sListWithTime
    {
        public string InternalName;
        public DateTime LastModified;
        public bool IsEmpty;
    }

    public class SiteData : SoapServiceProxy
    {
        /// <summary>The files and folders directly in the folder (web-relative URL, "" for the web's top).</summary>
        public uint EnumerateFolder(string strFolderUrl, out _sFPUrl[] vUrls)
        {
            vUrls = Call(web => web.EnumerateFolder(strFolderUrl).Select(entry => new _sFPUrl
            {
                Url = entry.Key,
                IsFolder = entry.Value == null || entry.Value.IsFolder,
                LastModified = entry.Value != null ? entry.Value.Modified : web.FindListByUrl(entry.Key) != null
                    ? web.FindListByUrl(entry.Key).LastModified : web.LastModified
            }).ToArray());
            return 0;
        }

        public uint GetAttachments(string strListName, string strItemId, out string[] vAttachments)
        {
            vAttachments = Call(web =>
            {
                SpItem item = web.GetList(strListName).GetItem(strItemId);
                return item.Attachments.Keys.Select(item.AttachmentUrl).ToArray();
            });
            return 0;
        }

        public uint GetList(string strListName, out _sListMetadata sListMetadata, out _sProperty[] vProperties)
        {
            _sProperty[] properties = null;
            sListMetadata = Call(web =>
            {
                SpList list = web.GetList(strListName);
                properties = list.Fields.Select(f => new _sProperty { Name = f.Name, Title = f.DisplayName, Type = f.Type }).ToArray();
                return new _sListMetadata
                {
                    Title = list.Title,
                    Description = list.Description,
                    BaseType = list.BaseTypeName,
                    BaseTemplate = ListTemplateInfo.Get(list.TemplateId).Name,
                    DefaultViewUrl = ViewUrl(list),
                    RootFolder = list.ServerRelativeRootFolder,
                    ItemCount = list.Items.Count,
                    LastModified = list.LastModified,
                    InheritedSecurity = list.Permissions.Count == 0
                };
            });
            vProperties = properties;
            return 0;
        }

        public uint GetListCollection(out _sList[] vLists)
        {
            vLists = Call(web => web.Lists.Select(list => new _sList
            {
                InternalName = "{" + list.Id.ToString().ToUpperInvariant() + "}",
                Title = list.Title,
                Description = list.Description,
                BaseType = list.BaseTypeName,
                BaseTemplate = ListTemplateInfo.Get(list.TemplateId).Name,
                DefaultViewUrl = ViewUrl(list),
                LastModified = SpXml.Date(list.LastModified),
                InheritedSecurity = list.Permissions.Count == 0
            }).ToArray());
            return 0;
        }

        /// <summary>
        /// All items of the list (folders and files at every level) matching the CAML Where in
        /// strQuery, with the fields of strViewFields (all when empty), as rowset XML text with its
        /// schema. uRowLimit 0 means no limit.
        /// </summary>
        public string GetListItems(string strListName, string strQuery, string strViewFields, uint uRowLimit)
        {
            return Call(web =>
            {
                SpList list = web.GetList(strListName);
                List<SpField> fields = list.ViewFields(SpXml.Parse(strViewFields));
                XmlElement root = SpXml.RowsetRoot("xml", "");
                SpXml.AddSchema(root, fields);
                SpXml.AddRows(root, list.Query(SpXml.Parse(strQuery), null, true, (int)uRowLimit), fields);
                return root.OuterXml;
            });
        }

        /// <summary>
        /// The site collection: its webs, its users (strUsers), its groups (strGroups) and, per
        /// group, the group's members (vGroups).
        /// </summary>
        public uint GetSite(out _sSiteMetadata sSiteMetadata, out _sWebWithTime[] vWebs, out string strUsers, out string strGroups, out string[] vGroups)
        {
            _sWebWithTime[] webs = null;
            string users = null, groups = null;
            string[] members = null;
            sSiteMetadata = Call(web =>
            {
                SpWeb site = web.Site;
                webs = site.WebAndDescendants.Select(w => new _sWebWithTime { Url = w.Url, LastModified = w.LastModified }).ToArray();
                users = "<Users>" + string.Concat(site.Users.Select(UserXml)) + "</Users>";
                groups = "<Groups>" + string.Concat(site.Groups.Select(g => "<Group ID=\"" + g.Id + "\" Name=\"" + Escape(g.Name)
                    + "\" Description=\"" + Escape(g.Description) + "\" />")) + "</Groups>";
                members = site.Groups.Select(g => "<Group Name=\"" + Escape(g.Name) + "\">"
                    + string.Concat(g.Members.Select(m => site.FindUser(m)).Where(u => u != null).Select(UserXml)) + "</Group>").ToArray();
                SpUser me = site.FindUser(User);
                return new _sSiteMetadata
                {
                    Url = site.Url,
                    LastModified = site.WebAndDescendants.Max(w => w.LastModified),
                    PortalUrl = site.PortalUrl,
                    PortalName = site.PortalName,
                    RootWebId = "{" + site.Id.ToString().ToUpperInvariant() + "}",
                    UserIsSiteAdmin = me != null && me.IsSiteAdmin
                };
            });
            vWebs = webs;
            strUsers = users;
            strGroups = groups;
            vGroups = members;
            return 0;
        }

        public uint GetSiteAndWeb(string strUrl, out string strSite, out string strWeb)
        {
            SpWeb found = Call(web => web.Server.GetWeb(strUrl));
            strSite = found.Site.Url;
            strWeb = found.Url;
            return 0;
        }

        /// <summary>
        /// The addressed web: sub-webs, lists, top folders, its roles (strRoles), and the roles of
        /// each of its users (vRolesUsers) and of each group holding a role (vRolesGroups).
        /// </summary>
        public uint GetWeb(out _sWebMetadata sWebMetadata, out _sWebWithTime[] vWebs, out _sListWithTime[] vLists, out _sFPUrl[] vFPUrls,
            out string strRoles, out string[] vRolesUsers, out string[] vRolesGroups)
        {
            _sWebWithTime[] webs = null;
            _sListWithTime[] lists = null;
            _sFPUrl[] folders = null;
            string roles = null;
            string[] roleUsers = null, roleGroups = null;
            sWebMetadata = Call(web =>
            {
                webs = web.Webs.Select(w => new _sWebWithTime { Url = w.Url, LastModified = w.LastModified }).ToArray();
                lists = web.Lists.Select(l => new _sListWithTime
                {
                    InternalName = "{" + l.Id.ToString().ToUpperInvariant() + "}",
                    LastModified = l.LastModified,
                    IsEmpty = l.Items.Count == 0
                }).ToArray();
                folders = web.EnumerateFolder("").Select(e => new _sFPUrl { Url = e.Key, IsFolder = true, LastModified = web.LastModified }).ToArray();
                roles = "<Roles>" + string.Concat(web.Roles.Select(r => "<Role ID=\"" + r.Id + "\" Name=\"" + Escape(r.Name)
                    + "\" Description=\"" + Escape(r.Description) + "\" PermissionMask=\"" + r.PermissionMask + "\" />")) + "</Roles>";
                roleUsers = web.WebUsers.Select(login => "<User LoginName=\"" + Escape(login) + "\" Roles=\""
                    + Escape(string.Join(",", web.Roles.Where(r => r.Users.Contains(login, StringComparer.OrdinalIgnoreCase)).Select(r => r.Name)))
                    + "\" />").ToArray();
                roleGroups = web.Roles.SelectMany(r => r.Groups).Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(g => "<Group Name=\"" + Escape(g) + "\" Roles=\""
                        + Escape(string.Join(",", web.Roles.Where(r => r.Groups.Contains(g, StringComparer.OrdinalIgnoreCase)).Select(r => r.Name)))
                        + "\" />").ToArray();
                return new _sWebMetadata
                {
                    Title = web.Title,
                    Description = web.Description,
                    Url = web.Url,
                    WebID = "{" + web.Id.ToString().ToUpperInvariant() + "}",
                    Template = web.Template,
                    Language = web.Language,
                    LastModified = web.LastModified,
                    InheritedSecurity = web.Permissions.Count == 0
                };
            });
            vWebs = webs;
            vLists = lists;
            vFPUrls = folders;
            strRoles = roles;
            vRolesUsers = roleUsers;
            vRolesGroups = roleGroups;
            return 0;
        }

        static string ViewUrl(SpList list)
        {
            SpView view = list.DefaultView;
            return view == null ? "" : list.Web.ServerRelativeUrl.TrimEnd('/') + "/" + view.Url;
        }

        static string UserXml(SpUser user)
        {
            return "<User ID=\"" + user.Id + "\" Name=\"" + Escape(user.Name) + "\" LoginName=\"" + Escape(user.LoginName)
                   + "\" Email=\"" + Escape(user.Email) + "\" IsSiteAdmin=\"" + (user.IsSiteAdmin ? "True" : "False") + "\" />";
        }

        static string Escape(string text)
        {
            return SecurityElement.Escape(text ?? "");
        }
    }
}
