using System;
using System.Data.Common;
using System.Data.Entity;
using System.Globalization;
using System.IO;
using System.Linq;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Configuration;
using PrineNex.GarraTo.Data.Utils;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// The GarraTo model of one database: an EF6 context on the database GarraToPMModelConnection
    /// names (or the one given). The context owns its connection. The tables are those of the
    /// GarraTo business objects (DatabaseSchema); their rows are written through
    /// BusinessObjectPersistenceManager, so the model works on every database type the data layer
    /// has an ADO.NET provider for. EF never creates or initializes the database by itself:
    /// GarraToPMModelCreator and InitializeDatabase do.
    /// </summary>
    public class GarraToPMModel : DbContext
    {
        /// <summary>
        /// Configuration key under which InitializeDatabase keeps the time zone of the installation
        /// (TimeZoneInfo.ToSerializedString).
        /// </summary>
        public const string TimeZoneConfigurationKey = "TimeZone";

        static GarraToPMModel()
        {
            Database.SetInitializer<GarraToPMModel>(null);
        }

        /// <summary>
        /// A model on the database of GarraToPMModelConnection.Instance.
        /// </summary>
        public GarraToPMModel()
            : this(GarraToPMModelConnection.Instance)
        {
        }

        public GarraToPMModel(DatabaseConfiguration databaseConfiguration)
            : base(CreateConnection(databaseConfiguration), true)
        {
            DatabaseConfiguration = databaseConfiguration;
        }

        /// <summary>
        /// Provider name and plain connection string of the model's database.
        /// </summary>
        public DatabaseConfiguration DatabaseConfiguration { get; private set; }

        /// <summary>
        /// Seeds a database whose tables exist. Each licence key not yet stored is added. When the
        /// database held no licence before, it also gets the default data of a new installation,
        /// named in the language of culture: working times, budget templates, role permissions,
        /// configuration (with the currency of culture and the time zone), groups, budget states,
        /// categories, project states, then notification and report templates (from the files next
        /// to this assembly; a missing file leaves its row without data). A database that already
        /// had a licence keeps its data.
        /// </summary>
        public void InitializeDatabase(CultureInfo culture, TimeZoneInfo timeZoneInfo, string[] masterLicenses)
        {
            bool licenseAlreadyExisted;
            using (var persistenceManager = new BusinessObjectPersistenceManager(DatabaseConfiguration.ProviderName, DatabaseConfiguration.ConnectionString))
            {
                BusinessObjectList<MasterLicense> storedLicenses = persistenceManager.LoadAll<MasterLicense>();
                licenseAlreadyExisted = storedLicenses.Count > 0;

                foreach (string licenseKey in (masterLicenses ?? new string[0]).Where(k => !String.IsNullOrWhiteSpace(k)).Distinct())
                {
                    if (!storedLicenses.Any(l => l.LicenseKey == licenseKey))
                    {
                        persistenceManager.Add(new MasterLicense(licenseKey));
                    }
                }

                if (!licenseAlreadyExisted)
                {
                    new GarraToPMModelSeed(culture, DatabaseConfiguration.DbType).AddDefaults(persistenceManager, timeZoneInfo);
                }

                persistenceManager.UpdateData();
            }

            // Templates are written by a second manager, after the defaults, as a new installation
            // writes them.
            if (!licenseAlreadyExisted)
            {
                using (var persistenceManager = new BusinessObjectPersistenceManager(DatabaseConfiguration.ProviderName, DatabaseConfiguration.ConnectionString))
                {
                    new GarraToPMModelSeed(culture, DatabaseConfiguration.DbType).AddTemplates(persistenceManager, Path.GetDirectoryName(typeof(GarraToPMModel).Assembly.Location));
                    persistenceManager.UpdateData();
                }
            }
        }

        private static DbConnection CreateConnection(DatabaseConfiguration databaseConfiguration)
        {
            if (databaseConfiguration == null)
            {
                throw new InvalidOperationException("No database for the GarraTo model: GarraToPMModelConnection.SetInstance was not called.");
            }

            return DatabaseConnection.CreateConnection(databaseConfiguration.ProviderName, databaseConfiguration.ConnectionString);
        }
    }
}
