using System.Windows.Forms;

namespace PrineNex.Common.Internal.Drawing
{
	/// <summary>
	/// A vertical scroll bar of a control: it never takes the focus from its control.
	/// </summary>
	internal class InternalVScrollBar : VScrollBar
	{
		public InternalVScrollBar()
		{
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
		}
	}

	/// <summary>
	/// A horizontal scroll bar of a control: it never takes the focus from its control.
	/// </summary>
	internal class InternalHScrollBar : HScrollBar
	{
		public InternalHScrollBar()
		{
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
		}
	}
}
