namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the 
	/// <see cref="TreeTable.TableSelectionChanged"/> event.
	/// </summary>
	/// <param name="sender">The tree table sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void TableSelectionChangedEventHandler(object sender, TableSelectionChangedEventArgs e);

	/// <summary>
	/// Provides data for the <see cref="TreeTable.SelectionChanged"/> event: the range of rows
	/// whose selection state has changed.
	/// </summary>
	public class TableSelectionChangedEventArgs : System.EventArgs
	{
		private int _firstIndex;
		private int _lastIndex;
		private bool _isAdjusting;

		/// <summary>
		/// Initializes a new instance of the TableSelectionChangedEventArgs class.
		/// </summary>
		/// <param name="firstIndex">The first row whose selection changed.</param>
		/// <param name="lastIndex">The last row whose selection changed.</param>
		/// <param name="isAdjusting">Whether the selection is still being changed.</param>
		public TableSelectionChangedEventArgs(int firstIndex, int lastIndex, bool isAdjusting)
		{
			_firstIndex = firstIndex;
			_lastIndex = lastIndex;
			_isAdjusting = isAdjusting;
		}

		/// <summary>
		/// Gets the first row whose selection changed.
		/// </summary>
		public int FirstIndex
		{
			get { return _firstIndex; }
		}

		/// <summary>
		/// Gets the last row whose selection changed.
		/// </summary>
		public int LastIndex
		{
			get { return _lastIndex; }
		}

		/// <summary>
		/// Gets whether this is one of several changes made while the selection is adjusting.
		/// </summary>
		public bool IsAdjusting
		{
			get { return _isAdjusting; }
		}
	}
}
