/*
 * Pairs a DevExpress StyleFormatCondition with the grid column collection it belongs to. Only code
 * inside this assembly can create one, since the constructor is internal, and both references are
 * kept as given.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;
using System.Drawing.Printing;
using System.Diagnostics.CodeAnalysis;
using DevExpress.Utils;

namespace PrineNex.Common.Windows.Controls.Grid
{
	public class IQStyleFormatCondition
	{
		private GridColumnCollection _columns;
		private StyleFormatCondition _innerCondition;

		internal IQStyleFormatCondition(StyleFormatCondition condition, GridColumnCollection columns)
		{
			_innerCondition = condition;
			_columns = columns;
		}
	}
}
