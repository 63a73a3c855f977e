using System;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Specifies activity bar fill styles.
	/// </summary>
	/// <seealso cref="GanttChart.ActivityBarFillStyle"/>
	/// <seealso cref="BarStyle.FillStyle"/>
	/// <seealso cref="GanttChart.ActivityBarChanged"/>
	[Serializable()]
	public enum ActivityBarFillStyle
	{

		/// <summary>
		/// Hatched fill (only available with GDI+).
		/// </summary>
		/// <remarks>
		/// GDI only.
		/// </remarks>
		Hatch,

		/// <summary>
		/// The activity background is filled using linear horizontal gradient.
		/// </summary>
		HorizontalGradient,

		/// <summary>
		/// The activity background is filled using linear vertical gradient.
		/// </summary>
		VerticalGradient,

		/// <summary>
		/// The activity background is filled using linear vertical relief gradient.
		/// </summary>
		VerticalReliefGradient,

	}
}
