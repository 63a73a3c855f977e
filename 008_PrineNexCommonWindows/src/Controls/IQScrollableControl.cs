/*
 * A DevExpress scrollable container that turns on double buffering in its constructor.
 */
using DevExpress.XtraEditors;

namespace PrineNex.Common.Windows.Controls
{
    public class IQScrollableControl : XtraScrollableControl
    {
        public IQScrollableControl()
        {
            this.DoubleBuffered = true;
        }
    }
}
