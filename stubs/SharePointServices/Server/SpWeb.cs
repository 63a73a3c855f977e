// Stand-in for the SharePoint web services: a web (site) of the in-memory server, with its lists,
// sub-webs, users, groups, roles, permissions, alerts, meetings and web parts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SharePointServices.Server
{
    public class SpWeb
    {
        public SpWeb(SharePointServer server, SpWeb parent, string path, string title, string description, uint language, string template)
        {
            SiteTemplateInfo info = SharePointServer.SiteTemplates.FirstOrDefault(
                t => t.Name.Equals(string.IsNullOrEmpty(template) ? "STS#0" : template, StringComparison.OrdinalIgnoreCase));
            if (info == null)
            {
                throw SpFault.Create("The site template '" + template + "' does not exist.");
            }
            Server = server;
            Parent = parent;
            Path = path;
            Id = Guid.NewGuid();
            Title = title ?? "";
            Description = description ?? "";
            Language = language;
            Template = info.Name;
            Created = LastModified = DateTime.Now;
            Webs = new List<SpWeb>();
            Lists = new List<SpList>();
            Users = new List<SpUser>();
            Groups = new List<SpGroup>();
            WebUsers = new List<string>();
            Permissions = new List<SpPermission>();
            Alerts = new List<SpAlert>();
            Meetings = new List<SpMeeting>();
            WebParts = new List<SpWebPart>();
            Roles = parent != null
                ? parent.Roles.Select(r => new SpRole(Site.NextId(), r.Name, r.Description, r.PermissionMask)).ToList()
                : new List<SpRole>();
            if (parent == null)
            {
                Roles.Add(new SpRole(NextId(), "Full Control", "Has full control.", -1));
                Roles.Add(new SpRole(NextId(), "Contribute", "Can view, add, update, and delete.", 0x3FF));
                Roles.Add(new SpRole(NextId(), "Read", "Can view only.", 0x21));
            }
            foreach (int listTemplate in info.Lists)
            {
                ListTemplateInfo lt = ListTemplateInfo.Get(listTemplate);
                AddList(lt.Type == 101 ? "Shared Documents" : lt.Title, "", lt.Type);
            }
        }

        /// <summary>The user of this process, as integrated sign-in gives it.</summary>
        public static string ProcessUser
        {
            get { return Environment.UserDomainName + "\\" + Environment.UserName; }
        }

        public SharePointServer Server { get; private set; }
        public SpWeb Parent { get; private set; }
        /// <summary>Server-relative path without a trailing "/": "" for a web at the host root, else e.g. "/sites/proj".</summary>
        public string Path { get; private set; }
        public Guid Id { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public uint Language { get; set; }
        public string Template { get; private set; }
        public DateTime Created { get; private set; }
        public DateTime LastModified { get; set; }
        /// <summary>Made as a meeting workspace, and whether for a recurring meeting.</summary>
        public bool IsMeetingWorkspace { get; set; }
        public bool IsRecurringWorkspace { get; set; }
        public int TimeZoneBias { get; set; }
        /// <summary>Portal the site collection links to (set when it is created).</summary>
        public string PortalUrl { get; set; }
        public string PortalName { get; set; }

        public List<SpWeb> Webs { get; private set; }
        public List<SpList> Lists { get; private set; }
        /// <summary>Site collection users and cross-site groups; kept on the root web.</summary>
        public List<SpUser> Users { get; private set; }
        public List<SpGroup> Groups { get; private set; }
        /// <summary>Logins of users given access to this web.</summary>
        public List<string> WebUsers { get; private set; }
        public List<SpRole> Roles { get; private set; }
        public List<SpPermission> Permissions { get; private set; }
        public List<SpAlert> Alerts { get; private set; }
        public List<SpMeeting> Meetings { get; private set; }
        public List<SpWebPart> WebParts { get; private set; }

        int _nextId = 1;

        public SpWeb Site
        {
            get { return Parent == null ? this : Parent.Site; }
        }

        public string Url
        {
            get { return Server.Authority + Path; }
        }

        public string ServerRelativeUrl
        {
            get { return Path.Length == 0 ? "/" : Path; }
        }

        public IEnumerable<SpWeb> WebAndDescendants
        {
            get { return new[] { this }.Concat(Webs.SelectMany(w => w.WebAndDescendants)); }
        }

        /// <summary>Next principal/item ID of the site collection.</summary>
        public int NextId()
        {
            return Site._nextId++;
        }

        /// <summary>Unescaped server-relative path of a URL, without a trailing "/".</summary>
        public static string PathOf(string url)
        {
            Uri uri;
            string path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url;
            path = Uri.UnescapeDataString(path);
            return path.TrimEnd('/');
        }

        /// <summary>
        /// A URL in this web made relative to it, e.g. "Shared Documents/a.txt". Takes an absolute
        /// URL, a server-relative path starting with "/", or an already web-relative path.
        /// </summary>
        public string ToWebRelative(string url)
        {
            if (url == null)
            {
                return "";
            }
            string path = url.Trim();
            if (path.StartsWith("/") || path.Contains("://"))
            {
                path = PathOf(path);
                if (path.StartsWith(Path + "/", StringComparison.OrdinalIgnoreCase) || Path.Length == 0)
                {
                    path = path.Substring(Path.Length);
                }
                else if (path.Equals(Path, StringComparison.OrdinalIgnoreCase))
                {
                    path = "";
                }
            }
            else
            {
                path = Uri.UnescapeDataString(path);
            }
            return path.Trim('/');
        }

        // ------------------------------------------------------------------ sub-webs

        public SpWeb CreateWeb(string name, string title, string description, uint language, string template)
        {
            string path = Path + "/" + name;
            if (Server.AllWebs.Any(w => w.Path.Equals(path, StringComparison.OrdinalIgnoreCase)))
            {
                throw SpFault.Create("A web already exists at " + Server.Authority + path + ".");
            }
            SpWeb web = new SpWeb(Server, this, path, title, description, language, template);
            web.WebUsers.AddRange(WebUsers);
            Webs.Add(web);
            LastModified = DateTime.Now;
            return web;
        }

        /// <summary>A sub-web name made from a title: letters and digits only, unique under this web.</summary>
        public string UniqueWebName(string title)
        {
            string name = new string((title ?? "").Where(char.IsLetterOrDigit).ToArray());
            if (name.Length == 0)
            {
                name = "Workspace";
            }
            string unique = name;
            for (int i = 1; Webs.Any(w => w.Name.Equals(unique, StringComparison.OrdinalIgnoreCase)); i++)
            {
                unique = name + i;
            }
            return unique;
        }

        public string Name
        {
            get { return Path.Substring(Path.LastIndexOf('/') + 1); }
        }

        public void Delete()
        {
            if (Parent == null)
            {
                Server.SiteCollections.Remove(this);
            }
            else
            {
                Parent.Webs.Remove(this);
            }
        }

        // ------------------------------------------------------------------ lists

        public SpList AddList(string title, string description, int templateId)
        {
            if (string.IsNullOrEmpty(title))
            {
                throw SpFault.Create("A list needs a title.");
            }
            if (FindList(title) != null)
            {
                throw SpFault.Create("A list, survey, discussion board, or document library with the specified title already exists in this Web site.");
            }
            SpList list = new SpList(this, title, description, ListTemplateInfo.Get(templateId));
            Lists.Add(list);
            LastModified = DateTime.Now;
            return list;
        }

        /// <summary>A list by title or by its ID (with or without braces), or null.</summary>
        public SpList FindList(string name)
        {
            Guid id;
            if (Guid.TryParse(name ?? "", out id))
            {
                return Lists.FirstOrDefault(l => l.Id == id);
            }
            return Lists.FirstOrDefault(l => l.Title.Equals(name ?? "", StringComparison.OrdinalIgnoreCase));
        }

        public SpList GetList(string name)
        {
            SpList list = FindList(name);
            if (list == null)
            {
                throw SpFault.Create("List does not exist. The page you selected contains a list that does not exist. (" + name + ")");
            }
            return list;
        }

        /// <summary>The list whose root folder holds url (absolute, server- or web-relative), or null.</summary>
        public SpList FindListByUrl(string url)
        {
            string path = ToWebRelative(url);
            return Lists.FirstOrDefault(l => path.Equals(l.RootFolder, StringComparison.OrdinalIgnoreCase)
                                             || path.StartsWith(l.RootFolder + "/", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The file or folder item at url, or null (a list's root folder is not an item).</summary>
        public SpItem FindItem(string url)
        {
            SpList list = FindListByUrl(url);
            return list == null ? null : list.FindByUrl(ToWebRelative(url));
        }

        /// <summary>Whether url names a folder: a list's root folder, a folder item, or a folder above list roots ("Lists").</summary>
        public bool IsFolder(string url)
        {
            string path = ToWebRelative(url);
            SpItem item = FindItem(path);
            return path.Length == 0 || item != null && item.IsFolder
                   || Lists.Any(l => l.RootFolder.Equals(path, StringComparison.OrdinalIgnoreCase)
                                     || l.RootFolder.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The files and folders directly in folder url, as web-relative URLs with their item (null for list roots).</summary>
        public List<KeyValuePair<string, SpItem>> EnumerateFolder(string url)
        {
            string path = ToWebRelative(url);
            if (!IsFolder(path))
            {
                throw SpFault.Create("The folder '" + url + "' does not exist.");
            }
            var result = new List<KeyValuePair<string, SpItem>>();
            string prefix = path.Length == 0 ? "" : path + "/";
            foreach (SpList list in Lists)
            {
                if (list.RootFolder.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && list.RootFolder.Length > prefix.Length)
                {
                    string child = prefix + list.RootFolder.Substring(prefix.Length).Split('/')[0];
                    if (!result.Any(r => r.Key.Equals(child, StringComparison.OrdinalIgnoreCase)))
                    {
                        result.Add(new KeyValuePair<string, SpItem>(child, null));
                    }
                }
            }
            SpList owner = FindListByUrl(path);
            if (owner != null)
            {
                result.AddRange(owner.Items.Where(i => i.ParentUrl.Equals(path, StringComparison.OrdinalIgnoreCase))
                    .Select(i => new KeyValuePair<string, SpItem>(i.Url, i)));
            }
            return result;
        }

        // ------------------------------------------------------------------ users, groups, roles

        public SpUser FindUser(string login)
        {
            return Site.Users.FirstOrDefault(u => u.LoginName.Equals(login ?? "", StringComparison.OrdinalIgnoreCase));
        }

        public SpUser GetUser(string login)
        {
            SpUser user = FindUser(login);
            if (user == null)
            {
                throw SpFault.Create("User cannot be found: " + login);
            }
            return user;
        }

        /// <summary>Adds the user to the site collection, or updates the given (non-empty) details.</summary>
        public SpUser EnsureUser(string login, string name, string email, string notes)
        {
            if (string.IsNullOrEmpty(login))
            {
                throw SpFault.Create("A user needs a login name.");
            }
            SpUser user = FindUser(login);
            if (user == null)
            {
                user = new SpUser { Id = NextId(), LoginName = login, Name = login, Email = "", Notes = "" };
                Site.Users.Add(user);
            }
            if (!string.IsNullOrEmpty(name)) user.Name = name;
            if (!string.IsNullOrEmpty(email)) user.Email = email;
            if (!string.IsNullOrEmpty(notes)) user.Notes = notes;
            return user;
        }

        public void AddWebUser(string login)
        {
            if (!WebUsers.Contains(login, StringComparer.OrdinalIgnoreCase))
            {
                WebUsers.Add(login);
            }
        }

        public SpGroup FindGroup(string name)
        {
            return Site.Groups.FirstOrDefault(g => g.Name.Equals(name ?? "", StringComparison.OrdinalIgnoreCase));
        }

        public SpGroup GetGroup(string name)
        {
            SpGroup group = FindGroup(name);
            if (group == null)
            {
                throw SpFault.Create("Group cannot be found: " + name);
            }
            return group;
        }

        public SpRole FindRole(string name)
        {
            return Roles.FirstOrDefault(r => r.Name.Equals(name ?? "", StringComparison.OrdinalIgnoreCase));
        }

        public SpRole GetRole(string name)
        {
            SpRole role = FindRole(name);
            if (role == null)
            {
                throw SpFault.Create("Role cannot be found: " + name);
            }
            return role;
        }

        /// <summary>Takes the user out of every group, web and role of the site collection.</summary>
        public void RemoveUserFromSite(string login)
        {
            SpUser user = GetUser(login);
            if (user.IsSiteAdmin && Site.Users.Count(u => u.IsSiteAdmin) == 1)
            {
                throw SpFault.Create("The last site collection administrator cannot be removed.");
            }
            Site.Users.Remove(user);
            foreach (SpGroup group in Site.Groups)
            {
                group.Members.RemoveAll(m => m.Equals(login, StringComparison.OrdinalIgnoreCase));
            }
            foreach (SpWeb web in Site.WebAndDescendants)
            {
                web.RemoveUserFromWeb(login);
            }
        }

        public void RemoveUserFromWeb(string login)
        {
            WebUsers.RemoveAll(m => m.Equals(login, StringComparison.OrdinalIgnoreCase));
            foreach (SpRole role in Roles)
            {
                role.Users.RemoveAll(m => m.Equals(login, StringComparison.OrdinalIgnoreCase));
            }
            Permissions.RemoveAll(p => p.MemberType == "user" && p.MemberName.Equals(login, StringComparison.OrdinalIgnoreCase));
        }

        // ------------------------------------------------------------------ permissions

        /// <summary>The permission entries of the web (objectType "Web") or of a list ("List").</summary>
        public List<SpPermission> PermissionsOf(string objectName, string objectType)
        {
            if ("List".Equals(objectType, StringComparison.OrdinalIgnoreCase))
            {
                return GetList(objectName).Permissions;
            }
            if ("Web".Equals(objectType, StringComparison.OrdinalIgnoreCase))
            {
                return Permissions;
            }
            throw SpFault.Create("Object type '" + objectType + "' is not Web or List.");
        }

        /// <summary>The ID of a user, group or role named by identifier; users are added to the site when new.</summary>
        public int MemberId(string identifier, string memberType)
        {
            switch ((memberType ?? "").ToLowerInvariant())
            {
                case "user":
                    return EnsureUser(identifier, null, null, null).Id;
                case "group":
                    return GetGroup(identifier).Id;
                case "role":
                    return GetRole(identifier).Id;
                default:
                    throw SpFault.Create("Permission type '" + memberType + "' is not user, group or role.");
            }
        }

        // ------------------------------------------------------------------ meetings and web parts

        public SpMeeting GetMeeting(string uid)
        {
            SpMeeting meeting = Meetings.FirstOrDefault(m => m.Uid.Equals(uid ?? "", StringComparison.OrdinalIgnoreCase));
            if (meeting == null)
            {
                throw SpFault.Create("The meeting '" + uid + "' is not in this workspace.");
            }
            return meeting;
        }

        public SpWebPart GetWebPart(string pageUrl, Guid id, int storage)
        {
            string page = ToWebRelative(pageUrl);
            SpWebPart part = WebParts.FirstOrDefault(p => p.Id == id && p.Page.Equals(page, StringComparison.OrdinalIgnoreCase)
                                                            && p.Storage == storage);
            if (part == null)
            {
                throw SpFault.Create("The web part " + id + " is not on page " + pageUrl + ".");
            }
            return part;
        }

        public IEnumerable<SpWebPart> WebPartsOn(string pageUrl)
        {
            string page = ToWebRelative(pageUrl);
            return WebParts.Where(p => p.Page.Equals(page, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class SpUser
    {
        public int Id;
        public string LoginName;
        public string Name;
        public string Email;
        public string Notes;
        public bool IsSiteAdmin;
    }

    public class SpGroup
    {
        public int Id;
        public string Name;
        public string Description;
        public string OwnerIdentifier;
        public string OwnerType;
        public List<string> Members = new List<string>();
    }

    public class SpRole
    {
        public SpRole(int id, string name, string description, int permissionMask)
        {
            Id = id;
            Name = name;
            Description = description ?? "";
            PermissionMask = permissionMask;
        }

        public int Id;
        public string Name;
        public string Description;
        public int PermissionMask;
        public List<string> Users = new List<string>();
        public List<string> Groups = new List<string>();
    }

    public class SpPermission
    {
        /// <summary>"user", "group" or "role".</summary>
        public string MemberType;
        public string MemberName;
        public int MemberId;
        public int Mask;
    }

    public class SpMeeting
    {
        public string Uid;
        public uint RecurrenceId;
        public uint Sequence;
        public DateTime DateStamp;
        public string Title;
        public string Location;
        public DateTime Start;
        public DateTime End;
        public string Organizer;
        public bool Cancelled;
        public bool Recurring;
        /// <summary>Attendee e-mail to response.</summary>
        public Dictionary<string, string> Responses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>An alert (subscription to changes) set up on the web, sent by e-mail.</summary>
    public class SpAlert
    {
        public string Id;
        public string Title;
        public bool Active = true;
        /// <summary>e.g. "All", "Added", "Modified", "Deleted".</summary>
        public string EventType;
        public string AlertForTitle;
        public string AlertForUrl;
        public string EditAlertUrl;
        public string EmailAddress;
        /// <summary>e.g. "Immediate", "Daily", "Weekly".</summary>
        public string Frequency;
    }

    public class SpWebPart
    {
        public Guid Id;
        /// <summary>Web-relative URL of the page holding the part.</summary>
        public string Page;
        public string Xml;
        /// <summary>The WebPartPages Storage value (personal or shared).</summary>
        public int Storage;
    }
}
