namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Specifies bar symbols that make progress visual.
	/// </summary>
	/// <seealso cref="GanttChart.ActivityBarStyleChanged"/>
	/// <seealso cref="BarStyle.Symbol"/>
	[System.ComponentModel.Editor("PrineNex.Common.Gantt.Windows.Forms.BarSymbolShapeEditor", typeof(System.Drawing.Design.UITypeEditor))]
	public enum BarSymbolShape
	{
		/// <summary>
		/// Empty symbol shape
		/// </summary>
		None,

		/// <summary>
		/// Up pentagon symbol
		/// </summary>
		UpPentagon,

		/// <summary>
		/// Down pentagon symbol
		/// </summary>
		DownPentagon,

		/// <summary>
		/// Circle
		/// </summary>
		Circle,

		/// <summary>
		/// Diamond
		/// </summary>
		Diamond,

		/// <summary>
		/// Up triangle
		/// </summary>
		UpTriangle,

		/// <summary>
		/// Down triangle
		/// </summary>
		DownTriangle,

		/// <summary>
		/// Right triangle
		/// </summary>
		RightTriangle,

		/// <summary>
		/// Left triangle
		/// </summary>
		LeftTriangle,

		/// <summary>
		/// Square
		/// </summary>
		Square,

		/// <summary>
		/// Small square
		/// </summary>
		SmallSquare,

		/// <summary>
		/// Down arrow
		/// </summary>
		DownArrow,

		/// <summary>
		/// Up arrow
		/// </summary>
		UpArrow,

		/// <summary>
		/// A circle with an up arrow drawn through the middle
		/// </summary>
		CircleUpArrow,

		/// <summary>
		/// A filled circle with an up arrow drawn through the middle
		/// </summary>
		FilledCircleUpArrow,

		/// <summary>
		/// A circle with a down arrow drawn through the middle
		/// </summary>
		CircleDownArrow,

		/// <summary>
		/// A filled circle with a down arrow drawn through the middle
		/// </summary>
		FilledCircleDownArrow,

		/// <summary>
		/// Small up pentagon symbol
		/// </summary>
		SmallUpPentagon,

		/// <summary>
		/// Small down pentagon symbol
		/// </summary>
		SmallDownPentagon,
		/// <summary>
		/// The values below have no doc comments; as with the rest of the enum, their order fixes
		/// their integer values, so insert new shapes at the end to keep stored or serialized
		/// values meaning the same shape.
		/// </summary>
		VerticalBar,
		Star,
		CircleUpTriangle,
		FilledCircleUpTriangle,
		CircleDownTriangle,
		FilledCircleDownTriangle,
		CircleDiamond,
		FilledCircleDiamond,
		SmallRectangle,

		/// <summary>
		/// Rhombus: the <see cref="Diamond"/> shape.
		/// </summary>
		Rhombus = Diamond,

		/// <summary>
		/// Triangle under the start of a summary bar, its point down at the left edge
		/// </summary>
		LeftPoint = SmallRectangle + 1,

		/// <summary>
		/// Triangle under the end of a summary bar, its point down at the right edge
		/// </summary>
		RightPoint
	}
}
