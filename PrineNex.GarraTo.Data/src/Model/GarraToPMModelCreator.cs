using System;
using System.Data.Common;
using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.Configuration;
using PrineNex.GarraTo.Data.Utils;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// Creates the database of a model and its tables.
    /// </summary>
    public class GarraToPMModelCreator
    {
        private readonly GarraToPMModel _model;

        public GarraToPMModelCreator(GarraToPMModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            _model = model;
        }

        /// <summary>
        /// Creates the database the model's connection string names (on the server it names,
        /// connecting without a database), then every table of the model in it. A connection string
        /// that names no database (a web SQL server's) only gets the tables. Fails when the
        /// database or a table exists.
        /// </summary>
        public void CreateDatabase()
        {
            DatabaseConfiguration configuration = _model.DatabaseConfiguration;
            DBMSType dbType = configuration.DbType;
            DbProviderFactory factory = DatabaseConnection.GetFactory(configuration.ProviderName);

            DbConnectionStringBuilder serverConnectionString = factory.CreateConnectionStringBuilder() ?? new DbConnectionStringBuilder();
            serverConnectionString.ConnectionString = configuration.ConnectionString;
            string databaseName = null;
            foreach (string key in new[] { "Initial Catalog", "Database" })
            {
                object value;
                if (serverConnectionString.TryGetValue(key, out value) && !String.IsNullOrEmpty(value as string))
                {
                    databaseName = (string)value;
                    serverConnectionString.Remove(key);
                }
            }

            if (databaseName != null)
            {
                if (databaseName.IndexOfAny(new[] { '$', '`', '[', ']', '"' }) >= 0)
                {
                    throw new ArgumentException("The database name may not hold quote characters: " + databaseName);
                }

                using (DbConnection connection = DatabaseConnection.CreateConnection(configuration.ProviderName, serverConnectionString.ConnectionString))
                {
                    connection.Open();
                    using (DbCommand command = connection.CreateCommand())
                    {
                        PrineNex.Common.AppConfig.SetDbType(dbType);
                        command.CommandText = "CREATE DATABASE " + BusinessObjectPersistenceManager.Quote(databaseName).ToSQLQuery();
                        command.ExecuteNonQuery();
                    }
                }
            }

            using (DbConnection connection = DatabaseConnection.CreateConnection(configuration.ProviderName, configuration.ConnectionString))
            {
                connection.Open();
                DatabaseSchema.CreateTables(connection, dbType);
            }
        }
    }
}
