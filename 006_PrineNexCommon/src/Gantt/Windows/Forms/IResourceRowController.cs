using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Interface for resources row controller.
	/// </summary>
	public interface IResourceRowController : IGanttRowController, IRowController
	{

		/// <summary>
		/// Returns resource at the given visible row index.
		/// </summary>
		/// <param name="rowIndex">Row index.</param>
		/// <returns>Resource</returns>
		IResource GetResourceAt(int rowIndex);

		/// <summary>
		/// Returns selected resources.
		/// </summary>
		/// <returns>Selected resources.</returns>
		IResource[] GetSelectedResources();

		/// <summary>
		/// Returns the current resource.
		/// </summary>
		IResource GetCurrentResource();
	}
}
