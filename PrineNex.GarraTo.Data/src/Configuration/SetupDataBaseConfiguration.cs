using System;

namespace PrineNex.GarraTo.Data.Configuration
{
    /// <summary>
    /// The database that setup programs work on. Both settings are process-wide: every persistence
    /// manager created after they are set connects to this database.
    /// </summary>
    public static class DataBaseConfiguration
    {
        /// <summary>
        /// Provider name as DatabaseProviderNames gives it, e.g. "Devart.Data.MySql" for MySQL.
        /// </summary>
        public static string SetupProviderName { get; set; }

        /// <summary>
        /// Plain (not encrypted) connection string of the setup database.
        /// </summary>
        public static string SetupConnectionString { get; set; }
    }
}
