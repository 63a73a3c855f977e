using System;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Used to set up the policy to adopt for the time scale rows in case no data has been
	/// set through the <see cref="GanttChart.StartRowValueProvider"/>, <see cref="GanttChart.EndRowValueProvider"/>, <see cref="GanttChart.TextRowValueProvider"/>.
	/// </summary>
	[Serializable()]
	public enum TimeScaleRowPolicy
	{
		/// <summary>
		/// Means that we do nothing : the user must set up value providers himself.
		/// </summary>
		Manual,

		/// <summary>
		/// It means that only one row will be displayed.
		/// </summary>
		OneRow,

		/// <summary>
		/// It means that two rows will be displayed, on top of each other.
		/// </summary>
		TwoRows,

		/// <summary>
		/// It means that three rows will be displayed, on top of each other.
		/// </summary>
		ThreeRows
	}

}
