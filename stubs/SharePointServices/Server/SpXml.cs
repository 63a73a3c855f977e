// Stand-in for the SharePoint web services: XML, CAML and fault helpers the stand-in's services
// answer with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Services.Protocols;
using System.Xml;

namespace SharePointServices.Server
{
    /// <summary>Faults as the services raise them: a SoapException with the server's message.</summary>
    public static class SpFault
    {
        public static SoapException Create(string message)
        {
            return new SoapException(message, SoapException.ServerFaultCode);
        }
    }

    public static class SpXml
    {
        public const string SoapNs = "http://schemas.microsoft.com/sharepoint/soap/";
        public const string SchemaNs = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
        public const string DataTypeNs = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
        public const string RowsetNs = "urn:schemas-microsoft-com:rowset";
        public const string RowNs = "#RowsetSchema";

        /// <summary>A new document whose root element is name, in the services' namespace.</summary>
        public static XmlElement Root(string name, params object[] attributes)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(name, SoapNs);
            doc.AppendChild(root);
            return Set(root, attributes);
        }

        /// <summary>A root element declaring the rowset prefixes s, dt, rs and z.</summary>
        public static XmlElement RowsetRoot(string name, string ns)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement(name, ns);
            doc.AppendChild(root);
            root.SetAttribute("xmlns:s", SchemaNs);
            root.SetAttribute("xmlns:dt", DataTypeNs);
            root.SetAttribute("xmlns:rs", RowsetNs);
            root.SetAttribute("xmlns:z", RowNs);
            return root;
        }

        /// <summary>Appends a child element; attributes are given as name, value pairs.</summary>
        public static XmlElement Add(XmlNode parent, string name, params object[] attributes)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement element = doc.CreateElement(name, SoapNs);
            parent.AppendChild(element);
            return Set(element, attributes);
        }

        /// <summary>Appends a child element holding text.</summary>
        public static XmlElement AddText(XmlNode parent, string name, object text)
        {
            XmlElement element = Add(parent, name);
            element.InnerText = Text(text);
            return element;
        }

        public static XmlElement Set(XmlElement element, params object[] attributes)
        {
            for (int i = 0; i + 1 < attributes.Length; i += 2)
            {
                if (attributes[i + 1] != null)
                {
                    element.SetAttribute((string)attributes[i], Text(attributes[i + 1]));
                }
            }
            return element;
        }

        public static string Text(object value)
        {
            if (value == null)
            {
                return "";
            }
            if (value is bool)
            {
                return (bool)value ? "True" : "False";
            }
            if (value is DateTime)
            {
                return Date((DateTime)value);
            }
            if (value is Guid)
            {
                return "{" + value.ToString().ToUpperInvariant() + "}";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string Date(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>Parses XML text sent to a service; empty text gives null.</summary>
        public static XmlElement Parse(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                return doc.DocumentElement;
            }
            catch (XmlException e)
            {
                throw SpFault.Create("The XML sent is not well formed: " + e.Message);
            }
        }

        /// <summary>Appends a copy of node (or the parsed text) under parent.</summary>
        public static void Import(XmlNode parent, XmlNode node)
        {
            if (node != null)
            {
                XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
                parent.AppendChild(doc.ImportNode(node, true));
            }
        }

        public static void Import(XmlNode parent, string xml)
        {
            Import(parent, Parse(xml));
        }

        /// <summary>node itself or its first descendant element with this local name, or null.</summary>
        public static XmlElement Find(XmlNode node, string localName)
        {
            return Descendants(node, localName).FirstOrDefault();
        }

        /// <summary>node and its descendant elements with this local name, in document order.</summary>
        public static IEnumerable<XmlElement> Descendants(XmlNode node, string localName)
        {
            if (node == null)
            {
                yield break;
            }
            if (node is XmlElement && node.LocalName == localName)
            {
                yield return (XmlElement)node;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                foreach (XmlElement found in Descendants(child, localName))
                {
                    yield return found;
                }
            }
        }

        public static IEnumerable<XmlElement> Children(XmlNode node, string localName)
        {
            return node == null
                ? Enumerable.Empty<XmlElement>()
                : node.ChildNodes.OfType<XmlElement>().Where(e => localName == null || e.LocalName == localName);
        }

        /// <summary>An attribute's value, or null when node or attribute is missing.</summary>
        public static string Attr(XmlNode node, string name)
        {
            XmlAttribute attribute = node == null || node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>Appends &lt;rs:data ItemCount="n"&gt; with one z:row per item, each field as an ows_ attribute.</summary>
        public static XmlElement AddRows(XmlElement parent, IEnumerable<SpItem> items, IList<SpField> fields)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement data = doc.CreateElement("rs", "data", RowsetNs);
            parent.AppendChild(data);
            int count = 0;
            foreach (SpItem item in items)
            {
                data.AppendChild(Row(doc, item, fields));
                count++;
            }
            data.SetAttribute("ItemCount", count.ToString(CultureInfo.InvariantCulture));
            return data;
        }

        public static XmlElement Row(XmlDocument doc, SpItem item, IList<SpField> fields)
        {
            XmlElement row = doc.CreateElement("z", "row", RowNs);
            foreach (SpField field in fields)
            {
                string value = item.Get(field.Name);
                if (!string.IsNullOrEmpty(value))
                {
                    row.SetAttribute("ows_" + field.Name, value);
                }
            }
            return row;
        }

        /// <summary>Appends the rowset schema: one s:AttributeType per field, named "ows_" + field name, rs:name its display name.</summary>
        public static void AddSchema(XmlElement parent, IList<SpField> fields)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement schema = doc.CreateElement("s", "Schema", SchemaNs);
            schema.SetAttribute("id", "RowsetSchema");
            parent.AppendChild(schema);
            XmlElement elementType = doc.CreateElement("s", "ElementType", SchemaNs);
            elementType.SetAttribute("name", "row");
            elementType.SetAttribute("content", "eltOnly");
            schema.AppendChild(elementType);
            int number = 1;
            foreach (SpField field in fields)
            {
                XmlElement attributeType = doc.CreateElement("s", "AttributeType", SchemaNs);
                attributeType.SetAttribute("name", "ows_" + field.Name);
                SetPrefixed(attributeType, "rs", "name", RowsetNs, field.DisplayName);
                SetPrefixed(attributeType, "rs", "number", RowsetNs, (number++).ToString(CultureInfo.InvariantCulture));
                elementType.AppendChild(attributeType);
                XmlElement dataType = doc.CreateElement("s", "datatype", SchemaNs);
                SetPrefixed(dataType, "dt", "type", DataTypeNs, field.DataType);
                attributeType.AppendChild(dataType);
            }
        }

        static void SetPrefixed(XmlElement element, string prefix, string name, string ns, string value)
        {
            XmlAttribute attribute = element.OwnerDocument.CreateAttribute(prefix, name, ns);
            attribute.Value = value;
            element.Attributes.Append(attribute);
        }

        /// <summary>A field's definition element.</summary>
        public static XmlElement AddField(XmlNode parent, SpField field)
        {
            return Add(parent, "Field", "Name", field.Name, "StaticName", field.Name, "DisplayName", field.DisplayName,
                "Type", field.Type, "ReadOnly", field.ReadOnly ? "TRUE" : null, "Required", field.Required ? "TRUE" : null,
                "Description", field.Description);
        }
    }

    /// <summary>Evaluates the CAML conditions of a Where element against an item.</summary>
    internal static class Caml
    {
        public static readonly IComparer<string> Comparer = new ValueComparer();

        public static bool Match(XmlElement condition, SpItem item)
        {
            List<XmlElement> children = SpXml.Children(condition, null).ToList();
            switch (condition.LocalName)
            {
                case "Where":
                    return children.Count == 0 || Match(children[0], item);
                case "And":
                    return children.All(c => Match(c, item));
                case "Or":
                    return children.Any(c => Match(c, item));
            }
            XmlElement fieldRef = children.FirstOrDefault(c => c.LocalName == "FieldRef");
            XmlElement valueElement = children.FirstOrDefault(c => c.LocalName == "Value");
            if (fieldRef == null)
            {
                throw SpFault.Create("The CAML element " + condition.LocalName + " has no FieldRef.");
            }
            string actual = item.Get(fieldRef.GetAttribute("Name"));
            string value = valueElement == null ? null : valueElement.InnerText;
            switch (condition.LocalName)
            {
                case "IsNull":
                    return string.IsNullOrEmpty(actual);
                case "IsNotNull":
                    return !string.IsNullOrEmpty(actual);
                case "Eq":
                    return actual != null && Comparer.Compare(actual, value) == 0;
                case "Neq":
                    return actual == null || Comparer.Compare(actual, value) != 0;
                case "Gt":
                    return actual != null && Comparer.Compare(actual, value) > 0;
                case "Geq":
                    return actual != null && Comparer.Compare(actual, value) >= 0;
                case "Lt":
                    return actual != null && Comparer.Compare(actual, value) < 0;
                case "Leq":
                    return actual != null && Comparer.Compare(actual, value) <= 0;
                case "Contains":
                    return actual != null && actual.IndexOf(value ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
                case "BeginsWith":
                    return actual != null && actual.StartsWith(value ?? "", StringComparison.OrdinalIgnoreCase);
                default:
                    throw SpFault.Create("The CAML element " + condition.LocalName + " is not supported.");
            }
        }

        /// <summary>Compares as numbers, else as dates, else as text ignoring case.</summary>
        class ValueComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                double a, b;
                DateTime d, e;
                if (double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                    && double.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                {
                    return a.CompareTo(b);
                }
                if (DateTime.TryParse(x, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                    && DateTime.TryParse(y, CultureInfo.InvariantCulture, DateTimeStyles.None, out e))
                {
                    return d.CompareTo(e);
                }
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
