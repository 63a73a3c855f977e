/*
 * Carries paging, sorting, filtering and selection settings for a query, with T as the type used
 * to name properties; ExchangeWebServices uses string names. The constructor creates both lists,
 * so they start empty rather than null.
 */
namespace PrineNex.Common.Windows.Domain
{
    using System.Collections.Generic;

    public class QueryOptions<T>
    {
        public bool UsePaging { get; set; }

        public int PageSize { get; set; }

        public int Offset { get; set; }

        public bool SortAscending { get; set; }

        public ADProperty SortProperty { get; set; }

        public string FilterText { get; set; }

        public List<T> FilterProperties { get; set; }

        public List<T> SelectProperties { get; set; }

        public QueryOptions()
        {
            this.SelectProperties = new List<T>();
            this.FilterProperties = new List<T>();
        }

    }
}
