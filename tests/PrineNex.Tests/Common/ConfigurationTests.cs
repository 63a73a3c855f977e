using System;
using System.IO;
using PrineNex.Common;
using PrineNex.Common.Data.SQL;
using PrineNex.Common.Exceptions;
using Xunit;
using WebConfig = PrineNex.Common.Web.ConfigurationManager;

namespace PrineNex.Tests.Common
{
    [Collection("AppConfig")]
    public class ConfigurationTests
    {
        // Job 1: settings.xml under the application path feeds AppSettings and the paths built on it.
        [Fact]
        public void SettingsXmlFeedsAppSettingsAndDocumentFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), "pnx-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "configuration"));
            File.WriteAllText(Path.Combine(root, "configuration", "settings.xml"),
                "<ConfigurationSettings><add name=\"WebServiceURL\" value=\"http://localhost:8080/\" />" +
                "<add name=\"PrivateUserDocumentsPath\" value=\"" + Path.Combine(root, "docs") + "\" /></ConfigurationSettings>");
            AppConfig.SetApplicationPath(root);

            Assert.Equal("http://localhost:8080/", WebConfig.AppSettings["WebServiceURL"]);
            Assert.Equal("http://localhost:8080/", AppConfig.WebServiceUrl);
            Assert.StartsWith(Path.Combine(root, "docs"), AppConfig.PrivateDocumentFolderPath);
            Assert.Null(WebConfig.GetValueAsEnum<DayOfWeek>("Missing"));
        }

        // Job 2: the report carries every exception of the chain, outermost first.
        [Fact]
        public void FormatListsNestedExceptionsOutermostFirst()
        {
            Exception error;
            try
            {
                try
                {
                    throw new FileNotFoundException("inner failure", "missing.dll");
                }
                catch (Exception inner)
                {
                    throw new InvalidOperationException("outer failure", inner);
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }

            AppConfig.SetDbType(DBMSType.MSSQL);
            string report = ExceptionFormatter.Format(error);

            Assert.Contains("Application:\tGarraTo PM", report);
            Assert.Contains("Missing File:\tmissing.dll", report);
            Assert.True(report.IndexOf("outer failure") < report.IndexOf("inner failure"));
            Assert.Contains("Database Provider:\tSystem.Data.SqlClient", report);
        }
    }
}
