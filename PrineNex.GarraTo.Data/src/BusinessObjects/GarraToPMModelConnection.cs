using PrineNex.Common.Data.SQL;
using PrineNex.GarraTo.Data.Configuration;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// The database the GarraTo model of this process connects to, set once by the host (a service
    /// or a setup action) before the model is used.
    /// </summary>
    public static class GarraToPMModelConnection
    {
        public static DatabaseConfiguration Instance { get; private set; }

        public static void SetInstance(DatabaseConfiguration configuration)
        {
            Instance = configuration;
        }

        /// <summary>
        /// connectionString is plain (not encrypted).
        /// </summary>
        public static void SetInstance(string connectionString, DBMSType dbType)
        {
            Instance = new DatabaseConfiguration(DatabaseProviderNames.GetProviderName(dbType), connectionString);
        }
    }
}
