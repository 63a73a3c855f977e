using System;
using System.Data;
using System.Configuration;
using System.Data.Common;

namespace PrineNex.Common.WebSqlClient
{
    /// <summary>
    /// Factory for the web provider. Commands it creates are always bound to an IQDbConnection, and
    /// IQDbConnection returns the shared Instance below as its factory.
    /// </summary>
    public sealed class WebSqlProviderFactory : DbProviderFactory, IServiceProvider
    {
        /// <summary>
        /// Gets a value that indicates whether the object can create instances of the specified object. 
        /// </summary>
        public override bool CanCreateDataSourceEnumerator
        {
            get { return false; }
        }

        /// <summary>
        /// Returns a strongly typed System.Data.Common.DbCommand instance.
        /// </summary>
        public override DbCommand CreateCommand()
        {
            // A new connection with no connection string is attached so the command has an
            // IQDbConnection. Set its ConnectionString, or assign another connection, before
            // executing.
            PrineNex.Common.WebSqlClient.Sql.IQDbConnection connection = new Sql.IQDbConnection();
            return (Sql.IQDbCommand)connection.CreateCommand();
        }

        /// <summary>
        /// Returns a strongly typed System.Data.Common.DbCommandBuilder instance.
        /// </summary>
        public override DbCommandBuilder CreateCommandBuilder()
        {
            return null;
        }

        /// <summary>
        /// Returns a strongly typed System.Data.Common.DbConnection instance. 
        /// </summary>
        public override DbConnection CreateConnection()
        {
            return new Sql.IQDbConnection();
        }

        /// <summary>
        /// Returns a strongly typed System.Data.Common.DbConnectionStringBuilder instance.
        /// </summary>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return null;
        }

        /// <summary>
        /// Returns a strongly typed System.Data.Common.DbDataAdapter instance.
        /// </summary>
        public override DbDataAdapter CreateDataAdapter()
        {
            return new Sql.IQDbDataAdapter();
        }

        /// <summary>
        /// Returns a strongly typed System.Data.Common.DbParameter instance.
        /// </summary>
        public override DbParameter CreateParameter()
        {
            return new PrineNex.Common.WebSqlClient.Sql.IQDbParameter();
        }

        public static WebSqlProviderFactory Instance = new WebSqlProviderFactory();

        /// <summary>
        /// Registers the provider factory.
        /// </summary>
        public static void Register()
        {
            // The system.data section comes back as a DataSet whose first table lists the
            // registered factories. Adding a row registers this factory in the process's in-memory
            // copy only.
            DataSet providerFactories = ConfigurationManager.GetSection("system.data") as DataSet;

            try
            {
                // try registering the provider the first time
                Type t = typeof(WebSqlProviderFactory);
                // The columns are name, description, invariant name and assembly-qualified type.
                // The invariant name must match WebSqlProviderServicesConfiguration.InvariantName.
                // A second call breaks the table's unique key on the invariant name, and that
                // error is caught below.
                providerFactories.Tables[0].Rows.Add("Web Data Provider",
                "Web Data Provider",
                "GarraTo.Common.WebSqlClient",
                t.AssemblyQualifiedName);
            }
            catch (System.Data.ConstraintException)
            {
                // ignore line when provider is already registered
            }
        }

        #region IServiceProvider Members


        public object GetService(Type serviceType)
        {
            return null;
        }

        #endregion
    }
}
