// Stand-in for the product's web server (its "dbquery/<Action>" endpoints), which is not in this
// repository. It listens on 127.0.0.1, reads what IQDbCommandClient posts, runs the commands on
// MariaDB through MySql.Data and answers with the objects the client reads back. Program.cs runs
// it; the tests start it in their own process.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using MySql.Data.MySqlClient;
using PrineNex.Common.Utils;
using PrineNex.Common.WebSqlClient.Sql;

namespace WebSqlServer
{
    /// <summary>
    /// Serves "http://127.0.0.1:&lt;port&gt;/api/dbquery/&lt;Action&gt;". The Authorization header
    /// ("user password", as the client builds it) is used as the MariaDB account.
    /// </summary>
    public sealed class WebSqlServerStandIn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _database;

        public WebSqlServerStandIn(int port, string database)
        {
            this.Port = port;
            this._database = database;
            this._listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
            this._listener.Start();
            new Thread(this.Listen) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        /// <summary>
        /// The actions received, in order ("Get" for the client's connection check).
        /// </summary>
        public List<string> Actions { get; } = new List<string>();

        /// <summary>
        /// A connection string for IQDbConnection pointing at this server.
        /// </summary>
        public string ConnectionString(string user, string password)
        {
            return "Data Source=http://127.0.0.1:" + this.Port + "/;Initial Catalog=api;User ID=" + user + ";Password=" + password;
        }

        public void Dispose()
        {
            this._listener.Close();
        }

        private void Listen()
        {
            while (this._listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this._listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => this.Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string action = context.Request.Url.AbsolutePath.Split('/').Last();
            lock (this.Actions)
                this.Actions.Add(action);
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                Serializer format = Format(context.Request.ContentType);
                string token = context.Request.Headers["Authorization"] ?? " ";

                object answer;
                if (action == "Get")
                    answer = "OK";
                else if (!this.TryRun(action, body, format, token, out answer))
                {
                    context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                    context.Response.Close();
                    return;
                }

                byte[] reply = BinaryUtils.SerializeObject(answer, format) ?? new byte[0];
                context.Response.ContentType = context.Request.ContentType;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
            catch (UnauthorizedAccessException)
            {
                context.Response.StatusCode = (int)HttpStatusCode.Unauthorized;
                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                context.Response.Close();
            }
        }

        private bool TryRun(string action, byte[] body, Serializer format, string token, out object answer)
        {
            answer = null;
            switch (action)
            {
                case "ExecuteNonQuery":
                case "ExecuteScalar":
                    answer = this.Run(token, c => new IQDbResult(Execute(c, null, Read<IQDbCommand>(body, format))), e => new IQDbResult(e));
                    return true;
                case "ExecuteDbDataReader":
                    answer = this.Run(token, c => ExecuteReader(c, Read<IQDbCommand>(body, format)), e => new IQDbDataReader(e));
                    return true;
                case "Cancel":
                    // Each command runs to its end on its own request, so there is nothing to stop.
                    answer = new IQDbDataReader((Exception)null);
                    return true;
                case "Commit":
                    answer = this.Run(token, c => new IQDbResult(Commit(c, Read<IQDbTransaction>(body, format))), e => new IQDbResult(e));
                    return true;
                case "GetServerVersion":
                    answer = this.Run(token, c => c.ServerVersion, e => { throw e; });
                    return true;
                case "GetDatabase":
                    answer = this.Run(token, c => c.Database, e => { throw e; });
                    return true;
                case "GetDataSource":
                    answer = this.Run(token, c => c.DataSource, e => { throw e; });
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The body is read, and the answer written, in the format the client names in its
        /// Content-Type (WebUtils.SendHttpPostRequest).
        /// </summary>
        private static Serializer Format(string contentType)
        {
            if (contentType != null && contentType.Contains("json"))
                return Serializer.Json;
            if (contentType != null && contentType.Contains("xml"))
                return Serializer.XML;
            return Serializer.Binary;
        }

        private static T Read<T>(byte[] body, Serializer format)
        {
            return BinaryUtils.DeserializeObject<T>(body, format);
        }

        /// <summary>
        /// Opens a MariaDB connection with the account the token names and runs the work; an error
        /// of the database goes back inside the result, as the client expects it, as a framework
        /// DataException with MariaDB's message: a MySqlException could not be read by a client
        /// that does not hold MySql.Data.
        /// </summary>
        private object Run(string token, Func<MySqlConnection, object> work, Func<Exception, object> error)
        {
            int space = token.IndexOf(' ');
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = "127.0.0.1",
                UserID = token.Substring(0, Math.Max(space, 0)),
                Password = token.Substring(space + 1),
                Database = this._database,
                AllowUserVariables = true
            };
            MySqlConnection connection = new MySqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch (MySqlException ex)
            {
                // The account is refused: answered with 401, as a web server refuses a sign-in.
                connection.Dispose();
                throw new UnauthorizedAccessException(ex.Message, ex);
            }
            using (connection)
            {
                try
                {
                    return work(connection);
                }
                catch (Exception ex)
                {
                    return error(new DataException(ex.Message));
                }
            }
        }

        private static object Execute(MySqlConnection connection, MySqlTransaction transaction, IQDbCommand command)
        {
            DbCommand dbCommand = ToDbCommand(connection, transaction, command);
            if (command.ExecutionType == CommandTypes.Scalar)
                return dbCommand.ExecuteScalar();
            return dbCommand.ExecuteNonQuery();
        }

        private static object ExecuteReader(MySqlConnection connection, IQDbCommand command)
        {
            DbCommand dbCommand = ToDbCommand(connection, null, command);
            using (DbDataReader reader = dbCommand.ExecuteReader(command.Behavior))
            {
                // Read after the results, when the reader is closed and output values are in.
                return new IQDbDataReader(WithoutKeys(reader), dbCommand.Parameters.Cast<DbParameter>()
                    .Where(p => p.Direction != ParameterDirection.Input));
            }
        }

        /// <summary>
        /// MySql.Data's reader names the primary key of a joined table in its schema, and
        /// IQDbDataReader's DataTable.Load takes it as the table's key and merges the rows that
        /// share it. The result sets are copied into tables without a key, as a SQL Server reader
        /// without KeyInfo hands them, so every row arrives.
        /// </summary>
        private static DbDataReader WithoutKeys(DbDataReader reader)
        {
            List<DataTable> tables = new List<DataTable>();
            do
            {
                DataTable table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Repeated names (SELECT * over a join) are numbered, as DataTable.Load does.
                    string name = reader.GetName(i);
                    for (int n = 1; table.Columns.Contains(name); n++)
                        name = reader.GetName(i) + n;
                    table.Columns.Add(name, reader.GetFieldType(i));
                }
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                tables.Add(table);
            }
            while (reader.NextResult());
            return new DataTableReader(tables.ToArray());
        }

        private static object Commit(MySqlConnection connection, IQDbTransaction request)
        {
            int rows = 0;
            // DbConnection.BeginTransaction() leaves the level Unspecified: the server's default then.
            using (MySqlTransaction transaction = request.IsolationLevel == IsolationLevel.Unspecified
                ? connection.BeginTransaction() : connection.BeginTransaction(request.IsolationLevel))
            {
                foreach (IQDbCommand command in request.Commands)
                {
                    object result = Execute(connection, transaction, command);
                    if (result is int)
                        rows += (int)result;
                }
                transaction.Commit();
            }
            return rows;
        }

        /// <summary>
        /// The client sends SQL Server text (Entity Framework borrows SQL Server's generator); MariaDB
        /// reads [name] as `name`, which is the one rewrite made here.
        /// </summary>
        private static DbCommand ToDbCommand(MySqlConnection connection, MySqlTransaction transaction, IQDbCommand command)
        {
            DbCommand dbCommand = command.GetDbCommand(connection);
            dbCommand.CommandText = Regex.Replace(dbCommand.CommandText ?? string.Empty, @"\[([^\]]*)\]", "`$1`");
            dbCommand.Transaction = transaction;
            return dbCommand;
        }
    }
}
