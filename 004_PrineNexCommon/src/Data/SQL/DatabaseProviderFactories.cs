/*
 * Serves DbProviderFactory instances from a provider table built from an XML resource embedded in
 * this assembly. ProviderTable builds the table on first use and caches it in a static field, with
 * one row per child element of the first DbProviderFactories element. GetFactory finds a row by
 * invariant name, resolves its type and reads that type's public static Instance field.
 * GetConfigurationAssembly resolves a different column of the same row. RegisterDBProviders uses
 * reflection to write this table into the framework's DbProviderFactories static fields, so that
 * class sees the same rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Globalization;

namespace PrineNex.Common.Data.SQL
{
    public sealed class DatabaseProviderFactories
    {
        /// <summary>
        /// Built once by ProviderTable and reused by every lookup and by RegisterDBProviders.
        /// </summary>
        private static DataTable _providerTable;

        // constant for column names
        private const string AssemblyQualifiedName = "AssemblyQualifiedName";
        /// <summary>
        /// These column names must equal the XML attribute names, because each attribute is copied
        /// into the row column of the same name.
        /// </summary>
        private const string ConfigurationAssemblyName = "ConfigurationAssembly";
        private const string Description = "Description";
        /// <summary>
        /// The name of the public static field that GetFactory(Type) reads to get the factory
        /// instance.
        /// </summary>
        private const string Instance = "Instance";
        private const string InvariantName = "InvariantName";
        private const string Name = "Name";


        internal static System.Data.DataTable ProviderTable
        {
            get
            {
                if (_providerTable == null)
                {
                    // create column object
                    DataColumn name = new DataColumn(DatabaseProviderFactories.Name, typeof(string));
                    name.ReadOnly = true;
                    DataColumn description = new DataColumn(DatabaseProviderFactories.Description, typeof(string));
                    description.ReadOnly = true;
                    DataColumn invariantName = new DataColumn(DatabaseProviderFactories.InvariantName, typeof(string));
                    invariantName.ReadOnly = true;
                    DataColumn assemblyQualifiedName = new DataColumn(DatabaseProviderFactories.AssemblyQualifiedName, typeof(string));
                    assemblyQualifiedName.ReadOnly = true;
                    DataColumn configurationAssembly = new DataColumn(DatabaseProviderFactories.ConfigurationAssemblyName, typeof(string));
                    configurationAssembly.ReadOnly = true;
                    // create datatable
                    _providerTable = new DataTable("DbProviderFactories");
                    // set informations
                    _providerTable.Locale = CultureInfo.InvariantCulture;
                    _providerTable.Columns.AddRange(new DataColumn[] { name, description, invariantName, assemblyQualifiedName, configurationAssembly});
                    // The primary key lets Rows.Find look rows up by invariant name. Adding a
                    // second row with the same invariant name throws.
                    _providerTable.PrimaryKey = new DataColumn[]{invariantName};

                    // add values from configuration file
                    XmlNodeList nodelist = GetFactoriesNode();
                    // Only the first matching element is read. An attribute whose name has no
                    // matching column throws when it is assigned.
                    foreach (XmlNode node in nodelist[0].ChildNodes)
                    {
                        DataRow row = _providerTable.NewRow();
                        foreach (XmlAttribute attribute in node.Attributes)
                        {
                            row[attribute.Name] = attribute.Value;
                        }
                        _providerTable.Rows.Add(row);
                    }
                }
                return _providerTable;
            }
        }

        /// <summary>
        /// "Registers" the custom db providers.
        /// They are already registered but registered db types are only written
        /// to the providertable when it is loaded once. This can be achieved by
        /// re-registering the db providers!
        /// </summary>
        public static void RegisterDBProviders()
        {
            // Any failure here is replaced by an ArgumentException that does not carry the
            // original exception.
            try
            {
                // The fields are looked up by their private names. If a field is not found, that
                // step is skipped without an error.
                FieldInfo prop = typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static);
                if (prop != null)
                {
                    prop.SetValue(null, ProviderTable);
                }

                prop = typeof(DbProviderFactories).GetField("_initState", BindingFlags.NonPublic | BindingFlags.Static);
                if (prop != null)
                {
                    prop.SetValue(null, ConnectionState.Open);
                }
            }
            catch (Exception)
            {
                throw new ArgumentException("Failed to register db providers");
            }
        }

        public static DbProviderFactory GetFactory(string providerInvariantName)
        {
            if (String.IsNullOrEmpty(providerInvariantName))
            {
                throw new ArgumentNullException("providerInvariantName");
            }

            String providerTypeString = ProviderTable.Rows.Find(providerInvariantName)[DatabaseProviderFactories.AssemblyQualifiedName] as String;
            if (!String.IsNullOrEmpty(providerTypeString))
            {
                Type providerType = null;
                // SqlClient is resolved from a type this assembly references directly, not from
                // the string in the table.
                if (providerInvariantName == "System.Data.SqlClient")
                {
                    providerType = typeof(System.Data.SqlClient.SqlClientFactory);
                }
                else
                {
                    // Type.GetType returns null when the type or its assembly cannot be loaded,
                    // which leads to the "Missing data provider assembly" error.
                    providerType = Type.GetType(providerTypeString);
                }
                if (providerType != null)
                {
                    return GetFactory(providerType);
                }
                else
                {
                    throw new ArgumentException("Missing data provider assembly: " + providerInvariantName);
                }
            }
            else
            {
                throw new ArgumentException("Unkown data provider: " + providerInvariantName);
            }
        }

        /// <summary>
        /// Returns the Type named in the ConfigurationAssembly column. A name that cannot be loaded
        /// throws ArgumentException.
        /// </summary>
        public static Type GetConfigurationAssembly(string providerInvariantName)
        {
            if (String.IsNullOrEmpty(providerInvariantName))
            {
                throw new ArgumentNullException("providerInvariantName");
            }

            // Reads ConfigurationAssembly and passes it to Type.GetType. Find
            // returns null for an unknown name.
            String providerTypeString = ProviderTable.Rows.Find(providerInvariantName)[DatabaseProviderFactories.ConfigurationAssemblyName] as String;
            if (!String.IsNullOrEmpty(providerTypeString))
            {
                Type providerType = Type.GetType(providerTypeString);
                if (providerType != null)
                {
                    return providerType;
                }
                else
                {
                    throw new ArgumentException("Missing configuration assembly: " + providerInvariantName);
                }
            }
            else
            {
                throw new ArgumentException("Unkown data provider: " + providerInvariantName);
            }
        }

        private static DbProviderFactory GetFactory(Type providerType)
        {
            if (providerType == null)
            {
                throw new ArgumentNullException("provider type not found");
            }
            try
            {
                // try to load instance
                FieldInfo info = providerType.GetField(DatabaseProviderFactories.Instance, BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public);
                if ((null != info) && info.FieldType.IsSubclassOf(typeof(DbProviderFactory)))
                {
                    Object fieldvalue = info.GetValue(null);
                    if (fieldvalue != null)
                    {
                        return (DbProviderFactory)fieldvalue;
                    }
                }
                // The catch below also catches this throw, so callers get an ArgumentException
                // that wraps it.
                throw new ArgumentException("Failed to create data provider instance");
            }
            catch (Exception e)
            {
                throw new ArgumentException("Failed to create data provider instance", e);
            }
        }

        private static XmlNodeList GetFactoriesNode()
        {
            string resourceName = "PrineNex.Common.DbProviderFactories.xml";
            var doc = new XmlDocument();

            // The name must match the manifest resource name exactly. The stream is closed by the
            // finally block and again when the using block disposes it.
            using (System.IO.Stream stream = typeof(DatabaseProviderFactories).Assembly.GetManifestResourceStream(resourceName))
            {
                try
                {
                    doc.Load(stream);
                }
                finally
                {
                    stream.Close();
                }
            }

            // Returns every element with this tag. ProviderTable uses only the first one.
            return doc.GetElementsByTagName("DbProviderFactories");
        }
    }
}
