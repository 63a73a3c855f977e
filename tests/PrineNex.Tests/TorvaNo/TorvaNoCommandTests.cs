using System;
using System.IO;
using PrineNex.Common.Data.SQL;
using PrineNex.Tests.GarraToData;
using Xunit;

namespace PrineNex.Tests.TorvaNo
{
    /// <summary>
    /// The commands of TorvaNo.exe, each run as the installer runs it, against the MariaDB of this
    /// machine for the MySQL type.
    /// </summary>
    public class TorvaNoCommandTests
    {
        [Theory]
        [InlineData("1111-2222-3333-4444")]       // wrong length
        [InlineData("1111-2222-3333-4444-ABCD")]  // wrong checksum
        public void CheckKey_StoresRefusedKeyAsInvalid(string key)
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                torvaNo.Run("CHECK_KEY", key);
                Assert.Equal("0", torvaNo.InstallationValue("Valid_Key"));
            }
        }

        [Fact]
        public void WrongSecurityString_DoesNothing()
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                torvaNo.RunWith(null, "not-the-string", "CHECK_KEY", "1111-2222-3333-4444");
                Assert.Null(torvaNo.InstallationValue("Valid_Key"));
            }
        }

        [Fact]
        public void FindServers_FindsMariaDbForMySql()
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                torvaNo.Run("FIND_SERVERS", "MySQL");
                Assert.Contains("localhost", torvaNo.InstallationValue("Servers").Split('\n'));
            }
        }

        [Theory]
        [InlineData("TRUE")]
        [InlineData("FALSE")]
        public void EncryptConnection_StoresConnectionStringEncryptedOrPlain(string encrypt)
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                torvaNo.Run("ENCRYPT_CONNECTION", "localhost", "pm", encrypt, "prinenex", "prinenex", "", "MySQL");

                string plain = DatabaseConnectionStringBuilder.CreateMYSQLConnectionString("localhost", "pm", false, "prinenex", "prinenex", "");
                string stored = torvaNo.InstallationValue("ConnectionString");
                Assert.Equal(encrypt == "TRUE", stored != plain);
                Assert.Equal(plain, new DatabaseConnectionStringBuilder(stored, DBMSType.MYSQL, false).ConnectionString);
                Assert.Equal("Devart.Data.MySql", torvaNo.InstallationValue("ProviderName"));
            }
        }

        [Theory]
        [InlineData("TRUE", "prinenex", "1")]
        [InlineData("FALSE", "wrong", "0")]
        public void CheckConnection_OpensTheDatabase(string encrypt, string password, string valid)
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                torvaNo.Run("CHECK_CONNECTION", "localhost", "mysql", encrypt, "prinenex", password, "", "MySQL");
                Assert.Equal(valid, torvaNo.InstallationValue("Valid_Connection"));
                Assert.Equal(valid == "1", torvaNo.InstallationValue("Connection_Error") == "");
            }
        }

        [Fact]
        public void WriteConnectionFile_ReplacesTheFile()
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                string path = Path.Combine(torvaNo.Root, "connect.info");
                File.WriteAllText(path, "an older and longer content");
                torvaNo.Run("WRITE_CONNECTIONFILE", "Devart.Data.MySql;;;server=localhost", path);
                Assert.Equal("Devart.Data.MySql;;;server=localhost", File.ReadAllText(path));
            }
        }

        [Theory]
        [InlineData("C.UTF-8", "Activity List")]
        [InlineData("de_DE.UTF-8", "Vorgangsliste")]   // German names and the ".de" template files
        public void CreateDatabase_CreatesTablesAndSeedsThem(string language, string activityReport)
        {
            using (var db = new TestDatabase())
            using (var torvaNo = new TorvaNoProcess { Language = language })
            {
                torvaNo.Run("CREATE_DATABASE", "localhost", db.Name, "FALSE", "prinenex", "prinenex", "", "AAAA-BBBB-CCCC-DDDD-EEEE", "MySQL");

                Assert.Equal("1", torvaNo.InstallationValue("Database_Created"));
                Assert.Equal("AAAA-BBBB-CCCC-DDDD-EEEE", db.Scalar("SELECT LicenseKey FROM MasterLicense"));
                Assert.Equal(7L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM WorkingTime")));
                Assert.Equal(27L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM Configuration")));
                Assert.Equal(2L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM BudgetPositionTemplateGroup")));
                Assert.Equal(1L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM Report WHERE Name = '" + activityReport + "'")));
                // report layouts and notification templates are read from the files beside the program
                Assert.Equal(12L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM Report WHERE Data IS NOT NULL")));
                Assert.Equal(5L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM Notification WHERE Data IS NOT NULL")));
            }
        }

        [Fact]
        public void InitDatabase_AddsEachKeyOnceAndSeedsOnlyAnEmptyDatabase()
        {
            using (var db = new TestDatabase())
            using (var torvaNo = new TorvaNoProcess())
            {
                torvaNo.Run("CREATE_DATABASE", "localhost", db.Name, "FALSE", "prinenex", "prinenex", "", "AAAA-BBBB-CCCC-DDDD-EEEE", "MySQL");
                torvaNo.Run("INIT_DATABASE", "localhost", db.Name, "FALSE", "prinenex", "prinenex", "", "AAAA-BBBB-CCCC-DDDD-EEEE", "MySQL");
                Assert.Equal("1", torvaNo.InstallationValue("Database_Initialized"));
                Assert.Equal(1L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM MasterLicense")));

                torvaNo.Run("INIT_DATABASE", "localhost", db.Name, "FALSE", "prinenex", "prinenex", "", "ZZZZ-BBBB-CCCC-DDDD-EEEE", "MySQL");
                Assert.Equal(2L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM MasterLicense")));
                Assert.Equal(27L, Convert.ToInt64(db.Scalar("SELECT COUNT(*) FROM Configuration")));

                // an existing database is not created again
                torvaNo.Run("CREATE_DATABASE", "localhost", db.Name, "FALSE", "prinenex", "prinenex", "", "AAAA-BBBB-CCCC-DDDD-EEEE", "MySQL");
                Assert.Equal("0", torvaNo.InstallationValue("Database_Created"));
                Assert.Contains("exists", torvaNo.InstallationValue("Database_Error"));
            }
        }

        [Theory]
        [InlineData("RDP-Tcp#1", false)]
        [InlineData("Console", true)]
        public void CheckTerminalServer_RemovesAddInKeysOnTerminalServer(string sessionName, bool kept)
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                string software = Path.Combine(torvaNo.MachineRegistry, "LocalMachine", "software");
                string[] addInKeys =
                {
                    Path.Combine(software, "microsoft", "office", "outlook", "addins", "garrato.addinmodule"),
                    Path.Combine(software, "microsoft", "windows nt", "currentversion", "terminal server", "install", "software", "microsoft", "office", "outlook", "addins", "garrato.addinmodule"),
                    Path.Combine(software, "wow6432node", "microsoft", "office", "outlook", "addins", "garrato.addinmodule")
                };
                foreach (string key in addInKeys)
                    Directory.CreateDirectory(key);

                torvaNo.RunWith(sessionName, TorvaNoProcess.SecurityString, "CHECK_TERMINAL_SERVER", "TRUE");

                foreach (string key in addInKeys)
                    Assert.Equal(kept, Directory.Exists(key));
            }
        }

        [Fact]
        public void ProviderInstallationFailure_IsReportedAndTheCommandStillRuns()
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                // the program without MySql.Data beside it
                string copy = Path.Combine(torvaNo.Root, "program");
                Directory.CreateDirectory(copy);
                foreach (string file in Directory.GetFiles(torvaNo.ProgramDirectory, "*.dll"))
                    if (Path.GetFileName(file) != "MySql.Data.dll")
                        File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
                File.Copy(Path.Combine(torvaNo.ProgramDirectory, "TorvaNo.exe"), Path.Combine(copy, "TorvaNo.exe"));
                torvaNo.ProgramDirectory = copy;

                string output = torvaNo.Run("CHECK_KEY", "1111-2222-3333-4444");

                Assert.Contains(".NET data providers could not be installed", output);
                Assert.Contains("RunInstallerClasses", File.ReadAllText(torvaNo.ErrorReport));
                Assert.Equal("0", torvaNo.InstallationValue("Valid_Key"));
            }
        }

        [Fact]
        public void MissingArgument_WritesErrorReport()
        {
            using (var torvaNo = new TorvaNoProcess())
            {
                torvaNo.Run("CHECK_KEY");
                Assert.Contains("TorvaNo.Program.Main", File.ReadAllText(torvaNo.ErrorReport));
            }
        }
    }
}
