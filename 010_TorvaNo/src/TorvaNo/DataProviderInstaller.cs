using System;
using System.Collections;
using System.Configuration.Install;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace TorvaNo
{
    /// <summary>
    /// Installs an ADO.NET data provider: adds it to the provider table of DbProviderFactories, so
    /// that DbProviderFactories.GetFactory finds it by its invariant name. A provider already in the
    /// table is left as it is.
    /// </summary>
    public abstract class DataProviderInstaller : Installer
    {
        protected void RegisterProvider(IDictionary stateSaver, string name, string description, string invariantName, Type factoryType)
        {
            DataTable providers = DbProviderFactories.GetFactoryClasses();
            foreach (DataRow row in providers.Rows)
            {
                if (invariantName.Equals(row["InvariantName"]))
                    return;
            }

            // The framework hands out a copy of its table; the copy with the new row replaces it.
            FieldInfo providerTable = typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static);
            if (providerTable == null)
                throw new InvalidOperationException("This .NET Framework does not let data provider " + invariantName + " be installed.");

            DataRow provider = providers.NewRow();
            provider["Name"] = name;
            provider["Description"] = description;
            provider["InvariantName"] = invariantName;
            provider["AssemblyQualifiedName"] = factoryType.AssemblyQualifiedName;
            providers.Rows.Add(provider);
            providerTable.SetValue(null, providers);

            stateSaver[invariantName] = factoryType.AssemblyQualifiedName;
        }
    }
}
