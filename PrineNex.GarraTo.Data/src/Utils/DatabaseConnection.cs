using System;
using System.Data.Common;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;
using PrineNex.Common.Data.SQL;

namespace PrineNex.GarraTo.Data.Utils
{
    /// <summary>
    /// Provider names, connection strings and ADO.NET connections for the database types the data
    /// layer works with. Names and strings come from PrineNex.Common's DatabaseProviderNames and
    /// DatabaseConnectionStringBuilder.
    /// </summary>
    public static class DatabaseConnection
    {
        public static string GetProviderName(DBMSType type)
        {
            return DatabaseProviderNames.GetProviderName(type);
        }

        /// <summary>
        /// Builds the connection string of one database. With encrypt set, the string comes back
        /// encrypted, the form in which it is stored.
        /// </summary>
        public static string GetConnectionString(string servername, string database, bool integratedSecurity, string username, string password, string additional, DBMSType type, bool isAzure, bool encrypt)
        {
            var builder = new DatabaseConnectionStringBuilder(servername ?? string.Empty, database ?? string.Empty, integratedSecurity,
                                                              username ?? string.Empty, password ?? string.Empty, additional ?? string.Empty, type, isAzure);
            return encrypt ? builder.EncryptedConnectionString : builder.ConnectionString;
        }

        /// <summary>
        /// The ADO.NET factory for a provider name. MySQL (either provider name) is served by
        /// MySql.Data, SQL Server by SqlClient; any other name is looked up in the machine's
        /// ADO.NET provider table.
        /// </summary>
        public static DbProviderFactory GetFactory(string providerName)
        {
            if (String.IsNullOrEmpty(providerName))
            {
                throw new ArgumentNullException("providerName");
            }

            switch (DatabaseProviderNames.GetDbType(providerName))
            {
                case DBMSType.MYSQL:
                    return MySqlClientFactory.Instance;
                case DBMSType.MSSQL:
                    if (providerName == DatabaseProviderNames.ParamMSSQLProvider)
                    {
                        return SqlClientFactory.Instance;
                    }
                    break;
            }

            return DbProviderFactories.GetFactory(providerName);
        }

        /// <summary>
        /// A new, not yet opened connection.
        /// </summary>
        public static DbConnection CreateConnection(string providerName, string connectionString)
        {
            DbConnection connection = GetFactory(providerName).CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }
    }
}
