using PrineNex.Common;
using PrineNex.Common.Data.SQL;

namespace PrineNex.GarraTo.Data.Utils
{
    /// <summary>
    /// The database type the data layer currently writes SQL for.
    /// </summary>
    public static class SQL
    {
        /// <summary>
        /// Set by each persistence manager from its provider name (AppConfig.SetDbType).
        /// </summary>
        public static DBMSType DbType
        {
            get { return AppConfig.DbType; }
        }
    }
}
