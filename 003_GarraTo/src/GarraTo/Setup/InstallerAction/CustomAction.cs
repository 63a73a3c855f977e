/*
 * Windows Installer custom actions that prepare a GarraTo installation. They register an event log
 * source, pick the database provider and connection string from setup properties, queue ngen
 * native-image compilation for the installed DLLs, fill in web-site defaults, and write
 * connect.info and settings.xml under the install folder's Configuration directory. Each action
 * logs its own name through the session and reads its inputs either from session properties or
 * from CustomActionData, the data handed to deferred actions. Results pass between actions only
 * through session properties: ResolveDatabaseConnection sets DataBaseProviderName and
 * DataBaseConnectionString, and CustomActionDatabase reads them. CreateEventSource,
 * ResolveDatabaseConnection, CreateNativeImages and SetWebAppDefaultValues log exceptions and
 * still return Success, while SaveConnectInfo and CreateConfigurationFile return Failure.
 */
namespace GarraTo.Setup.InstallerAction
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Xml;
    using Microsoft.Deployment.WindowsInstaller;

    /// <summary>
    /// The Custom Action Class
    /// </summary>
    public class CustomAction
    {
        /// <summary>
        /// Custom Action to create an EventLog
        /// </summary>
        /// <param name="session">The Custom Action Session</param>
        /// <returns>The Custom Action Result</returns>
        [CustomAction]
        public static ActionResult CreateEventSource(Session session)
        {
            session.Log(MethodBase.GetCurrentMethod().Name);
            try
            {
                // The installer has to supply a sourceName key in CustomActionData for this
                // action.
                var sourceName = session.CustomActionData["sourceName"];

                try
                {
                    // EventLog.SourceExists searches every event log, so an already registered
                    // source is left alone and only logged, which keeps repeated installs
                    // harmless.
                    if (!EventLog.SourceExists(sourceName))
                    {
                        EventLog.CreateEventSource(sourceName, "Application");
                    }
                    else
                    {
                        session.Log("Source already Exists");
                    }
                }
                catch (System.Security.SecurityException)
                {
                    // SourceExists throws SecurityException when some logs cannot be read. In that
                    // case creation is attempted directly in the Application log, and any failure
                    // there, including a source that already exists, lands in the outer catch.
                    EventLog.CreateEventSource(sourceName, "Application");
                }
            }
            catch (Exception exp)
            {
                session.Log("ActionError:" + exp.GetType() + " " + exp.Message);
            }

            // Success is returned even after a logged error, so a failed source registration never
            // stops the install.
            return ActionResult.Success;
        }

        /// <summary>
        /// Resolves the database connection string and provider name given from the Setup UI.
        /// Can be either connect.info file as a text or a path to a connect.info file
        /// or connectionString and providerName values.
        /// </summary>
        /// <param name="session">The Custom Action session.</param>
        /// <returns>The Custom Action Result</returns>
        [CustomAction]
        public static ActionResult ResolveDatabaseConnection(Session session)
        {
            session.Log(MethodBase.GetCurrentMethod().Name);
            try
            {
                string connectionInfoString = session["CONNECTINFO"];
                string databaseConnectionString = session["CONNECTIONSTRING"];
                string databaseProviderName = session["PROVIDERNAME"];

                // CONNECTINFO takes precedence. When it is non-empty, the CONNECTIONSTRING and
                // PROVIDERNAME pair is ignored, even if CONNECTINFO turns out malformed and
                // nothing gets set.
                if (!string.IsNullOrEmpty(connectionInfoString))
                {
                    string formattedConnectionInfoString = connectionInfoString;
                    string[] connectionInformation;
                    // A value containing the ";;;" separator is taken as the connect.info text
                    // itself. Otherwise, if the value names an existing file, that file's whole
                    // content replaces it. A value that is neither is split as is; lacking the
                    // separator, it yields one part and sets nothing.
                    if (!connectionInfoString.Contains(";;;") && File.Exists(connectionInfoString))
                    {
                        // as fallback, try to read the connect.info file as a file.
                        using (TextReader tr = File.OpenText(connectionInfoString))
                        {
                            formattedConnectionInfoString = tr.ReadToEnd();
                        }
                    }

                    // The text must hold exactly one ";;;" separator, with the provider first.
                    // "SqlServer;;;Server=db;Database=app" gives provider "SqlServer" and
                    // connection string "Server=db;Database=app". Zero or two separators give 1 or
                    // 3 parts and leave both session properties unchanged.
                    connectionInformation = formattedConnectionInfoString.Split(new[] { ";;;" }, StringSplitOptions.None);
                    if (connectionInformation.Length == 2)
                    {
                        session["DataBaseProviderName"] = connectionInformation[0];
                        session["DataBaseConnectionString"] = connectionInformation[1];
                    }
                }
                else if (!string.IsNullOrEmpty(databaseConnectionString) && !string.IsNullOrEmpty(databaseProviderName))
                {
                    // The explicit pair is taken only when both values are present; one value
                    // alone is ignored.
                    session["DataBaseConnectionString"] = databaseConnectionString;
                    session["DataBaseProviderName"] = databaseProviderName;
                }
            }
            catch (Exception exp)
            {
                session.Log("ActionError:" + exp.Message);
            }

            // Success is always returned, so later actions must cope with DataBaseProviderName and
            // DataBaseConnectionString being unset.
            return ActionResult.Success;
        }

        /// <summary>
        /// Runs the ngen tool to let the .NET Framework 4.5 initially create the Assembly Cache for the Add-In DLLs.
        /// </summary>
        /// <param name="session">The Custom Action session</param>
        /// <returns>The Custom Action Result</returns>
        [CustomAction]
        public static ActionResult CreateNativeImages(Session session)
        {
            session.Log(MethodBase.GetCurrentMethod().Name);
            try
            {
                // GetRuntimeDirectory is the folder of the CLR running this action, so the path
                // points into Framework64 when the host process is 64-bit.
                var ngenPath = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");
                // Unless win64 is exactly "yes", every "Framework64" in the path becomes
                // "Framework". So ...\Framework64\<version>\ngen.exe turns into
                // ...\Framework\<version>\ngen.exe, and a path without Framework64 stays as it is.
                if (session.CustomActionData["win64"] != "yes")
                {
                    session.Log("replacing ngen path: " + ngenPath);
                    ngenPath = ngenPath.Replace("Framework64", "Framework");
                    session.Log("replaced ngen path: " + ngenPath);
                }

                var installDir = session.CustomActionData["installFolder"];
                session.Log("installFolder: " + installDir);
                session.Log("ngen Path: " + ngenPath);
                // Makes sure installDir ends in a backslash, e.g. C:\App becomes C:\App\, before
                // it serves as search root and as ngen's working directory.
                if (!installDir.EndsWith("\\"))
                {
                    installDir += "\\";
                }

                // Only DLLs lying directly in the install folder are queued; subfolders are not
                // searched.
                var files = Directory.GetFiles(
                    installDir,
                    "*.dll",
                    SearchOption.TopDirectoryOnly);
                session.Log("fileCount: " + files.GetLength(0));

                foreach (var file in files)
                {
                    string additionalParam;
                    // The file ending in "garrato.dll" gets queue priority 1 and all others
                    // priority 2, so the main assembly is compiled first.
                    if (file.ToLower().EndsWith("garrato.dll"))
                    {
                        additionalParam = "install \"" + file + "\" /queue:1";
                    }
                    else
                    {
                        additionalParam = "install \"" + file + "\" /queue:2";
                    }

                    // Each install call waits for ngen to exit and logs its output line by line
                    // before the next DLL is handled.
                    ExecuteNGEN(session, ngenPath, installDir, additionalParam);
                }

                session.Log("Force Update NGEN queue");
                var updateQueueString = "update /queue";
                // The final update call passes waitForExit false, so ngen starts with its output
                // not redirected and the action returns without waiting for it.
                ExecuteNGEN(session, ngenPath, installDir, updateQueueString, false);
            }
            catch (Exception exp)
            {
                session.Log("ActionError:" + exp.Message);
                session.Log("ActionErrorStackTrace:" + exp.StackTrace);
            }

            // Success is returned even when the folder is missing or ngen fails, so a failure here
            // never stops the install; only the message and stack trace are logged.
            return ActionResult.Success;
        }

        /// <summary>
        /// Starts ngen hidden, with the given arguments and the install folder as working
        /// directory. waitForExit decides both whether standard output is redirected and whether
        /// the call blocks.
        /// </summary>
        private static void ExecuteNGEN(Session session, string ngen, string installDir, string arguments, bool waitForExit = true)
        {
            session.Log("Starting ngen with arguments: " + arguments);
            var cmd = new Process
            {
                StartInfo =
                new ProcessStartInfo
                {
                    FileName = ngen,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = waitForExit,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    WorkingDirectory = installDir,
                    Verb = "runas"
                }
            };
            // Start throws if the ngen path does not exist, which unwinds into the caller's catch
            // and skips any remaining DLLs.
            cmd.Start();

            // Output is read until the stream ends before waiting for exit, so the redirected
            // pipe is drained while the process runs.
            if (waitForExit)
            {
                while (!cmd.StandardOutput.EndOfStream)
                {
                    session.Log("output: " + cmd.StandardOutput.ReadLine());
                }

                cmd.WaitForExit();
            }
        }

        /// <summary>
        /// Custom Action that set the given corresponding parameter in session for SetWebAppDefaultValue custom action based on the installPath
        /// </summary>
        /// <param name="session">The Custom Action Session</param>
        /// <returns>The Custom Action result</returns>
        [CustomAction]
        public static ActionResult SetWebAppDefaultValues(Session session)
        {
            session.Log(MethodBase.GetCurrentMethod().Name);
            try
            {
                // Path and name are re-read from the session further down, because the
                // install-path branch may have just set them.
                string webSitePath = session["WEBSITEPATH"];
                string webSitePort = session["WEBSITEPORT"];
                string webSiteName = session["WEBSITENAME"];

                string installPath = session["INSTALLPATH"];
                // The install path is copied only when both WEBSITEPATH and WEBSITENAME are empty,
                // so a user-entered path or name is never overwritten. Example: INSTALLPATH
                // "D:\GarraTo" with the other properties empty ends with WEBSITEPATH "D:\GarraTo",
                // WEBSITENAME "GarraTo PM" and WEBSITEPORT "443".
                if (!string.IsNullOrEmpty(installPath) && String.IsNullOrEmpty(webSitePath) && string.IsNullOrEmpty(webSiteName))
                {
                    session.Log("Set WebSitePath From installPath");
                    session["WEBSITEPATH"] = installPath;
                    session["WEBSITENAME"] = "GarraTo PM";
                }

                // This fallback applies when neither the user nor INSTALLPATH supplied a path.
                if (string.IsNullOrEmpty(session["WEBSITEPATH"]))
                {
                    session["WEBSITEPATH"] = "C:\\Inetpub\\GarraToWebApp";
                }

                // The port is checked through the local copy because no earlier step writes
                // WEBSITEPORT; an empty port becomes 443.
                if (string.IsNullOrEmpty(webSitePort))
                {
                    session["WEBSITEPORT"] = "443";
                }


                if (string.IsNullOrEmpty(session["WEBSITENAME"]))
                {
                    session["WEBSITENAME"] = "GarraTo PM";
                }

                session.Log("Result of SetWebAppDefaultValues:"  + "  WEBSITEPATH " + session["WEBSITEPATH"] + " WEBSITEPORT " + session["WEBSITEPORT"] + " WEBSITENAME " + session["WEBSITENAME"]);
            }
            catch (System.Exception exp)
            {
                session.Log("ActionError:" + exp.Message);
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Gets the install path of WebApp from the WebApp Registry Key
        /// </summary>
        /// <returns>
        /// The install path of WebApp
        /// </returns>
        private static string GetWebAppInstallPath()
        {
            // Returns the InstallLocation value under this HKLM key, or an empty string when the
            // key is missing or the value is absent, empty or not a string.
            var webAppRegKey =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\GarraTo\\GarraTo PM WebApp\\Common");
            if (webAppRegKey != null)
            {
                var installpath = webAppRegKey.GetValue("InstallLocation") as string;
                if (!string.IsNullOrEmpty(installpath))
                {
                    return installpath;
                }
                return "";
            }
            return "";
        }


        [CustomAction]
        public static ActionResult CreateOrUpdateDatabase(Session session)
        {
            // Database creation and migration live in CustomActionDatabase; this method only
            // exposes them as a custom action entry point.
            return CustomActionDatabase.CreateOrUpdateDatabase(session);
        }

        /// <summary>
        /// The save connect info.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <returns>
        /// The <see cref="ActionResult"/>.
        /// </returns>
        [CustomAction]
        public static ActionResult SaveConnectInfo(Session session)
        {
            session.Log(MethodBase.GetCurrentMethod().Name);
            try
            {
                var connectionString = session["CONNECTIONSTRING"];

                // Nothing is written when CONNECTIONSTRING is empty, so any existing connect.info
                // stays in place.
                if (!string.IsNullOrEmpty(connectionString))
                {
                    // The Configuration folder must already exist under INSTALLDIR. Otherwise
                    // CreateText throws and the action returns Failure.
                    var connectInfo = session["INSTALLDIR"] + "\\Configuration\\connect.info";
                    if (File.Exists(connectInfo))
                    {
                        File.Delete(connectInfo);
                    }

                    using (var sw = File.CreateText(connectInfo))
                    {
                        // WriteLine adds a line break after the connection string in the file.
                        sw.WriteLine(connectionString);
                    }
                }
            }
            catch (Exception exp)
            {
                session.Log("ActionError:" + exp.Message);
                session.Log("ActionError StackTrace:" + exp.StackTrace);
                // Unlike the earlier actions, this one reports a failure to the installer as
                // Failure.
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }


        [CustomAction]
        public static ActionResult CreateConfigurationFile(Session session)
        {
            session.Log("Start: " + MethodBase.GetCurrentMethod().Name);

            try
            {
                // Both webServiceUrl and installDir come from CustomActionData, so the installer
                // has to pass both keys to this action.
                var webServiceUrl = session.CustomActionData["webServiceUrl"];

                var doc = new XmlDocument();

                //(1) the xml declaration is recommended, but not mandatory
                var xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.AppendChild(xmldecl);

                //(3) create the root element
                var configurationSettings = doc.CreateElement("ConfigurationSettings");

                //(4) create Setting element
                var webServiceSetting = doc.CreateElement("Setting");
                webServiceSetting.SetAttribute("name", "WebServiceUrl");
                webServiceSetting.SetAttribute("value", webServiceUrl);

                configurationSettings.AppendChild(webServiceSetting);

                //(4) create Setting element
                var privateUserDocumentPathSetting = doc.CreateElement("Setting");
                privateUserDocumentPathSetting.SetAttribute("name", "PrivateUserDocumentsPath");
                privateUserDocumentPathSetting.SetAttribute("value", "");

                configurationSettings.AppendChild(privateUserDocumentPathSetting);

                // The root is appended after the declaration because XmlDocument accepts only one
                // element child. The saved file reads <ConfigurationSettings><Setting
                // name="WebServiceUrl" value="..."/><Setting name="PrivateUserDocumentsPath"
                // value=""/></ConfigurationSettings>.
                doc.AppendChild(configurationSettings);
                // Save overwrites an existing settings.xml. A missing Configuration folder makes
                // it throw, and the action then returns Failure.
                var path = session.CustomActionData["installDir"] + "\\Configuration\\settings.xml";

                //(7) save the output to a file
                doc.Save(path);
            }
            catch (Exception exp)
            {
                session.Log("ActionError:" + exp.Message);
                session.Log("ActionError StackTrace:" + exp.StackTrace);
                return ActionResult.Failure;
            }

            session.Log("End: " + MethodBase.GetCurrentMethod().Name);

            return ActionResult.Success;
        }
    }
}
