namespace PrineNex.Common.Data.BusinessObjects
{
    /// <typeparam name="TKey">группирующий ключ</typeparam>
    /// <typeparam name="T">тип BusinessObject</typeparam>
    public class GroupedBusinessObjectList<TKey, T> : BusinessObjectList<T> where T : BusinessObject
    {
        /// <summary>
        /// Ключ группировки
        /// </summary>
        public TKey Key { get; set; }
    }
}
