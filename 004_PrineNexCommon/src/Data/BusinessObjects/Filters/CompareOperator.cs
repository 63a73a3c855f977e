namespace PrineNex.Common.Data.BusinessObjects.Filters
{
    /// <summary>
    /// How a <see cref="CompareFilter"/> compares its two properties.
    /// </summary>
    public enum CompareOperator
    {
        Equal,
        NotEqual,
        Greater,
        GreaterEqual,
        Lesser,
        LesserEqual
    }
}
