using System;
using System.IO;
using System.Linq;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Configuration;
using PrineNex.GarraTo.Data.Utils;
using Xunit;

namespace PrineNex.Tests.GarraToData
{
    /// <summary>
    /// The data layer's tables and persistence manager on MariaDB. The manager sets AppConfig's
    /// database type, so these run in the AppConfig collection.
    /// </summary>
    [Collection("AppConfig")]
    public class PersistenceTests
    {
        [Fact]
        public void PersistenceManager_InsertsUpdatesAndDeletesRows()
        {
            using (var db = new TestDatabase())
            {
                db.Create();
                using (var connection = DatabaseConnection.CreateConnection(db.ProviderName, db.ConnectionString))
                {
                    connection.Open();
                    DatabaseSchema.CreateTables(connection, DBMSType.MYSQL);
                }

                var manager = new BusinessObjectPersistenceManager(db.ProviderName, db.ConnectionString);
                var report = new Report { Name = "Plan", Data = new byte[] { 1, 2, 3 }, ShowInPlanning = true };
                var time = new WorkingTime { WeekDay = 3, StartTime = new DateTime(1900, 1, 1, 8, 0, 0), EndTime = new DateTime(1900, 1, 1, 16, 30, 0), IsWorkDay = true };
                manager.Add(report);
                manager.Add(time);
                manager.UpdateData();
                Assert.Equal(BusinessObjectState.Unchanged, report.ObjectState);

                Report loaded = manager.LoadAll<Report>().Single();
                Assert.Equal(report.ReportId, loaded.ReportId);
                Assert.Equal(new byte[] { 1, 2, 3 }, loaded.Data);
                Assert.True(loaded.ShowInPlanning);
                Assert.False(loaded.ShowInBudgets);
                Assert.Equal(time.EndTime, manager.LoadAll<WorkingTime>().Single().EndTime);

                loaded.Name = "Planning";
                loaded.ObjectState = BusinessObjectState.Modified;
                manager.Add(loaded);
                manager.UpdateData();
                Assert.Equal("Planning", manager.LoadAll<Report>().Single().Name);

                loaded.ObjectState = BusinessObjectState.Deleted;
                manager.Add(loaded);
                manager.UpdateData();
                Assert.Empty(manager.LoadAll<Report>());
                Assert.Single(manager.LoadAll<WorkingTime>());
            }
        }

        [Fact]
        public void UpdateData_WritesNothingWhenOneRowFails()
        {
            using (var db = new TestDatabase())
            {
                db.Create();
                using (var connection = DatabaseConnection.CreateConnection(db.ProviderName, db.ConnectionString))
                {
                    connection.Open();
                    DatabaseSchema.CreateTables(connection, DBMSType.MYSQL);
                }

                var manager = new BusinessObjectPersistenceManager(db.ProviderName, db.ConnectionString);
                var first = new Category { Name = "First" };
                var sameKey = new Category { Name = "Second", CategoryId = first.CategoryId };
                manager.Add(first);
                manager.Add(sameKey);

                Assert.ThrowsAny<Exception>(() => manager.UpdateData());
                Assert.Equal(0L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM `Category`")));
                Assert.Equal(BusinessObjectState.Added, first.ObjectState);
            }
        }

        [Fact]
        public void DatabaseConfiguration_ReadsConnectInfoWithEncryptedConnectionString()
        {
            string plain = DatabaseConnectionStringBuilder.CreateMYSQLConnectionString("localhost", "pm", false, "prinenex", "prinenex", "");
            string encrypted = DatabaseConnection.GetConnectionString("localhost", "pm", false, "prinenex", "prinenex", "", DBMSType.MYSQL, false, true);
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "Devart.Data.MySql;;;" + encrypted + Environment.NewLine);
                DatabaseConfiguration configuration = DatabaseConfiguration.LoadFromFile(path);
                Assert.Equal(DBMSType.MYSQL, configuration.DbType);
                Assert.Equal(plain, configuration.ConnectionString);

                File.WriteAllText(path, plain);
                Assert.Throws<FormatException>(() => DatabaseConfiguration.LoadFromFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
