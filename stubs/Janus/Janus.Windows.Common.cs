// Stand-in for the Janus common WinForms library (namespace Janus.Windows.Common), which no served
// package provides: only the types the filter editor's JNSF interface names.
using System.ComponentModel;

namespace Janus.Windows.Common
{
    /// <summary>
    /// Component that holds the visual styles shared by the controls of a form.
    /// </summary>
    public class VisualStyleManager : Component
    {
    }
}
