// Stand-in for the Janus filter editor (namespace Janus.Windows.FilterEditor), which no served package
// provides: only the types the filter editor's JNSF interface names. JNSI stays internal, as JNSF is;
// the part's assembly Janus.Windows.FilterEditor sees it through InternalsVisibleTo.
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("Janus.Windows.FilterEditor")]

namespace Janus.Windows.FilterEditor
{
    /// <summary>
    /// Control that edits a filter as a tree of conditions.
    /// </summary>
    public class FilterEditor : UserControl
    {
    }

    /// <summary>
    /// The texts the filter editor shows (operators, captions).
    /// </summary>
    public class BuiltInTextList
    {
    }

    /// <summary>
    /// Container of one condition in the filter editor's tree.
    /// </summary>
    internal interface JNSI
    {
    }
}
