using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using PrineNex.Common.Data.SQL;

namespace PrineNex.Tests.ReportService
{
    /// <summary>
    /// An installation of the services in a folder of its own (bin/ with a copy of the built
    /// program, configuration/connect.info beside it), started under mono-service the way the
    /// README starts it. The event log (Mono's local event log) goes to eventlog/, a folder per service.
    /// </summary>
    public sealed class ServiceHost : IDisposable
    {
        private const string MonoService = "/usr/lib/mono/4.5/mono-service.exe";
        private readonly List<Process> _processes = new List<Process>();

        public ServiceHost(string connectionString)
        {
            string[] program = Directory.GetFiles(ProgramFolder);
            Root = Path.Combine(Path.GetTempPath(), "garrato_service_" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Bin = Path.Combine(Root, "bin");
            Directory.CreateDirectory(Bin);
            foreach (string file in program)
            {
                File.Copy(file, Path.Combine(Bin, Path.GetFileName(file)));
            }

            Directory.CreateDirectory(Path.Combine(Root, "configuration"));
            File.WriteAllText(Path.Combine(Root, "configuration", "connect.info"),
                              DatabaseProviderNames.GetProviderName(DBMSType.MYSQL) + ";;;" + connectionString);
        }

        public string Root { get; private set; }

        public string Bin { get; private set; }

        /// <summary>
        /// 002's build output, beside the tests' own (same configuration).
        /// </summary>
        public static string ProgramFolder
        {
            get
            {
                string testFolder = Path.GetDirectoryName(new Uri(typeof(ServiceHost).Assembly.CodeBase).LocalPath);
                string root = testFolder;
                while (!File.Exists(Path.Combine(root, "PrineNex.sln")))
                {
                    root = Path.GetDirectoryName(root);
                }

                return Path.Combine(root, "002_IWA", "bin", Path.GetFileName(testFolder));
            }
        }

        /// <summary>
        /// Points the program's mail settings at another SMTP port.
        /// </summary>
        public void SetSmtpPort(int port)
        {
            string path = Path.Combine(Bin, "IWA.WindowsServices.exe.config");
            XDocument config = XDocument.Load(path);
            config.Descendants("network").Single().SetAttributeValue("port", port);
            config.Save(path);
        }

        public Process Start(string serviceName)
        {
            var startInfo = new ProcessStartInfo("mono", MonoService + " -l:" + Path.Combine(Root, serviceName.Replace(' ', '_') + ".lock") +
                                                         " \"-n:" + serviceName + "\" IWA.WindowsServices.exe")
            {
                WorkingDirectory = Bin,
                UseShellExecute = false
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            // one event log folder per process: Mono numbers the entry files of a folder without locking
            startInfo.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Root, "eventlog", serviceName.Replace(' ', '_'));
            Process process = Process.Start(startInfo);
            _processes.Add(process);
            return process;
        }

        /// <summary>
        /// Stops a service as its host is stopped (SIGTERM); true when it has ended in time.
        /// </summary>
        public static bool Stop(Process process)
        {
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            return process.WaitForExit(20000);
        }

        /// <summary>
        /// All entries written to the event log so far.
        /// </summary>
        public string EventLog()
        {
            return ReadEventLog(Path.Combine(Root, "eventlog"));
        }

        public static string ReadEventLog(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return string.Empty;
            }

            return string.Join("\n", Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 40)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }

                Thread.Sleep(250);
            }

            return true;
        }

        public void Dispose()
        {
            foreach (Process process in _processes.Where(p => !p.HasExited))
            {
                process.Kill();
                process.WaitForExit(5000);
            }

            Directory.Delete(Root, true);
        }
    }
}
