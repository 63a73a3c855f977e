// Stand-in for the SharePoint web services: the webs service (_vti_bin/Webs.asmx), describing the
// webs of the in-memory server.
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Webs
{
    public class Webs : SoapServiceProxy
    {
        /// <summary>Every web of the site collection, its root web first.</summary>
        public XmlNode GetAllSubWebCollection()
        {
            return Call(web => WebList(web.Site.WebAndDescendants));
        }

        /// <summary>The direct sub-webs of the addressed web.</summary>
        public XmlNode GetWebCollection()
        {
            return Call(web => WebList(web.Webs));
        }

        public XmlNode GetWeb(string webUrl)
        {
            return Call(web =>
            {
                SpWeb target = webUrl == "." || string.IsNullOrEmpty(webUrl) ? web : web.Server.GetWeb(webUrl);
                return (XmlNode)SpXml.Root("Web", "Title", target.Title, "Url", target.Url, "Description", target.Description,
                    "Language", target.Language, "Theme", "", "LastModified", target.LastModified);
            });
        }

        public XmlNode GetListTemplates()
        {
            return Call(web =>
            {
                XmlElement templates = SpXml.Root("ListTemplates");
                foreach (ListTemplateInfo t in SharePointServer.ListTemplates)
                {
                    SpXml.Add(templates, "ListTemplate", "Name", t.Name, "DisplayName", t.Title, "Type", t.Type,
                        "BaseType", t.BaseType, "Description", t.Title);
                }
                return (XmlNode)templates;
            });
        }

        /// <summary>The URL of the web holding the page.</summary>
        public string WebUrlFromPageUrl(string pageUrl)
        {
            return Call(web => web.Server.GetWeb(pageUrl).Url);
        }

        static XmlNode WebList(System.Collections.Generic.IEnumerable<SpWeb> webs)
        {
            XmlElement list = SpXml.Root("Webs");
            foreach (SpWeb web in webs)
            {
                SpXml.Add(list, "Web", "Title", web.Title, "Url", web.Url);
            }
            return list;
        }
    }
}
