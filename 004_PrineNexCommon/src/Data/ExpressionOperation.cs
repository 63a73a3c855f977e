namespace PrineNex.Common.Data
{
    /// <summary>
    /// How an <see cref="ExpressionCollection{T}"/> joins conditions, or compares a property with a
    /// value.
    /// </summary>
    public enum ExpressionOperation
    {
        And,
        Or,
        XOr,
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Contains,
        StartsWith,
        EndsWith,
        Like,
        Today,
        Tomorrow,
        Yesterday,
        ThisWeek,
        NextWeek,
        LastWeek,
        EarlierThisWeek,
        LaterThisWeek,
        EarlierThisMonth,
        LaterThisMonth,
        ThisYear,
        IsThisYear,
        EarlierThisYear,
        LaterThisYear,
        PriorThisYear,
        BeyondThisYear
    }
}
