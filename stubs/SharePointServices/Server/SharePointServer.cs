// Stand-in for the SharePoint web services: SharePoint itself cannot be had here, so this server
// holds its site collections in memory. The service proxies of this assembly answer from it in
// process, and Listen() serves its files and the FrontPage Server Extensions RPC over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SharePointServices.Server
{
    /// <summary>
    /// An in-memory SharePoint server for one host (scheme, name and port). Every server made is
    /// registered, so a proxy finds it from the host part of its Url.
    /// </summary>
    public class SharePointServer : IDisposable
    {
        static readonly List<SharePointServer> Servers = new List<SharePointServer>();

        /// <summary>Site templates this server offers (ID, name, title, description, list templates made with a site).</summary>
        internal static readonly SiteTemplateInfo[] SiteTemplates =
        {
            new SiteTemplateInfo(1, "STS#0", "Team Site", "A site for teams to share documents and tasks.", 101, 107),
            new SiteTemplateInfo(1, "STS#1", "Blank Site", "A site with no lists.", new int[0]),
            new SiteTemplateInfo(1, "STS#2", "Document Workspace", "A site for colleagues to work together on a document.", 101, 107),
            new SiteTemplateInfo(2, "MPS#0", "Basic Meeting Workspace", "A site to plan and record a meeting.", 107),
        };

        /// <summary>List templates this server offers.</summary>
        internal static readonly ListTemplateInfo[] ListTemplates =
        {
            new ListTemplateInfo(100, "GenericList", "Custom List", 0, "Lists/"),
            new ListTemplateInfo(101, "DocumentLibrary", "Document Library", 1, ""),
            new ListTemplateInfo(103, "Links", "Links", 0, "Lists/", "URL"),
            new ListTemplateInfo(104, "Announcements", "Announcements", 0, "Lists/", "Body", "Expires"),
            new ListTemplateInfo(105, "Contacts", "Contacts", 0, "Lists/", "FirstName", "Email"),
            new ListTemplateInfo(106, "Events", "Calendar", 0, "Lists/", "EventDate", "EndDate", "Location"),
            new ListTemplateInfo(107, "Tasks", "Tasks", 0, "Lists/", "Status", "Priority", "AssignedTo", "DueDate"),
            new ListTemplateInfo(109, "PictureLibrary", "Picture Library", 1, ""),
        };

        HttpListener _listener;

        public SharePointServer(string baseUrl)
        {
            Authority = new Uri(baseUrl).GetLeftPart(UriPartial.Authority);
            SyncRoot = new object();
            SiteCollections = new List<SpWeb>();
            Languages = new List<uint> { 1033 };
            VirtualServerId = Guid.NewGuid();
            lock (Servers)
            {
                Servers.RemoveAll(s => string.Equals(s.Authority, Authority, StringComparison.OrdinalIgnoreCase));
                Servers.Add(this);
            }
        }

        /// <summary>Scheme, host and port, e.g. "http://127.0.0.1:8080".</summary>
        public string Authority { get; private set; }
        public object SyncRoot { get; private set; }
        public List<SpWeb> SiteCollections { get; private set; }
        /// <summary>Language IDs the server has installed.</summary>
        public List<uint> Languages { get; private set; }
        public Guid VirtualServerId { get; private set; }
        /// <summary>When RefreshConfigCache last ran, and whether it was told the admin group changed.</summary>
        public DateTime ConfigCacheRefreshed { get; private set; }
        public bool AdminGroupChanged { get; private set; }

        /// <summary>The server whose host part matches url, or null.</summary>
        public static SharePointServer Find(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return null;
            }
            string authority = uri.GetLeftPart(UriPartial.Authority);
            lock (Servers)
            {
                return Servers.FirstOrDefault(s => string.Equals(s.Authority, authority, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>As an unreachable host would answer: a connect failure.</summary>
        internal static SharePointServer Get(string url)
        {
            SharePointServer server = Find(url);
            if (server == null)
            {
                throw new WebException("Unable to connect to the remote server " + url, WebExceptionStatus.ConnectFailure);
            }
            return server;
        }

        /// <summary>All webs of all site collections, parents before children.</summary>
        public IEnumerable<SpWeb> AllWebs
        {
            get { return SiteCollections.SelectMany(s => s.WebAndDescendants); }
        }

        /// <summary>
        /// The deepest web whose URL is url or a parent of it, or null. Escaping and case are
        /// ignored.
        /// </summary>
        public SpWeb FindWeb(string url)
        {
            string path = SpWeb.PathOf(url);
            SpWeb found = null;
            foreach (SpWeb web in AllWebs)
            {
                if ((web.Path.Length == 0 || path.Equals(web.Path, StringComparison.OrdinalIgnoreCase)
                     || path.StartsWith(web.Path + "/", StringComparison.OrdinalIgnoreCase))
                    && (found == null || web.Path.Length > found.Path.Length))
                {
                    found = web;
                }
            }
            return found;
        }

        /// <summary>The web for a proxy's Url (service path removed), as a missing site would answer: 404.</summary>
        internal SpWeb GetWeb(string url)
        {
            SpWeb web = FindWeb(url);
            if (web == null)
            {
                throw new WebException("The remote server returned an error: (404) Not Found.", WebExceptionStatus.ProtocolError);
            }
            return web;
        }

        /// <summary>
        /// Creates a site collection at absoluteUrl on this server, with the template's lists and
        /// the owner as site administrator.
        /// </summary>
        public SpWeb CreateSite(string absoluteUrl, string title, string description, uint lcid, string template,
            string ownerLogin, string ownerName, string ownerEmail)
        {
            Uri uri = new Uri(absoluteUrl);
            if (!string.Equals(uri.GetLeftPart(UriPartial.Authority), Authority, StringComparison.OrdinalIgnoreCase))
            {
                throw SpFault.Create("The URL '" + absoluteUrl + "' is not on this server.");
            }
            string path = SpWeb.PathOf(absoluteUrl);
            if (AllWebs.Any(w => w.Path.Equals(path, StringComparison.OrdinalIgnoreCase)))
            {
                throw SpFault.Create("Another site already exists at " + absoluteUrl + ".");
            }
            if (!Languages.Contains(lcid))
            {
                throw SpFault.Create("The language " + lcid + " is not installed on this server.");
            }
            if (string.IsNullOrEmpty(ownerLogin))
            {
                throw SpFault.Create("A site collection needs an owner.");
            }
            SpWeb site = new SpWeb(this, null, path, title, description, lcid, template);
            SpUser owner = site.EnsureUser(ownerLogin, ownerName, ownerEmail, null);
            owner.IsSiteAdmin = true;
            site.WebUsers.Add(owner.LoginName);
            SiteCollections.Add(site);
            return site;
        }

        public void DeleteSite(string absoluteUrl)
        {
            string path = SpWeb.PathOf(absoluteUrl);
            SpWeb site = SiteCollections.FirstOrDefault(s => s.Path.Equals(path, StringComparison.OrdinalIgnoreCase));
            if (site == null)
            {
                throw SpFault.Create("There is no site collection at " + absoluteUrl + ".");
            }
            SiteCollections.Remove(site);
        }

        public void RefreshConfigCache(Guid virtualServerId, bool adminGroupChanged)
        {
            if (virtualServerId != VirtualServerId)
            {
                throw SpFault.Create("Virtual server " + virtualServerId + " is not on this server.");
            }
            ConfigCacheRefreshed = DateTime.Now;
            AdminGroupChanged = adminGroupChanged;
        }

        /// <summary>
        /// Serves this server over HTTP on its host and port: GET of a file gives its content, and
        /// POSTs to _vti_bin/shtml.dll/_vti_rpc and _vti_bin/_vti_aut/author.dll are FrontPage
        /// RPC calls.
        /// </summary>
        public void Listen()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(Authority + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, _listener);
        }

        void OnContext(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, listener);
            }
            catch (Exception)
            {
                // stopped
                return;
            }
            try
            {
                Serve(context);
            }
            catch (Exception e)
            {
                Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }

        void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string user = context.User != null && context.User.Identity.IsAuthenticated
                ? context.User.Identity.Name : SpWeb.ProcessUser;
            if (context.Request.HttpMethod == "POST" && path.IndexOf("/_vti_bin/", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                string webUrl = Authority + path.Substring(0, path.IndexOf("/_vti_bin/", StringComparison.OrdinalIgnoreCase));
                byte[] reply;
                lock (SyncRoot)
                {
                    reply = FrontPageRpc.Handle(this, webUrl, body, user);
                }
                Reply(context, 200, "application/x-vermeer-rpc", reply);
                return;
            }
            if (context.Request.HttpMethod == "GET")
            {
                byte[] content = null;
                lock (SyncRoot)
                {
                    SpWeb web = FindWeb(Authority + path);
                    SpItem item = web == null ? null : web.FindItem(Authority + path);
                    if (item != null && !item.IsFolder)
                    {
                        content = item.Content;
                    }
                }
                if (content != null)
                {
                    Reply(context, 200, "application/octet-stream", content);
                    return;
                }
            }
            Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("404 NOT FOUND"));
        }

        static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // client went away
            }
        }

        public void Dispose()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
            lock (Servers)
            {
                Servers.Remove(this);
            }
        }
    }

    internal class SiteTemplateInfo
    {
        public SiteTemplateInfo(int id, string name, string title, string description, params int[] lists)
        {
            Id = id;
            Name = name;
            Title = title;
            Description = description;
            Lists = lists;
        }

        public int Id;
        public string Name;
        public string Title;
        public string Description;
        public int[] Lists;
    }

    internal class ListTemplateInfo
    {
        public ListTemplateInfo(int type, string name, string title, int baseType, string folder, params string[] fields)
        {
            Type = type;
            Name = name;
            Title = title;
            BaseType = baseType;
            Folder = folder;
            Fields = fields;
        }

        public int Type;
        public string Name;
        public string Title;
        /// <summary>0 = GenericList, 1 = DocumentLibrary.</summary>
        public int BaseType;
        /// <summary>Where the list's root folder goes in the web: "" or "Lists/".</summary>
        public string Folder;
        public string[] Fields;

        public static ListTemplateInfo Get(int type)
        {
            ListTemplateInfo info = SharePointServer.ListTemplates.FirstOrDefault(t => t.Type == type);
            if (info == null)
            {
                throw SpFault.Create("List template " + type + " does not exist.");
            }
            return info;
        }
    }
}
