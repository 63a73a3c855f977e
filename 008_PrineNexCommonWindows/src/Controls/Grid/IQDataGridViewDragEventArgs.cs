/*
 * Carries the items being dragged from a data grid view together with the drop effect chosen for
 * them. Both values are fixed by the constructor. Their setters are private, so other code can
 * read them but not change them.
 */
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using PrineNex.Common.Collections;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using DevExpress.XtraBars;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public class IQDataGridViewDragEventArgs
    {
        public IQDataGridViewDragEventArgs(DragDropList items, DragDropEffects effect)
        {
            Items = items;
            Effect = effect;
        }

        public DragDropList  Items { get; private set; }

        public DragDropEffects Effect { get; private set; }
    }
}
