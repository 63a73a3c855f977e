using System.ComponentModel;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Provides data for the <see cref="TreeTable.BeforeEditCell"/> event: setting Cancel stops the
	/// cell from being edited.
	/// </summary>
	public class BeforeEditCellEventArgs : CancelEventArgs
	{
		private IActivity _activity;

		/// <summary>
		/// Initializes a new instance of the BeforeEditCellEventArgs class.
		/// </summary>
		/// <param name="activity">The activity of the row about to be edited, or null.</param>
		public BeforeEditCellEventArgs(IActivity activity)
		{
			_activity = activity;
		}

		/// <summary>
		/// Gets the activity of the row about to be edited, or null when the row holds no activity.
		/// </summary>
		public IActivity Activity
		{
			get { return _activity; }
		}
	}
}
