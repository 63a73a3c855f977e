/*
 * Registers IQCardView with DevExpress under its type name and tells the grid how to create the
 * view, its view info and its handler for a given grid control. The handler subclass only passes
 * the view on to LayoutViewHandler.
 */
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Card.Handler;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.Handler;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
namespace PrineNex.Common.Windows.Controls.Grid
{
	/// <summary>
	/// Contains descriptions to register a new View
	/// </summary>
	class IQLayoutViewHandler : LayoutViewHandler	
	{
		public IQLayoutViewHandler(LayoutView gridView) : base(gridView)
		{
		}
	}

	class IQLayoutViewInfoRegistrator : LayoutViewInfoRegistrator
	{
		public override string ViewName
		{
			// Must equal IQCardView.ViewName, which also returns this type name.
			get { return typeof(IQCardView).Name; }
		}

		public override BaseView CreateView(DevExpress.XtraGrid.GridControl grid)
		{
			return new IQCardView(grid);
		}

		public override BaseViewInfo CreateViewInfo(BaseView view)
		{
			return new IQLayoutViewInfo(view as IQCardView);
		}

		public override BaseViewHandler CreateHandler(BaseView view)
		{
			return new IQLayoutViewHandler(view as IQCardView);
		}
	}
}
