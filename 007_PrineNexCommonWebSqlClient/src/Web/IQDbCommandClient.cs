using System;
using System.Reflection;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PrineNex.Common.WebSqlClient.Sql;
using PrineNex.Common.Web;

namespace PrineNex.Common.WebSqlClient.Web
{
    /// <summary>
    /// Posts commands and transactions to "&lt;DefaultHost&gt;dbquery/&lt;action&gt;". The retry
    /// state is static, so one network failure blocks requests from every instance in the process
    /// until the link is back.
    /// </summary>
    public class IQDbCommandClient : IIQDbChannel
    {
        /// <summary>
        /// Non-null while a background connection check is running. Shared by all instances.
        /// </summary>
        private static Task _retryTask = null;
        private readonly string _host;
        private readonly string _authToken;
        private static object _lockObject = new object();

        private static bool RunningRetry
        {
            get
            {
                return _retryTask != null;
            }
        }

        public IQDbCommandClient(string connectionString)
        {
            WebClientConnectionBuilder builder = new WebClientConnectionBuilder(connectionString);
            // DefaultHost is joined without a separator, so it must end with "/". For example, a
            // host ending in "api/" yields "…api/dbquery/".
            this._host = builder.DefaultHost + "dbquery/";
            this._authToken = builder.AuthToken;
        }

        #region IIQDbChannel Members

        /// <summary>
        /// Executes an IQDbCommand and returns a IQDbDatareader
        /// </summary>
        /// <param name="command">The IQDbCommand instance</param>
        /// <returns>IQDbDataReader</returns>
        public IQDbDataReader ExecuteDbDataReader(IQDbCommand command)
        {
            // The action name is the calling method's own name. Renaming these methods changes the
            // URL path; for example, ExecuteNonQuery posts to "…dbquery/ExecuteNonQuery".
            return ExecuteRequest<IQDbDataReader>(command, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Executes an IQDbCommand and returns the number of affected rows
        /// </summary>
        /// <param name="command">The IQDbCommand instance</param>
        /// <returns>IQDbResult</returns>
        public IQDbResult ExecuteNonQuery(IQDbCommand command)
        {
            return ExecuteRequest<IQDbResult>(command, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Executes an IQDbCommand and returns the first column of the first row in the result set
        /// </summary>
        /// <param name="command">The IQDbCommand instance</param>
        /// <returns>IQDbResult</returns>
        public IQDbResult ExecuteScalar(IQDbCommand command)
        {
            return ExecuteRequest<IQDbResult>(command, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Cancels the execution of an IQDbCommand
        /// </summary>
        /// <param name="command">The IQDbCommand instance</param>
        public void Cancel(IQDbCommand command)
        {
            // The reply is deserialized as IQDbDataReader and discarded.
            ExecuteRequest<IQDbDataReader>(command, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Commits a transaction
        /// </summary>
        /// <param name="transaction">The transaction to commit</param>
        public IQDbResult Commit(IQDbTransaction transaction)
        {
            return ExecuteRequest<IQDbResult>(transaction, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Gets the connected server version
        /// </summary>
        /// <returns>The server version</returns>
        public string GetServerVersion()
        {
            // No body is sent. The action name alone selects the server query.
            return ExecuteRequest<string>(null, MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Gets the connected database
        /// </summary>
        /// <returns>The database name</returns>
        public string GetDatabase()
        {
            return ExecuteRequest<string>(null, MethodBase.GetCurrentMethod().Name);
        }

        public string GetDataSource()
        {
            return ExecuteRequest<string>(null, MethodBase.GetCurrentMethod().Name);
        }

        #endregion

        /// <summary>
        /// Helper Method sending the HTTP request to the web service
        /// </summary>
        /// <typeparam name="TResult">Return Type with generic typisation</typeparam>
        /// <param name="data">The command or transaction to send</param>
        /// <param name="actionName">Web API specifing method</param>
        /// <returns>The deserialized result</returns>
        private TResult ExecuteRequest<TResult>(object data, string actionName)
        {
            // While a check is running, every request fails at once without touching the network.
            if (IQDbCommandClient.RunningRetry)
            {
                throw new IQSqlException("Client is not connected");
            }
            try
            {
                Dictionary<HttpRequestHeader, string> header = new Dictionary<HttpRequestHeader, string>();
                header.Add(HttpRequestHeader.Authorization, this._authToken);
                return WebUtils.SendHttpPostRequest<TResult>(new Uri(this._host + actionName), data, header);
            }
            catch (WebException wex)
            {
                // Only a WebException starts a background check. Other exceptions pass through
                // unchanged.
                this.BeginCheckConnection();
                throw new IQSqlException(wex.Message, wex);
            }
        }

        private void BeginCheckConnection()
        {
            // The lock makes the test and the start one step, so at most one retry task exists at
            // a time.
            lock (_lockObject)
            {
                if (!IQDbCommandClient.RunningRetry)
                {
                    // The task is stored before it starts. Starting it first could let a quick
                    // success clear _retryTask and then have this assignment restore it.
                    _retryTask = BeginCheckConnection(this);
                    _retryTask.Start();
                }
            }
        }

        /// <summary>
        /// Polls every 3 seconds until CheckConnection returns without throwing, then clears
        /// _retryTask so requests resume. There is no attempt limit.
        /// </summary>
        private Task BeginCheckConnection(IQDbCommandClient client)
        {
            return new Task(() =>
            {
                bool connected = false;
                while (!connected)
                {
                    try
                    {
                        client.CheckConnection();
                        IQDbCommandClient._retryTask = null;
                        connected = true;
                    }
                    catch
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(3));
                    }
                }
            });
        }

        /// <summary>
        /// Throws only when the host is unreachable (connect failure, timeout, name resolution) or
        /// answers 404. Any other WebException, such as a 500, counts as connected and ends the
        /// retry loop.
        /// </summary>
        public void CheckConnection()
        {
            try
            {
                WebUtils.SendHttpGetRequest<string>(new Uri(this._host + "Get"), null);
            }
            catch (WebException wex)
            {
                if (wex.Status == WebExceptionStatus.ConnectFailure || wex.Status == WebExceptionStatus.Timeout || wex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    throw wex;
                }
                else if (wex.Status == WebExceptionStatus.ProtocolError && (wex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                {
                    throw wex;
                }
            }
        }
    }
}
