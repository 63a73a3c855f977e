/*
 * Backs up the local database during setup. The connection settings are read from the registry,
 * then a SQL backup into %APPDATA%\GarraTo PM is tried with retries. If that fails, the data file
 * and its log file are copied there under timestamped names. Failures in reading the settings, in
 * the SQL backup and in the file copy are only logged, so the action still returns Success.
 * Failure comes only from an exception outside those handlers.
 */
namespace GarraTo.Setup.InstallerAction
{
  using System;

  using PrineNex.Common;

  using PrineNex.GarraTo.Data.BusinessObjects;
  using PrineNex.GarraTo.Data.BusinessObjects.Migration;
  using PrineNex.GarraTo.Data.Configuration;

  using System.IO;
  using System.Reflection;

  using Microsoft.Deployment.WindowsInstaller;

  public class CustomActionPersonal
  {
    [CustomAction]
    public static ActionResult CreateBackup(Session session)
    {
      session.Log(MethodBase.GetCurrentMethod().Name);
      try
      {
        var currentDbConfiguration = (DatabaseConfiguration)null;
        try
        {
          // If the registry read fails, the configuration stays null and the "can´t find" branch
          // below runs.
          currentDbConfiguration = DatabaseConfiguration.LoadFromRegistry(AppConfig.RegistryRootKey + "\\Common\\Database", false);
        }
        catch (Exception ex)
        {
          session.Log("PersonalBackup: reading connection infos failed: " + ex.Message);
        }
        if (currentDbConfiguration != null)
        {
          try
          {
            session.Log("PersonalBackup: starting Backup");
            var databaseFileInfo = new FileInfo(GarraToPMModelMigrator.GetAttachedDbFilename(currentDbConfiguration.ConnectionString));
            var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GarraTo PM\\";
            // The SQL backup keeps the database file name, so Pm.mdf is backed up to
            // %APPDATA%\GarraTo PM\Pm.mdf.
            var backUpFilePath = System.IO.Path.Combine(path, databaseFileInfo.Name);
            GarraToPMModelMigrator.RetryAction(() =>
            {
              GarraToPMModelMigrator.MakeBackup(backUpFilePath, GarraToPMModelMigrator.GetDatabaseName(currentDbConfiguration.ConnectionString), currentDbConfiguration);
            }, 5, 1000);           
            session.Log("PersonalBackup: SQL-Backup finished");
          }
          catch (Exception ex)
          {
            try
            {
              session.Log("PersonalBackup: Backup via SQL failed: " + ex.Message);
              session.Log("PersonalBackup: Now doing file copy");
              // The file path is computed again here because the earlier local variable belongs to
              // the try block.
              string databaseFilePath = GarraToPMModelMigrator.GetAttachedDbFilename(currentDbConfiguration.ConnectionString);
              var databaseFileInfo = new FileInfo(databaseFilePath);
              session.Log("PersonalBackup: databaseFilePath: " + databaseFilePath);
              CopyFile(databaseFilePath, session);

              // The log file name is derived from the data file name, so Pm.mdf gives Pm_log.ldf
              // in the same folder. A log file named differently is not found, and CopyFile then
              // skips it.
              string databaseLogFilePath = Path.Combine(databaseFileInfo.Directory.FullName, Path.GetFileNameWithoutExtension(databaseFileInfo.Name) + "_log.ldf");
              session.Log("PersonalBackup: logFilePath: " + databaseLogFilePath);
              CopyFile(databaseLogFilePath, session);

              session.Log("PersonalBackup: File-Backup finished");
            }
            catch (Exception ex2)
            {
              session.Log("PersonalBackup: Backup via FileCopy failed: " + ex2.Message);
            }
          }
        }
        else
        {
          session.Log("PersonalBackup: can´t find databaseConfiguration");
        }
      }
      catch (Exception ex)
      {
        // Only exceptions that escape the inner handlers reach this point.
        session.Log("ActionError:" + ex.GetType().ToString() + " " + ex.Message);
        return ActionResult.Failure;
      }

      return ActionResult.Success;
    }

    /// <summary>
    /// Copies one file into %APPDATA%\GarraTo PM, adding a timestamp before the extension.
    /// </summary>
    private static void CopyFile(string file, Session session)
    {
      var fileInfo = new System.IO.FileInfo(file);
      var targetPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GarraTo PM\\";
      session.Log("PersonalBackup: TargetPath: " + targetPath);
      // Pm.mdf becomes Pm_ddMMyy_HH_mm_ss.mdf using the local time. Because File.Copy is called
      // without overwrite, two copies in the same second make the second call throw.
      var targetFilePath = System.IO.Path.Combine(targetPath, Path.GetFileNameWithoutExtension(fileInfo.Name) + "_" + DateTime.Now.ToString("ddMMyy_HH_mm_ss") + fileInfo.Extension);
      // A missing source file is skipped silently.
      if (File.Exists(file))
      {
        System.IO.File.Copy(file, targetFilePath);
      }
    }
  }
}
