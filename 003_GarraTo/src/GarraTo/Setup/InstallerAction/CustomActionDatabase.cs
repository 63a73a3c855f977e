/*
 * Creates or migrates the GarraTo database during setup. CreateOrUpdateDatabase reads the license
 * list, the language, a Base64-encoded serialized time zone, and the provider and connection
 * string left in the session, then dispatches on UPDATEDB. CreateDB builds a fresh schema and then
 * initializes it; UpdateDb runs the migrator up to the latest version. Both register the
 * connection string through GarraToPMModelConnection.SetInstance before any model or migrator is
 * built. Both turn exceptions into logged details and ActionResult.Failure, and most failure paths
 * also send an installer warning message.
 */
namespace GarraTo.Setup.InstallerAction
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using PrineNex.Common.Data.BusinessObjects;
    using PrineNex.Common.Data.SQL;
    using PrineNex.Common.Exceptions;
    using PrineNex.Common.Threading;
    using PrineNex.GarraTo.Data.BusinessObjects;
    using PrineNex.GarraTo.Data.BusinessObjects.Migration;
    using PrineNex.GarraTo.Data.Configuration;
    using Microsoft.Deployment.WindowsInstaller;
    using System.Text;

    public class CustomActionDatabase
    {
        public static ActionResult CreateOrUpdateDatabase(Session session)
        {
            // register appdomain because of use of class RWLockWrapper
            IQAppDomain.Register();
            // The property parsing below is not inside a try, so a missing or malformed value
            // throws out of this method instead of returning Failure.
            session.Log("Action Start: " + MethodBase.GetCurrentMethod().Name);
            // LICENSES is a ';'-separated list: "A;B" gives ["A","B"], and an empty value gives
            // one empty entry.
            var masterLicense = session["LICENSES"].Split(';');
            // LANGUAGE must be a culture name that .NET accepts, such as "de-DE".
            var culture = new CultureInfo(session["LANGUAGE"]);
            var timeZone = session["TIMEZONE"];

            // TIMEZONE holds Base64 of the UTF-8 text that TimeZoneInfo.ToSerializedString
            // produces. Base64Decode removes the outer layer and FromSerializedString rebuilds the
            // zone.
            var timeZoneInfo = TimeZoneInfo.FromSerializedString(Base64Decode(timeZone));

            var databaseProviderName = session["DataBaseProviderName"];
            var databaseConnectionString = session["DataBaseConnectionString"];
            // Only the exact string "True" selects migration; any other value, including "true" or
            // an empty one, runs a fresh create.
            if (session["UPDATEDB"] == "True")
            {
                // The update path sets setup mode here and again inside UpdateDb, while the create
                // path sets it only just before initialization.
                BusinessObject.IsSetupMode = true;
                return UpdateDb(session, databaseProviderName, databaseConnectionString, culture, timeZoneInfo, masterLicense);
            }

            return CreateDB(session, databaseProviderName, databaseConnectionString, culture, timeZoneInfo, masterLicense);
        }

        private static ActionResult CreateDB(Session session, string databaseProviderName, string encryptedDatabaseConnectionString, CultureInfo culture, TimeZoneInfo timeZoneInfo, string[] masterLicense)
        {
            try
            {
                var dbms = DatabaseProviderNames.GetDbType(databaseProviderName);
                var connectionStringBuilder = new DatabaseConnectionStringBuilder(encryptedDatabaseConnectionString, DatabaseProviderNames.GetDbType(databaseProviderName), false);
                // The connection string is registered before the first GarraToPMModel below is
                // constructed.
                GarraToPMModelConnection.SetInstance(connectionStringBuilder.ConnectionString, dbms);

                using (var entities = new GarraToPMModel())
                {
                    // For server databases, an existing database is detected by opening the
                    // connection. Success means the database already exists, and the action fails
                    // rather than recreate it; a failed open is the expected case. SQL Server CE
                    // skips this check.
                    if (dbms != DBMSType.MSSQLCE)
                    {
                        using (var connection = entities.Database.Connection)
                        {
                            try
                            {
                                connection.Open();
                                session.Log("ActionError: Database exists");
                                return ActionResult.Failure;
                            }
                            catch
                            {
                                // Normal case.
                            }
                        }
                    }

                    // The using above disposed the model's connection object, and this step sets
                    // its connection string again before creation.
                    entities.Database.Connection.ConnectionString = connectionStringBuilder.ConnectionString;

                    // Create Database
                    try
                    {
                        new GarraToPMModelCreator(entities).CreateDatabase();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException reflectionTypeLoadException)
                    {
                        // The loader exceptions are joined into one message with one line per
                        // entry, since the exception's own message does not list them.
                        var exceptionMessages = string.Empty;

                        foreach (var ex in reflectionTypeLoadException.LoaderExceptions)
                        {
                            exceptionMessages = exceptionMessages + ex.Message + "\r\n";
                        }

                        session.Log("ActionError: ReflectionTypeLoadException: \r\n " + exceptionMessages);
                        session.Log("ActionError: " + ExceptionFormatter.Format(reflectionTypeLoadException));
                        if (reflectionTypeLoadException.InnerException != null)
                        {
                            session.Log("ActionError: inner:");
                            session.Log("ActionError: " + reflectionTypeLoadException.InnerException.Message);
                            session.Log("ActionError: " + reflectionTypeLoadException.InnerException.StackTrace);
                        }

                        if (reflectionTypeLoadException.Data != null)
                        {
                            session.Log("ActionError: exp.Data not null");
                            foreach (var key in reflectionTypeLoadException.Data)
                            {
                                session.Log(key.ToString());
                            }
                        }

                        // The installer receives a warning record holding the key
                        // DBCreateException followed by the exception type, message and stack
                        // trace.
                        session.Message(InstallMessage.Warning, new Record("DBCreateException", reflectionTypeLoadException.GetType().ToString(), reflectionTypeLoadException.Message, reflectionTypeLoadException.StackTrace));
                        return ActionResult.Failure;
                    }
                    catch (TypeInitializationException typeInitializationException)
                    {
                        session.Log("ActionError: Can´t create database");
                        session.Log("ActionError: " + typeInitializationException.Message);
                        session.Log("ActionError: " + ExceptionFormatter.Format(typeInitializationException));
                        if (typeInitializationException.InnerException != null)
                        {
                            session.Log("ActionError: inner:");
                            session.Log("ActionError: " + typeInitializationException.InnerException.Message);
                            session.Log("ActionError: " + typeInitializationException.InnerException.StackTrace);
                        }

                        if (typeInitializationException.Data != null)
                        {
                            session.Log("ActionError: exp.Data not null");
                            foreach (var key in typeInitializationException.Data)
                            {
                                session.Log(key.ToString());
                            }
                        }

                        session.Message(InstallMessage.Warning, new Record("DBCreateException", typeInitializationException.GetType().ToString(), typeInitializationException.Message, typeInitializationException.StackTrace));
                        return ActionResult.Failure;
                    }
                    catch (Exception exp)
                    {
                        session.Log("ActionError: Can´t create database");
                        session.Log("ActionError: " + exp.Message);
                        session.Log("ActionError: " + ExceptionFormatter.Format(exp));
                        session.Message(InstallMessage.Warning, new Record("DBCreateException", exp.GetType().ToString(), exp.Message, exp.StackTrace));
                        return ActionResult.Failure;
                    }
                }

                // A second model instance seeds the new database after creation has finished, with
                // setup mode switched on first.
                using (var entities = new GarraToPMModel())
                {
                    // Init Database
                    try
                    {
                        BusinessObject.IsSetupMode = true;
                        // The culture, time zone and licenses taken from the session are passed on
                        // to initialization.
                        entities.InitializeDatabase(culture, timeZoneInfo, masterLicense);
                    }
                    catch (ReflectionTypeLoadException reflectionTypeLoadException)
                    {
                        var exceptionMessages = string.Empty;

                        foreach (var ex in reflectionTypeLoadException.LoaderExceptions)
                        {
                            exceptionMessages = exceptionMessages + ex.Message + "\r\n";
                        }

                        session.Log("ActionError: ReflectionTypeLoadException: " + exceptionMessages);
                        return ActionResult.Failure;
                    }

                    catch (Exception exp)
                    {
                        session.Message(InstallMessage.Warning, new Record("DBInitException", exp.GetType().ToString(), exp.Message, exp.StackTrace));
                        session.Log("ActionError: Error during initializing database");
                        session.Log("ActionError: " + exp.GetType().ToString());
                        session.Log("ActionError: " + exp.Message);
                        session.Log("ActionError: " + exp.StackTrace);

                        return ActionResult.Failure;
                    }
                }

            }
            catch (TypeInitializationException exp)
            {
                // The outer catches handle failures outside the inner try blocks, for example from
                // GetDbType, the connection string builder or SetInstance. They only log, and no
                // warning message reaches the user.
                string exceptionMessages = string.Empty;
                session.Log("ActionError: Can´t create database");
                session.Log("ActionError: " + exp.Message);               
                session.Log("ActionError: " + exp.StackTrace);
                if (exp.InnerException != null)
                {
                    session.Log("ActionError: inner:");
                    session.Log("ActionError: " + exp.InnerException.Message);
                    session.Log("ActionError: " + exp.InnerException.StackTrace);
                }

                if (exp.Data != null)
                {
                    session.Log("ActionError: exp.Data not null");
                    foreach (var key in exp.Data)
                    {
                        session.Log(key.ToString());
                    }
                }
                
                session.Log("ActionError: TypeInitializationException: " + exceptionMessages);                
                return ActionResult.Failure;
            }
            catch (Exception exp)
            {
                session.Log("ActionError: " + exp.GetType().ToString());
                session.Log("ActionError:" + exp.Message);
                session.Log("ActionError:" + exp.StackTrace);

                return ActionResult.Failure;
            }

            // Success is reached only when creation and initialization have both completed.
            return ActionResult.Success;
        }


        private static ActionResult UpdateDb(Session session, string databaseProviderName, string encryptedDatabaseConnectionString, CultureInfo culture, TimeZoneInfo timeZoneInfo, string[] masterLicenses)
        {
            try
            {
                // just to make sure we are in setupmode, which is needed for the data migration
                BusinessObject.IsSetupMode = true;

                // Create connection string
                var dbtype = DatabaseProviderNames.GetDbType(databaseProviderName);
                // !! the encryptedDatabaseConnectionString should already be decrypted, this variable is kept for correct CustomActionData            
                var connectionStringBuilder = new DatabaseConnectionStringBuilder(encryptedDatabaseConnectionString, dbtype, false);

                // set the connection string as HardCoded Connection for the database creation.
                GarraToPMModelConnection.SetInstance(connectionStringBuilder.ConnectionString, dbtype);

                // The migrator gets a configuration built from the same connection string builder,
                // plus time zone, culture and licenses. Any exception from UpdateToLatest ends in
                // the catches below.
                var configuration = new DatabaseConfiguration(connectionStringBuilder);
                var migrationConfiguration = new GarraToPMModelMigrationConfiguration();
                var migrator = new GarraToPMModelMigrator(configuration, migrationConfiguration, timeZoneInfo, culture, masterLicenses);
                migrator.UpdateToLatest();
            }
            catch (ReflectionTypeLoadException reflectionTypeLoadException)
            {
                var exceptionMessages = string.Empty;

                foreach (var ex in reflectionTypeLoadException.LoaderExceptions)
                {
                    exceptionMessages = exceptionMessages + ex.Message + "\r\n";
                }

                session.Log("ActionError: ReflectionTypeLoadException: " + exceptionMessages);
                session.Log("ActionError: " + reflectionTypeLoadException.GetType().ToString());
                session.Log("ActionError: " + reflectionTypeLoadException.Message);
                session.Log("ActionError: " + reflectionTypeLoadException.StackTrace);
                if (reflectionTypeLoadException.InnerException != null)
                {
                    session.Log("ActionError: inner:");
                    session.Log("ActionError: " + reflectionTypeLoadException.InnerException.Message);
                    session.Log("ActionError: " + reflectionTypeLoadException.InnerException.StackTrace);
                }
                else
                {
                    session.Log("ActionError: InnerException is null:");
                }

                // Both the present and the absent cases of inner exception and Data are logged, so
                // the log shows which one applied.
                if (reflectionTypeLoadException.Data != null)
                {
                    session.Log("ActionError: exp.Data not null");
                    foreach (var key in reflectionTypeLoadException.Data)
                    {
                        session.Log(key.ToString());
                    }
                }
                else
                {
                    session.Log("ActionError: exp.Data is null");
                }

                session.Message(InstallMessage.Warning, new Record("DBUpgradeException", reflectionTypeLoadException.GetType().ToString(), reflectionTypeLoadException.Message, reflectionTypeLoadException.StackTrace));
                return ActionResult.Failure;
            }
            catch (Exception exp)
            {
                session.Log("ActionError: " + exp.GetType().ToString());
                session.Log("ActionError: " + exp.Message);
                session.Log("ActionError: " + exp.StackTrace);
                // Any other failure writes the same log lines plus a DBUpgradeException warning
                // message.
                session.Message(InstallMessage.Warning, new Record("DBUpgradeException", exp.GetType().ToString(), exp.Message, exp.StackTrace));
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Decodes Base64 and reads the bytes as UTF-8, so "QUI=" gives "AB". Invalid Base64 throws
        /// FormatException and null throws ArgumentNullException; both pass up through
        /// CreateOrUpdateDatabase.
        /// </summary>
        private static string Base64Decode(string base64EncodedData)
        {
          byte[] base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
          return Encoding.UTF8.GetString(base64EncodedBytes);            
        }
    }
}
