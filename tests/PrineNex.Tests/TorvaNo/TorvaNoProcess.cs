using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace PrineNex.Tests.TorvaNo
{
    /// <summary>
    /// Runs TorvaNo.exe under Mono in a sandbox of its own: its own home (the current user's
    /// registry), machine registry (MONO_REGISTRY_PATH) and temp folder.
    /// </summary>
    public sealed class TorvaNoProcess : IDisposable
    {
        public const string SecurityString = "NpJ6t8p2xxaj2tnANG";

        public TorvaNoProcess()
        {
            Root = Path.Combine(Path.GetTempPath(), "torvano-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "home"));
            Directory.CreateDirectory(Path.Combine(Root, "machine"));
            Directory.CreateDirectory(Path.Combine(Root, "tmp"));
            // CodeBase: the test assembly may run from a shadow copy without the program beside it
            ProgramDirectory = Path.GetDirectoryName(new Uri(typeof(TorvaNoProcess).Assembly.CodeBase).LocalPath);
        }

        public string Root { get; private set; }

        /// <summary>
        /// Where TorvaNo.exe is started from; its support files lie beside it.
        /// </summary>
        public string ProgramDirectory { get; set; }

        /// <summary>
        /// The program's LANG (its culture); null keeps the tests' own.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// The machine registry's folder (HKEY_LOCAL_MACHINE lies in LocalMachine below it).
        /// </summary>
        public string MachineRegistry
        {
            get { return Path.Combine(Root, "machine"); }
        }

        public string ErrorReport
        {
            get { return Path.Combine(Root, "tmp", "GarraTo", "GarraToErrorReport.txt"); }
        }

        /// <summary>
        /// Runs the program with the security string and the given command; returns its output and
        /// then the runtime's error output.
        /// </summary>
        public string Run(params string[] commandAndArguments)
        {
            return RunWith(null, new[] { SecurityString }.Concat(commandAndArguments).ToArray());
        }

        public string RunWith(string sessionName, params string[] arguments)
        {
            var start = new ProcessStartInfo("mono")
            {
                Arguments = "\"" + Path.Combine(ProgramDirectory, "TorvaNo.exe") + "\" " + String.Join(" ", arguments.Select(a => "\"" + a + "\"")),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Root
            };
            start.EnvironmentVariables["HOME"] = Path.Combine(Root, "home");
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = MachineRegistry;
            start.EnvironmentVariables["TMPDIR"] = Path.Combine(Root, "tmp");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["SESSIONNAME"] = sessionName ?? "Console";
            if (Language != null)
                start.EnvironmentVariables["LANG"] = Language;

            using (Process process = Process.Start(start))
            {
                var errors = new StringBuilder();
                process.ErrorDataReceived += (sender, e) => { if (e.Data != null) errors.AppendLine(e.Data); };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("TorvaNo did not end");
                }
                process.WaitForExit();
                // what the runtime reports (e.g. an assembly it cannot open) follows the program's output
                return output + errors;
            }
        }

        /// <summary>
        /// A value of HKCU\SOFTWARE\IQ medialab\GarraTo\Installation (a string array joined by new
        /// lines), or null when the value was not written.
        /// </summary>
        public string InstallationValue(string name)
        {
            string file = Path.Combine(Root, "home", ".mono", "registry", "CurrentUser", "software", "iq medialab", "garrato", "installation", "values.xml");
            if (!File.Exists(file))
                return null;

            XElement value = XDocument.Load(file).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name);
            if (value == null)
                return null;
            return value.Elements("string").Any() ? String.Join("\n", value.Elements("string").Select(s => s.Value)) : value.Value;
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
