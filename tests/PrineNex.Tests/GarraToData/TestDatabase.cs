using System;
using System.Data.Common;
using MySql.Data.MySqlClient;
using PrineNex.Common.Data.SQL;

namespace PrineNex.Tests.GarraToData
{
    /// <summary>
    /// A database name of its own on the MariaDB of this machine (account prinenex/prinenex, as CI
    /// creates it), dropped again on Dispose.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public const string Server = "localhost";
        public const string User = "prinenex";
        public const string Password = "prinenex";

        public TestDatabase()
        {
            Name = "garrato_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public string Name { get; private set; }

        public string ProviderName
        {
            get { return DatabaseProviderNames.GetProviderName(DBMSType.MYSQL); }
        }

        public string ConnectionString
        {
            get { return DatabaseConnectionStringBuilder.CreateMYSQLConnectionString(Server, Name, false, User, Password, ""); }
        }

        /// <summary>
        /// Creates the (empty) database.
        /// </summary>
        public void Create()
        {
            Execute("CREATE DATABASE `" + Name + "`", false);
        }

        /// <summary>
        /// The first column of the first row of a query in this database.
        /// </summary>
        public object Scalar(string sql)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            Execute("DROP DATABASE IF EXISTS `" + Name + "`", false);
        }

        private void Execute(string sql, bool inDatabase)
        {
            string connectionString = DatabaseConnectionStringBuilder.CreateMYSQLConnectionString(Server, inDatabase ? Name : "", false, User, Password, "");
            using (var connection = new MySqlConnection(connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
