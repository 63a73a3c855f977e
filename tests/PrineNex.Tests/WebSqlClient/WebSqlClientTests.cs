using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using MySql.Data.MySqlClient;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.WebSqlClient;
using PrineNex.Common.WebSqlClient.Sql;
using PrineNex.Tests.Common;
using WebSqlServer;
using Xunit;

namespace PrineNex.Tests.WebSqlClient
{
    /// <summary>
    /// Starts the server stand-in (stubs/WebSqlServer) on a free port over the MariaDB database the tests use.
    /// </summary>
    public sealed class WebSqlServerFixture : IDisposable
    {
        public const string Database = "prinenex_websql";

        public WebSqlServerFixture()
        {
            using (MySqlConnection connection = new MySqlConnection("Server=127.0.0.1;User ID=prinenex;Password=prinenex"))
            {
                connection.Open();
                new MySqlCommand("CREATE DATABASE IF NOT EXISTS " + Database, connection).ExecuteNonQuery();
            }
            this.Server = new WebSqlServerStandIn(LocalMachine.FreePort(), Database);
        }

        public WebSqlServerStandIn Server { get; private set; }

        public IQDbConnection Open(string password = "prinenex")
        {
            IQDbConnection connection = new IQDbConnection { ConnectionString = this.Server.ConnectionString("prinenex", password) };
            connection.Open();
            return connection;
        }

        public void Dispose()
        {
            this.Server.Dispose();
        }
    }

    /// <summary>
    /// The provider's configuration, with its factory handed to Entity Framework directly: under
    /// Mono the row WebSqlProviderFactory.Register adds to "system.data" is lost (see
    /// RegisteredInvariantNameResolvesToTheFactory).
    /// </summary>
    public class FactoryWebSqlConfiguration : WebSqlProviderServicesConfiguration
    {
        public FactoryWebSqlConfiguration()
        {
            SetProviderFactory(InvariantName, WebSqlProviderFactory.Instance);
        }
    }

    public class EfItem
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    public class EfItemContext : DbContext
    {
        static EfItemContext()
        {
            Database.SetInitializer<EfItemContext>(null);
        }

        public EfItemContext(DbConnection connection, DbCompiledModel model)
            : base(connection, model, false)
        {
        }

        public DbSet<EfItem> Items { get; set; }
    }

    /// <summary>
    /// A data model of business objects: a context that hands its sets to the product's loaders.
    /// </summary>
    public class TaskDataModel : DbContext, IDataModel
    {
        static TaskDataModel()
        {
            Database.SetInitializer<TaskDataModel>(null);
        }

        public TaskDataModel(DbConnection connection, DbCompiledModel model)
            : base(connection, model, false)
        {
        }

        public bool IsFaultState { get { return false; } }
        public DbSet<T> GetQueryable<T>() where T : class { return Set<T>(); }
        public DbSet GetQueryable(Type type) { return Set(type); }
        public BusinessObjectDataLoader<T> GetLoader<T>() where T : BusinessObject { return new BusinessObjectDataLoader<T>(this); }
        public BusinessObjectDataTypeLoader GetTypeLoader() { throw new NotSupportedException(); }
        public void Add(BusinessObject businessObject) { throw new NotSupportedException(); }
        public void Delete(BusinessObject businessObject) { throw new NotSupportedException(); }
    }

    public class EfRunner : MarshalByRefObject
    {
        public string[] SecondPageOfTasks(string connectionString)
        {
            WebSqlProviderServicesConfiguration configuration = new FactoryWebSqlConfiguration();
            DbConfiguration.SetConfiguration(configuration);

            using (IQDbConnection connection = new IQDbConnection { ConnectionString = connectionString })
            {
                connection.Open();
                DbModelBuilder builder = new DbModelBuilder();
                builder.Ignore(new[] { typeof(BusinessObject), typeof(System.Reflection.PropertyInfo), typeof(BusinessObjectTests.MergeableTask) });
                builder.Entity<TestTask>().ToTable("bo_tasks", WebSqlServerFixture.Database).HasKey(t => t.TaskId)
                    .Ignore(t => t.SaveLocked).Ignore(t => t.IsSearchResult).Ignore(t => t.IsRefreshing).Ignore(t => t.PreviousObjectState).Ignore(t => t.ObjectState).Ignore(t => t.LockedBySid);
                DbCompiledModel model = builder.Build(new DbProviderInfo(configuration.InvariantName, "2008")).Compile();

                using (TaskDataModel dataModel = new TaskDataModel(connection, model))
                {
                    return dataModel.GetLoader<TestTask>().SkipAndTake(1, 0, null).Select(t => t.Name).ToArray();
                }
            }
        }

        public int[] SaveTwoAndFindEight(string connectionString)
        {
            WebSqlProviderServicesConfiguration configuration = new FactoryWebSqlConfiguration();
            DbConfiguration.SetConfiguration(configuration);

            using (IQDbConnection connection = new IQDbConnection { ConnectionString = connectionString })
            {
                connection.Open();
                DbModelBuilder builder = new DbModelBuilder();
                builder.Entity<EfItem>().ToTable("ef_items", WebSqlServerFixture.Database)
                    .Property(i => i.Id).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
                DbCompiledModel model = builder.Build(new DbProviderInfo(configuration.InvariantName, "2008")).Compile();

                int saved;
                using (EfItemContext context = new EfItemContext(connection, model))
                {
                    context.Items.Add(new EfItem { Id = 7, Name = "seven" });
                    context.Items.Add(new EfItem { Id = 8, Name = "eight" });
                    saved = context.SaveChanges();
                }

                using (EfItemContext context = new EfItemContext(connection, model))
                {
                    string name = "eight";
                    return new[] { saved, context.Items.Where(i => i.Name == name).ToList().Single().Id };
                }
            }
        }
    }

    /// <summary>
    /// The web SQL client against the stand-in of its server. One class, so the tests run one at a
    /// time: the client's retry state is shared by the whole process.
    /// </summary>
    public class WebSqlClientTests : IClassFixture<WebSqlServerFixture>
    {
        private readonly WebSqlServerFixture _fixture;

        public WebSqlClientTests(WebSqlServerFixture fixture)
        {
            this._fixture = fixture;
        }

        private static DbCommand Command(DbConnection connection, string text, params object[] nameValues)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = text;
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = (string)nameValues[i];
                parameter.Value = nameValues[i + 1];
                command.Parameters.Add(parameter);
            }
            return command;
        }

        /// <summary>
        /// Waits while the client's retry loop refuses requests ("Client is not connected").
        /// </summary>
        private static void WaitConnected(DbConnection connection)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    Command(connection, "SELECT 1").ExecuteScalar();
                    return;
                }
                catch (IQSqlException) when (watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    Thread.Sleep(200);
                }
            }
        }

        [Fact]
        public void CommandsWithParametersRunOnTheServer()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                Assert.Equal(WebSqlServerFixture.Database, connection.Database);
                Command(connection, "DROP TABLE IF EXISTS cmd_items").ExecuteNonQuery();
                Command(connection, "CREATE TABLE cmd_items (id INT PRIMARY KEY, name VARCHAR(50))").ExecuteNonQuery();
                Assert.Equal(2, Command(connection, "INSERT INTO cmd_items VALUES (@a, @an), (@b, @bn)", "@a", 1, "@an", "one", "@b", 2, "@bn", "two").ExecuteNonQuery());

                Assert.Equal("two", Command(connection, "SELECT name FROM cmd_items WHERE id = @id", "@id", 2).ExecuteScalar());
                // The store container prefix of the data layer's model is taken out of the text.
                Assert.Equal(2L, Command(connection, "SELECT COUNT(*) FROM [PrineNexGarraToDataBusinessObjectsStoreContainer].cmd_items").ExecuteScalar());

                using (DbDataReader reader = Command(connection, "SELECT id, name FROM cmd_items ORDER BY id; SELECT COUNT(*) FROM cmd_items").ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("one", reader["name"]);
                    Assert.True(reader.NextResult());
                    Assert.True(reader.Read());
                    Assert.Equal(2L, Convert.ToInt64(reader[0]));
                }

                DbDataAdapter adapter = WebSqlProviderFactory.Instance.CreateDataAdapter();
                adapter.SelectCommand = Command(connection, "SELECT id, name FROM cmd_items WHERE id > @min", "@min", 0);
                DataSet set = new DataSet();
                adapter.Fill(set);
                Assert.Equal(new[] { "one", "two" }, set.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["name"]));
            }
        }

        /// <summary>
        /// MariaDB's reader names the customer's key in the schema of a join; every invoice row
        /// still arrives.
        /// </summary>
        [Fact]
        public void JoinReturnsEveryRow()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                Command(connection, "DROP TABLE IF EXISTS join_invoice, join_customer").ExecuteNonQuery();
                Command(connection, "CREATE TABLE join_customer (id INT PRIMARY KEY); CREATE TABLE join_invoice (id INT PRIMARY KEY, customer INT, amount INT)").ExecuteNonQuery();
                Command(connection, "INSERT INTO join_customer VALUES (1), (2); INSERT INTO join_invoice VALUES (1, 1, 10), (2, 1, 20), (3, 2, 30)").ExecuteNonQuery();

                int amounts = 0;
                using (DbDataReader reader = Command(connection, "SELECT c.id, i.amount FROM join_customer c JOIN join_invoice i ON i.customer = c.id").ExecuteReader())
                {
                    while (reader.Read())
                        amounts += Convert.ToInt32(reader["amount"]);
                }
                Assert.Equal(60, amounts);
            }
        }

        [Fact]
        public void OutputParametersComeBackByName()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                Command(connection, "DROP PROCEDURE IF EXISTS websql_double").ExecuteNonQuery();
                Command(connection, "CREATE PROCEDURE websql_double(IN value INT, OUT result INT) BEGIN SET result = value * 2; SELECT value; END").ExecuteNonQuery();

                DbCommand call = Command(connection, "websql_double", "@value", 21);
                call.CommandType = CommandType.StoredProcedure;
                // IQDbParameter is a plain property bag: its Direction starts at 0, not Input.
                call.Parameters[0].Direction = ParameterDirection.Input;
                DbParameter result = call.CreateParameter();
                result.ParameterName = "@result";
                result.Direction = ParameterDirection.Output;
                call.Parameters.Add(result);
                using (DbDataReader reader = call.ExecuteReader())
                {
                    Assert.True(reader.Read());
                }
                Assert.Equal(42, Convert.ToInt32(result.Value));
            }
        }

        [Fact]
        public void TransactionSendsItsCommandsAtCommitOnly()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                Command(connection, "DROP TABLE IF EXISTS tx_items").ExecuteNonQuery();
                Command(connection, "CREATE TABLE tx_items (id INT PRIMARY KEY)").ExecuteNonQuery();
                int sent = this._fixture.Server.Actions.Count;

                DbTransaction rolledBack = connection.BeginTransaction();
                DbCommand lost = Command(connection, "INSERT INTO tx_items VALUES (@id)", "@id", 1);
                lost.Transaction = rolledBack;
                lost.ExecuteNonQuery();
                rolledBack.Rollback();
                Assert.Equal(sent, this._fixture.Server.Actions.Count);

                DbTransaction transaction = connection.BeginTransaction(IsolationLevel.Serializable);
                foreach (int id in new[] { 2, 3 })
                {
                    DbCommand insert = Command(connection, "INSERT INTO tx_items VALUES (@id)", "@id", id);
                    insert.Transaction = transaction;
                    Assert.Equal(1, insert.ExecuteNonQuery());
                }
                Assert.Equal(sent, this._fixture.Server.Actions.Count);
                transaction.Commit();

                Assert.Equal("Commit", this._fixture.Server.Actions.Last());
                Assert.Equal(5L, Convert.ToInt64(Command(connection, "SELECT SUM(id) FROM tx_items").ExecuteScalar()));
            }
        }

        [Fact]
        public void FailingCommandInCommitRollsBackTheBatch()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                Command(connection, "DROP TABLE IF EXISTS txfail_items").ExecuteNonQuery();
                Command(connection, "CREATE TABLE txfail_items (id INT PRIMARY KEY) ENGINE=InnoDB").ExecuteNonQuery();

                DbTransaction transaction = connection.BeginTransaction();
                foreach (int id in new[] { 1, 1 })
                {
                    DbCommand insert = Command(connection, "INSERT INTO txfail_items VALUES (@id)", "@id", id);
                    insert.Transaction = transaction;
                    insert.ExecuteNonQuery();
                }
                Exception error = Assert.ThrowsAny<Exception>(() => transaction.Commit());
                Assert.Contains("Duplicate", error.Message);
                Assert.Equal(0L, Convert.ToInt64(Command(connection, "SELECT COUNT(*) FROM txfail_items").ExecuteScalar()));
            }
        }

        /// <summary>
        /// Mono's ConfigurationManager builds a new DataSet on each GetSection("system.data"), so
        /// the row Register adds never reaches DbProviderFactories there. The provider is listed
        /// in the configuration file of a second domain instead, with the columns Register writes;
        /// Register then meets its own row and leaves it.
        /// </summary>
        [Fact]
        public void RegisteredInvariantNameResolvesToTheFactory()
        {
            string directory = Path.GetDirectoryName(typeof(WebSqlClientTests).Assembly.Location);
            string config = Path.Combine(Path.GetTempPath(), "websql-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config, "<configuration><system.data><DbProviderFactories><add name=\"Web Data Provider\" invariant=\""
                + new WebSqlProviderServicesConfiguration().InvariantName + "\" description=\"Web Data Provider\" type=\""
                + typeof(WebSqlProviderFactory).AssemblyQualifiedName + "\" /></DbProviderFactories></system.data></configuration>");
            AppDomain domain = AppDomain.CreateDomain("websql", null, new AppDomainSetup { ApplicationBase = directory, ConfigurationFile = config });
            try
            {
                domain.DoCallBack(RegisterAndResolve);
                Assert.Equal(typeof(IQDbConnection).FullName, domain.GetData("connection"));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }

        private static void RegisterAndResolve()
        {
            WebSqlProviderFactory.Register();
            DbProviderFactory factory = DbProviderFactories.GetFactory(new WebSqlProviderServicesConfiguration().InvariantName);
            if (factory == WebSqlProviderFactory.Instance)
                AppDomain.CurrentDomain.SetData("connection", factory.CreateConnection().GetType().FullName);
        }

        // Entity Framework takes one configuration per AppDomain, fixed by the first context
        // anywhere in it: the provider's is set in a domain of its own, as at a program's start.
        [Fact]
        public void EntityFrameworkSendsItsSqlThroughTheChannel()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                Command(connection, "DROP TABLE IF EXISTS ef_items").ExecuteNonQuery();
                Command(connection, "CREATE TABLE ef_items (Id INT PRIMARY KEY, Name VARCHAR(50))").ExecuteNonQuery();
            }

            AppDomain domain = AppDomain.CreateDomain("ef", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                EfRunner runner = (EfRunner)domain.CreateInstanceAndUnwrap(typeof(EfRunner).Assembly.FullName, typeof(EfRunner).FullName);
                int[] savedAndFound = runner.SaveTwoAndFindEight(this._fixture.Server.ConnectionString("prinenex", "prinenex"));
                Assert.Equal(new[] { 2, 8 }, savedAndFound);
                Assert.Contains("Commit", this._fixture.Server.Actions);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        // A page after the first, with no order given, comes in the order of the primary key.
        [Fact]
        public void LoaderSkipsWithoutAnOrderOfItsOwn()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                Command(connection, "DROP TABLE IF EXISTS bo_tasks").ExecuteNonQuery();
                Command(connection, "CREATE TABLE bo_tasks (TaskId CHAR(36) PRIMARY KEY, Name VARCHAR(100), Effort INT)").ExecuteNonQuery();
                Command(connection, "INSERT INTO bo_tasks VALUES ('00000000-0000-0000-0000-000000000003', 'third', 3), "
                    + "('00000000-0000-0000-0000-000000000001', 'first', 1), ('00000000-0000-0000-0000-000000000002', 'second', 2)").ExecuteNonQuery();
            }

            AppDomain domain = AppDomain.CreateDomain("ef", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                EfRunner runner = (EfRunner)domain.CreateInstanceAndUnwrap(typeof(EfRunner).Assembly.FullName, typeof(EfRunner).FullName);
                Assert.Equal(new[] { "second", "third" }, runner.SecondPageOfTasks(this._fixture.Server.ConnectionString("prinenex", "prinenex")));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void RequestsWaitOnTheRetryLoopUntilTheServerAnswers()
        {
            int port = LocalMachine.FreePort();
            IQDbConnection connection = new IQDbConnection { ConnectionString = "Data Source=http://127.0.0.1:" + port + "/;Initial Catalog=api;User ID=prinenex;Password=prinenex" };
            connection.Open();

            IQSqlException unreachable = Assert.Throws<IQSqlException>(() => Command(connection, "SELECT 1").ExecuteScalar());
            Assert.IsType<WebException>(unreachable.InnerException);
            IQSqlException waiting = Assert.Throws<IQSqlException>(() => Command(connection, "SELECT 1").ExecuteScalar());
            Assert.Equal("Client is not connected", waiting.Message);

            using (WebSqlServerStandIn server = new WebSqlServerStandIn(port, WebSqlServerFixture.Database))
            {
                WaitConnected(connection);
                Assert.Contains("Get", server.Actions);
            }
        }

        [Fact]
        public void RefusedAccountComesBackAsIQSqlException()
        {
            using (IQDbConnection connection = this._fixture.Open("wrong"))
            {
                IQSqlException error = Assert.Throws<IQSqlException>(() => Command(connection, "SELECT 1").ExecuteNonQuery());
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)((WebException)error.InnerException).Response).StatusCode);
            }
            WaitConnected(this._fixture.Open());
        }

        [Fact]
        public void SqlErrorOfTheServerIsRethrown()
        {
            using (IQDbConnection connection = this._fixture.Open())
            {
                // A framework type, which a client without MariaDB's driver can read.
                DataException error = Assert.Throws<DataException>(() => Command(connection, "SELECT * FROM no_such_table").ExecuteReader());
                Assert.Contains("no_such_table", error.Message);
            }
        }
    }
}
