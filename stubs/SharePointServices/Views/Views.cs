// Stand-in for the SharePoint web services: the views service (_vti_bin/Views.asmx), keeping the
// views of the in-memory lists (their query, fields, row limit and HTML parts).
using System;
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Views
{
    public class Views : SoapServiceProxy
    {
        public XmlNode AddView(string listName, string viewName, XmlNode viewFields, XmlNode query, XmlNode rowLimit, string type, bool makeViewDefault)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                if (string.IsNullOrEmpty(viewName) || list.Views.Any(v => v.Name.Equals(viewName, StringComparison.OrdinalIgnoreCase)))
                {
                    throw SpFault.Create("A view needs a name not used in list " + list.Title + ".");
                }
                SpView view = new SpView
                {
                    Id = Guid.NewGuid(),
                    Name = viewName,
                    Type = string.IsNullOrEmpty(type) ? "HTML" : type,
                    Url = list.FormsFolder + new string(viewName.Where(char.IsLetterOrDigit).ToArray()) + ".aspx"
                };
                SpNodes.SetViewPart(view, "ViewFields", viewFields);
                SpNodes.SetViewPart(view, "Query", query);
                SpNodes.SetViewPart(view, "RowLimit", rowLimit);
                list.Views.Add(view);
                if (makeViewDefault)
                {
                    MakeDefault(list, view);
                }
                return (XmlNode)SpNodes.View(new XmlDocument(), list, view, false);
            });
        }

        /// <summary>Deletes a view; the default view cannot be deleted.</summary>
        public void DeleteView(string listName, string viewName)
        {
            Call(web =>
            {
                SpList list = web.GetList(listName);
                SpView view = SpNodes.GetView(list, viewName);
                if (view.IsDefault)
                {
                    throw SpFault.Create("The default view of list " + list.Title + " cannot be deleted.");
                }
                list.Views.Remove(view);
            });
        }

        public XmlNode GetView(string listName, string viewName)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                return (XmlNode)SpNodes.View(new XmlDocument(), list, SpNodes.GetView(list, viewName), false);
            });
        }

        public XmlNode GetViewCollection(string listName)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                XmlElement views = SpXml.Root("Views");
                foreach (SpView view in list.Views)
                {
                    SpXml.Add(views, "View", "Name", view.Id, "DefaultView", view.IsDefault ? "TRUE" : null, "Type", view.Type,
                        "DisplayName", view.Name, "Url", list.Web.ServerRelativeUrl.TrimEnd('/') + "/" + view.Url);
                }
                return (XmlNode)views;
            });
        }

        public XmlNode GetViewHtml(string listName, string viewName)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                return (XmlNode)SpNodes.View(new XmlDocument(), list, SpNodes.GetView(list, viewName), true);
            });
        }

        /// <summary>Replaces the parts passed (null leaves a part as it is); ViewProperties may rename or make default.</summary>
        public XmlNode UpdateView(string listName, string viewName, XmlNode viewProperties, XmlNode query, XmlNode viewFields,
            XmlNode aggregations, XmlNode formats, XmlNode rowLimit)
        {
            return UpdateViewHtml(listName, viewName, viewProperties, null, null, null, null, null, null, query, viewFields,
                aggregations, formats, rowLimit);
        }

        public XmlNode UpdateViewHtml(string listName, string viewName, XmlNode viewProperties, XmlNode toolbar, XmlNode viewHeader,
            XmlNode viewBody, XmlNode viewFooter, XmlNode viewEmpty, XmlNode rowLimitExceeded, XmlNode query, XmlNode viewFields,
            XmlNode aggregations, XmlNode formats, XmlNode rowLimit)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                SpView view = SpNodes.GetView(list, viewName);
                XmlElement properties = SpXml.Find(viewProperties, "View");
                if (properties != null)
                {
                    view.Name = SpXml.Attr(properties, "DisplayName") ?? view.Name;
                    view.Type = SpXml.Attr(properties, "Type") ?? view.Type;
                    if ("TRUE".Equals(SpXml.Attr(properties, "DefaultView"), StringComparison.OrdinalIgnoreCase))
                    {
                        MakeDefault(list, view);
                    }
                }
                SpNodes.SetViewPart(view, "Toolbar", toolbar);
                SpNodes.SetViewPart(view, "ViewHeader", viewHeader);
                SpNodes.SetViewPart(view, "ViewBody", viewBody);
                SpNodes.SetViewPart(view, "ViewFooter", viewFooter);
                SpNodes.SetViewPart(view, "ViewEmpty", viewEmpty);
                SpNodes.SetViewPart(view, "RowLimitExceeded", rowLimitExceeded);
                SpNodes.SetViewPart(view, "Query", query);
                SpNodes.SetViewPart(view, "ViewFields", viewFields);
                SpNodes.SetViewPart(view, "Aggregations", aggregations);
                SpNodes.SetViewPart(view, "Formats", formats);
                SpNodes.SetViewPart(view, "RowLimit", rowLimit);
                return (XmlNode)SpNodes.View(new XmlDocument(), list, view, toolbar != null || viewBody != null || viewHeader != null);
            });
        }

        static void MakeDefault(SpList list, SpView view)
        {
            foreach (SpView other in list.Views)
            {
                other.IsDefault = other == view;
            }
        }
    }
}
