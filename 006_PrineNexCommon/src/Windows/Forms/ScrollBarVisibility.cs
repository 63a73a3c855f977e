using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Specifies how to handle scroll bar policy.
	/// </summary>
	[Serializable()]
	public enum ScrollBarVisibility
	{
		/// <summary>
		/// Specifies to always show the scroll bar,
		/// even when it is not necessary.
		/// </summary>
		Visible,

		/// <summary>
		/// Specifies to hide the scroll bar,
		/// even when it is not necessary.
		/// </summary>
		Hidden,

		/// <summary>
		/// Means that the scroll bar will only be attached to the corresponding
		/// component if the area isn't large enough to display all items.
		/// </summary>
		AsNeeded
	}
}
