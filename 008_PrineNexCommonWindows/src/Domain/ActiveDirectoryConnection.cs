using System.DirectoryServices;
using System.Net;

namespace PrineNex.Common.Windows.Domain
{
    /// <summary>
    /// A directory server and the credentials to bind with; hands out entries below it through LDAP
    /// or the global catalog. Without credentials the current user binds.
    /// </summary>
    public class ActiveDirectoryConnection
    {
        public ActiveDirectoryConnection(string server, NetworkCredential credentials = null)
        {
            Server = server;
            Credentials = credentials;
        }

        public string Server { get; private set; }

        public NetworkCredential Credentials { get; private set; }

        /// <summary>
        /// LDAP://server/path, or the server's default naming context for an empty path.
        /// </summary>
        public DirectoryEntry GetLdapDirectoryEntry(string path)
        {
            return CreateEntry("LDAP://", path);
        }

        /// <summary>
        /// GC://server/path, searching the whole forest through the global catalog.
        /// </summary>
        public DirectoryEntry GetGCDirectoryEntry(string path)
        {
            return CreateEntry("GC://", path);
        }

        private DirectoryEntry CreateEntry(string provider, string path)
        {
            string adsPath = provider + Server + (string.IsNullOrEmpty(path) ? string.Empty : "/" + path);
            if (Credentials == null)
            {
                return new DirectoryEntry(adsPath);
            }

            string userName = string.IsNullOrEmpty(Credentials.Domain) ? Credentials.UserName : Credentials.Domain + "\\" + Credentials.UserName;
            return new DirectoryEntry(adsPath, userName, Credentials.Password);
        }
    }
}
