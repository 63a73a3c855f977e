/*
 * Carries the layout-view hit details of a double-clicked card, and its HitTest falls back to None
 * when no HitInfo has been set.
 */
using System;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;

namespace PrineNex.Common.Windows.Controls
{
	public class CardDoubleClickedEventArgs : EventArgs
	{
		public LayoutViewHitInfo HitInfo { get; internal set; }

		public LayoutViewHitTest HitTest
		{
			get { return (HitInfo != null) ? HitInfo.HitTest : LayoutViewHitTest.None; }
		}
	}
}
