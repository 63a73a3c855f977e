using System;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTreeList;

namespace PrineNex.Common.Windows.Controls
{
    /// <summary>
    /// Tells where a row was double clicked: the grid hit test or the tree list hit info.
    /// </summary>
    public class RowDoubleClickedEventArgs : EventArgs
    {
        public GridHitTest HitTest { get; set; }

        public TreeListHitInfo HitInfo { get; set; }
    }
}
