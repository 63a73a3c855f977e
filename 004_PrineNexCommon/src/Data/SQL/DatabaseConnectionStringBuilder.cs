/*
 * Composes and parses database connection strings for several database kinds, keeping the parts
 * (server, database, credentials, extra parameters, flags) in fields next to a cached composed
 * string. The string constructor decrypts its input unless told it is already plain, keeps it as
 * the cache and splits it into fields with the parser for the given type. The parts constructor
 * only stores fields, so the first read of ConnectionString builds the string with the static
 * Create method for DbType. Every setter clears the cache, so the next read rebuilds from the
 * current fields. The static Create methods and GetConnectionString can also be called on their
 * own.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using PrineNex.Common.Data.Extensions;
using PrineNex.Common.Security;

namespace PrineNex.Common.Data.SQL
{
	public class DatabaseConnectionStringBuilder
	{
		// DB connection string
		private string _connectionString = null;

		// MSSQL Connection string parameters
		private DBMSType _dbType;
		private string _server;
        private string _database;
        private string _user;
		private string _password;
		/// <summary>
		/// Raw extra pairs. Each Create method appends them after the generated part, adding a
		/// leading ';' when it is missing.
		/// </summary>
		private string _addditionalParameters;

		private bool _integratedSecurity;
		private bool _isAzure = false;
        /// <summary>
        /// Set only by parsing an MSSQL string. It has no setter and plays no part in composing a
        /// string.
        /// </summary>
        private bool _isLocalDb = false;

		// connection string parse parameters
		internal static Regex parseRegex = new Regex(@"([\w ]+)\s*=\s*([^;""]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// Encrypts the composed string on every read; the result is not cached.
		/// </summary>
		public string EncryptedConnectionString
		{
			get
			{
				return EncryptConnectionString(ConnectionString);
			}
		}

		public string ConnectionString
		{
			get
			{
				// A null cache means a field changed or nothing has been composed yet. A DbType
				// with no case below leaves it null, and the property then returns null.
				if (_connectionString == null)
				{
					switch (DbType)
					{
						case DBMSType.MSSQL:
                        case DBMSType.WEBSQL:
							// WEBSQL uses the same SQL Server format as MSSQL.
							_connectionString = CreateMSSQLConnectionString(Server, Database, IntegratedSecurity, User, Password, AdditionalParameters, IsAzure);
							break;
						case DBMSType.MSSQLCE:
							_connectionString = CreateMSSQLCEConnectionString(Server, Database, IntegratedSecurity, User, Password, AdditionalParameters);
							break;
                        case DBMSType.MYSQL:
							_connectionString = CreateMYSQLConnectionString(Server, Database, IntegratedSecurity, User, Password, AdditionalParameters);
							break;
                        case DBMSType.ORACLE_DIRECT:
							_connectionString = CreateOracleDirectConnectionString(Server, Database, IntegratedSecurity, User, Password, AdditionalParameters);
							break;
						case DBMSType.ORACLE_CLIENT:
							_connectionString = CreateOracleClientConnectionString(Server, Database, IntegratedSecurity, User, Password, AdditionalParameters);
							break;
					}
				}
				return _connectionString;
			}
		}

		public string ProviderName
		{
			get { return DatabaseProviderNames.GetProviderName(DbType); }
		}

		public DBMSType DbType
		{
			get
			{
				return _dbType;
			}
			set
			{
				_dbType = value;
				// Every setter below clears the cache in the same way, so ConnectionString is
				// rebuilt on its next read.
				_connectionString = null;
			}
		}

		public string Server
		{
			get
			{

				return _server;
			}
			set
			{
				_server = value;
				_connectionString = null;
			}
		}

		public string Database
		{
			get
			{

				return _database;
			}
			set
			{
				_database = value;
				_connectionString = null;
			}
		}

		public string User
		{
			get
			{

				return _user;
			}
			set
			{
				_user = value;
				_connectionString = null;
			}
		}

		public string Password
		{
			get
			{

				return _password;
			}
			set
			{
				_password = value;
				_connectionString = null;
			}
		}

		public string AdditionalParameters
		{
			get
			{

				return _addditionalParameters;
			}
			set
			{
				_addditionalParameters = value;
				_connectionString = null;
			}
		}

		public bool IntegratedSecurity
		{
			get
			{

				return _integratedSecurity;
			}
			set
			{
				_integratedSecurity = value;
				_connectionString = null;
			}
		}

		public bool IsAzure {
			get {
				
				return _isAzure;
			}
			set {
				_isAzure = value;
				_connectionString = null;
			}
		}

        public bool IsLocalDb
        {
            get
            {
                return _isLocalDb;
            }
        }


		/// <summary>
		/// When decrypted is false, the input is decrypted first; if decryption throws, the input
		/// is kept as given. The resulting plain string stays as the cache, so ConnectionString
		/// returns it unchanged until a setter runs. IsAzure stays false unless the MSSQL parser
		/// finds the marker, and a type without a case is not parsed at all.
		/// </summary>
		public DatabaseConnectionStringBuilder(string connectionString, DBMSType providerType, bool decrypted)
		{
			try
			{
				_connectionString = decrypted ? connectionString : DecryptConnectionString(connectionString);
			}
			catch
			{
				// connection string is already decrypted
				_connectionString = connectionString;
			}
			_dbType = providerType;
			switch (providerType)
			{
				case DBMSType.MSSQL:
                case DBMSType.WEBSQL:
					ResolveMSSQLConnectionString(_connectionString);
					break;
			    case DBMSType.MSSQLCE:
					ResolveMSSQLCEConnectionString(_connectionString);
					break;
                case DBMSType.MYSQL:
					ResolveMYSQLConnectionString(_connectionString);
					break;
                case DBMSType.ORACLE_DIRECT:
                case DBMSType.ORACLE_CLIENT:
					// Both Oracle kinds are read with the same key-by-key parser.
					ResolveOracleDirectConnectionString(_connectionString);
					break;
			}

		}

		public DatabaseConnectionStringBuilder(string servername, string database, bool integratedSecurity, string username, string password, string additional, DBMSType providerType) : this (servername, database, integratedSecurity,username, password, additional, providerType, false)
		{
		}
        
		/// <summary>
		/// _connectionString is left null here, so the first read of ConnectionString composes the
		/// string from these values.
		/// </summary>
		public DatabaseConnectionStringBuilder(string servername, string database, bool integratedSecurity, string username, string password, string additional, DBMSType providerType, bool isAzure)
        {
			_server = servername;
            _database = database;
			_integratedSecurity = integratedSecurity;
			_user = username;
			_password = password;
			_addditionalParameters = additional;
			_dbType = providerType;
			_isAzure = isAzure;
        }

		private void ResolveParameters(String connectionString, DBMSType providerType)
		{
			switch (providerType)
			{
				case DBMSType.MSSQL:
					ResolveMSSQLConnectionString(connectionString);
					break;
				case DBMSType.MSSQLCE:
					ResolveMSSQLCEConnectionString(connectionString);
					break;
				case DBMSType.MYSQL:
					ResolveMYSQLConnectionString(connectionString);
					break;
                case DBMSType.ORACLE_DIRECT:
				case DBMSType.ORACLE_CLIENT:
					ResolveOracleDirectConnectionString(connectionString);
					break;
			}
		}

		private string EncryptConnectionString(string connectionStringDecrypted)
		{
			return IQSecurity.Instance.Encrypt(connectionStringDecrypted);
		}

		private string DecryptConnectionString(string connectionStringEncrypted)
		{
			return IQSecurity.Instance.Decrypt(connectionStringEncrypted);
		}    
		
		public static string CreateMSSQLConnectionString(string servername, string database, bool integratedSecurity, string username, string password, string additional)
		{
			return CreateMSSQLConnectionString(servername, database, integratedSecurity, username, password, additional, false);
		}

        
		/// <summary>
		/// Null arguments become empty strings and every value is trimmed. With integrated
		/// security, the user and password are left out. With isAzure set, a fixed application name
		/// is written, and ResolveMSSQLConnectionString looks for that name to restore IsAzure.
		/// </summary>
		public static string CreateMSSQLConnectionString(string servername, string database, bool integratedSecurity, string username, string password, string additional, bool isAzure)
        {
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			servername = (servername !=null) ? servername.Trim() : string.Empty;
			database = (database != null) ? database.Trim() : string.Empty;
			username = (username != null) ? username.Trim() : string.Empty;
			password = (password != null) ? password.Trim() : string.Empty;
			additional = (additional != null) ? additional.Trim() : string.Empty;

			builder["Data Source"] = servername.Trim();

			if (integratedSecurity)
			{
				builder["Integrated Security"] = true;
			}
			else
			{
				builder["Integrated Security"] = false;
				builder.Password = password.Trim();
				builder.UserID = username.Trim();
			}
			builder["Initial Catalog"] = database;

            string trimmed = "";
            // Example: "Encrypt=True" becomes ";Encrypt=True" and ";Encrypt=True" is kept as it
            // is. An empty value stays empty, so no stray ';' is appended.
            if (!additional.Trim().StartsWith(";") && !additional.Trim().Equals(""))
            {
                trimmed = ";" + additional.Trim();
            }
			else
			{
				trimmed = additional.Trim();
			}

			if (isAzure)
			{
				builder.ApplicationName = "inlooxnow";
			}

            return (builder.ConnectionString + trimmed).Trim();
        }

		/// <summary>
		/// Only the database argument is used, as Data Source; server, credentials and the security
		/// flag are ignored. Unlike the MSSQL builder, null arguments are not replaced, so Trim is
		/// called on them directly.
		/// </summary>
		public static string CreateMSSQLCEConnectionString(string servername, string database, bool integratedSecurity, string username, string password, string additional)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder["Data Source"] = database.Trim();
			builder["Persist Security Info"] = "False";

			string trimmed = "";
			if (!additional.Trim().StartsWith(";") && !additional.Trim().Equals(""))
			{
				trimmed = ";" + additional.Trim();
			}
			else
			{
				trimmed = additional.Trim();
			}

			return (builder.ConnectionString + trimmed).Trim();
		}


		/// <summary>
		/// Writes the keys server, pwd, user id and database. The integrated security flag is
		/// ignored.
		/// </summary>
		public static string CreateMYSQLConnectionString(string servername, string database, bool integratedSecurity, string username, string password, string additional)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder["server"] = servername.Trim();
			builder["pwd"] = password.Trim();
            builder["user id"] = username.Trim();
			builder["database"] = database.Trim();

			string trimmed = "";
			if (!additional.Trim().StartsWith(";") && !additional.Trim().Equals(""))
			{
				trimmed = ";" + additional.Trim();
			}
			else
			{
				trimmed = additional.Trim();
			}

			return (builder.ConnectionString + trimmed).Trim();
		}


        /// <summary>
        /// servername may be "host:port", and only the first two ':' segments are used. For
        /// example, "ora1:1522" gives Data Source=ora1 and Port=1522, while a name without ':' gets
        /// port 1521. If the extra parameters mention direct=, unicode= or port= (any case), the
        /// default for that key is not written, so the caller's value is the only one.
        /// </summary>
        public static string CreateOracleDirectConnectionString(string servername, string database, bool integratedSecurity, string username, string password, String additional)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			string servernameHost = "";
			string servernamePort = "1521";
			if (servername.Trim().Contains(":"))
			{
				servernameHost = servername.Trim().Split(':')[0];
				servernamePort = servername.Trim().Split(':')[1];
			}
			else
			{
				servernameHost = servername.Trim();
			}

			string trimmed = "";
			if (!additional.Trim().StartsWith(";") && !additional.Trim().Equals(""))
			{
				trimmed = ";" + additional.Trim();
			}
			else
			{
				trimmed = additional.Trim();
			}

            builder["Data Source"] = servernameHost;
			if (!trimmed.ToLower().Contains("direct="))
			{
				builder["Direct"] = "true";
			}
			if (!trimmed.ToLower().Contains("unicode="))
			{
				builder["Unicode"] = "true";
			}
			if (!trimmed.ToLower().Contains("port="))
			{
				builder["Port"] = servernamePort;
			}
            builder["SID"] = database.Trim();
            builder["User Id"] = username.Trim();
            builder["Password"] = password.Trim();

            // Double quotes that the builder puts around values are stripped before the extra
            // parameters are appended.
            return (builder.ConnectionString.Replace("\"", "") + trimmed).Trim();
        }


		/// <summary>
		/// Builds a TCP descriptor from host, port and service name. Here database, username and
		/// password are not trimmed.
		/// </summary>
		public static string CreateOracleClientConnectionString(string servername, string database, bool integratedSecurity, string username, string password, String additional)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			string servernameHost = "";
			string servernamePort = "1521";
			if (servername.Trim().Contains(":"))
			{
				servernameHost = servername.Trim().Split(':')[0];
				servernamePort = servername.Trim().Split(':')[1];
			}
			else
			{
				servernameHost = servername.Trim();
			}

			string trimmed = "";
			if (!additional.Trim().StartsWith(";") && !additional.Trim().Equals(""))
			{
				trimmed = ";" + additional.Trim();
			}
			else
			{
				trimmed = additional.Trim();
			}

			string portString = "";
			// A port= pair in the extra parameters overrides the port from servername and is taken
			// out of them. Example: ";Port=1600;Pooling=true" gives startindex 1, value start 6
			// and ending 10, so the port is "1600". The Remove leaves ";;Pooling=true", and the
			// Replace turns that into ";Pooling=true".
			if (trimmed.ToLower().Contains("port="))
			{
				int startindex = trimmed.ToLower().IndexOf("port=");
				int endingsemicolon = startindex + "port=".Length;
				int ending = trimmed.IndexOf(";", endingsemicolon);
				if (ending == -1)
				{
					ending = trimmed.Length;
				}
				servernamePort = trimmed.Substring(endingsemicolon, ending - endingsemicolon);
				// remove port
				trimmed = trimmed.Remove(startindex, "port=".Length + ending - endingsemicolon);
				trimmed = trimmed.Replace(";;", ";");
			}
			portString = "(port=" + servernamePort + ")";

			string passwd = password;
			return (String.Format("Data source=(description=(address=(protocol=tcp)(host={0}){1})(connect_data=(service_name={2})));user id={3};password={4}",
				servernameHost, portString, database, username, passwd)
				+ trimmed).Trim();
		}

	    /// <summary>
	    /// Reads only data source, initial catalog and the integrated security flag. Credentials
	    /// and extra parameters stay unset.
	    /// </summary>
	    private void ResolveMSSQLCEConnectionString(string connectionString)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
			_server = builder.DataSource;
			_database = builder.InitialCatalog;
			_integratedSecurity = builder.IntegratedSecurity;
		}

		/// <summary>
		/// IsLocalDb becomes true when an attach file name is present. AdditionalParameters is not
		/// filled from the string.
		/// </summary>
		private void ResolveMSSQLConnectionString(string connectionString)
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
			_server = builder.DataSource;
			_database = builder.InitialCatalog;
			_integratedSecurity = builder.IntegratedSecurity;
			_isAzure = builder.ApplicationName != null && builder.ApplicationName.Trim().ToLower().Contains("inlooxnow");
			_isLocalDb = !string.IsNullOrEmpty(builder.AttachDBFilename);

			// This reads the _integratedSecurity value assigned a few lines above, so that
			// assignment has to come first.
			if (!IntegratedSecurity)
			{
				_user = builder.UserID;
				_password = builder.Password;
			}
		}

		/// <summary>
		/// The key is word characters and spaces; the value runs up to the next ';' or double
		/// quote. Example: "Server=db1; User Id=sa;Password=x" gives Server→db1, User Id→sa,
		/// Password→x. A quoted value such as Password="a" yields an empty value. Keys are compared
		/// with case, and a key that appears twice makes Add throw ArgumentException.
		/// </summary>
		internal static Dictionary<string, string> ParseConnectionString(string connectionString)
		{
			var pairs = new Dictionary<string, string>();
			foreach (Match match in parseRegex.Matches(connectionString))
			{
				if (match.Groups.Count > 2)
				{
					pairs.Add(match.Groups[1].Value.Trim(), match.Groups[2].Value.Trim());
				}
			}
			return pairs;
		}

		private void ResolveMYSQLConnectionString(string connectionString)
		{
			var parsedPairs = ParseConnectionString(connectionString);
			_server = parsedPairs.ValueOrDefault(ConnectionStringKeys.ServernameKeys, string.Empty);
			_database = parsedPairs.ValueOrDefault(ConnectionStringKeys.DatabaseKeys, string.Empty);
			_user = parsedPairs.ValueOrDefault(ConnectionStringKeys.UsernameKeys, string.Empty);
			Password = parsedPairs.ValueOrDefault(ConnectionStringKeys.PasswordKeys, string.Empty);
            // Pairs whose key is not in ConnectionStringKeys.AllKeys are joined back together with
            // '=' and ';' to become AdditionalParameters.
            _addditionalParameters = parsedPairs.Where(k => !ConnectionStringKeys.AllKeys.Contains(k.Key)).ToDictionary(k => k.Key, k => k.Value).JoinToString("=", ";");
		}

		private void ResolveOracleDirectConnectionString(string connectionString)
		{
			String[] pairs = connectionString.Split(';');
			foreach (var pair in pairs)
			{
				// Matching ignores case and allows no spaces around '='. A pair that matches
				// no known key overwrites the extra parameters, so only the last unknown pair
				// survives, and this can include an empty trailing pair.
				if (pair.StartsWith("Data Source=", StringComparison.OrdinalIgnoreCase))
				{
					// A descriptor-style "Data source=(description=...)" string also matches here,
					// so the whole descriptor ends up in _server.
					_server = pair.Substring("Data Source=".Length);
				}
				else if (pair.StartsWith("SID=", StringComparison.OrdinalIgnoreCase))
				{
                    _database = pair.Substring("SID=".Length);
				}
				else if (pair.StartsWith("User Id=", StringComparison.OrdinalIgnoreCase))
				{
					_user = pair.Substring("User Id=".Length);
				}
				else if (pair.StartsWith("Password=", StringComparison.OrdinalIgnoreCase))
				{
					_password = pair.Substring("Password=".Length);
				}
				else
				{
					_addditionalParameters = pair;
				}
			}
		}

		/// <summary>
		/// The database is always passed as empty, which gives a server-level string. Only MSSQL,
		/// MYSQL and ORACLE_CLIENT are handled; any other type returns null, and MSSQL is built
		/// without the application name.
		/// </summary>
		public static string GetConnectionString(String servername, String database, bool integratedSecurity, String username, String password, String additional, DBMSType type)
		{
			switch (type)
			{
				case DBMSType.MSSQL:
					return CreateMSSQLConnectionString(servername, "", integratedSecurity, username, password, additional);
				case DBMSType.MYSQL:
					return CreateMYSQLConnectionString(servername, "", integratedSecurity, username, password, additional);
				case DBMSType.ORACLE_CLIENT:
					return CreateOracleClientConnectionString(servername, "", integratedSecurity, username, password, additional);
			}
			return null;
		}
	}
}
