// Stand-in for the SharePoint web services: the web part pages service (_vti_bin/WebPartPages.asmx),
// keeping the web parts (their XML) placed on the pages of the in-memory web.
using System;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.WebPartPages
{
    /// <summary>Whether a web part belongs to one user's view of the page or to everyone's.</summary>
    public enum Storage
    {
        None,
        Personal,
        Shared
    }

    public class WebPartPagesWebService : SoapServiceProxy
    {
        /// <summary>Places a web part (its XML must be well formed) on the page and returns its storage key.</summary>
        public Guid AddWebPart(string pageUrl, string webPartXml, Storage storage)
        {
            SpXml.Parse(webPartXml);
            return Call(web =>
            {
                SpWebPart part = new SpWebPart { Id = Guid.NewGuid(), Page = web.ToWebRelative(pageUrl), Xml = webPartXml, Storage = (int)storage };
                web.WebParts.Add(part);
                return part.Id;
            });
        }

        public void DeleteWebPart(string pageUrl, Guid storageKey, Storage storage)
        {
            Call(web => web.WebParts.Remove(web.GetWebPart(pageUrl, storageKey, (int)storage)));
        }

        public string GetWebPart(string pageurl, Guid storageKey, Storage storage)
        {
            return Call(web => web.GetWebPart(pageurl, storageKey, (int)storage).Xml);
        }

        public void SaveWebPart(string pageUrl, Guid storageKey, string webPartXml, Storage storage)
        {
            SpXml.Parse(webPartXml);
            Call(web =>
            {
                web.GetWebPart(pageUrl, storageKey, (int)storage).Xml = webPartXml;
            });
        }

        public XmlNode GetWebPartProperties(string pageUrl, Storage storage)
        {
            return Call(web =>
            {
                XmlElement parts = SpXml.Root("WebParts");
                foreach (SpWebPart part in web.WebPartsOn(pageUrl).Where(p => p.Storage == (int)storage))
                {
                    XmlElement element = SpXml.Add(parts, "WebPart", "ID", part.Id);
                    SpXml.Import(element, part.Xml);
                }
                return (XmlNode)parts;
            });
        }

        /// <summary>The page as a document holding all its web parts.</summary>
        public string GetWebPartPageDocument(string documentName)
        {
            return Call(web =>
            {
                StringBuilder page = new StringBuilder("<WebPartPage Url=\"" + SecurityElement.Escape(web.ToWebRelative(documentName)) + "\">");
                foreach (SpWebPart part in web.WebPartsOn(documentName))
                {
                    page.Append("<WebPartZoneItem ID=\"").Append(SpXml.Text(part.Id)).Append("\">").Append(part.Xml).Append("</WebPartZoneItem>");
                }
                return page.Append("</WebPartPage>").ToString();
            });
        }

        /// <summary>The parts on the target page that the provider part on the source page could connect to.</summary>
        public string GetWebPartCrossPageCompatibility(string sourcePageUrl, string sourcePageContents, string targetPageUrl,
            string targetPageContents, string providerPartID, string lcid)
        {
            return Call(web => Compatible(web, sourcePageUrl, targetPageUrl, providerPartID));
        }

        /// <summary>The other parts on the source page that the provider part could connect to.</summary>
        public string GetWebPartPageConnectionInfo(string sourcePageUrl, string sourcePageContents, string providerPartID, string lcid)
        {
            return Call(web => Compatible(web, sourcePageUrl, sourcePageUrl, providerPartID));
        }

        static string Compatible(SpWeb web, string sourcePageUrl, string targetPageUrl, string providerPartID)
        {
            Guid provider;
            if (!Guid.TryParse(providerPartID ?? "", out provider) || !web.WebPartsOn(sourcePageUrl).Any(p => p.Id == provider))
            {
                throw SpFault.Create("The web part " + providerPartID + " is not on page " + sourcePageUrl + ".");
            }
            StringBuilder result = new StringBuilder("<WebParts>");
            foreach (SpWebPart part in web.WebPartsOn(targetPageUrl).Where(p => p.Id != provider))
            {
                result.Append("<WebPart ID=\"").Append(SpXml.Text(part.Id)).Append("\" Title=\"")
                    .Append(SecurityElement.Escape(Title(part.Xml))).Append("\" />");
            }
            return result.Append("</WebParts>").ToString();
        }

        /// <summary>
        /// Rows of the list a data source names: a root element with a List attribute (title or
        /// ID) and optionally a CAML Where, answered as rowset XML text.
        /// </summary>
        public string GetXmlDataFromDataSource(string queryXml)
        {
            XmlElement source = SpXml.Parse(queryXml);
            string listName = SpXml.Attr(source, "List");
            if (listName == null)
            {
                throw SpFault.Create("The data source does not name a list.");
            }
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                XmlElement root = SpXml.RowsetRoot("xml", "");
                SpXml.AddSchema(root, list.Fields);
                SpXml.AddRows(root, list.Query(source, null, true, 0), list.Fields);
                return root.OuterXml;
            });
        }

        /// <summary>The HTML of a web part in edit mode: its title and content.</summary>
        public string RenderWebPartForEdit(string webPartXml)
        {
            XmlElement part = SpXml.Parse(webPartXml);
            XmlElement content = SpXml.Find(part, "Content");
            return "<div class=\"ms-WPBody\" title=\"" + SecurityElement.Escape(Title(webPartXml)) + "\">"
                   + (content == null ? "" : content.InnerText) + "</div>";
        }

        static string Title(string webPartXml)
        {
            XmlElement title = SpXml.Find(SpXml.Parse(webPartXml), "Title");
            return title == null ? "" : title.InnerText;
        }
    }
}
