using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using GarraTo.Setup.Example;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Web.Administration;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Tests.GarraToData;
using Xunit;

namespace PrineNex.Tests.Setup
{
    /// <summary>
    /// The installer's custom actions, each called by name from the example host with the
    /// properties the installer would set. The database actions set AppConfig's database type, so
    /// these run in the AppConfig collection.
    /// </summary>
    [Collection("AppConfig")]
    public class SetupActionTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "garrato-setup-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(ServerManager.ConfigurationPathVariable, null);
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        private static Session Run(string action, out ActionResult result, params string[] properties)
        {
            Session session = InstallerHost.CreateSession(properties.Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]));
            result = InstallerHost.Run(action, session);
            return session;
        }

        /// <summary>
        /// Where a file the action wrote to a Windows path (joined with '\') is: Mono maps the '\'
        /// to '/' when it opens files under MONO_IOMAP, else the '\' stays in the name.
        /// </summary>
        private static string Written(string windowsPath)
        {
            return string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_IOMAP")) ? windowsPath : windowsPath.Replace('\\', '/');
        }

        private string TempDirectory()
        {
            string path = Path.Combine(_root, Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void CreateEventSource_RegistersTheSourceOnce()
        {
            string previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + TempDirectory());
            try
            {
                ActionResult result;
                Run("CreateEventSource", out result, "CustomActionData=sourceName=GarraTo PM");
                Assert.Equal(ActionResult.Success, result);
                Assert.True(EventLog.SourceExists("GarraTo PM"));

                Session again = Run("CreateEventSource", out result, "CustomActionData=sourceName=GarraTo PM");
                Assert.Contains("Source already Exists", again.LogLines);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
            }
        }

        [Fact]
        public void ResolveDatabaseConnection_ReadsConnectInfoFileOrPair()
        {
            string file = Path.Combine(TempDirectory(), "connect.info");
            File.WriteAllText(file, "Devart.Data.MySql;;;server=db;database=pm");
            ActionResult result;

            Session fromFile = Run("ResolveDatabaseConnection", out result, "CONNECTINFO=" + file, "CONNECTIONSTRING=ignored", "PROVIDERNAME=ignored");
            Assert.Equal("Devart.Data.MySql", fromFile["DataBaseProviderName"]);
            Assert.Equal("server=db;database=pm", fromFile["DataBaseConnectionString"]);

            Session fromPair = Run("ResolveDatabaseConnection", out result, "CONNECTIONSTRING=Data Source=x", "PROVIDERNAME=System.Data.SqlClient");
            Assert.Equal("System.Data.SqlClient", fromPair["DataBaseProviderName"]);
            Assert.Equal("Data Source=x", fromPair["DataBaseConnectionString"]);

            // Two separators are not the "provider;;;connection string" form: nothing is set.
            Session malformed = Run("ResolveDatabaseConnection", out result, "CONNECTINFO=a;;;b;;;c");
            Assert.Equal(string.Empty, malformed["DataBaseConnectionString"]);
        }

        [Fact]
        public void SaveConnectInfoAndCreateConfigurationFile_WriteTheFiles()
        {
            string installDir = TempDirectory();
            Directory.CreateDirectory(Path.Combine(installDir, "Configuration"));
            ActionResult result;

            Run("SaveConnectInfo", out result, "INSTALLDIR=" + installDir, "CONNECTIONSTRING=Devart.Data.MySql;;;server=db");
            Assert.Equal(ActionResult.Success, result);
            Assert.Equal("Devart.Data.MySql;;;server=db", File.ReadAllText(Written(installDir + "\\Configuration\\connect.info")).Trim());

            Run("CreateConfigurationFile", out result, "CustomActionData=webServiceUrl=https://pm.example/ws;installDir=" + installDir);
            Assert.Equal(ActionResult.Success, result);
            XElement setting = XDocument.Parse(File.ReadAllText(Written(installDir + "\\Configuration\\settings.xml"))).Root.Elements("Setting").First();
            Assert.Equal("WebServiceUrl", (string)setting.Attribute("name"));
            Assert.Equal("https://pm.example/ws", (string)setting.Attribute("value"));
        }

        [Fact]
        public void SetWebAppDefaultValues_TakesInstallPathAndKeepsGivenPort()
        {
            ActionResult result;
            Session session = Run("SetWebAppDefaultValues", out result, "INSTALLPATH=/srv/garrato", "WEBSITEPORT=8443");

            Assert.Equal("/srv/garrato", session["WEBSITEPATH"]);
            Assert.Equal("GarraTo PM", session["WEBSITENAME"]);
            Assert.Equal("8443", session["WEBSITEPORT"]);
        }

        [Fact]
        public void CreateOrUpdateDatabase_CreatesSeedsThenUpdates()
        {
            string timeZone = TimeZoneInfo.CreateCustomTimeZone("W. Europe Standard Time", TimeSpan.FromHours(1), "(UTC+01:00) Berlin", "W. Europe Standard Time").ToSerializedString();
            try
            {
                using (var db = new TestDatabase())
                {
                    string[] properties =
                    {
                        "LICENSES=KEY-1;KEY-2", "LANGUAGE=de-DE", "TIMEZONE=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(timeZone)),
                        "DataBaseProviderName=" + db.ProviderName, "DataBaseConnectionString=" + db.ConnectionString
                    };
                    ActionResult result;

                    Run("CreateOrUpdateDatabase", out result, properties);
                    Assert.Equal(ActionResult.Success, result);
                    Assert.Equal(2L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM MasterLicense")));
                    Assert.Equal("Beratung", db.Scalar("SELECT Name FROM `Group` WHERE OrdinalPosition = 0"));
                    Assert.Equal(timeZone, db.Scalar("SELECT Value FROM Configuration WHERE `Key` = 'TimeZone'"));

                    Session again = Run("CreateOrUpdateDatabase", out result, properties);
                    Assert.Equal(ActionResult.Failure, result);
                    Assert.Contains("ActionError: Database exists", again.LogLines);

                    properties[0] = "LICENSES=KEY-2;KEY-3";
                    Run("CreateOrUpdateDatabase", out result, properties.Concat(new[] { "UPDATEDB=True" }).ToArray());
                    Assert.Equal(ActionResult.Success, result);
                    Assert.Equal(3L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM MasterLicense")));
                    Assert.Equal(4L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM `Group`")));
                }
            }
            finally
            {
                BusinessObject.IsSetupMode = false;
            }
        }

        [Fact]
        public void CreateOrUpdateDatabase_ThroughTheExampleProgram_SeedsTheTemplatesBesideIt()
        {
            // the example host from its own build folder, run as the README runs it
            string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Name;
            string host = Path.Combine(LocalMachine.FindPart("003_GarraTo"), "example", "bin", configuration, "GarraTo.Setup.Example.exe");
            using (var db = new TestDatabase())
            {
                string timeZone = Convert.ToBase64String(Encoding.UTF8.GetBytes(TimeZoneInfo.Utc.ToSerializedString()));
                var start = new ProcessStartInfo("mono", "\"" + host + "\" CreateOrUpdateDatabase LICENSES=DEMO-KEY LANGUAGE=en-US TIMEZONE=" + timeZone +
                                                         " DataBaseProviderName=" + db.ProviderName + " \"DataBaseConnectionString=" + db.ConnectionString + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                using (Process process = Process.Start(start))
                {
                    Assert.EndsWith("CreateOrUpdateDatabase: Success", process.StandardOutput.ReadToEnd().Trim());
                    process.WaitForExit();
                }

                Assert.Equal(12L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM Report WHERE Data IS NOT NULL")));
                Assert.Equal(5L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM Notification WHERE Data IS NOT NULL")));
            }
        }

        [Fact]
        public void CreateBackup_CopiesTheDatabaseFilesWhenTheServerCannotBackUp()
        {
            string data = TempDirectory();
            File.WriteAllText(Path.Combine(data, "Pm.mdf"), "data");
            File.WriteAllText(Path.Combine(data, "Pm_log.ldf"), "log");
            string config = TempDirectory();
            Directory.CreateDirectory(Path.Combine(config, "GarraTo PM"));
            string keyPath = PrineNex.Common.AppConfig.RegistryRootKey + "\\Common\\Database";
            string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyPath))
                {
                    key.SetValue("ProviderName", "MySql.Data.MySqlClient");
                    key.SetValue("ConnectionString", "server=127.0.0.1;AttachDbFilename=" + Path.Combine(data, "Pm.mdf"));
                }

                ActionResult result;
                Session session = Run("CreateBackup", out result);

                Assert.Equal(ActionResult.Success, result);
                Assert.Contains(session.LogLines, l => l.StartsWith("PersonalBackup: Backup via SQL failed"));
                string[] copies = Directory.GetFiles(config, "*", SearchOption.AllDirectories).Select(f => f.Replace('\\', '/')).Select(Path.GetFileName).ToArray();
                Assert.Contains(copies, f => f.StartsWith("Pm_") && f.EndsWith(".mdf"));
                Assert.Contains(copies, f => f.StartsWith("Pm_log_") && f.EndsWith(".ldf"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(keyPath, false);
            }
        }

        [Fact]
        public void IisSiteGetsCertificateBindingAndSidIsTranslated()
        {
            string configuration = Path.Combine(TempDirectory(), "applicationHost.config");
            Environment.SetEnvironmentVariable(ServerManager.ConfigurationPathVariable, configuration);
            InstallerHost.PrepareMachine();
            ActionResult result;

            Run("AddIisWebSite", out result, "CustomActionData=siteName=GarraTo PM;path=/srv/garrato;port=8443");
            Assert.Equal(ActionResult.Success, result);
            Run("UpdateBinding", out result, "CustomActionData=siteName=GarraTo PM;port=8443");
            Assert.Equal(ActionResult.Success, result);

            Site site = new ServerManager(configuration).Sites.Single(s => s.Name == "GarraTo PM");
            Binding binding = site.Bindings.Single();
            Assert.Equal("*:8443:", binding.BindingInformation);
            Assert.Equal(ObjectState.Started, site.State);
            Assert.Equal("GarraTo AppPool", site.ApplicationDefaults.ApplicationPoolName);
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2 certificate = store.Certificates.OfType<X509Certificate2>().First(c => c.Subject.Contains("GarraTo WebApp Certificate"));
            store.Close();
            Assert.Equal(certificate.GetCertHash(), binding.CertificateHash);

            Session session = Run("TranslateSidToName", out result, "PROPERTY_TO_BE_TRANSLATED=ADMINS", "ADMINS=S-1-5-32-544");
            Assert.Equal(@"BUILTIN\Administrators", session["ADMINS"]);
        }

        [Fact]
        public void IisSiteIsMadeOnAServerWithoutSites_AndAnExistingSiteKeepsItsOtherBindings()
        {
            string configuration = Path.Combine(TempDirectory(), "applicationHost.config");
            Environment.SetEnvironmentVariable(ServerManager.ConfigurationPathVariable, configuration);
            InstallerHost.PrepareMachine();
            var server = new ServerManager(configuration);
            server.Sites.Clear();
            server.CommitChanges();
            ActionResult result;

            Run("AddIisWebSite", out result, "CustomActionData=siteName=GarraTo PM;path=/srv/garrato;port=8443");
            Assert.Equal(ActionResult.Success, result);
            Run("UpdateBinding", out result, "CustomActionData=siteName=GarraTo PM;port=8443");
            Assert.Equal(ActionResult.Success, result);
            Binding binding = new ServerManager(configuration).Sites.Single(s => s.Name == "GarraTo PM").Bindings.Single();
            Assert.Equal("*:8443:", binding.BindingInformation);
            Assert.NotNull(binding.CertificateHash);

            // A site that exists already with an http binding first gains the https binding beside it.
            server = new ServerManager(configuration);
            server.Sites.Add("Intranet", "http", "*:80:", "/srv/intranet");
            server.CommitChanges();
            Run("AddIisWebSite", out result, "CustomActionData=siteName=Intranet;path=/srv/garrato;port=8444");
            Run("UpdateBinding", out result, "CustomActionData=siteName=Intranet;port=8444");
            Assert.Equal(ActionResult.Success, result);
            Binding[] bindings = new ServerManager(configuration).Sites.Single(s => s.Name == "Intranet").Bindings.ToArray();
            Assert.Equal(new[] { "http *:80:", "https *:8444:" }, bindings.Select(b => b.Protocol + " " + b.BindingInformation));
            Assert.NotNull(bindings[1].CertificateHash);
        }

        [Fact]
        public void NativeImagesAndServiceInstall_RunAsFarAsMonoAllows()
        {
            // The action adds '\' to the install folder, as Windows folders end; on Linux that
            // names the folder "...\", made here. ngen does not exist under Mono: it is only logged.
            string installFolder = Path.Combine(TempDirectory(), "GarraTo");
            Directory.CreateDirectory(installFolder + "\\");
            File.WriteAllBytes(Path.Combine(installFolder + "\\", "GarraTo.dll"), new byte[0]);
            ActionResult result;

            Session ngen = Run("CreateNativeImages", out result, "CustomActionData=win64=yes;installFolder=" + installFolder);
            Assert.Equal(ActionResult.Success, result);
            Assert.Contains(ngen.LogLines, l => l.StartsWith("Starting ngen with arguments: install") && l.EndsWith("GarraTo.dll\" /queue:1"));

            // Mono has no Windows folder, so InstallUtil is not found.
            Session install = Run("InstallService", out result, "CustomActionData=bitness=x64;installDir=/opt/garrato");
            Assert.Equal(ActionResult.Failure, result);
            Assert.Contains(install.LogLines, l => l.Contains(@"Microsoft.NET\Framework64\v4.0.30319") && l.Contains(@"IWA.WindowsServices.exe"));

            Session uninstall = Run("UnInstallService", out result, "CustomActionData=bitness=arm;installDir=/opt/garrato");
            Assert.Equal(ActionResult.Failure, result);
            Assert.Contains("ActionError: Unknown bitness for ServiceInstall", uninstall.LogLines);
        }
    }
}
