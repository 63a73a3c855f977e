using System;
using PrineNex.Common.Util;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Provides data for the the <see cref="ActivityTable.BeforeEditActivity"/> event.
    /// </summary>
	public class BeforeEditActivityEventArgs : EventArgs
	{
		private IActivity _activity;
		private ActivityBarStyle _style;
		private ActivityBarStyle.EditAction _action;
		private bool _cancel;
		/// <summary>
		/// The old interval is set at construction and is read-only for handlers.
		/// </summary>
		private DateTimeInterval _oldInterval;
		private DateTimeInterval _newInterval;
		internal BeforeEditActivityEventArgs( IActivity activity, DateTimeInterval oldInterval, DateTimeInterval newInterval, ActivityBarStyle style, ActivityBarStyle.EditAction action )
		{
			_activity = activity;
			_oldInterval = oldInterval;
			_newInterval = newInterval;
			_style = style;
			_action = action;
			// Editing goes ahead unless a handler sets Cancel.
			_cancel = false;
		}
        /// <summary>
        /// Gets the activity being edited.
        /// </summary>
		public IActivity Activity
		{
			get
			{
				return _activity;
			}
		}
        /// <summary>
        /// Gets the time interval value of the current edited property value for the activity.
        /// </summary>
		public DateTimeInterval OldTimeInterval
		{
			get 
			{
				return _oldInterval;
			}
        }
        /// <summary>
        /// Gets or sets the new time interval value of the edited property value for the activity.
        /// </summary>
        /// <remarks>
        /// Set this property to the new values only if a constraint edition should be cancelled or shaped.
        /// <p>
        /// A null value may be set on a border of the interval to indicate the bound should not change.
        /// </p>
        /// </remarks>
		public DateTimeInterval NewTimeInterval
		{
			get 
			{
				return _newInterval;
			}
			set
			{
				// Handlers may change this interval to constrain the edit.
				_newInterval = value;
			}
		}
        /// <summary>
        /// Gets the <see cref="ActivityBarStyle">ActivityBarStyle</see> of the edited activity.
        /// </summary>
		public ActivityBarStyle Style 
		{
			get 
			{
				return _style;
			}
        }
        /// <summary>
        /// Gets or sets the type of the edition.
        /// </summary>
        /// <remarks>Setting a type not present in the <see cref="Style"/> will have no effect.</remarks>
		public ActivityBarStyle.EditAction Action
		{
			get 
			{
				return _action;
			}
			set 
			{
				// Changing the action is described as having no effect when the style does not
				// support it.
				_action = value;
			}
        }
        /// <summary>
        /// Gets the name of the activity property being edited.
        /// </summary>
		[ Obsolete("Use the Style and EditAction properties instead." ) ]
		public string Property
		{
			get
			{
				switch ( _action )
				{
					case ActivityBarStyle.EditAction.FromProperty:
						return "StartTime";
					case ActivityBarStyle.EditAction.ToProperty:
						return "EndTime";
					// Any other action, such as a move, is reported as a whole-interval edit.
					default:
						return "TimeInterval";
				}
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the edition should be cancel.
		/// </summary>
		public bool Cancel 
		{
			get 
			{
				return _cancel;
			}
			set 
			{
				_cancel = value;
			}
		}
	}
}
