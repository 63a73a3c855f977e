// Stand-in for the SharePoint web services: the lists service (_vti_bin/Lists.asmx), working on
// the lists, items, fields and attachments of the in-memory web.
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Lists
{
    public class Lists : SoapServiceProxy
    {
        public XmlNode AddList(string listName, string description, int templateID)
        {
            return Call(web => (XmlNode)SpNodes.List(new XmlDocument(), web.AddList(listName, description, templateID), true));
        }

        public void DeleteList(string listName)
        {
            Call(web =>
            {
                web.Lists.Remove(web.GetList(listName));
                web.LastModified = DateTime.Now;
            });
        }

        public XmlNode GetList(string listName)
        {
            return Call(web => (XmlNode)SpNodes.List(new XmlDocument(), web.GetList(listName), true));
        }

        public XmlNode GetListCollection()
        {
            return Call(web =>
            {
                XmlElement lists = SpXml.Root("Lists");
                foreach (SpList list in web.Lists)
                {
                    SpNodes.List(lists, list, false);
                }
                return (XmlNode)lists;
            });
        }

        public XmlNode GetListAndView(string listName, string viewName)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                XmlElement result = SpXml.Root("ListAndView");
                SpNodes.List(result, list, true);
                SpNodes.View(result, list, SpNodes.GetView(list, viewName), false);
                return (XmlNode)result;
            });
        }

        /// <summary>
        /// Items of the list as rows. The view (default when empty) gives the query, fields and row
        /// limit not passed in; QueryOptions may name a Folder and a recursive Scope.
        /// </summary>
        public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                SpView view = SpNodes.GetView(list, viewName);
                XmlNode effectiveQuery = query ?? SpNodes.ViewPart(view, "Query");
                XmlNode fields = viewFields ?? SpNodes.ViewPart(view, "ViewFields");
                int limit;
                if (!int.TryParse(rowLimit, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit))
                {
                    XmlElement viewLimit = SpNodes.ViewPart(view, "RowLimit");
                    limit = viewLimit == null ? 0 : int.Parse(viewLimit.InnerText, CultureInfo.InvariantCulture);
                }
                XmlElement folder = SpXml.Find(queryOptions, "Folder");
                string scope = SpXml.Attr(SpXml.Find(queryOptions, "ViewAttributes"), "Scope") ?? "";
                XmlElement result = SpXml.RowsetRoot("listitems", SpXml.SoapNs);
                SpXml.AddRows(result, list.Query(effectiveQuery, folder == null ? null : folder.InnerText,
                    scope.StartsWith("Recursive", StringComparison.OrdinalIgnoreCase), limit), list.ViewFields(fields));
                return (XmlNode)result;
            });
        }

        /// <summary>Items changed since the given time (all when empty) whose field named in Contains equals its value.</summary>
        public XmlNode GetListItemChanges(string listName, XmlNode viewFields, string since, XmlNode contains)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                DateTime from = string.IsNullOrEmpty(since) ? DateTime.MinValue : DateTime.Parse(since, CultureInfo.InvariantCulture);
                XmlElement fieldRef = SpXml.Find(contains, "FieldRef");
                XmlElement value = SpXml.Find(contains, "Value");
                XmlElement result = SpXml.RowsetRoot("listitems", SpXml.SoapNs);
                result.SetAttribute("TimeStamp", SpXml.Date(DateTime.Now));
                SpXml.AddRows(result, list.Items.Where(i => i.Modified >= from
                    && (fieldRef == null || string.Equals(i.Get(fieldRef.GetAttribute("Name")), value == null ? null : value.InnerText,
                        StringComparison.OrdinalIgnoreCase))), list.ViewFields(viewFields));
                return (XmlNode)result;
            });
        }

        /// <summary>
        /// Changes the list's Title/Description and adds, updates and deletes fields. A listVersion
        /// other than the list's current version is refused.
        /// </summary>
        public XmlNode UpdateList(string listName, XmlNode listProperties, XmlNode newFields, XmlNode updateFields, XmlNode deleteFields, string listVersion)
        {
            return Call(web =>
            {
                SpList list = web.GetList(listName);
                if (!string.IsNullOrEmpty(listVersion) && listVersion != list.Version.ToString(CultureInfo.InvariantCulture))
                {
                    throw SpFault.Create("The list has been changed since version " + listVersion + " (now " + list.Version + ").");
                }
                XmlElement properties = SpXml.Find(listProperties, "List");
                if (properties != null)
                {
                    string title = SpXml.Attr(properties, "Title");
                    if (!string.IsNullOrEmpty(title))
                    {
                        list.Title = title;
                    }
                    list.Description = SpXml.Attr(properties, "Description") ?? list.Description;
                }
                XmlElement results = SpXml.Root("Results");
                FieldChanges(SpXml.Add(results, "NewFields"), list, newFields, (field, name) =>
                {
                    if (list.FindField(name) != null)
                    {
                        throw SpFault.Create("A field named '" + name + "' already exists.");
                    }
                    SpField added = new SpField(name, field.GetAttribute("DisplayName"), field.GetAttribute("Type"), false);
                    added.DisplayName = added.DisplayName.Length == 0 ? name : added.DisplayName;
                    added.Type = added.Type.Length == 0 ? "Text" : added.Type;
                    list.Fields.Add(added);
                    return added;
                });
                FieldChanges(SpXml.Add(results, "UpdateFields"), list, updateFields, (field, name) =>
                {
                    SpField existing = GetField(list, name);
                    existing.DisplayName = SpXml.Attr(field, "DisplayName") ?? existing.DisplayName;
                    existing.Type = SpXml.Attr(field, "Type") ?? existing.Type;
                    existing.Description = SpXml.Attr(field, "Description") ?? existing.Description;
                    existing.Required = "TRUE".Equals(SpXml.Attr(field, "Required") ?? (existing.Required ? "TRUE" : ""), StringComparison.OrdinalIgnoreCase);
                    return existing;
                });
                FieldChanges(SpXml.Add(results, "DeleteFields"), list, deleteFields, (field, name) =>
                {
                    SpField existing = GetField(list, name);
                    if (existing.ReadOnly || existing.Name == "Title")
                    {
                        throw SpFault.Create("The field '" + name + "' cannot be deleted.");
                    }
                    list.Fields.Remove(existing);
                    foreach (SpItem item in list.Items)
                    {
                        item.Values.Remove(existing.Name);
                    }
                    return existing;
                });
                list.Version++;
                list.Touch();
                SpNodes.List(results, list, false);
                return (XmlNode)results;
            });
        }

        static SpField GetField(SpList list, string name)
        {
            SpField field = list.FindField(name);
            if (field == null)
            {
                throw SpFault.Create("The field '" + name + "' does not exist in list " + list.Title + ".");
            }
            return field;
        }

        /// <summary>Runs change for each Field under fields and reports each under its Method ID.</summary>
        static void FieldChanges(XmlElement report, SpList list, XmlNode fields, Func<XmlElement, string, SpField> change)
        {
            foreach (XmlElement field in SpXml.Descendants(fields, "Field").ToList())
            {
                XmlElement method = SpXml.Add(report, "Method", "ID", SpXml.Attr(field.ParentNode, "ID") ?? "");
                string name = SpXml.Attr(field, "Name") ?? SpXml.Attr(field, "DisplayName") ?? "";
                try
                {
                    SpField changed = change(field, name);
                    SpXml.AddText(method, "ErrorCode", "0x00000000");
                    SpXml.AddField(method, changed);
                }
                catch (System.Web.Services.Protocols.SoapException e)
                {
                    SpXml.AddText(method, "ErrorCode", "0x81020014");
                    SpXml.AddText(method, "ErrorText", e.Message);
                }
            }
        }

        public XmlNode UpdateListItems(string listName, XmlNode updates)
        {
            return Call(web => SpNodes.ApplyBatch(web, web.GetList(listName), updates, User));
        }

        /// <summary>Adds an attachment to an item and returns its URL; the name must be a plain file name.</summary>
        public string AddAttachment(string listName, string listItemID, string fileName, byte[] attachment)
        {
            return Call(web =>
            {
                SpItem item = web.GetList(listName).GetItem(listItemID);
                SpList.CheckName(fileName);
                if (item.Attachments.ContainsKey(fileName))
                {
                    throw SpFault.Create("The attachment '" + fileName + "' already exists.");
                }
                item.Attachments[fileName] = attachment ?? new byte[0];
                item.Touch(User);
                return item.AttachmentUrl(fileName);
            });
        }

        public void DeleteAttachment(string listName, string listItemID, string url)
        {
            Call(web =>
            {
                SpItem item = web.GetList(listName).GetItem(listItemID);
                string name = Uri.UnescapeDataString(url.Substring(url.LastIndexOf('/') + 1));
                if (!item.Attachments.Remove(name))
                {
                    throw SpFault.Create("The attachment '" + url + "' does not exist.");
                }
                item.Touch(User);
            });
        }

        public XmlNode GetAttachmentCollection(string listName, string listItemID)
        {
            return Call(web =>
            {
                SpItem item = web.GetList(listName).GetItem(listItemID);
                XmlElement attachments = SpXml.Root("Attachments");
                foreach (string name in item.Attachments.Keys)
                {
                    SpXml.AddText(attachments, "Attachment", item.AttachmentUrl(name));
                }
                return (XmlNode)attachments;
            });
        }
    }
}
