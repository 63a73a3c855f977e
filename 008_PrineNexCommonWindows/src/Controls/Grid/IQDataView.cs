/*
 * Grid view created for an IQDataGridView owner. Its two filter overrides only call the base
 * implementation, so filtering behaves exactly as it does in GridView.
 */
using System;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace PrineNex.Common.Windows.Controls.Grid
{
    public class IQDataView : GridView
    {
        public IQDataView(IQDataGridView ownerGrid)
            : base(ownerGrid)
        {
        }

        protected override void OnActiveFilterChanged(object sender, EventArgs e)
        {
            base.OnActiveFilterChanged(sender, e);
        }

        protected override void ApplyColumnsFilterCore(bool updateMRU, bool ignoreActiveFilter)
        {
            base.ApplyColumnsFilterCore(updateMRU, ignoreActiveFilter);
        }

       
    }
}
