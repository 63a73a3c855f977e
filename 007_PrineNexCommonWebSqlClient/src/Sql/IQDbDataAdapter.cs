using System.Data.Common;
using PrineNex.Common.Data.BusinessObjects;

namespace PrineNex.Common.WebSqlClient.Sql
{
    /// <summary>
    /// No commands are set. Assign SelectCommand and the others before calling Fill or Update.
    /// </summary>
    class IQDbDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Initializes a new instance of the IQDbDataAdapter class.
        /// </summary>
        public IQDbDataAdapter()
        {

        }
    }
}
