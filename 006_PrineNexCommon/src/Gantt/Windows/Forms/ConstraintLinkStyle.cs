using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Specifies constraint link styles.
	/// </summary>
	/// <seealso cref="GanttChart.ConstraintLinkStyle"/>
	[Editor("PrineNex.Common.Gantt.Windows.Forms.Design.ConstraintLinkStyleEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(UITypeEditor))]
	public enum ConstraintLinkStyle
	{
		/// <summary>
		/// No rendering for the constraint links.
		/// </summary>
		None,

		/// <summary>
		/// Constraint links are shown by oblic lines, drawn from a
		/// given location to its target.
		/// </summary>
		Direct,

		/// <summary>
		/// Constraint links are shown by rectangles that are before and 
		/// after the departure and arrival. The rectangles are glued
		/// to the <see cref="GanttChart.RowHeight"/> level of departure
		/// and arrival of the constraint.
		/// </summary>
		Horizontal,

		/// <summary>
		/// Constraint links drawn with right angles: the <see cref="Horizontal"/> style.
		/// </summary>
		RightAngle = Horizontal
	}
}
