using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Sql;
using System.Net.Sockets;
using Microsoft.Win32;
using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.Utils;

namespace PrineNex.Common.SetupUtils
{
    /// <summary>
    /// The database commands of the setup program. connectionType is the digit of a DBMSType
    /// ("0" SQL Server, "1" SQL Server CE, "2" MySQL, "3" Oracle). Results are not printed: they go
    /// to the installation key under HKCU, where the installer reads them, as Valid_Key does.
    /// </summary>
    internal static class ConnectionUtils
    {
        internal const string InstallationKey = @"SOFTWARE\IQ medialab\GarraTo\Installation\";

        /// <summary>
        /// Default ports probed on this machine for the server types that have no browser service.
        /// </summary>
        private const int MySqlPort = 3306;
        private const int OraclePort = 1521;

        /// <summary>
        /// Lists the database servers of the given type that this machine can see and stores them
        /// as Servers (one per line). SQL Server is asked through its browser service; MySQL and
        /// Oracle are looked for on this machine at their default ports.
        /// </summary>
        internal static void FindServers(string connectionType)
        {
            DBMSType type = ToDbType(connectionType);
            var servers = new List<string>();

            switch (type)
            {
                case DBMSType.MSSQL:
                    try
                    {
                        foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
                        {
                            string instance = row["InstanceName"] as string;
                            servers.Add(row["ServerName"] + (String.IsNullOrEmpty(instance) ? "" : "\\" + instance));
                        }
                    }
                    catch (Exception)
                    {
                        // No browser service answers: no servers.
                    }
                    break;
                case DBMSType.MYSQL:
                    if (IsListening("localhost", MySqlPort))
                        servers.Add("localhost");
                    break;
                case DBMSType.ORACLE_DIRECT:
                case DBMSType.ORACLE_CLIENT:
                    if (IsListening("localhost", OraclePort))
                        servers.Add("localhost:" + OraclePort);
                    break;
            }

            WriteResult("Servers", servers.ToArray(), RegistryValueKind.MultiString);
        }

        /// <summary>
        /// Stores the connection string of the given database as ConnectionString, with its
        /// ProviderName; encrypted through IQSecurity when encryptConnection is set. An empty user
        /// name means integrated security.
        /// </summary>
        internal static void WriteConnectionStringToRegistry(string servername, string database, bool encryptConnection, string username, string password, string additional, string connectionType)
        {
            DBMSType type = ToDbType(connectionType);
            string connectionString = DatabaseConnection.GetConnectionString(servername, database, String.IsNullOrEmpty(username), username, password, additional, type, false, encryptConnection);

            WriteResult("ConnectionString", connectionString, RegistryValueKind.String);
            WriteResult("ProviderName", DatabaseConnection.GetProviderName(type), RegistryValueKind.String);
            WriteResult("Connection_Encrypted", encryptConnection ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Opens a connection to the given database and stores Valid_Connection (1 or 0) and
        /// Connection_Error. With encryptConnection set, the connection string is first encrypted
        /// and read back, as the stored string is.
        /// </summary>
        internal static void CheckConnection(string servername, string database, bool encryptConnection, string username, string password, string additional, string connectionType)
        {
            DBMSType type = ToDbType(connectionType);
            string connectionString = DatabaseConnection.GetConnectionString(servername, database, String.IsNullOrEmpty(username), username, password, additional, type, false, encryptConnection);
            if (encryptConnection)
            {
                connectionString = new DatabaseConnectionStringBuilder(connectionString, type, false).ConnectionString;
            }

            string error = "";
            try
            {
                using (DbConnection connection = DatabaseConnection.CreateConnection(DatabaseConnection.GetProviderName(type), connectionString))
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            WriteResult("Valid_Connection", error.Length == 0 ? 1 : 0, RegistryValueKind.DWord);
            WriteResult("Connection_Error", error, RegistryValueKind.String);
        }

        /// <summary>
        /// Creates the database on the server with the administrator's login, creates its tables and
        /// seeds it with the master licence (see InitializeDatabase). Stores Database_Created (1 or
        /// 0) and Database_Error. An existing database is not touched.
        /// </summary>
        internal static void CreateDatabase(string servername, string database, bool integratedSecurity, string adminName, string adminPassword, string additional, string masterLicense, string connectionType)
        {
            DBMSType type = ToDbType(connectionType);
            string providerName = DatabaseConnection.GetProviderName(type);
            string error = "";
            try
            {
                // The server's connection names no database.
                string serverConnectionString = DatabaseConnection.GetConnectionString(servername, "", integratedSecurity, adminName, adminPassword, additional, type, false, false);
                using (DbConnection connection = DatabaseConnection.CreateConnection(providerName, serverConnectionString))
                using (DbCommand command = connection.CreateCommand())
                {
                    connection.Open();
                    string quote = type == DBMSType.MYSQL ? "`" : "\"";
                    command.CommandText = "CREATE DATABASE " + quote + database.Replace(quote, quote + quote) + quote;
                    command.ExecuteNonQuery();
                }

                string databaseConnectionString = DatabaseConnection.GetConnectionString(servername, database, integratedSecurity, adminName, adminPassword, additional, type, false, false);
                using (DbConnection connection = DatabaseConnection.CreateConnection(providerName, databaseConnectionString))
                {
                    connection.Open();
                    DatabaseSchema.CreateTables(connection, type);
                }

                error = TorvaNo.DatabaseInitializer.InitializeDatabase(servername, database, integratedSecurity, adminName, adminPassword, additional, masterLicense, connectionType);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            WriteResult("Database_Created", error.Length == 0 ? 1 : 0, RegistryValueKind.DWord);
            WriteResult("Database_Error", error, RegistryValueKind.String);
        }

        /// <summary>
        /// Seeds an existing database through DatabaseInitializer: the master licence is added
        /// unless stored already, and the default data only into a database without licences.
        /// Stores Database_Initialized (1 or 0) and Database_Error.
        /// </summary>
        internal static void InitializeDatabase(string servername, string database, bool integratedSecurity, string username, string password, string additional, string masterLicense, string connectionType)
        {
            string error = TorvaNo.DatabaseInitializer.InitializeDatabase(servername, database, integratedSecurity, username, password, additional, masterLicense, connectionType);

            WriteResult("Database_Initialized", error.Length == 0 ? 1 : 0, RegistryValueKind.DWord);
            WriteResult("Database_Error", error, RegistryValueKind.String);
        }

        private static DBMSType ToDbType(string connectionType)
        {
            return (DBMSType)Convert.ToInt16(connectionType);
        }

        /// <summary>
        /// Whether something accepts TCP connections at host:port within two seconds.
        /// </summary>
        private static bool IsListening(string host, int port)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    return client.ConnectAsync(host, port).Wait(2000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void WriteResult(string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(InstallationKey))
            {
                key.SetValue(name, value, kind);
                key.Flush();
            }
        }
    }
}
