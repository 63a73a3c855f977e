// Stand-in for the SharePoint web services: the sites service (_vti_bin/Sites.asmx), listing the
// in-memory server's site templates.
using System.Linq;
using SharePointServices.Server;

namespace SharePointServices.Sites
{
    public class Template
    {
        public int ID;
        public string Name;
        public string Title;
        public string Description;
        public bool IsHidden;
        public bool IsCustom;
    }

    public class Sites : SoapServiceProxy
    {
        /// <summary>The templates for language LCID (none when the language is not installed); returns 0.</summary>
        public uint GetSiteTemplates(uint LCID, out Template[] TemplateList)
        {
            TemplateList = Call(web => web.Server.Languages.Contains(LCID)
                ? SharePointServer.SiteTemplates.Select(t => new Template { ID = t.Id, Name = t.Name, Title = t.Title, Description = t.Description }).ToArray()
                : new Template[0]);
            return 0;
        }
    }
}
