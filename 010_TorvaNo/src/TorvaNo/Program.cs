/*
 * Runs as a console helper that takes a fixed security argument, a command name and that command's
 * parameters, then performs one setup step. Main checks the first arguments and runs the Oracle
 * and MySQL provider installers on every accepted call. It then switches on the upper-cased
 * command: to check a license key, to call a ConnectionUtils method, to write a connection string
 * to a file, or to remove Outlook add-in registrations on a terminal server. Results leave only
 * through the registry, files, the console or the called utilities. Uncaught exceptions become a
 * stack-trace report in the temp folder, while several commands swallow their own failures
 * silently.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using PrineNex.Common;
using PrineNex.Common.SetupUtils;
using Microsoft.Win32;
using System.Configuration.Install;
using PrineNex.Common.Resources;

namespace TorvaNo
{
    class Program
    {
        /// <summary>
        /// Startet die Konsolenanwendung für die GarraTo-Installation und übergibt dabei
        ///  alle notwendigen Einstellungen
        /// </summary>
        /// <param name="args">
        /// [0]:Security-string, [1]:Method to Call, [2+] Erwartete Parameter
        /// </param>
        static void Main(string[] args)
        {
            // The outer catch sends any exception not handled inside, such as reading past the end
            // of args, to WriterErrorReport. Main returns nothing, so the caller gets no status
            // from it.
            try
            {
                // Missing command arguments end the program silently, with no console output or
                // report.
                if (args == null || args.Length < 2)
                    return;

                if (args[1] == null || String.IsNullOrEmpty(args[1]))
                    return;

                String licenceKey = args[0];
                // args[0] must equal this fixed literal exactly (ordinal, case-sensitive); any
                // other value returns before anything is installed or changed.
                if (licenceKey == null || String.IsNullOrEmpty(licenceKey) || !licenceKey.Equals("NpP9p8u4ifmw9fwUBF"))
                    return;

                // The provider installers run before every command, whichever it is. A failure
                // prints a message and is reported, but the command still runs afterwards.
                try
                {
                    RunInstallerClasses();
                }catch(Exception ex)
                {
                    //Handle .Net-Provider installation exception
                    String message = ".NET data providers could not be installed. Please update your .NET Framework via Windows Update.";
                    Console.WriteLine(message);
                    WriterErrorReport(ex);
                }

                // Upper-casing makes command names case-insensitive, so "check_key" matches
                // CHECK_KEY. A name that matches no case does nothing beyond the installers.
                string functionName = args[1].ToUpper();

                // These locals share one scope across all switch sections, so each case resets the
                // ones it uses before reading its arguments.
                string connectionString;
                string tableName;
                string connectionType = "";
                string connectionStringBackuped;
                string totalConStr;
                bool enrcyptConnection;
                string adminName;
                string adminPassword;
                string databaseString;
                string userPath;

                switch (functionName)
                {
                    case "CHECK_KEY":
                        // An index past the end of args throws IndexOutOfRangeException here,
                        // outside any inner try, so it reaches the outer catch and the error
                        // report.
                        if (args[2] == null || String.IsNullOrEmpty(args[2]))
                            return;
                        string key = args[2];
                        // The result is not returned; CheckLicenseKey records it only in the
                        // registry.
                        CheckLicenseKey(key);
                        break;
                    case "FIND_SERVERS":
                        connectionType = "";
                        if (args[2] == null || String.IsNullOrEmpty(args[2]))
                            return;
                        connectionType = args[2];
                        // Maps the display name to a code: "Microsoft SQL Server" becomes "0",
                        // "Microsoft SQL Compact Edition" "1", "MySQL" "2" and "Oracle" "3".
                        // Replace is case-sensitive and works on substrings, so other text passes
                        // through unchanged. Later cases repeat this mapping.
                        connectionType = connectionType.Replace("Microsoft SQL Server", "0");
                        connectionType = connectionType.Replace("Microsoft SQL Compact Edition", "1");
                        connectionType = connectionType.Replace("MySQL", "2");
                        connectionType = connectionType.Replace("Oracle", "3");
                        ConnectionUtils.FindServers(connectionType);
                        break;
                    case "ENCRYPT_CONNECTION":
                        connectionString = "";
                        connectionStringBackuped = "";
                        enrcyptConnection = false;
                        adminName = "";
                        adminPassword = "";
                        databaseString = "";
                        if (args[2] == null || String.IsNullOrEmpty(args[2])) { return; }
                        connectionString = args[2];
                        if (args[3] == null || String.IsNullOrEmpty(args[3])) { return; }
                        connectionStringBackuped = args[3];
                        if (args[4] == null || String.IsNullOrEmpty(args[4])) { return; }
                        // args[4] counts as true only for "TRUE" in any case; anything else is
                        // false. From here on, a missing argument or any exception from
                        // ConnectionUtils falls into the empty catch and is not reported. This
                        // command reads args up to index 8, so it needs nine arguments.
                        try { enrcyptConnection = args[4].ToUpper().Equals("TRUE");
                            
                            // Admin name, password and database string may be empty, in which case
                            // "" is used. They must still be present as positions so that args[8]
                            // can be read.
                            if (args[5] == null || String.IsNullOrEmpty(args[5])) { adminName = ""; }
                            else { adminName = args[5]; }
                            if (args[6] == null || String.IsNullOrEmpty(args[6])) { adminPassword = ""; }
                            else { adminPassword = args[6]; }
                            if (args[7] == null || String.IsNullOrEmpty(args[7])) { databaseString = ""; }
                            else { databaseString = args[7]; }

                            if (args[8] == null || String.IsNullOrEmpty(args[8])) { return; }
                            connectionType = args[8];
                            connectionType = connectionType.Replace("Microsoft SQL Server", "0");
                            connectionType = connectionType.Replace("Microsoft SQL Compact Edition", "1");
                            connectionType = connectionType.Replace("MySQL", "2");
                            connectionType = connectionType.Replace("Oracle", "3");
                            ConnectionUtils.WriteConnectionStringToRegistry(connectionString, connectionStringBackuped, enrcyptConnection, adminName, adminPassword, databaseString, connectionType);
                        }
                        catch { }
                       
                        break;
                    case "WRITE_CONNECTIONFILE":
                        connectionString = "";
                        String outputPath = "";
                        if (args[2] == null || String.IsNullOrEmpty(args[2])) { return; }
                        connectionString = args[2];
                        if (args[3] == null || String.IsNullOrEmpty(args[3])) { return; }
                        outputPath = args[3];
                        try
                        {
                            // FileMode.Create replaces an existing file or makes a new one, but
                            // the directory must already exist. Any failure is swallowed without a
                            // report.
                            FileStream stream = new FileStream(outputPath, FileMode.Create, FileAccess.Write);
                            // By default StreamWriter writes UTF-8 without a byte order mark, and
                            // closing it also closes the FileStream.
                            StreamWriter writer = new StreamWriter(stream);
                            writer.Write(connectionString);
                            writer.Close();
                        }
                        catch { }
                        break;
                    case "CHECK_CONNECTION":
                        connectionString = "";
                        connectionStringBackuped = "";
                        enrcyptConnection = false;
                        adminName = "";
                        adminPassword = "";
                        databaseString = "";
                        if (args[2] == null || String.IsNullOrEmpty(args[2])) { return; }
                        connectionString = args[2];
                        if (args[3] == null || String.IsNullOrEmpty(args[3])) { return; }
                        connectionStringBackuped = args[3];
                        if (args[4] == null || String.IsNullOrEmpty(args[4])) { return; }
                        // Uses the same argument layout and error handling as ENCRYPT_CONNECTION,
                        // but passes the values to ConnectionUtils.CheckConnection.
                        try { enrcyptConnection = args[4].ToUpper().Equals("TRUE");
                            if (args[5] == null || String.IsNullOrEmpty(args[5])) { adminName = ""; }
                            else { adminName = args[5]; }
                            if (args[6] == null || String.IsNullOrEmpty(args[6])) { adminPassword = ""; }
                            else { adminPassword = args[6]; }
                            if (args[7] == null || String.IsNullOrEmpty(args[7])) { databaseString = ""; }
                            else { databaseString = args[7]; }
                            if (args[8] == null || String.IsNullOrEmpty(args[8])) { return; }
                            connectionType = args[8];
                            connectionType = connectionType.Replace("Microsoft SQL Server", "0");
                            connectionType = connectionType.Replace("Microsoft SQL Compact Edition", "1");
                            connectionType = connectionType.Replace("MySQL", "2");
                            connectionType = connectionType.Replace("Oracle", "3");
                            ConnectionUtils.CheckConnection(connectionString, connectionStringBackuped, enrcyptConnection, adminName, adminPassword, databaseString, connectionType);
                        }
                        catch { }
                        break;
                    case "CREATE_DATABASE":
                        connectionString = "";
                        tableName = "";
                        enrcyptConnection = false;
                        adminName = "";
                        adminPassword = "";
                        databaseString = "";
                        userPath = "";
                        if (args[2] == null || String.IsNullOrEmpty(args[2])) { return; }
                        connectionString = args[2];
                        if (args[3] == null || String.IsNullOrEmpty(args[3])) { return; }
                        tableName = args[3];
                        if (args[4] == null || String.IsNullOrEmpty(args[4])) { return; }
                        // Here args[3] is a table name and args[8] a user path, and the type moves
                        // to args[9], so ten arguments are needed; failures are swallowed.
                        try { enrcyptConnection = args[4].ToUpper().Equals("TRUE");
                            if (args[5] == null || String.IsNullOrEmpty(args[5])) { adminName = ""; }
                            else { adminName = args[5]; }
                            if (args[6] == null || String.IsNullOrEmpty(args[6])) { adminPassword = ""; }
                            else { adminPassword = args[6]; }
                            if (args[7] == null || String.IsNullOrEmpty(args[7])) { databaseString = ""; }
                            else { databaseString = args[7]; }
                            if (args[8] == null || String.IsNullOrEmpty(args[8])) { return; }
                            userPath = args[8];
                            if (args[9] == null || String.IsNullOrEmpty(args[9])) { return; }
                            connectionType = args[9];
                            connectionType = connectionType.Replace("Microsoft SQL Server", "0");
                            connectionType = connectionType.Replace("Microsoft SQL Compact Edition", "1");
                            connectionType = connectionType.Replace("MySQL", "2");
                            connectionType = connectionType.Replace("Oracle", "3");
                            ConnectionUtils.CreateDatabase(connectionString, tableName, enrcyptConnection, adminName, adminPassword, databaseString, userPath, connectionType);
                        }
                        catch { }
                        break;
                    case "INIT_DATABASE":
                        connectionString = "";
                        tableName = "";
                        enrcyptConnection = false;
                        adminName = "";
                        adminPassword = "";
                        databaseString = "";
                        userPath = "";
                        if (args[2] == null || String.IsNullOrEmpty(args[2])) { return; }
                        connectionString = args[2];
                        if (args[3] == null || String.IsNullOrEmpty(args[3])) { return; }
                        tableName = args[3];
                        if (args[4] == null || String.IsNullOrEmpty(args[4])) { return; }
                        // Uses the same argument layout and handling as CREATE_DATABASE; only the
                        // called method differs.
                        try { enrcyptConnection = args[4].ToUpper().Equals("TRUE");
                            if (args[5] == null || String.IsNullOrEmpty(args[5])) { adminName = ""; }
                            else { adminName = args[5]; }
                            if (args[6] == null || String.IsNullOrEmpty(args[6])) { adminPassword = ""; }
                            else { adminPassword = args[6]; }
                            if (args[7] == null || String.IsNullOrEmpty(args[7])) { databaseString = ""; }
                            else { databaseString = args[7]; }
                            if (args[8] == null || String.IsNullOrEmpty(args[8])) { return; }
                            userPath = args[8];
                            if (args[9] == null || String.IsNullOrEmpty(args[9])) { return; }
                            connectionType = args[9];
                            connectionType = connectionType.Replace("Microsoft SQL Server", "0");
                            connectionType = connectionType.Replace("Microsoft SQL Compact Edition", "1");
                            connectionType = connectionType.Replace("MySQL", "2");
                            connectionType = connectionType.Replace("Oracle", "3");
                            ConnectionUtils.InitializeDatabase(connectionString, tableName, enrcyptConnection, adminName, adminPassword, databaseString, userPath, connectionType);
                        }
                        catch { }
                        break;
                    case "CHECK_TERMINAL_SERVER":
                        if (args[2] == null || String.IsNullOrEmpty(args[2]))
                            return;
                        // Only "TRUE" (silent) and "FALSE" (ask first) act; any other non-empty
                        // value does nothing.
                        if (args[2].ToUpper() == "TRUE")
                            CheckTerminalServer(true);
                        if (args[2].ToUpper() == "FALSE")
                            CheckTerminalServer(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                WriterErrorReport(ex);
            }
        }

        /// <summary>
        /// Acts only when TerminalServer reports a terminal server. Silent mode skips the dialog,
        /// so yesno stays No and the add-in keys are removed. Interactive mode removes them only
        /// when the user answers No.
        /// </summary>
        private static void CheckTerminalServer(bool isSilent)
        {
            if (TerminalServer.IsTerminalServer())
            {
                DialogResult yesno = DialogResult.No;
                if (!isSilent)
                {
                    yesno =
                    MessageBox.Show(
                    ResourceManagerStatic.CommonResourceManager.GetString("GarraToSetup_Terminalserver") + "\n\n" +
                    ResourceManagerStatic.CommonResourceManager.GetString("GarraToSetup_Terminalserver_Visibility"),
                    ResourceManagerStatic.CommonResourceManager.GetString("GARRATO_APP_TITLE"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }

                if (yesno == DialogResult.No)
                {
                    // All three deletions share one try. DeleteSubKeyTree throws when a key is
                    // absent or HKLM access is denied; the remaining deletions are then skipped
                    // and the exception ignored, so the order decides which keys are attempted.
                    try
                    {
                        //Clear Outlook Addin
                        RegistryKey localMachine = Registry.LocalMachine;
                        localMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office\Outlook\Addins\GarraTo.AddinModule");

                        //Clear Terminal Server Admin Install AddIn
                        localMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Terminal Server\Install\Software\Microsoft\Office\Outlook\Addins\GarraTo.AddinModule");

                        //Clear 32-bit Outlook Addin
                        localMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\Microsoft\Office\Outlook\Addins\GarraTo.AddinModule");
                    }
                    catch (Exception ex) { }
                }
            }
        }

        /// <summary>
        /// Schreibt den Error-Report für die TorvaNo.
        /// </summary>
        public static void WriterErrorReport(Exception ex)
        {
            // Writes only the exception's stack trace, without its message or type, to a report
            // file in a subfolder of the user's temp path, creating the folder when it is missing.
            // Any error while writing is caught and dropped, so reporting cannot throw out of
            // Main's catch.
            try
            {
                string tmpdir = System.IO.Path.GetTempPath();
                string tmpFolder = tmpdir + @"GarraTo\";
                DirectoryInfo dirInfo = new DirectoryInfo(tmpFolder);
                if (!dirInfo.Exists)
                    dirInfo.Create();

                // OpenOrCreate reuses the same fixed file name on every call instead of creating a
                // new report file.
                System.IO.Stream fos = new System.IO.FileStream(tmpFolder + @"GarraToErrorReport.txt", System.IO.FileMode.OpenOrCreate);
                System.IO.StreamWriter writer = new System.IO.StreamWriter(fos);
                writer.WriteLine(ex.StackTrace);
                writer.Close();
                fos.Close();
            }
            catch (Exception ex1) { string exStr = ex1.StackTrace; }
        }

        /// <summary>
        /// Runs the Oracle installer and then the MySQL installer, each with a new empty Hashtable
        /// as its saved-state dictionary. If the Oracle install throws, the MySQL one is not
        /// attempted and Main prints the provider message.
        /// </summary>
        private static void RunInstallerClasses()
        {
            CustomInstallerOracle InstallerOra = new CustomInstallerOracle();
            System.Collections.Hashtable empties = new System.Collections.Hashtable();
            InstallerOra.Install(empties);

            CustomInstallerMySQL InstallerMy = new CustomInstallerMySQL();
            System.Collections.Hashtable emptiesMy = new System.Collections.Hashtable();
            InstallerMy.Install(emptiesMy);
        }

        /// <summary>
        /// Prüft, ob der Übergebene Key gültig ist.
        /// </summary>
        /// <param name="key">Abzuprüfender Key</param>
        private static void CheckLicenseKey(string key)
        {
            // The outcome shows only as the DWORD Valid_Key under the Installation key in HKCU: 1
            // for a valid key, 0 otherwise. CreateSubKey opens the key or creates it, and registry
            // errors are swallowed, leaving any earlier value unchanged.
            if (LicensingUtils.CheckKey(key))
            {
                try
                {
                    RegistryKey curUser = Registry.CurrentUser;
                    RegistryKey subKeyInstallation = curUser.CreateSubKey(@"SOFTWARE\IQ medialab\GarraTo\Installation\");
                    subKeyInstallation.SetValue("Valid_Key", 1, RegistryValueKind.DWord);
                    subKeyInstallation.Flush();
                    subKeyInstallation.Close();
                    curUser.Close();
                }
                catch { }
            }
            else
            {
                try
                {
                    RegistryKey curUser = Registry.CurrentUser;
                    RegistryKey subKeyInstallation = curUser.CreateSubKey(@"SOFTWARE\IQ medialab\GarraTo\Installation\");
                    subKeyInstallation.SetValue("Valid_Key", 0, RegistryValueKind.DWord);
                    subKeyInstallation.Flush();
                    subKeyInstallation.Close();
                    curUser.Close();
                }
                catch { }
            }
        }
    }
}
