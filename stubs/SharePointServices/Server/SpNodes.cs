// Stand-in for the SharePoint web services: the XML the services give for lists and views, and
// the CAML batch of item updates that several services take.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services.Protocols;
using System.Xml;

namespace SharePointServices.Server
{
    public static class SpNodes
    {
        /// <summary>
        /// A &lt;List&gt; element for list under parent (a document for a new root); ID and Name hold
        /// its GUID, RootFolder its server-relative URL.
        /// </summary>
        public static XmlElement List(XmlNode parent, SpList list, bool withFields)
        {
            SpView view = list.DefaultView;
            XmlElement element = SpXml.Add(parent, "List", "ID", list.Id, "Name", list.Id, "Title", list.Title,
                "Description", list.Description, "RootFolder", list.ServerRelativeRootFolder, "BaseType", list.BaseType,
                "ServerTemplate", list.TemplateId, "Created", list.Created, "Modified", list.LastModified,
                "ItemCount", list.Items.Count, "Version", list.Version,
                "DefaultViewUrl", view == null ? "" : list.Web.ServerRelativeUrl.TrimEnd('/') + "/" + view.Url,
                "WebFullUrl", list.Web.ServerRelativeUrl, "WebId", list.Web.Id);
            if (withFields)
            {
                XmlElement fields = SpXml.Add(element, "Fields");
                foreach (SpField field in list.Fields)
                {
                    SpXml.AddField(fields, field);
                }
            }
            return element;
        }

        public static SpView GetView(SpList list, string name)
        {
            Guid id;
            SpView view = string.IsNullOrEmpty(name) ? list.DefaultView
                : Guid.TryParse(name, out id) ? list.Views.FirstOrDefault(v => v.Id == id)
                : list.Views.FirstOrDefault(v => v.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (view == null)
            {
                throw SpFault.Create("The view '" + name + "' does not exist in list " + list.Title + ".");
            }
            return view;
        }

        static readonly string[] DefinitionParts = { "Query", "ViewFields", "RowLimit", "Aggregations", "Formats" };
        static readonly string[] HtmlParts = { "Toolbar", "ViewHeader", "ViewBody", "ViewFooter", "ViewEmpty", "RowLimitExceeded" };

        /// <summary>A &lt;View&gt; element with its definition, and with its HTML parts when withHtml.</summary>
        public static XmlElement View(XmlNode parent, SpList list, SpView view, bool withHtml)
        {
            XmlElement element = SpXml.Add(parent, "View", "Name", view.Id, "DefaultView", view.IsDefault ? "TRUE" : null,
                "Type", view.Type, "DisplayName", view.Name, "Url", list.Web.ServerRelativeUrl.TrimEnd('/') + "/" + view.Url);
            foreach (string part in withHtml ? HtmlParts.Concat(DefinitionParts) : DefinitionParts)
            {
                string xml;
                if (view.Parts.TryGetValue(part, out xml))
                {
                    SpXml.Import(element, xml);
                }
            }
            return element;
        }

        /// <summary>Stores node as the named part of a view; a node not named like the part is wrapped in it.</summary>
        public static void SetViewPart(SpView view, string part, XmlNode node)
        {
            if (node != null)
            {
                view.Parts[part] = node.LocalName == part ? node.OuterXml : "<" + part + ">" + node.OuterXml + "</" + part + ">";
            }
        }

        public static XmlElement ViewPart(SpView view, string part)
        {
            string xml;
            return view.Parts.TryGetValue(part, out xml) ? SpXml.Parse(xml) : null;
        }

        /// <summary>
        /// Applies a CAML batch (&lt;Batch&gt;&lt;Method ID Cmd [List]&gt;&lt;Field Name&gt;value...) to list, or
        /// to the list each Method names. Cmd is New, Update or Delete; a New with FSObjType 1 makes
        /// the folder BaseName. Stops at the first error unless the batch has OnError="Continue".
        /// </summary>
        public static XmlNode ApplyBatch(SpWeb web, SpList fixedList, XmlNode updates, string user)
        {
            XmlElement batch = SpXml.Find(updates, "Batch") ?? updates as XmlElement ?? (updates as XmlDocument)?.DocumentElement;
            XmlElement results = SpXml.RowsetRoot("Results", SpXml.SoapNs);
            bool continueOnError = "Continue".Equals(SpXml.Attr(batch, "OnError"), StringComparison.OrdinalIgnoreCase);
            string rootFolder = SpXml.Attr(batch, "RootFolder");
            foreach (XmlElement method in SpXml.Descendants(batch, "Method"))
            {
                string cmd = method.GetAttribute("Cmd");
                XmlElement result = SpXml.Add(results, "Result", "ID", method.GetAttribute("ID") + "," + cmd);
                try
                {
                    SpList list = fixedList ?? web.GetList(method.GetAttribute("List"));
                    Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (XmlElement field in SpXml.Children(method, "Field"))
                    {
                        values[field.GetAttribute("Name")] = field.InnerText;
                    }
                    SpItem item = null;
                    switch (cmd)
                    {
                        case "New":
                            if (Take(values, "FSObjType") == "1")
                            {
                                string parent = string.IsNullOrEmpty(rootFolder) ? list.RootFolder : web.ToWebRelative(rootFolder);
                                item = list.CreateFolder(parent + "/" + Take(values, "BaseName"), false, user);
                            }
                            else
                            {
                                Take(values, "ID");
                                item = list.AddItem(rootFolder, values, user);
                            }
                            break;
                        case "Update":
                            item = list.GetItem(Take(values, "ID"));
                            Take(values, "FileRef");
                            foreach (var value in values)
                            {
                                item.Set(value.Key, value.Value);
                            }
                            item.Touch(user);
                            break;
                        case "Delete":
                            string fileRef = Take(values, "FileRef");
                            item = string.IsNullOrEmpty(fileRef) ? list.GetItem(Take(values, "ID")) : list.FindByUrl(fileRef);
                            if (item == null)
                            {
                                throw SpFault.Create("The item '" + fileRef + "' does not exist.");
                            }
                            list.Delete(item);
                            item = null;
                            break;
                        default:
                            throw SpFault.Create("The batch command '" + cmd + "' is not New, Update or Delete.");
                    }
                    SpXml.AddText(result, "ErrorCode", "0x00000000");
                    if (item != null)
                    {
                        result.AppendChild(SpXml.Row(results.OwnerDocument, item, list.Fields));
                    }
                }
                catch (SoapException e)
                {
                    SpXml.AddText(result, "ErrorCode", "0x81020014");
                    SpXml.AddText(result, "ErrorText", e.Message);
                    if (!continueOnError)
                    {
                        break;
                    }
                }
            }
            return results;
        }

        static string Take(Dictionary<string, string> values, string name)
        {
            string value;
            if (values.TryGetValue(name, out value))
            {
                values.Remove(name);
            }
            return value;
        }
    }
}
