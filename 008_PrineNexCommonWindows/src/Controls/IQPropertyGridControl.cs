using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Property grid of the formatting editors; RetrieveFields reads the properties of the
    /// selected object again.
    /// </summary>
    [ToolboxBitmap(typeof(PropertyGrid))]
    public class IQPropertyGridControl : PropertyGrid, ISupportInitialize
    {
        public IQPropertyGridControl()
        {
            ToolbarVisible = false;
            HelpVisible = false;
        }

        public void RetrieveFields()
        {
            Refresh();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
