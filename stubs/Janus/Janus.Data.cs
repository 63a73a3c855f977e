// Stand-in for the Janus data library (namespace Janus.Data), which no served package provides:
// only the types the filter editor's JNSF interface names.
namespace Janus.Data
{
    /// <summary>
    /// A condition of a filter, as the filter editor builds and edits it.
    /// </summary>
    public interface IJanusCondition
    {
    }
}
