// Stand-in for EntityFramework.BulkInsert (not served as a package): BulkInsertOptions, which
// the product's providers take as a parameter without reading any member of it.
namespace EntityFramework.BulkInsert.Extensions
{
    /// <summary>
    /// Options handed to a bulk insert provider's Run.
    /// </summary>
    public class BulkInsertOptions
    {
    }
}
