/*
 * Rewrites the storage model (SSDL) part of an Entity Framework EDMX document written for SQL
 * Server so that it can target another database provider. ParseXml extracts the Schema element,
 * and ConvertSSDL then edits that element in place. ConvertSSDL sets the provider attributes,
 * drops view defining queries, runs a caller-supplied type-mapping callback over properties, adds
 * lower-case table names for MySQL, strips schema attributes and removes view associations. The
 * ReplaceMSSQLTypeWith methods are candidate callbacks, and each one rewrites a single element's
 * Type attribute from a SQL Server type name.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace PrineNex.Common.Data.TemplateGenerator
{
    public class SSDLConversion
    {
        public static XElement ParseXml(string mssqlEdmx)
        {
            // Local names are matched, so the lookup works with any EDMX namespace version.
            // Runtime, StorageModels and Schema are searched in turn as direct children, and the
            // method returns null if any level is missing.
            return XElement.Parse(mssqlEdmx).Elements().Where(e => e.Name.LocalName == "Runtime").Elements().Where(e => e.Name.LocalName == "StorageModels").Elements().Where(e => e.Name.LocalName == "Schema").FirstOrDefault();
        }

        /// <summary>
        /// Changes are made to schemaElement itself, which must already carry Provider and
        /// ProviderManifestToken attributes; both are overwritten with the given values.
        /// </summary>
        public static void ConvertSSDL(XElement schemaElement, string dbEscapeString, string providerName, string providerManifestToken, Action<XElement> MSSQLToDbTypeMapping)
        {
            var storeNS = schemaElement.GetNamespaceOfPrefix("store");
            var defaultNS = schemaElement.GetDefaultNamespace();

            schemaElement.Attribute("Provider").SetValue(providerName);
            schemaElement.Attribute("ProviderManifestToken").SetValue(providerManifestToken);

            // Entity sets whose store:Type is "Views" lose their DefiningQuery, so they are
            // addressed by name rather than by SQL Server query text.
            var viewElements = schemaElement.DescendantsAndSelf().Where(k => k.Attribute(storeNS + "Type") != null && k.Attribute(storeNS + "Type").Value.Trim() == "Views");
            foreach (var viewElement in viewElements)
            {
                viewElement.Elements(defaultNS + "DefiningQuery").FirstOrDefault().Remove();
            }

            var propertyElements = schemaElement.DescendantsAndSelf().Where(k => k.Name == defaultNS + "Property");

            foreach (var element in propertyElements)
            {
                // The callback rewrites each Property element; for example,
                // ReplaceMSSQLTypeWithOracleType turns Type "bit" into "bool".
                MSSQLToDbTypeMapping(element);
            }

            // The provider check is a case-insensitive substring test, so a name such as
            // "MySql.Data.MySqlClient" qualifies. Only MySQL and Oracle also get their function
            // Parameter types mapped.
            if (providerName.ToLower().Contains("mysql") || providerName.ToLower().Contains("oracle"))
            {
                var paramterElements = schemaElement.DescendantsAndSelf().Where(k => k.Name == defaultNS + "Parameter");
                foreach (var element in paramterElements)
                {
                    MSSQLToDbTypeMapping(element);
                }
            }

            if (providerName.ToLower().Contains("mysql"))
            {
                var functionElements = schemaElement.DescendantsAndSelf().Where(k => k.Attribute(storeNS + "Type") != null && k.Attribute(storeNS + "Type").Value.Trim() == "Tables");
                var elementsWithTable = new System.Collections.Generic.List<XElement>();
                elementsWithTable.AddRange(functionElements);
                // viewElements is a deferred query, so it is evaluated again here against the
                // current tree.
                elementsWithTable.AddRange(viewElements);
                foreach (var element in elementsWithTable)
                {
                    var tableAttributeName = "Table";
                    var tableAttribute = element.Attribute(tableAttributeName);
                    if (tableAttribute == null)
                    {
                        tableAttribute = new XAttribute(tableAttributeName, element.Attribute("Name").Value.ToLower());
                        element.Add(tableAttribute);
                    }
                    // Existing Table attributes are overwritten as well, so every table and view
                    // entity set ends up with Table equal to its lower-cased Name; for example,
                    // Name "Orders" gives Table "orders".
                    tableAttribute.SetValue(element.Attribute("Name").Value.ToLower());
                }
            }

            // Both store:Schema and plain Schema attributes are removed, so no SQL Server schema
            // name such as dbo reaches the target provider.
            foreach (var element in schemaElement.DescendantsAndSelf().Where(k => k.Attribute(storeNS + "Schema") != null || k.Attribute("Schema") != null))
            {
                var schemaAttribute = element.Attribute(storeNS + "Schema");
                if (schemaAttribute != null)
                {
                    schemaAttribute.Remove();
                }
                schemaAttribute = element.Attribute("Schema");
                if (schemaAttribute != null)
                {
                    schemaAttribute.Remove();
                }
            }
            // Association sets whose Name ends with "View" or contains "View_", such as
            // "FK_OrderView" or "FK_View_Orders", are removed, and the next query removes the
            // matching Association elements.
            var viewElements1 = schemaElement.DescendantsAndSelf().Where(k => k.Name.LocalName == "AssociationSet" && k.Attribute("Name") != null && (k.Attribute("Name").Value.Trim().EndsWith("View") || k.Attribute("Name").Value.Trim().Contains("View_")));
            if (viewElements1 != null)
            {
                viewElements1.Remove();
            }
            var viewElements12 = schemaElement.DescendantsAndSelf().Where(k => k.Name.LocalName == "Association" && k.Attribute("Name") != null && (k.Attribute("Name").Value.Trim().EndsWith("View") || k.Attribute("Name").Value.Trim().Contains("View_")));
            if (viewElements12 != null)
            {
                viewElements12.Remove();
            }
        }

        public static void ReplaceMSSQLTypeWithOracleType(XElement element)
        {
            // Types that are not listed keep their value; a datetime column becomes TIMESTAMP and
            // gains a Precision attribute of 6.
            var typeElement = element.Attribute("Type");
            var value = typeElement.Value;
            switch (value)
            {
                case "uniqueidentifier":
                    value = "guid";
                    break;
                case "datetime":
                    element.SetAttributeValue("Precision", "6");
                    value = "TIMESTAMP";
                    break;
                case "varchar":
                case "nvarchar":
                    value = "VARCHAR2";
                    break;
                case "ntext":
                case "nvarchar(max)":
                case "varchar(max)":
                    value = "CLOB";
                    break;
                case "bit":
                    value = "bool";
                    break;
                case "float":
                    value = "double";
                    break;
                case "image":
                case "varbinary":
                case "varbinary(max)":
                    value = "BLOB";
                    break;
                case "bigint":
                    value = "int64";
                    break;
            }
            typeElement.SetValue(value);
        }

        public static void ReplaceMSSQLTypeWithMYSQLType(XElement element)
        {
            // Unlisted types such as varchar or datetime are written back unchanged; nvarchar
            // becomes varchar, and the max-length and text types become longtext.
            var typeElement = element.Attribute("Type");
            var value = typeElement.Value;
            switch (value)
            {
                case "uniqueidentifier":
                    value = "guid";
                    break;
                case "nvarchar":
                    value = "varchar";
                    break;
                case "text":
                case "ntext":
                case "nvarchar(max)":
                case "varchar(max)":
                    value = "longtext";
                    break;
                case "bit":
                    value = "boolean";
                    break;
                case "image":
                case "varbinary(max)":
                    value = "longblob";
                    break;
                case "float":
                    value = "double";
                    break;
            }
            typeElement.SetValue(value);
        }

        public static void ReplaceMSSQLTypeWithMSSQLCEType(XElement element)
        {
            // Only nvarchar(max) and varbinary(max) change, to ntext and image; every other type
            // is written back unchanged.
            var typeElement = element.Attribute("Type");
            var value = typeElement.Value;
            switch (value)
            {
                case "nvarchar(max)":
                    value = "ntext";
                    break;
                case "varbinary(max)":
                    value = "image";
                    break;
            }
            typeElement.SetValue(value);
        }

        public static void ReplaceMSSQLTypeWithWEBSQLType(XElement element)
        {
        }
    }
}
