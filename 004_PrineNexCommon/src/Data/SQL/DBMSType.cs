namespace PrineNex.Common.Data.SQL
{
    /// <summary>
    /// The database systems the SQL text is written for.
    /// </summary>
    public enum DBMSType
    {
        MSSQL = 0,
        MSSQLCE = 1,
        MYSQL = 2,
        ORACLE_DIRECT = 3,
        ORACLE_CLIENT = 4,
        WEBSQL = 5
    }
}
