using System;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Provides data for the the <see cref="QueryActivityEditable"/>, <see cref="QueryActivityMovingEventArgs">QueryActivityMoving</see> and <see cref="QueryActivityResizableEventArgs">QueryActivityResizable</see> events.
	/// </summary>
	public class QueryActivityEditableEventArgs : EventArgs {
		private IActivity _activity;
        private bool _editable;

		internal QueryActivityEditableEventArgs( IActivity activity, bool editable ) {
			_activity = activity;
            // The value passed in is the default answer, which handlers may override.
            _editable = editable;
		}
        /// <summary>
        /// Gets the <see cref="IActivity"/> that may be edited.
        /// </summary>
		public IActivity Activity {
            get {
				return _activity;
			}
		}
        /// <summary>
        /// Gets or sets a value indicating whether the activity may be edited.
        /// </summary>
        public bool CanEditActivity {
            get {
                return _editable;
            }
            set {
                _editable = value;
            }
        }
	}
}
