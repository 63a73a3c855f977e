/*
 * Parses an SQL-style connection string into web endpoints. Each '|'-separated Data Source entry
 * becomes a host URI joined with the Initial Catalog as a relative path, and the user id and
 * password become a space-joined auth token. All values are computed once in the constructor and
 * only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace PrineNex.Common.Web
{
    public class WebClientConnectionBuilder
    {
        private List<Uri> _hosts;
        private string _authToken;
        private bool _isAzure;
        private int _connectTimeout;

        public WebClientConnectionBuilder(string connectionString)
        {
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            string path = connectionStringBuilder.InitialCatalog;

            if (!path.EndsWith("/"))
                path = path + "/";

            if (path.StartsWith("/"))
                path = path.Remove(0, 1);

            _hosts = new List<Uri>();

            if (connectionStringBuilder.DataSource != null)
            {
                foreach (var dataSource in connectionStringBuilder.DataSource.Split('|'))
                {

                    var host = dataSource;
                    if (!host.EndsWith("/"))
                        host = host + "/";

                    _hosts.Add(new Uri(host + path));

                }
            }
            var username = connectionStringBuilder.UserID;
            var password = connectionStringBuilder.Password;
            _connectTimeout = connectionStringBuilder.ConnectTimeout;
            // User "u" with password "p" gives "u p".
            _authToken = username + " " + password;

            // The name is trimmed and lowercased before the substring test, so the check ignores
            // case and surrounding spaces.
            _isAzure = connectionStringBuilder.ApplicationName != null && connectionStringBuilder.ApplicationName.Trim().ToLower().Contains("inlooxnow");
        }

        public string AuthToken
        {
            get { return _authToken; }
        }

        public bool IsAzure
        {
            get { return _isAzure; }
        }

        /// <summary>
        /// Returns the host built from the first '|' entry of Data Source.
        /// </summary>
        public Uri DefaultHost
        {
            get { return _hosts.First(); }
        }

        public int ConnectTimeout
        {
            get { return _connectTimeout; }
        }

        public List<Uri> Hosts
        {
            get { return _hosts; }
        }
    }
}
