using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IWA.WindowsServices;
using PrineNex.Common;
using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.Business.Worker;
using PrineNex.GarraTo.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Utils;
using PrineNex.Tests.GarraToData;
using SmtpServer;
using Xunit;

namespace PrineNex.Tests.ReportService
{
    /// <summary>
    /// The reporting and notification services (002) on MariaDB, started under mono-service.
    /// Creating tables sets AppConfig's database type, so these run in the AppConfig collection.
    /// </summary>
    [Collection("AppConfig")]
    public class ReportServiceTests
    {
        [Fact]
        public void BothServicesStartUnderMonoService_WorkersUseConnectInfo_AndEndWithTheHost()
        {
            // An empty database: each worker's first round reaches it and names its missing table.
            using (var db = new TestDatabase())
            using (var host = new ServiceHost(db.ConnectionString))
            {
                db.Create();
                Process reporting = host.Start("GarraTo Reporting");
                Process notification = host.Start("GarraTo Notification");

                Assert.True(ServiceHost.WaitFor(() => host.EventLog().Contains(db.Name + ".Report' doesn't exist") &&
                                                      host.EventLog().Contains(db.Name + ".QueuedNotification' doesn't exist")), host.EventLog());
                Assert.False(reporting.HasExited);
                Assert.False(notification.HasExited);

                Assert.True(ServiceHost.Stop(reporting));
                Assert.True(ServiceHost.Stop(notification));
                Assert.Equal(0, reporting.ExitCode);
                Assert.Equal(0, notification.ExitCode);
            }
        }

        [Fact]
        public void NotificationService_MailsDueNotificationsThroughTheSmtpStandIn()
        {
            using (var db = new TestDatabase())
            using (var host = new ServiceHost(db.ConnectionString))
            using (var smtp = new SmtpMailServer(0, Path.Combine(host.Root, "mail")))
            {
                db.Create();
                BusinessObjectPersistenceManager manager = CreateTables(db);
                var projectCreated = Template(NotificationElementTypes.Project, "New project: {Name}\nThe project {Number} {Name} was created.\nContact: {Owner}\n");
                var actionDue = Template(NotificationElementTypes.Action, "Activity due: {Name}\n");
                var project = new Project { Name = "Bridge", Number = "2024-0007" };
                var due = Queue(projectCreated, project.ProjectId, "lead@example.test", DateTime.Now.AddMinutes(-1));
                var later = Queue(projectCreated, project.ProjectId, "later@example.test", DateTime.Now.AddDays(1));
                var action = Queue(actionDue, Guid.NewGuid(), "team@example.test", DateTime.Now.AddMinutes(-2));
                foreach (var row in new GarraToBusinessObject[] { projectCreated, actionDue, project, due, later, action })
                {
                    manager.Add(row);
                }
                manager.UpdateData();

                smtp.Start();
                host.SetSmtpPort(smtp.Port);
                Process notification = host.Start("GarraTo Notification");

                Assert.True(ServiceHost.WaitFor(() => Sent(manager, due.QueuedNotificationId) != null), host.EventLog());
                string mail = File.ReadAllText(Directory.GetFiles(smtp.Folder, "*.eml").Single());
                Assert.Contains("X-Envelope-From: garrato@localhost", mail);
                Assert.Contains("X-Envelope-To: lead@example.test", mail);
                Assert.Contains("New project: Bridge", Decode(mail));
                Assert.Contains("The project 2024-0007 Bridge was created.\nContact: {Owner}", Decode(mail));

                // Not yet due: still queued. An Action template has no elements in the data layer: logged, still queued.
                Assert.Null(Sent(manager, later.QueuedNotificationId));
                Assert.Null(Sent(manager, action.QueuedNotificationId));
                Assert.Contains("holds no elements of type Action", host.EventLog());
                Assert.True(ServiceHost.Stop(notification));
            }
        }

        [Fact]
        public void ReportingWorkerFailure_IsWrittenToTheEventLog_AndTheWorkerRunsUntilCancelled()
        {
            // No connect.info beside the program's folder: the worker's round fails on it.
            string root = Path.Combine(Path.GetTempPath(), "garrato_report_" + Guid.NewGuid().ToString("N").Substring(0, 12));
            string eventLog = Path.Combine(root, "eventlog");
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            string applicationPath = AppConfig.ApplicationPath;
            string eventLogType = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            try
            {
                AppConfig.SetApplicationPath(Path.Combine(root, "bin"));
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
                var cancel = new CancellationTokenSource();

                Task worker = global::IWA.ReportService.ReportService.StartServiceTask(cancel);

                Assert.True(ServiceHost.WaitFor(() => ServiceHost.ReadEventLog(eventLog).Contains("connect.info")));
                Assert.False(worker.Wait(1000));
                cancel.Cancel();
                Assert.True(worker.Wait(10000));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", eventLogType);
                AppConfig.SetApplicationPath(applicationPath);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ReportService_StoppedAndStartedAgainInItsProcess_RunsItsWorkerAgain()
        {
            // No connect.info beside the program's folder: each round of the worker logs its failure.
            string root = Path.Combine(Path.GetTempPath(), "garrato_report_" + Guid.NewGuid().ToString("N").Substring(0, 12));
            string eventLog = Path.Combine(root, "eventlog");
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            string applicationPath = AppConfig.ApplicationPath;
            string eventLogType = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            MethodInfo onStart = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo onStop = typeof(ServiceBase).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic);
            Func<int> failedRounds = () => Directory.Exists(eventLog) ? Directory.GetFiles(eventLog, "*.log", SearchOption.AllDirectories).Count(f => File.ReadAllText(f).Contains("connect.info")) : 0;
            // The program's <dllmap> names advapi32's stand-in without a folder: it must lie beside
            // the program's assembly, also where the test runner runs a shadow copy of it.
            Assembly program = typeof(global::IWA.ReportService.ReportService).Assembly;
            string nativeLibrary = Path.Combine(Path.GetDirectoryName(program.Location), "libprinenexnative.so");
            if (!File.Exists(nativeLibrary))
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(program.CodeBase).LocalPath), "libprinenexnative.so"), nativeLibrary);
            }
            try
            {
                AppConfig.SetApplicationPath(Path.Combine(root, "bin"));
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
                using (var service = new global::IWA.ReportService.ReportService())
                {
                    onStart.Invoke(service, new object[] { new string[0] });
                    Assert.True(ServiceHost.WaitFor(() => failedRounds() == 1));
                    onStop.Invoke(service, null);

                    onStart.Invoke(service, new object[] { new string[0] });
                    Assert.True(ServiceHost.WaitFor(() => failedRounds() == 2, 20));
                    onStop.Invoke(service, null);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", eventLogType);
                AppConfig.SetApplicationPath(applicationPath);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ProjectInstaller_InstallsLocalSystemAutomaticService_ThroughTheInstallerClasses()
        {
            using (var installer = new ProjectInstaller())
            {
                ServiceProcessInstaller process = installer.Installers.OfType<ServiceProcessInstaller>().Single();
                ServiceInstaller service = installer.Installers.OfType<ServiceInstaller>().Single();
                Assert.Equal(ServiceAccount.LocalSystem, process.Account);
                Assert.Equal("GarraTo Worker Service", service.ServiceName);
                Assert.Equal(ServiceStartMode.Automatic, service.StartType);

                // Mono has no service control manager: its installer classes run through and register nothing.
                installer.Install(new Hashtable());
            }
        }

        [Fact]
        public void ProjectInstaller_TakesServiceNamesOnlyWhenBothSwitchesAreGiven()
        {
            Assert.Equal(new[] { "Garrato Two", "GarraTo Reporting 2" }, ParseSwitches("/servicename=\"Garrato Two\"", "/servicedisplayname=GarraTo Reporting 2"));
            Assert.Equal(new[] { "", "" }, ParseSwitches("/servicename=Alone"));
            Assert.Equal(new[] { "", "" }, ParseSwitches("/servicename", "/servicedisplayname=Shown"));
        }

        /// <summary>
        /// ProjectInstaller reads the switches from its own process's command line; this hands them
        /// to its parser directly.
        /// </summary>
        private static string[] ParseSwitches(params string[] commandLine)
        {
            using (var installer = new ProjectInstaller())
            {
                var arguments = new object[] { commandLine, null, null };
                typeof(ProjectInstaller).GetMethod("ParseServiceNameSwitches", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, arguments);
                return new[] { (string)arguments[1], (string)arguments[2] };
            }
        }

        private static BusinessObjectPersistenceManager CreateTables(TestDatabase db)
        {
            using (var connection = DatabaseConnection.CreateConnection(db.ProviderName, db.ConnectionString))
            {
                connection.Open();
                DatabaseSchema.CreateTables(connection, DBMSType.MYSQL);
            }

            return new BusinessObjectPersistenceManager(db.ProviderName, db.ConnectionString);
        }

        private static Notification Template(NotificationElementTypes elementType, string text)
        {
            return new Notification { ElementType = (int)elementType, EventType = (int)NotificationEventTypes.Created, Data = Encoding.UTF8.GetBytes(text) };
        }

        private static QueuedNotification Queue(Notification template, Guid elementId, string recipient, DateTime dueDate)
        {
            return new QueuedNotification { NotificationId = template.NotificationId, ElementId = elementId, Recipient = recipient, DueDate = dueDate };
        }

        private static DateTime? Sent(BusinessObjectPersistenceManager manager, Guid id)
        {
            return manager.LoadAll<QueuedNotification>().Single(q => q.QueuedNotificationId == id).SentDate;
        }

        /// <summary>
        /// The mail's headers and its body, the body decoded when it came base64-encoded.
        /// </summary>
        private static string Decode(string mail)
        {
            int end = mail.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string headers = mail.Substring(0, end);
            string body = mail.Substring(end + 4);
            return headers + "\n\n" + (headers.Contains("Content-Transfer-Encoding: base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(body)) : body);
        }
    }
}
