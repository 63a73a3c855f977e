/*
 * Gives the Gantt table's header a DevExpress grid view whose header clicks sort through custom
 * logic. HeaderControl overrides BaseInfo so the grid builds its handler from
 * HeaderControlRegistrator, which creates a HeaderControlHandler for the view. That handler
 * changes the clicked column's SortOrder, refreshes the view's data, and then calls OnSorting on
 * the TreeTable passed to HeaderControl's constructor. ColumnSortEventArgs carries a column name
 * and a direction flag.
 */
namespace GarraTo.Common.Gantt.Windows.Forms
{
    using System;
    using System.Windows.Forms;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Registrator;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Base.Handler;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.Handler;

    using PrineNex.Common.Windows.Controls.Gantt;
    using PrineNex.Common.Windows.Forms;



    public class HeaderControlRegistrator : GridInfoRegistrator
    {
        public override BaseViewHandler CreateHandler(BaseView view)
        {
            return new HeaderControlHandler(view as HeaderControl);
        }
    }

    internal class HeaderControlHandler : GridHandler
    {

        public HeaderControlHandler(GridView gridView) : base(gridView)
        {
        }

        protected override void DoMouseSortColumn(GridColumn column, Keys key)
        {
            // Only columns whose AllowSort is explicitly True react; Default or False leaves the
            // click without effect. The base sorting implementation is never called, so only the
            // clicked column's SortOrder changes here.
            if (column.OptionsColumn.AllowSort == DevExpress.Utils.DefaultBoolean.True)
            {
                // Only an exact Ctrl click clears the sort. With Ctrl plus another modifier, the
                // key no longer equals Keys.Control and the order cycles instead.
                if (key == Keys.Control)
                {
                    column.SortOrder = DevExpress.Data.ColumnSortOrder.None;
                }
                else
                {
                    // Each plain click moves the order from None to Ascending to Descending, then
                    // back to None.
                    switch (column.SortOrder)
                    {
                        case DevExpress.Data.ColumnSortOrder.None:
                            column.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                            break;
                        case DevExpress.Data.ColumnSortOrder.Ascending:
                            column.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
                            break;
                        case DevExpress.Data.ColumnSortOrder.Descending:
                            column.SortOrder = DevExpress.Data.ColumnSortOrder.None;
                            break;
                    }
                }

                // The view is refreshed with the new SortOrder before OnSorting is called.
                View.RefreshData();

                var headerControl = View as HeaderControl;
                if (headerControl != null && headerControl.Table != null)
                {
                    headerControl.Table.OnSorting(column);
                }
            }
        }
    }

    public class ColumnSortEventArgs : EventArgs
    {
        public ColumnSortEventArgs(string columnName, bool ascending)
        {
            ColumnName = columnName;
            Ascending = ascending;
        }

        public string ColumnName { get; private set; }

        public bool Ascending { get; private set; }
    }

    public class HeaderControl : GridView
    {
        private TreeTable _table;

        //  Private Fields
        private BaseInfoRegistrator _baseInfo;

        //  Internals
        internal HeaderControl(GridControl ownerGrid, TreeTable table) : base(ownerGrid)
        {
            _table = table;
        }

        internal TreeTable Table
        {
            get
            {
                return _table;
            }
        }

        public override BaseInfoRegistrator BaseInfo
        {
            get
            {
                // Created on first access and then reused for this view.
                if (_baseInfo == null)
                    _baseInfo = new HeaderControlRegistrator();
                return _baseInfo;
            }
        }
    }
}
