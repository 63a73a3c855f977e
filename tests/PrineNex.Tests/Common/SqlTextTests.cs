using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using PrineNex.Common;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using PrineNex.Common.Data.SQL;
using PrineNex.Common.Data.TemplateGenerator;
using Xunit;

namespace PrineNex.Tests.Common
{
    [Collection("AppConfig")]
    public class SqlTextTests
    {
        public static void GetTasks(Guid projectId, out int count)
        {
            count = 0;
        }

        // Job 3: one template, written for each DBMS.
        [Theory]
        [InlineData(DBMSType.MSSQL, "SELECT \"Name\" FROM \"Task\" WHERE \"Id\" = @id AND DATEDIFF(Minute,t.Start,t.Finish) > 0")]
        [InlineData(DBMSType.MYSQL, "SELECT `Name` FROM `Task` WHERE `Id` = id AND TIMESTAMPDIFF(Minute,t.Start,t.Finish) > 0")]
        [InlineData(DBMSType.ORACLE_DIRECT, "SELECT \"Name\" FROM \"Task\" WHERE \"Id\" = id AND ROUND((CAST(t.Finish AS DATE)-CAST(t.Start AS DATE))*24*60) > 0")]
        public void TemplateIsWrittenForEachDbms(DBMSType dbType, string expected)
        {
            AppConfig.SetDbType(dbType);
            Assert.Equal(expected, "SELECT $Name$ FROM $Task$ WHERE $Id$ = #@#id AND #DATEDIFF(t.Start,t.Finish)# > 0".ToSQLQuery());
        }

        [Fact]
        public void CaseMarkerBecomesCoalescingCase()
        {
            AppConfig.SetDbType(DBMSType.MSSQL);
            Assert.Equal("SELECT CASE WHEN a.x IS NULL THEN b.y ELSE a.x END AS Value, 1",
                "SELECT #CASE#a.x;b.y;Value, 1".ToSQLQuery());
        }

        [Fact]
        public void StoredProcedureDeclaresOutputParameters()
        {
            MethodInfo method = typeof(SqlTextTests).GetMethod("GetTasks");

            AppConfig.SetDbType(DBMSType.MSSQL);
            Assert.Equal("PROCEDURE \"GetTasks\" @projectId uniqueidentifier, @count int OUTPUT AS BEGIN SELECT 1 END",
                new StoredProcedureMetaData(method, "SELECT  1").CreateStatement);

            AppConfig.SetDbType(DBMSType.ORACLE_DIRECT);
            Assert.Equal("PROCEDURE \"GetTasks\"(refparameter_0 OUT SYS_REFCURSOR, projectId RAW, count OUT NUMBER) AS BEGIN OPEN refparameter_0 FOR SELECT 1 FROM DUAL; END \"GetTasks\";",
                new StoredProcedureMetaData(method, "#REFCURSOR#SELECT 1 FROM DUAL;").CreateStatement);
        }

        [Fact]
        public void ViewIsWrittenForTheConfiguredDbmsOnly()
        {
            AppConfig.SetDbType(DBMSType.MYSQL);
            ViewMetaData view = new ViewMetaData("SELECT $Id$\r\n  FROM $Task$", DBMSType.MSSQL, DBMSType.MYSQL);

            Assert.Equal("SELECT `Id` FROM `Task`", view.CreateStatement);
            Assert.False(view.IsSupportedDbType(DBMSType.ORACLE_CLIENT));
        }

        [Fact]
        public void LineBreakBeforeAnUnindentedLineBecomesASpace()
        {
            AppConfig.SetDbType(DBMSType.MYSQL);

            Assert.Equal("SELECT `Id` FROM `Task`", new ViewMetaData("SELECT $Id$\r\nFROM $Task$").CreateStatement);
        }

        private const string Edmx =
            "<edmx:Edmx xmlns:edmx=\"http://schemas.microsoft.com/ado/2009/11/edmx\"><edmx:Runtime><edmx:StorageModels>" +
            "<Schema Namespace=\"M.Store\" Provider=\"System.Data.SqlClient\" ProviderManifestToken=\"2008\" xmlns:store=\"http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm/ssdl\">" +
            "<EntityContainer Name=\"S\">" +
            "<EntitySet Name=\"Task\" EntityType=\"M.Store.Task\" store:Type=\"Tables\" Schema=\"dbo\" />" +
            "<EntitySet Name=\"TaskView\" EntityType=\"M.Store.TaskView\" store:Type=\"Views\" store:Schema=\"dbo\"><DefiningQuery>SELECT 1</DefiningQuery></EntitySet>" +
            "<EntitySet Name=\"UserView\" EntityType=\"M.Store.UserView\" store:Type=\"Views\" store:Schema=\"dbo\"><DefiningQuery>SELECT 2</DefiningQuery></EntitySet>" +
            "<AssociationSet Name=\"FK_Task_TaskView\" Association=\"M.Store.FK_Task_TaskView\" />" +
            "</EntityContainer>" +
            "<EntityType Name=\"Task\"><Property Name=\"Id\" Type=\"uniqueidentifier\" /><Property Name=\"Text\" Type=\"nvarchar(max)\" /><Property Name=\"Note\" Type=\"ntext\" /><Property Name=\"Code\" Type=\"varchar(max)\" /><Property Name=\"Log\" Type=\"text\" /><Property Name=\"Done\" Type=\"bit\" /></EntityType>" +
            "<Function Name=\"GetTasks\"><Parameter Name=\"flag\" Type=\"bit\" /></Function>" +
            "</Schema></edmx:StorageModels></edmx:Runtime></edmx:Edmx>";

        // Job 3: the SQL Server storage schema of the model is rewritten for MySQL.
        [Fact]
        public void StorageSchemaIsRewrittenForMySql()
        {
            XElement schema = SSDLConversion.ParseXml(Edmx);
            XNamespace ns = schema.GetDefaultNamespace();

            SSDLConversion.ConvertSSDL(schema, "`", "MySql.Data.MySqlClient", "5.5", SSDLConversion.ReplaceMSSQLTypeWithMYSQLType);

            Assert.Equal("MySql.Data.MySqlClient", (string)schema.Attribute("Provider"));
            Assert.Equal(new[] { "guid", "longtext", "longtext", "longtext", "longtext", "boolean", "boolean" },
                schema.Descendants().Where(e => e.Name == ns + "Property" || e.Name == ns + "Parameter").Select(e => (string)e.Attribute("Type")));
            Assert.Empty(schema.Descendants(ns + "DefiningQuery"));
            Assert.Equal(new[] { "task", "taskview", "userview" }, schema.Descendants(ns + "EntitySet").Select(e => (string)e.Attribute("Table")));
            Assert.DoesNotContain(schema.DescendantsAndSelf(), e => e.Attributes().Any(a => a.Name.LocalName == "Schema"));
            Assert.Empty(schema.Descendants(ns + "AssociationSet"));
        }
    }
}
