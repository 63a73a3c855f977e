using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PrineNex.Common;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.Configuration;
using PrineNex.GarraTo.Data.Utils;

namespace PrineNex.GarraTo.Data.BusinessObjects.Migration
{
    /// <summary>
    /// Brings an existing GarraTo database up to the current model, and backs databases up.
    /// </summary>
    public class GarraToPMModelMigrator
    {
        private readonly DatabaseConfiguration _configuration;
        private readonly GarraToPMModelMigrationConfiguration _migrationConfiguration;
        private readonly TimeZoneInfo _timeZoneInfo;
        private readonly CultureInfo _culture;
        private readonly string[] _masterLicenses;

        public GarraToPMModelMigrator(DatabaseConfiguration configuration, GarraToPMModelMigrationConfiguration migrationConfiguration, TimeZoneInfo timeZoneInfo, CultureInfo culture, string[] masterLicenses)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            _configuration = configuration;
            _migrationConfiguration = migrationConfiguration ?? new GarraToPMModelMigrationConfiguration();
            _timeZoneInfo = timeZoneInfo;
            _culture = culture;
            _masterLicenses = masterLicenses;
        }

        /// <summary>
        /// Creates the tables of the model the database lacks (refused when automatic migrations
        /// are off), then seeds it as InitializeDatabase does: new licence keys are added, and a
        /// database without any licence gets the default data. Fails when the database does not
        /// exist.
        /// </summary>
        public void UpdateToLatest()
        {
            DBMSType dbType = _configuration.DbType;
            using (DbConnection connection = DatabaseConnection.CreateConnection(_configuration.ProviderName, _configuration.ConnectionString))
            {
                connection.Open();
                List<string> missingTables = GetMissingTables(connection);
                if (missingTables.Count > 0)
                {
                    if (!_migrationConfiguration.AutomaticMigrationsEnabled)
                    {
                        throw new InvalidOperationException("The database lacks the tables " + String.Join(", ", missingTables) + " and automatic migration is disabled.");
                    }

                    List<string> statements = DatabaseSchema.GetCreateTableStatements(dbType);
                    foreach (string table in missingTables)
                    {
                        string start = ("CREATE TABLE " + BusinessObjectPersistenceManager.Quote(table) + " (").ToSQLQuery();
                        using (DbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = statements.First(s => s.StartsWith(start, StringComparison.Ordinal));
                            if (_migrationConfiguration.CommandTimeout.HasValue)
                            {
                                command.CommandTimeout = _migrationConfiguration.CommandTimeout.Value;
                            }

                            command.ExecuteNonQuery();
                        }
                    }
                }
            }

            using (var model = new GarraToPMModel(_configuration))
            {
                model.InitializeDatabase(_culture, _timeZoneInfo, _masterLicenses);
            }
        }

        /// <summary>
        /// The database file a SQL Server connection string attaches (AttachDbFilename, with
        /// |DataDirectory| resolved), or null when it attaches none.
        /// </summary>
        public static string GetAttachedDbFilename(string connectionString)
        {
            string fileName = GetValue(connectionString, "AttachDbFilename");
            if (fileName != null && fileName.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase))
            {
                string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
                fileName = Path.Combine(dataDirectory, fileName.Substring("|DataDirectory|".Length).TrimStart('\\', '/'));
            }

            return fileName;
        }

        /// <summary>
        /// The name of the database a connection string opens: its Initial Catalog (or Database),
        /// else the attached file, which SQL Server names the database after.
        /// </summary>
        public static string GetDatabaseName(string connectionString)
        {
            return GetValue(connectionString, "Initial Catalog") ?? GetValue(connectionString, "Database") ?? GetAttachedDbFilename(connectionString);
        }

        /// <summary>
        /// Writes a full backup of a database to a file, by the database server (SQL Server's
        /// BACKUP DATABASE); the file's folder is created first. Other database types have no
        /// such statement and throw NotSupportedException.
        /// </summary>
        public static void MakeBackup(string backupFilePath, string databaseName, DatabaseConfiguration configuration)
        {
            if (configuration.DbType != DBMSType.MSSQL)
            {
                throw new NotSupportedException("A database backup is made by SQL Server only, not by " + configuration.ProviderName + ".");
            }

            string directory = Path.GetDirectoryName(backupFilePath);
            if (!String.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (DbConnection connection = DatabaseConnection.CreateConnection(configuration.ProviderName, configuration.ConnectionString))
            {
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "BACKUP DATABASE [" + databaseName.Replace("]", "]]") + "] TO DISK = @path WITH INIT";
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@path";
                    parameter.Value = backupFilePath;
                    command.Parameters.Add(parameter);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs an action up to tries times, waiting delayMilliseconds after each failure; the last
        /// failure is thrown.
        /// </summary>
        public static void RetryAction(Action action, int tries, int delayMilliseconds)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch
                {
                    if (attempt >= tries)
                    {
                        throw;
                    }
                }

                Thread.Sleep(delayMilliseconds);
            }
        }

        private List<string> GetMissingTables(DbConnection connection)
        {
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (DbCommand command = connection.CreateCommand())
            {
                // MySQL names the database in TABLE_SCHEMA, SQL Server in TABLE_CATALOG.
                command.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @database OR TABLE_CATALOG = @database";
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@database";
                parameter.Value = connection.Database;
                command.Parameters.Add(parameter);
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        existing.Add(reader.GetString(0));
                    }
                }
            }

            AppConfig.SetDbType(_configuration.DbType);
            return ModelMetaData.GetMetaData(typeof(GarraToBusinessObject)).Tables.Select(t => t.TableName).Where(t => !existing.Contains(t)).ToList();
        }

        private static string GetValue(string connectionString, string keyword)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            return builder.TryGetValue(keyword, out value) && !String.IsNullOrEmpty(value as string) ? (string)value : null;
        }
    }
}
