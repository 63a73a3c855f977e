using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using PrineNex.Common.NamedPipes;
using Xunit;

namespace PrineNex.Tests.Common
{
    /// <summary>
    /// The server answers within one second or gives up, so this runs alone, after the parallel
    /// tests.
    /// </summary>
    [CollectionDefinition("NamedPipes", DisableParallelization = true)]
    public class NamedPipesCollection
    {
    }

    [Collection("NamedPipes")]
    public class NamedPipeTests
    {
        /// <summary>
        /// The second process: it listens on the pipe named by its argument and runs what arrives.
        /// </summary>
        private const string ServerSource = @"
using System;
using PrineNex.Common.NamedPipes;
using PrineNex.Common.Threading;

public static class PipeServerHost
{
    public static void Main(string[] args)
    {
        IQAppDomain.Register();
        Server server = new Server(args[0]);
        server.UnhandledException += (sender, e) => Console.Error.WriteLine(e.ExceptionObject);
        server.BeginListen();
        Console.WriteLine(""listening"");
        Console.ReadLine();
        server.Dispose();
    }
}";

        public static int ServerProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }

        private static string BuildServerHost()
        {
            string directory = Path.GetDirectoryName(new Uri(typeof(NamedPipeTests).Assembly.CodeBase).LocalPath);
            string exe = Path.Combine(directory, "PipeServerHost.exe");
            CompilerParameters parameters = new CompilerParameters(
                new[] { "System.dll", "System.Windows.Forms.dll", Path.Combine(directory, "PrineNex.Common.dll") }, exe);
            parameters.GenerateExecutable = true;
            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerResults results = provider.CompileAssemblyFromSource(parameters, ServerSource);
                Assert.False(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Output.Cast<string>()));
            }
            return exe;
        }

        // Job 7: a request sent over a named pipe runs in the other process, and its result comes back.
        [Fact]
        public void RequestRunsInTheServerProcessAndAnswers()
        {
            string pipeName = "pnx-test-" + Guid.NewGuid().ToString("N");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + BuildServerHost() + "\" " + pipeName)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process server = Process.Start(start))
            {
                try
                {
                    Assert.Equal("listening", server.StandardOutput.ReadLine());

                    int answer = 0;
                    Exception error = null;
                    using (ManualResetEvent done = new ManualResetEvent(false))
                    {
                        new Client(pipeName).BeginSend<int>(ServerProcessId, value => { answer = value; done.Set(); }, ex => { error = ex; done.Set(); }, 5000);
                        if (!done.WaitOne(TimeSpan.FromSeconds(30)))
                        {
                            server.Kill();
                            Assert.True(false, "no answer; server said: " + server.StandardError.ReadToEnd());
                        }
                    }

                    Assert.Null(error);
                    Assert.Equal(server.Id, answer);
                }
                finally
                {
                    server.StandardInput.WriteLine();
                    if (!server.WaitForExit(5000))
                        server.Kill();
                }
            }
        }

        [Fact]
        public void DisposedServerStopsListening()
        {
            string pipeName = "pnx-test-" + Guid.NewGuid().ToString("N");
            Server server = new Server(pipeName);
            server.BeginListen();

            server.Dispose();

            Assert.Throws<TimeoutException>(() => new Client(pipeName).BeginSend(() => { }, 1000));
        }
    }
}
