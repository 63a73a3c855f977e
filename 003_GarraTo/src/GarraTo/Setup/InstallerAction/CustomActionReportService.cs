/*
 * Installs and uninstalls a Windows service executable by running the .NET Framework 4 InstallUtil
 * tool. The bitness value in CustomActionData chooses the Framework or Framework64 folder, and
 * installDir locates the executable. Each action starts InstallUtil with no window and waits for
 * it to finish. InstallService fails on a nonzero exit code, while UnInstallService does not check
 * the exit code and returns Success once the process has exited.
 */
namespace GarraTo.Setup.InstallerAction
{
    using Microsoft.Deployment.WindowsInstaller;

    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    public class CustomActionReportService
    {
        [CustomAction]
        public static ActionResult InstallService(Session session)
        {
            try
            {
                session.Log("Action Start: " + MethodBase.GetCurrentMethod().Name);

                var bitness = session.CustomActionData["bitness"];
                var installDir = session.CustomActionData["installDir"];

                // The service executable is expected in the bin folder under the installation
                // directory.
                var serviceDll = Path.Combine(installDir, "bin\\IWA.WindowsServices.exe");
                var installUtilPath = GetInstallUtilPath(bitness);

                // The path is quoted so that an installation directory containing spaces stays a
                // single argument.
                var startInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WorkingDirectory = installUtilPath,
                    FileName = Path.Combine(installUtilPath, "InstallUtil.exe"),
                    Verb = "runas",
                    Arguments = "\"" + serviceDll + "\""
                };

                var proc = Process.Start(startInfo);
                // The custom action blocks until InstallUtil exits, so the exit code can be read.
                proc.WaitForExit();
                // Any nonzero exit code is treated as a failed installation.
                if (proc.ExitCode != 0)
                {
                    session.Log("ActionError: InstallUtil exit code " + proc.ExitCode);
                    return ActionResult.Failure;
                }
            }
            catch (Exception ex)
            {
                session.Log("ActionError: " + ex.Message);
                session.Log("ActionError StackTrace :" + ex.StackTrace);
                return ActionResult.Failure;
            }
            session.Log("Action End: " + MethodBase.GetCurrentMethod().Name);

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UnInstallService(Session session)
        {
            try
            {
                session.Log("Action Start: " + MethodBase.GetCurrentMethod().Name);

                var bitness = session.CustomActionData["bitness"];
                var installDir = session.CustomActionData["installDir"];

                // The /u switch tells InstallUtil to uninstall the service in the quoted
                // executable.
                var arguments = "/u \"" + Path.Combine(installDir, "bin\\IWA.WindowsServices.exe") + "\"";
                var installUtilPath = GetInstallUtilPath(bitness);

                var startInfo = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    WorkingDirectory = installUtilPath,
                    FileName = Path.Combine(installUtilPath, "InstallUtil.exe"),
                    Verb = "runas",
                    Arguments = arguments
                };

                var proc = Process.Start(startInfo);
                // The exit code is not checked here, so a failed uninstall still returns Success.
                proc.WaitForExit();
            }
            catch (Exception ex)
            {
                session.Log("ActionError: " + ex.Message);
                session.Log("ActionError StackTrace :" + ex.StackTrace);
                return ActionResult.Failure;
            }
            session.Log("Action End: " + MethodBase.GetCurrentMethod().Name);

            return ActionResult.Success;
        }

        /// <summary>
        /// Only "x86" and "x64" are accepted. Any other value, including null, throws, and the
        /// calling action turns that into Failure.
        /// </summary>
        private static string GetInstallUtilPath(string bitness)
        {
            var windowsDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            string result;

            switch (bitness)
            {
                case "x86":
                    result = System.IO.Path.Combine(windowsDir, @"Microsoft.NET\Framework\v4.0.30319");
                    break;
                case "x64":
                    result = System.IO.Path.Combine(windowsDir, @"Microsoft.NET\Framework64\v4.0.30319");
                    break;
                default:
                    throw new ArgumentException("Unknown bitness for ServiceInstall");
            }

            return result;
        }
    }
}
