// Stand-in for the SharePoint web services: a list or document library of the in-memory server,
// with its fields, items (files and folders in a library), versions and views.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace SharePointServices.Server
{
    public class SpList
    {
        internal SpList(SpWeb web, string title, string description, ListTemplateInfo template)
        {
            Web = web;
            Id = Guid.NewGuid();
            Title = title;
            Description = description ?? "";
            TemplateId = template.Type;
            BaseType = template.BaseType;
            RootFolder = template.Folder + title;
            Created = LastModified = DateTime.Now;
            Version = 1;
            Items = new List<SpItem>();
            Views = new List<SpView>();
            Permissions = new List<SpPermission>();
            Fields = new List<SpField>
            {
                new SpField("ID", "ID", "Counter", true),
                new SpField("Title", "Title", "Text", false),
                new SpField("Created", "Created", "DateTime", true),
                new SpField("Modified", "Modified", "DateTime", true),
                new SpField("Author", "Created By", "User", true),
                new SpField("Editor", "Modified By", "User", true),
                new SpField("GUID", "GUID", "Guid", true),
                new SpField("FileRef", "URL Path", "Lookup", true),
                new SpField("FileLeafRef", "Name", "File", true),
                new SpField("FSObjType", "Item Type", "Lookup", true),
                new SpField("EncodedAbsUrl", "Encoded Absolute URL", "Computed", true),
            };
            foreach (string field in template.Fields)
            {
                Fields.Add(new SpField(field, field, field.EndsWith("Date") || field == "Expires" ? "DateTime" : "Text", false));
            }
            if (IsDocumentLibrary)
            {
                Fields.Add(new SpField("File_x0020_Size", "File Size", "Lookup", true));
                Fields.Add(new SpField("CheckoutUser", "Checked Out To", "User", true));
            }
            SpView view = new SpView { Id = Guid.NewGuid(), Name = IsDocumentLibrary ? "All Documents" : "All Items", Type = "HTML", IsDefault = true };
            view.Url = FormsFolder + "AllItems.aspx";
            view.Parts["ViewFields"] = IsDocumentLibrary
                ? "<ViewFields><FieldRef Name=\"FileLeafRef\" /><FieldRef Name=\"Modified\" /><FieldRef Name=\"Editor\" /></ViewFields>"
                : "<ViewFields><FieldRef Name=\"Title\" /></ViewFields>";
            view.Parts["RowLimit"] = "<RowLimit Paged=\"TRUE\">100</RowLimit>";
            Views.Add(view);
        }

        public SpWeb Web { get; private set; }
        public Guid Id { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int TemplateId { get; private set; }
        /// <summary>0 = GenericList, 1 = DocumentLibrary.</summary>
        public int BaseType { get; private set; }
        /// <summary>Web-relative URL of the list's root folder, e.g. "Shared Documents" or "Lists/Tasks".</summary>
        public string RootFolder { get; private set; }
        public string ServerRelativeRootFolder
        {
            get { return Web.Path + "/" + RootFolder; }
        }

        public DateTime Created { get; private set; }
        public DateTime LastModified { get; set; }
        /// <summary>Schema version, raised by each UpdateList.</summary>
        public int Version { get; set; }
        public List<SpField> Fields { get; private set; }
        public List<SpItem> Items { get; private set; }
        public List<SpView> Views { get; private set; }
        public List<SpPermission> Permissions { get; private set; }

        int _nextItemId = 1;

        public bool IsDocumentLibrary
        {
            get { return BaseType == 1; }
        }

        public string BaseTypeName
        {
            get { return IsDocumentLibrary ? "DocumentLibrary" : "GenericList"; }
        }

        /// <summary>Web-relative folder of the list's forms and view pages, ending in "/".</summary>
        public string FormsFolder
        {
            get { return RootFolder + (IsDocumentLibrary ? "/Forms/" : "/"); }
        }

        public SpView DefaultView
        {
            get { return Views.FirstOrDefault(v => v.IsDefault) ?? Views.FirstOrDefault(); }
        }

        public SpField FindField(string name)
        {
            return Fields.FirstOrDefault(f => f.Name.Equals(name ?? "", StringComparison.OrdinalIgnoreCase))
                   ?? Fields.FirstOrDefault(f => f.DisplayName.Equals(name ?? "", StringComparison.OrdinalIgnoreCase));
        }

        // ------------------------------------------------------------------ items

        public SpItem FindItem(int id)
        {
            return Items.FirstOrDefault(i => i.Id == id);
        }

        public SpItem GetItem(string id)
        {
            int value;
            SpItem item = int.TryParse(id, out value) ? FindItem(value) : null;
            if (item == null)
            {
                throw SpFault.Create("Item " + id + " does not exist in list " + Title + ".");
            }
            return item;
        }

        public SpItem FindByUrl(string webRelativeUrl)
        {
            string url = Web.ToWebRelative(webRelativeUrl);
            return Items.FirstOrDefault(i => i.Url.Equals(url, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds a list item (not a file) in the root folder, or in folder when given.</summary>
        public SpItem AddItem(string folder, IDictionary<string, string> values, string user)
        {
            if (IsDocumentLibrary)
            {
                throw SpFault.Create("Items of document library " + Title + " are added as files.");
            }
            string parent = string.IsNullOrEmpty(folder) ? RootFolder : Web.ToWebRelative(folder);
            if (!IsFolderUrl(parent))
            {
                throw SpFault.Create("The folder '" + folder + "' does not exist in list " + Title + ".");
            }
            SpItem item = NewItem(parent, "", false, user);
            item.Name = item.Id + "_.000";
            foreach (var value in values)
            {
                item.Set(value.Key, value.Value);
            }
            return item;
        }

        SpItem NewItem(string parentUrl, string name, bool isFolder, string user)
        {
            SpItem item = new SpItem(this, _nextItemId++, parentUrl, name, isFolder, user);
            Items.Add(item);
            LastModified = DateTime.Now;
            return item;
        }

        /// <summary>Whether url is the root folder or a folder item of this list.</summary>
        public bool IsFolderUrl(string url)
        {
            string path = Web.ToWebRelative(url);
            if (path.Equals(RootFolder, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            SpItem item = FindByUrl(path);
            return item != null && item.IsFolder;
        }

        void CheckLibrary()
        {
            if (!IsDocumentLibrary)
            {
                throw SpFault.Create("The list " + Title + " is not a document library.");
            }
        }

        static readonly char[] InvalidNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '#', '{', '}', '%', '~', '&' };

        /// <summary>Checks a file or folder name as the server does.</summary>
        public static void CheckName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(InvalidNameChars) >= 0 || name.StartsWith(".") || name.EndsWith("."))
            {
                throw SpFault.Create("The file or folder name '" + name + "' contains characters that are not permitted.");
            }
        }

        /// <summary>Creates the folder at url (web-relative), and when createParents its missing parents.</summary>
        public SpItem CreateFolder(string url, bool createParents, string user)
        {
            string path = Web.ToWebRelative(url);
            SpItem existing = FindByUrl(path);
            if (existing != null)
            {
                if (!existing.IsFolder)
                {
                    throw SpFault.Create("A file with the name '" + path + "' already exists.");
                }
                return existing;
            }
            if (!path.StartsWith(RootFolder + "/", StringComparison.OrdinalIgnoreCase))
            {
                throw SpFault.Create("The folder '" + path + "' is not in list " + Title + ".");
            }
            int slash = path.LastIndexOf('/');
            string parent = path.Substring(0, slash);
            string name = path.Substring(slash + 1);
            CheckName(name);
            if (!IsFolderUrl(parent))
            {
                if (!createParents)
                {
                    throw SpFault.Create("The folder '" + parent + "' does not exist.");
                }
                CreateFolder(parent, true, user);
            }
            return NewItem(parent, name, true, user);
        }

        /// <summary>
        /// Stores content as the file at url (web-relative). A new file gets version 1.0; an
        /// existing one, when overwrite is allowed and it is not checked out to someone else,
        /// gets a new major version.
        /// </summary>
        public SpItem PutFile(string url, byte[] content, bool createFolders, bool overwrite, string user, string comment)
        {
            CheckLibrary();
            string path = Web.ToWebRelative(url);
            int slash = path.LastIndexOf('/');
            string parent = slash < 0 ? "" : path.Substring(0, slash);
            string name = path.Substring(slash + 1);
            CheckName(name);
            if (!parent.Equals(RootFolder, StringComparison.OrdinalIgnoreCase)
                && !parent.StartsWith(RootFolder + "/", StringComparison.OrdinalIgnoreCase))
            {
                throw SpFault.Create("The file '" + path + "' is not in document library " + Title + ".");
            }
            SpItem item = FindByUrl(path);
            if (item != null)
            {
                if (item.IsFolder)
                {
                    throw SpFault.Create("A folder with the name '" + path + "' already exists.");
                }
                if (!overwrite)
                {
                    throw SpFault.Create("A file with the name '" + path + "' already exists.");
                }
                if (item.CheckedOutTo != null && !item.CheckedOutTo.Equals(user, StringComparison.OrdinalIgnoreCase))
                {
                    throw SpFault.Create("The file '" + path + "' is checked out for editing by " + item.CheckedOutTo + ".");
                }
            }
            else
            {
                if (!IsFolderUrl(parent))
                {
                    if (!createFolders)
                    {
                        throw SpFault.Create("The folder '" + parent + "' does not exist.");
                    }
                    CreateFolder(parent, true, user);
                }
                item = NewItem(parent, name, false, user);
            }
            item.AddVersion(content, user, comment);
            return item;
        }

        /// <summary>Deletes an item; a folder goes with everything in it.</summary>
        public void Delete(SpItem item)
        {
            if (item.CheckedOutTo != null)
            {
                throw SpFault.Create("The file '" + item.Url + "' is checked out for editing by " + item.CheckedOutTo + ".");
            }
            Items.RemoveAll(i => i == item || i.Url.StartsWith(item.Url + "/", StringComparison.OrdinalIgnoreCase));
            LastModified = DateTime.Now;
        }

        /// <summary>Moves (renames) an item, with everything in it, to newUrl in this list.</summary>
        public void Move(SpItem item, string newUrl, bool createFolders, string user)
        {
            string path = Web.ToWebRelative(newUrl);
            if (FindByUrl(path) != null)
            {
                throw SpFault.Create("The destination '" + path + "' already exists.");
            }
            int slash = path.LastIndexOf('/');
            string parent = slash < 0 ? "" : path.Substring(0, slash);
            string name = path.Substring(slash + 1);
            CheckName(name);
            if (!IsFolderUrl(parent))
            {
                if (!createFolders)
                {
                    throw SpFault.Create("The folder '" + parent + "' does not exist.");
                }
                CreateFolder(parent, true, user);
            }
            string oldUrl = item.Url;
            foreach (SpItem child in Items.Where(i => i.ParentUrl.Equals(oldUrl, StringComparison.OrdinalIgnoreCase)
                                                      || i.ParentUrl.StartsWith(oldUrl + "/", StringComparison.OrdinalIgnoreCase)))
            {
                child.ParentUrl = path + child.ParentUrl.Substring(oldUrl.Length);
            }
            item.ParentUrl = parent;
            item.Name = name;
            item.Touch(user);
        }

        // ------------------------------------------------------------------ queries

        /// <summary>
        /// Items matching a CAML Where (or Query) element, in folder (all items when recursive),
        /// ordered by the OrderBy of query, at most rowLimit (0 = all).
        /// </summary>
        public List<SpItem> Query(XmlNode query, string folder, bool recursive, int rowLimit)
        {
            IEnumerable<SpItem> items = Items;
            if (!recursive)
            {
                string parent = string.IsNullOrEmpty(folder) ? RootFolder : Web.ToWebRelative(folder);
                items = items.Where(i => i.ParentUrl.Equals(parent, StringComparison.OrdinalIgnoreCase));
            }
            XmlElement where = SpXml.Find(query, "Where");
            if (where != null)
            {
                items = items.Where(i => Caml.Match(where, i));
            }
            XmlElement orderBy = SpXml.Find(query, "OrderBy");
            List<SpItem> result = items.ToList();
            if (orderBy != null)
            {
                foreach (XmlElement fieldRef in SpXml.Children(orderBy, "FieldRef").Reverse())
                {
                    string name = fieldRef.GetAttribute("Name");
                    bool descending = "FALSE".Equals(fieldRef.GetAttribute("Ascending"), StringComparison.OrdinalIgnoreCase);
                    result = (descending ? result.OrderByDescending(i => i.Get(name), Caml.Comparer)
                                         : result.OrderBy(i => i.Get(name), Caml.Comparer)).ToList();
                }
            }
            return rowLimit > 0 ? result.Take(rowLimit).ToList() : result;
        }

        /// <summary>Field names named by FieldRef elements under viewFields; all fields when there are none.</summary>
        public List<SpField> ViewFields(XmlNode viewFields)
        {
            List<SpField> fields = SpXml.Descendants(viewFields, "FieldRef")
                .Select(f => FindField(f.GetAttribute("Name"))).Where(f => f != null).ToList();
            if (fields.Count == 0)
            {
                return Fields.ToList();
            }
            if (!fields.Any(f => f.Name == "ID"))
            {
                fields.Insert(0, FindField("ID"));
            }
            return fields;
        }

        public void Touch()
        {
            LastModified = DateTime.Now;
            Web.LastModified = LastModified;
        }
    }

    public class SpField
    {
        public SpField(string name, string displayName, string type, bool readOnly)
        {
            Name = name;
            DisplayName = displayName;
            Type = type;
            ReadOnly = readOnly;
        }

        /// <summary>Internal name; rows carry it as "ows_" + Name.</summary>
        public string Name;
        public string DisplayName;
        public string Type;
        public bool ReadOnly;
        public bool Required;
        public string Description = "";

        /// <summary>XML data type of the field in a rowset schema.</summary>
        public string DataType
        {
            get
            {
                switch (Type)
                {
                    case "Counter":
                    case "Integer":
                        return "i4";
                    case "Number":
                        return "float";
                    case "DateTime":
                        return "datetime";
                    case "Boolean":
                        return "boolean";
                    default:
                        return "string";
                }
            }
        }
    }

    public class SpItem
    {
        internal SpItem(SpList list, int id, string parentUrl, string name, bool isFolder, string user)
        {
            List = list;
            Id = id;
            UniqueId = Guid.NewGuid();
            ParentUrl = parentUrl;
            Name = name;
            IsFolder = isFolder;
            Created = Modified = DateTime.Now;
            Author = Editor = user;
            Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Versions = new List<SpVersion>();
            Attachments = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        }

        public SpList List { get; private set; }
        public int Id { get; private set; }
        public Guid UniqueId { get; private set; }
        /// <summary>Web-relative URL of the folder holding the item.</summary>
        public string ParentUrl { get; set; }
        /// <summary>File or folder name (for list items "{ID}_.000").</summary>
        public string Name { get; set; }
        public bool IsFolder { get; private set; }
        public DateTime Created { get; private set; }
        public DateTime Modified { get; set; }
        public string Author { get; private set; }
        public string Editor { get; set; }
        public string CheckedOutTo { get; set; }
        /// <summary>Values of the editable fields by internal name.</summary>
        public Dictionary<string, string> Values { get; private set; }
        /// <summary>All versions of a file, the current one last.</summary>
        public List<SpVersion> Versions { get; private set; }
        public Dictionary<string, byte[]> Attachments { get; private set; }

        /// <summary>Web-relative URL, e.g. "Shared Documents/a/b.txt".</summary>
        public string Url
        {
            get { return ParentUrl + "/" + Name; }
        }

        public string AbsoluteUrl
        {
            get { return List.Web.Url + "/" + Url; }
        }

        public string AttachmentUrl(string name)
        {
            return List.Web.Url + "/" + List.RootFolder + "/Attachments/" + Id + "/" + name;
        }

        public byte[] Content
        {
            get { return Versions.Count == 0 ? null : Versions[Versions.Count - 1].Content; }
        }

        public SpVersion CurrentVersion
        {
            get { return Versions.Count == 0 ? null : Versions[Versions.Count - 1]; }
        }

        public void AddVersion(byte[] content, string user, string comment)
        {
            int major = Versions.Count == 0 ? 1 : int.Parse(CurrentVersion.Label.Split('.')[0], CultureInfo.InvariantCulture) + 1;
            Versions.Add(new SpVersion
            {
                Label = major + ".0",
                Content = content ?? new byte[0],
                Created = DateTime.Now,
                CreatedBy = user,
                Comments = comment ?? ""
            });
            Touch(user);
        }

        public void Touch(string user)
        {
            Modified = DateTime.Now;
            Editor = user;
            List.Touch();
        }

        public void Set(string field, string value)
        {
            SpField f = List.FindField(field);
            if (f == null)
            {
                throw SpFault.Create("Field '" + field + "' does not exist in list " + List.Title + ".");
            }
            if (f.ReadOnly)
            {
                throw SpFault.Create("Field '" + field + "' is read-only.");
            }
            Values[f.Name] = value;
        }

        /// <summary>A field's value as rows show it; computed fields are made from the item.</summary>
        public string Get(string field)
        {
            SpField f = List.FindField(field);
            string name = f == null ? field : f.Name;
            switch (name)
            {
                case "ID":
                    return Id.ToString(CultureInfo.InvariantCulture);
                case "Created":
                    return SpXml.Date(Created);
                case "Modified":
                    return SpXml.Date(Modified);
                case "Author":
                    return Author;
                case "Editor":
                    return Editor;
                case "GUID":
                    return "{" + UniqueId.ToString().ToUpperInvariant() + "}";
                case "FileRef":
                    return Id + ";#" + (List.Web.Path + "/" + Url).TrimStart('/');
                case "FileLeafRef":
                    return Id + ";#" + Name;
                case "FSObjType":
                    return Id + ";#" + (IsFolder ? "1" : "0");
                case "EncodedAbsUrl":
                    return Uri.EscapeUriString(AbsoluteUrl);
                case "File_x0020_Size":
                    return IsFolder || Content == null ? null : Id + ";#" + Content.Length;
                case "CheckoutUser":
                    return CheckedOutTo;
                case "Title":
                    string title;
                    return Values.TryGetValue("Title", out title) ? title : IsFolder || Content != null ? Name : null;
                default:
                    string value;
                    return Values.TryGetValue(name, out value) ? value : null;
            }
        }
    }

    public class SpVersion
    {
        /// <summary>e.g. "2.0".</summary>
        public string Label;
        public byte[] Content;
        public DateTime Created;
        public string CreatedBy;
        public string Comments;
    }

    public class SpView
    {
        public Guid Id;
        public string Name;
        public string Type;
        public bool IsDefault;
        public string Url;
        /// <summary>Parts of the view definition as XML text (null when not set).</summary>
        public Dictionary<string, string> Parts = new Dictionary<string, string>();
    }
}
