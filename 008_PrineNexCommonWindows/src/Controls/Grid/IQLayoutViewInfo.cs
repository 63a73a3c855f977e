/*
 * Layout view info that adds nothing to its base: the constructor passes the layout view straight
 * to LayoutViewInfo.
 */
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;

namespace PrineNex.Common.Windows.Controls.Grid
{
    internal class IQLayoutViewInfo : LayoutViewInfo
    {
        public IQLayoutViewInfo(LayoutView gridView) : base(gridView)
        {
        }
    }
}
