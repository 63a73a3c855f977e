using System;
using System.IO;
using Microsoft.Win32;
using PrineNex.Common.Data.SQL;

namespace PrineNex.GarraTo.Data.Configuration
{
    /// <summary>
    /// One database connection of an installed program: provider name and plain connection string.
    /// </summary>
    public class DatabaseConfiguration
    {
        /// <summary>
        /// Separates the provider name from the connection string in a connect.info file.
        /// </summary>
        public const string ConnectInfoSeparator = ";;;";

        public DatabaseConfiguration(string providerName, string connectionString)
        {
            ProviderName = providerName;
            ConnectionString = connectionString;
        }

        public DatabaseConfiguration(DatabaseConnectionStringBuilder builder)
            : this(builder.ProviderName, builder.ConnectionString)
        {
        }

        public string ProviderName { get; private set; }

        public string ConnectionString { get; private set; }

        public DBMSType DbType
        {
            get { return DatabaseProviderNames.GetDbType(ProviderName); }
        }

        /// <summary>
        /// Reads a connect.info file: "providerName;;;connectionString" on its first line. The
        /// connection string may be encrypted; it is decrypted when it is.
        /// </summary>
        public static DatabaseConfiguration LoadFromFile(string path)
        {
            string text = File.ReadAllText(path).Trim();
            string[] parts = text.Split(new[] { ConnectInfoSeparator }, StringSplitOptions.None);
            if (parts.Length != 2)
            {
                throw new FormatException("connect.info must hold \"providerName" + ConnectInfoSeparator + "connectionString\": " + path);
            }

            DBMSType dbType = DatabaseProviderNames.GetDbType(parts[0]);
            var builder = new DatabaseConnectionStringBuilder(parts[1], dbType, false);
            return new DatabaseConfiguration(parts[0], builder.ConnectionString);
        }

        /// <summary>
        /// Reads the values ProviderName and ConnectionString (possibly encrypted) under the key
        /// of the current user's hive, or of the machine's when localMachine is set.
        /// </summary>
        public static DatabaseConfiguration LoadFromRegistry(string keyPath, bool localMachine)
        {
            using (RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(keyPath))
            {
                if (key == null)
                {
                    throw new InvalidOperationException("No database configuration under " + keyPath);
                }

                string providerName = (string)key.GetValue("ProviderName");
                var builder = new DatabaseConnectionStringBuilder((string)key.GetValue("ConnectionString"), DatabaseProviderNames.GetDbType(providerName), false);
                return new DatabaseConfiguration(providerName, builder.ConnectionString);
            }
        }
    }
}
