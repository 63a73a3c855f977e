// Stand-in for the SharePoint web services: the base of the service proxies, in the shape of a
// generated SOAP client (Url, Credentials, Dispose). Calls run in process against the in-memory
// server whose host the Url names.
using System;
using System.ComponentModel;
using System.Net;

namespace SharePointServices.Server
{
    public abstract class SoapServiceProxy : Component
    {
        public string Url { get; set; }
        public ICredentials Credentials { get; set; }

        /// <summary>The URL of the web the service was addressed under (the part before "_vti_bin/").</summary>
        protected string WebUrl
        {
            get
            {
                string url = Url ?? "";
                int service = url.IndexOf("_vti_bin/", StringComparison.OrdinalIgnoreCase);
                return service < 0 ? url : url.Substring(0, service);
            }
        }

        /// <summary>The calling user: the credentials' user for this Url, else the user of this process.</summary>
        protected string User
        {
            get
            {
                NetworkCredential credential = Credentials == null || Url == null ? null : Credentials.GetCredential(new Uri(Url), "NTLM");
                if (credential == null || string.IsNullOrEmpty(credential.UserName))
                {
                    return SpWeb.ProcessUser;
                }
                return string.IsNullOrEmpty(credential.Domain) ? credential.UserName : credential.Domain + "\\" + credential.UserName;
            }
        }

        /// <summary>Runs call on the addressed web, holding the server's lock.</summary>
        protected T Call<T>(Func<SpWeb, T> call)
        {
            SharePointServer server = SharePointServer.Get(Url);
            lock (server.SyncRoot)
            {
                return call(server.GetWeb(WebUrl));
            }
        }

        protected void Call(Action<SpWeb> call)
        {
            Call<object>(web =>
            {
                call(web);
                return null;
            });
        }

        /// <summary>Runs call on the server the Url names (for services not bound to one web).</summary>
        protected T CallServer<T>(Func<SharePointServer, T> call)
        {
            SharePointServer server = SharePointServer.Get(Url);
            lock (server.SyncRoot)
            {
                return call(server);
            }
        }
    }
}
