/*
 * Subclasses the library FlyoutPanel and adds no behaviour of its own.
 */
using DevExpress.Utils;

namespace PrineNex.Common.Windows.Controls
{
    public class IQFlyoutPanel : FlyoutPanel
    {
        public IQFlyoutPanel()
            : base()
        {
        }
    }
}
