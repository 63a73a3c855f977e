using PrineNex.GarraTo.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Configuration;

namespace PrineNex.GarraTo.Data.Utils
{
    public static class PersistenceManagerUtils
    {
        /// <summary>
        /// A persistence manager on the setup database (DataBaseConfiguration). The caller disposes
        /// it.
        /// </summary>
        public static BusinessObjectPersistenceManager GetNewPersistenceManager()
        {
            return new BusinessObjectPersistenceManager(DataBaseConfiguration.SetupProviderName, DataBaseConfiguration.SetupConnectionString);
        }
    }
}
