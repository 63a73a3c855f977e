using System;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Interface for Gantt row controller.
	/// </summary>
	public interface IGanttRowController : IRowController
	{
		/// <summary>
		/// Event fired when the Gantt model is about to change.
		/// </summary>
		event EventHandler GanttModelChanging;

		/// <summary>
		/// Event fired when the Gantt model changed.
		/// </summary>
		event EventHandler GanttModelChanged;

		/// <summary>
		/// Set / get the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			// Setting the model is bracketed by GanttModelChanging and GanttModelChanged, so
			// listeners can detach from the old model before the new one is attached.
			get;
			set;
		}
	}
}
