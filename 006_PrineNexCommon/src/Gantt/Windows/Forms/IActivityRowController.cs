using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// The IActivityRowController interface is the row controller
	/// used for both Activity-based GanttChart and PertChart.
	/// 
	/// The controller must keep in sync, so that the ith row in the chart
	/// has the ith activity in the model.
	/// </summary>
	public interface IActivityRowController : IGanttRowController, IRowController
	{
		/// <summary>
		/// Returns activity at the given visible row index.
		/// </summary>
		/// <param name="rowIndex">Row index.</param>
		/// <returns>Activity</returns>
		IActivity GetActivityAt(int rowIndex);

		/// <summary>
		/// Returns selected activities.
		/// </summary>
		/// <returns>Selected activities.</returns>
		IActivity[] GetSelectedActivities();

		/// <summary>
		/// Returns the current activity.
		/// </summary>
		IActivity GetCurrentActivity();
	}
}
