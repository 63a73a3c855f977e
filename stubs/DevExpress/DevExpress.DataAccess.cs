// Stand-in for the DevExpress.DataAccess library (namespace DevExpress.DataAccess and its
// sub-namespaces), which no served package provides. Only the members this product calls: an
// object data source, and an SQL data source naming a SQL Server connection (server, database,
// user, password) that the stand-in does not open.
using System;
using System.ComponentModel;
using DevExpress.DataAccess.ConnectionParameters;

namespace DevExpress.DataAccess.ConnectionParameters
{
    /// <summary>The parameters of a database connection.</summary>
    public abstract class DataConnectionParametersBase
    {
    }

    /// <summary>A SQL Server connection: server, database and, for SQL Server sign-in, user and password.</summary>
    public class SqlServerConnectionParametersBase : DataConnectionParametersBase
    {
        public SqlServerConnectionParametersBase()
        {
        }

        public SqlServerConnectionParametersBase(string serverName, string databaseName, string userName, string password)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            UserName = userName;
            Password = password;
        }

        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    public class MsSqlConnectionParameters : SqlServerConnectionParametersBase
    {
        public MsSqlConnectionParameters()
        {
        }

        public MsSqlConnectionParameters(string serverName, string databaseName, string userName, string password)
            : base(serverName, databaseName, userName, password)
        {
        }
    }
}

namespace DevExpress.DataAccess.Native.Data
{
    /// <summary>Provides the data of an external (database) data source.</summary>
    public interface IDataProvider
    {
        string ConnectionName { get; }

        DataConnectionParametersBase ConnectionParameters { get; }
    }
}

namespace DevExpress.DataAccess.ObjectBinding
{
    /// <summary>A data source over an object or list of objects.</summary>
    public class ObjectDataSource : Component
    {
        public ObjectDataSource()
        {
        }

        public ObjectDataSource(object dataSource)
        {
            DataSource = dataSource;
        }

        /// <summary>The object or list the data comes from.</summary>
        public object DataSource { get; set; }

        /// <summary>The member of DataSource holding the rows; empty for DataSource itself.</summary>
        public string DataMember { get; set; }
    }
}

namespace DevExpress.DataAccess.Sql
{
    public delegate void ConfigureDataConnectionEventHandler(object sender, ConfigureDataConnectionEventArgs e);

    /// <summary>Lets a handler complete the connection parameters (such as the password) before connecting.</summary>
    public class ConfigureDataConnectionEventArgs : EventArgs
    {
        public ConfigureDataConnectionEventArgs(string connectionName, string dataSourceName, DataConnectionParametersBase connectionParameters)
        {
            ConnectionName = connectionName;
            DataSourceName = dataSourceName;
            ConnectionParameters = connectionParameters;
        }

        public string ConnectionName { get; private set; }

        public string DataSourceName { get; private set; }

        public DataConnectionParametersBase ConnectionParameters { get; set; }
    }

    /// <summary>A query of an SQL data source, kept as its text.</summary>
    public class CustomSqlQuery
    {
        public CustomSqlQuery(string name, string sql)
        {
            Name = name;
            Sql = sql;
        }

        public string Name { get; set; }

        public string Sql { get; set; }
    }

    /// <summary>
    /// An SQL data source: the named connection and its queries. The stand-in keeps them and
    /// opens no connection (SQL Server does not run here), so it has no rows.
    /// </summary>
    public class SqlDataSource : Component, DevExpress.DataAccess.Native.Data.IDataProvider
    {
        private readonly System.Collections.Generic.List<CustomSqlQuery> _queries = new System.Collections.Generic.List<CustomSqlQuery>();

        public SqlDataSource()
        {
        }

        public SqlDataSource(string connectionName, DataConnectionParametersBase connectionParameters)
        {
            ConnectionName = connectionName;
            ConnectionParameters = connectionParameters;
        }

        public string ConnectionName { get; set; }

        public DataConnectionParametersBase ConnectionParameters { get; set; }

        public System.Collections.Generic.List<CustomSqlQuery> Queries
        {
            get { return _queries; }
        }
    }
}
