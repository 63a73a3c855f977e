/*
 * Groups connection string keywords that name the same setting, so each setting can be recognized
 * under any of its aliases. The getters hand out the shared static lists themselves, while AllKeys
 * builds a fresh combined list on every read.
 */
using System.Collections.Generic;

namespace PrineNex.Common.Data.SQL
{
    // Summary:
    //     Specifies the keywords, which are used in a connection string to initialize
    //     an instance of the System.Data.SqlClient.SqlConnection class.
    internal static class ConnectionStringKeys
    {
        /// <summary>
        /// All entries are lowercase. Server name and database each have two aliases, and password
        /// also accepts pwd.
        /// </summary>
        private static List<string> servername = new List<string> { "server", "data source" };
        private static List<string> database = new List<string> { "database", "initial catalog" }; 
        private static List<string> username = new List<string> { "user id" };
        private static List<string> password = new List<string> { "password", "pwd" };
        private static List<string> integratedSecurity = new List<string> { "integrated security" };

        public static List<string> ServernameKeys { get { return servername; } }
        public static List<string> DatabaseKeys { get { return database; } }
        public static List<string> UsernameKeys { get { return username; } }
        public static List<string> PasswordKeys { get { return password; } }
        public static List<string> IntegratedSecurity { get { return integratedSecurity; } }
        public static List<string> AllKeys
        {
            get
            {
                // Holds eight keywords in a fixed order: server, database, user, password, then
                // integrated security. It is a new list each time, so changing it leaves the
                // groups untouched.
                List<string> keys = new List<string>();
                keys.AddRange(ServernameKeys);
                keys.AddRange(DatabaseKeys);
                keys.AddRange(UsernameKeys);
                keys.AddRange(PasswordKeys);
                keys.AddRange(IntegratedSecurity);
                return keys;
            }
        }
    }
}
