// Stand-in for the SharePoint web services: the document workspace service (_vti_bin/DWS.asmx),
// making and changing document workspaces (sub-webs) of the in-memory server. Answers are XML
// text; a failure is answered as <Error ID="n">Name</Error>.
using System;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.DocumentWorkspace
{
    public class Dws : SoapServiceProxy
    {
        const string Ok = "<Result/>";

        static string Error(int id, string name)
        {
            return "<Error ID=\"" + id + "\">" + name + "</Error>";
        }

        /// <summary>A sub-web name free under the addressed web, made from url.</summary>
        public string CanCreateDwsUrl(string url)
        {
            return Call(web => "<Result>" + SecurityElement.Escape(web.UniqueWebName(url)) + "</Result>");
        }

        /// <summary>
        /// Makes a document workspace under the addressed web (name from title when empty) and gives
        /// it the users listed as elements with Email (and Name) attributes; users without an
        /// e-mail are reported as failed.
        /// </summary>
        public string CreateDws(string name, string users, string title, string documents)
        {
            return Call(web =>
            {
                SpWeb workspace = web.CreateWeb(string.IsNullOrEmpty(name) ? web.UniqueWebName(title) : name, title, "", web.Language, "STS#2");
                StringBuilder failed = new StringBuilder();
                foreach (XmlElement user in SpXml.Descendants(SpXml.Parse(users), "item").Concat(SpXml.Descendants(SpXml.Parse(users), "User")))
                {
                    string email = user.GetAttribute("Email");
                    if (email.Length == 0)
                    {
                        failed.Append("<User Name=\"").Append(SecurityElement.Escape(user.GetAttribute("Name"))).Append("\" />");
                        continue;
                    }
                    workspace.AddWebUser(workspace.EnsureUser(email, user.GetAttribute("Name"), email, null).LoginName);
                }
                return "<Results><Url>" + SecurityElement.Escape(workspace.Url) + "</Url><DoclibUrl>Shared Documents</DoclibUrl><ParentWeb>"
                       + SecurityElement.Escape(web.Url) + "</ParentWeb><FailedUsers>" + failed + "</FailedUsers></Results>";
            });
        }

        public string DeleteDws()
        {
            return Call(web =>
            {
                if (web.Parent == null)
                {
                    return Error(5, "WebContainsSubwebs");
                }
                web.Delete();
                return Ok;
            });
        }

        public string RenameDws(string title)
        {
            return Call(web =>
            {
                web.Title = title;
                web.LastModified = DateTime.Now;
                return Ok;
            });
        }

        /// <summary>Makes a folder (web-relative URL) in a document library of the workspace.</summary>
        public string CreateFolder(string url)
        {
            return Call(web =>
            {
                SpList list = web.FindListByUrl(url);
                string path = web.ToWebRelative(url);
                if (list == null)
                {
                    return Error(7, "ListNotFound");
                }
                if (web.FindItem(path) != null)
                {
                    return Error(13, "AlreadyExists");
                }
                if (!list.IsFolderUrl(path.Substring(0, Math.Max(0, path.LastIndexOf('/')))))
                {
                    return Error(10, "FolderNotFound");
                }
                return Try(() => list.CreateFolder(path, false, User));
            });
        }

        public string DeleteFolder(string url)
        {
            return Call(web =>
            {
                SpItem folder = web.FindItem(url);
                if (folder == null || !folder.IsFolder)
                {
                    return Error(10, "FolderNotFound");
                }
                return Try(() => folder.List.Delete(folder));
            });
        }

        /// <summary>The URL of the document whose unique ID is id.</summary>
        public string FindDwsDoc(string id)
        {
            return Call(web =>
            {
                Guid uniqueId;
                SpItem item = Guid.TryParse(id ?? "", out uniqueId)
                    ? web.Lists.SelectMany(l => l.Items).FirstOrDefault(i => i.UniqueId == uniqueId) : null;
                return item == null ? Error(11, "ItemNotFound") : "<Result>" + SecurityElement.Escape(item.AbsoluteUrl) + "</Result>";
            });
        }

        /// <summary>The workspace's title, members and lists; only the time stamp with NoChanges when lastUpdate is still current.</summary>
        public string GetDwsData(string document, string lastUpdate)
        {
            return Call(web => Data(web, lastUpdate));
        }

        /// <summary>The workspace's pages, roles and list schemas, and (unless minimal) its data.</summary>
        public string GetDwsMetaData(string document, string id, bool minimal)
        {
            return Call(web =>
            {
                StringBuilder result = new StringBuilder("<Results>");
                result.Append("<SubscribeUrl>").Append(SecurityElement.Escape(web.Url + "/_layouts/SubNew.aspx")).Append("</SubscribeUrl>");
                result.Append("<SettingsUrl>").Append(SecurityElement.Escape(web.Url + "/_layouts/settings.aspx")).Append("</SettingsUrl>");
                result.Append("<Roles>");
                foreach (SpRole role in web.Roles)
                {
                    result.Append("<Role Name=\"").Append(SecurityElement.Escape(role.Name)).Append("\" PermissionMask=\"").Append(role.PermissionMask).Append("\" />");
                }
                result.Append("</Roles>");
                if (!minimal)
                {
                    foreach (SpList list in web.Lists)
                    {
                        result.Append("<Schema Name=\"").Append(SecurityElement.Escape(list.Title)).Append("\">");
                        foreach (SpField field in list.Fields)
                        {
                            result.Append("<Field Name=\"").Append(field.Name).Append("\" Type=\"").Append(field.Type).Append("\" />");
                        }
                        result.Append("</Schema>");
                    }
                    result.Append(Data(web, null));
                }
                return result.Append("</Results>").ToString();
            });
        }

        /// <summary>Takes the user with this ID out of the workspace.</summary>
        public string RemoveDwsUser(string id)
        {
            return Call(web =>
            {
                SpUser user = web.Site.Users.FirstOrDefault(u => u.Id.ToString(CultureInfo.InvariantCulture) == id);
                if (user == null)
                {
                    return Error(11, "ItemNotFound");
                }
                web.RemoveUserFromWeb(user.LoginName);
                return Ok;
            });
        }

        /// <summary>Applies a CAML batch whose Methods name their List.</summary>
        public string UpdateDwsData(string updates, string meetingInstance)
        {
            return Call(web => SpNodes.ApplyBatch(web, null, SpXml.Parse(updates), User).OuterXml);
        }

        static string Data(SpWeb web, string lastUpdate)
        {
            DateTime changed = new[] { web.LastModified }.Concat(web.Lists.Select(l => l.LastModified)).Max();
            string stamp = changed.Ticks.ToString(CultureInfo.InvariantCulture);
            if (stamp == lastUpdate)
            {
                return "<Results><LastUpdate>" + stamp + "</LastUpdate><NoChanges /></Results>";
            }
            StringBuilder result = new StringBuilder("<Results><Title>").Append(SecurityElement.Escape(web.Title)).Append("</Title><LastUpdate>")
                .Append(stamp).Append("</LastUpdate><Members>");
            foreach (SpUser user in web.WebUsers.Select(web.FindUser).Where(u => u != null))
            {
                result.Append("<Member ID=\"").Append(user.Id).Append("\" Name=\"").Append(SecurityElement.Escape(user.Name))
                    .Append("\" LoginName=\"").Append(SecurityElement.Escape(user.LoginName)).Append("\" Email=\"")
                    .Append(SecurityElement.Escape(user.Email)).Append("\" />");
            }
            result.Append("</Members>");
            foreach (SpList list in web.Lists)
            {
                result.Append("<List Name=\"").Append(SecurityElement.Escape(list.Title)).Append("\" ItemCount=\"").Append(list.Items.Count).Append("\" />");
            }
            return result.Append("</Results>").ToString();
        }

        static string Try(Action action)
        {
            try
            {
                action();
                return Ok;
            }
            catch (SoapException e)
            {
                return Error(2, "Failed: " + SecurityElement.Escape(e.Message));
            }
        }
    }
}
