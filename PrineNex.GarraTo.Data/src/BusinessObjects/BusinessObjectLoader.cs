using PrineNex.Common.Data.BusinessObjects;
using PrineNex.GarraTo.Data.Utils;

namespace PrineNex.GarraTo.Data.BusinessObjects
{
    /// <summary>
    /// Loads business objects of one type from the setup database (DataBaseConfiguration).
    /// </summary>
    public class BusinessObjectLoader<T> where T : BusinessObject
    {
        /// <summary>
        /// Every row of T's table.
        /// </summary>
        public BusinessObjectList<T> LoadAllEntries()
        {
            using (BusinessObjectPersistenceManager persistenceManager = PersistenceManagerUtils.GetNewPersistenceManager())
            {
                return persistenceManager.LoadAll<T>();
            }
        }
    }
}
