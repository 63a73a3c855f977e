using System;
using System.Data.SqlClient;
using PrineNex.Common.Data.SQL;
using PrineNex.Common.Security;
using PrineNex.Common.Web;
using Xunit;

namespace PrineNex.Tests.Common
{
    public class ConnectionStringTests
    {
        // Job 4: a MySQL connection string is built, encrypted, and parsed back into its parts.
        [Fact]
        public void EncryptedMySqlStringParsesBackIntoItsParts()
        {
            DatabaseConnectionStringBuilder built = new DatabaseConnectionStringBuilder("db1", "crm", false, "sa", "secret", "port=3306", DBMSType.MYSQL);
            string encrypted = built.EncryptedConnectionString;

            Assert.DoesNotContain("secret", encrypted);
            DatabaseConnectionStringBuilder parsed = new DatabaseConnectionStringBuilder(encrypted, DBMSType.MYSQL, false);

            Assert.Equal("db1", parsed.Server);
            Assert.Equal("crm", parsed.Database);
            Assert.Equal("sa", parsed.User);
            Assert.Equal("secret", parsed.Password);
            Assert.Equal("port=3306;", parsed.AdditionalParameters);
            Assert.Equal(DatabaseProviderNames.ParamMYSQLProviderDevart, parsed.ProviderName);
        }

        [Fact]
        public void SqlServerStringKeepsTheAzureMarker()
        {
            string text = new DatabaseConnectionStringBuilder("srv", "crm", false, "sa", "pw", "Pooling=false", DBMSType.MSSQL, true).ConnectionString;

            Assert.EndsWith(";Pooling=false", text);
            DatabaseConnectionStringBuilder parsed = new DatabaseConnectionStringBuilder(text, DBMSType.MSSQL, true);
            Assert.True(parsed.IsAzure);
            Assert.Equal("srv", parsed.Server);
            Assert.Equal("pw", parsed.Password);
        }

        [Fact]
        public void OracleClientMovesPortIntoTheAddress()
        {
            string text = DatabaseConnectionStringBuilder.CreateOracleClientConnectionString("ora:1522", "orcl", false, "u", "p", "port=1600;Pooling=false");

            Assert.Equal("Data source=(description=(address=(protocol=tcp)(host=ora)(port=1600))(connect_data=(service_name=orcl)));user id=u;password=p;Pooling=false", text);
        }

        [Fact]
        public void PlainTextIsNotTakenForCipherText()
        {
            Assert.ThrowsAny<Exception>(() => IQSecurity.Instance.Decrypt("server=db1"));
            Assert.Equal(DBMSType.MYSQL, DatabaseProviderNames.GetDbType(DatabaseProviderNames.OldParamMYSQLProvider));
            Assert.Equal(DBMSType.MSSQL, DatabaseProviderNames.GetDbType("Unknown.Provider"));
        }

        [Fact]
        public void SqlClientFactoryComesFromTheEmbeddedProviderTable()
        {
            Assert.Same(SqlClientFactory.Instance, DatabaseProviderFactories.GetFactory("System.Data.SqlClient"));
        }

        [Fact]
        public void WebClientConnectionListsEveryHost()
        {
            WebClientConnectionBuilder builder = new WebClientConnectionBuilder("Data Source=http://a:8080|http://b;Initial Catalog=/api;User ID=u;Password=p");

            Assert.Equal(new[] { new Uri("http://a:8080/api/"), new Uri("http://b/api/") }, builder.Hosts);
            Assert.Equal("u p", builder.AuthToken);
        }
    }
}
