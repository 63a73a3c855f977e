using System;
using System.Drawing.Drawing2D;
using Drawing2D = System.Drawing.Drawing2D;


namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Specifies grid line styles. 
	/// Lines can be drawn between columns, between rows or both in a table.
	/// Lines can also be hidden.
	/// </summary>
	/// <seealso cref="TreeTable.GridLineStyle"/>
	/// <seealso cref="TableHeader.GridLineStyle"/>
	/// <seealso cref="TableHeaderRow.GridLineStyle"/>
	/// <seealso cref="TreeTableColumn.GridLineStyle"/>
	[Serializable()]
	public enum GridLineStyle
	{
		/// <summary>
		/// No lines.
		/// </summary>
		None,

		/// <summary>
		/// Solid lines.
		/// </summary>
		Solid,

		/// <summary>
		/// Dashed lines.
		/// </summary>
		Dash,

		/// <summary>
		/// Dotted lines.
		/// </summary>
		Dot,

		/// <summary>
		/// Dash-dotted lines.
		/// </summary>
		DashDot,

		/// <summary>
		/// Dash-dot-dotted lines.
		/// </summary>
		DashDotDot
	}
}
