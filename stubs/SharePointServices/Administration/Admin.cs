// Stand-in for the SharePoint web services: the administration service (_vti_adm/admin.asmx),
// creating and deleting site collections on the in-memory server.
using System;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Administration
{
    public class Admin : SoapServiceProxy
    {
        /// <summary>Creates a site collection at Url (on the server that hosts Url) and returns its URL.</summary>
        public string CreateSite(string Url, string Title, string Description, int LCID, string WebTemplate,
            string OwnerLogin, string OwnerName, string OwnerEmail, string PortalUrl, string PortalName)
        {
            SharePointServer.Get(this.Url);
            SharePointServer server = SharePointServer.Get(Url);
            lock (server.SyncRoot)
            {
                SpWeb site = server.CreateSite(Url, Title, Description, (uint)LCID, WebTemplate, OwnerLogin, OwnerName, OwnerEmail);
                site.PortalUrl = PortalUrl;
                site.PortalName = PortalName;
                return site.Url;
            }
        }

        public void DeleteSite(string Url)
        {
            SharePointServer.Get(this.Url);
            SharePointServer server = SharePointServer.Get(Url);
            lock (server.SyncRoot)
            {
                server.DeleteSite(Url);
            }
        }

        public XmlNode GetLanguages()
        {
            return CallServer(server =>
            {
                XmlElement languages = SpXml.Root("Languages");
                foreach (uint lcid in server.Languages)
                {
                    SpXml.AddText(languages, "LCID", lcid);
                }
                return (XmlNode)languages;
            });
        }

        public void RefreshConfigCache(Guid VirtualServerId, bool AdminGroupChanged)
        {
            CallServer(server =>
            {
                server.RefreshConfigCache(VirtualServerId, AdminGroupChanged);
                return server;
            });
        }
    }
}
