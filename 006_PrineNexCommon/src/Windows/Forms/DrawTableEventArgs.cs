using System.Windows.Forms;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Represents the method that will handle the DrawCell event
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A <see cref="DrawCellEventArgs"/> that contains the event data.</param>
	public delegate void DrawTableCellEventHandler(object sender, DrawTableCellEventArgs e);

	/// <summary>
	/// Provides data for the <see cref="TreeTable.DrawTableCell"/> event. One instance is
	/// reused for every cell: it is initialized before the event and cleaned after it.
	/// </summary>
	public class DrawTableCellEventArgs : System.EventArgs
	{
		private System.Drawing.Graphics _graphics;
		private TreeTable _treeTable;
		private int _row;
		private int _column;
		private System.Drawing.Rectangle _bounds;
		private System.Drawing.Brush _backBrush;
		private System.Drawing.Brush _foreBrush;
		private System.Drawing.Font _font;
		private bool _rightToLeft;

		/// <summary>
		/// Initializes a new instance of the DrawTableCellEventArgs class.
		/// </summary>
		public DrawTableCellEventArgs()
		{
		}

		internal void Initialize(System.Drawing.Graphics g, TreeTable treeTable, int row, int column, System.Drawing.Rectangle bounds,
			System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, System.Drawing.Font font, bool rightToLeft)
		{
			_graphics = g;
			_treeTable = treeTable;
			_row = row;
			_column = column;
			_bounds = bounds;
			_backBrush = backBrush;
			_foreBrush = foreBrush;
			_font = font;
			_rightToLeft = rightToLeft;
		}

		internal void Clean()
		{
			// The shared instance must not keep the graphics or brushes of a finished paint.
			_graphics = null;
			_treeTable = null;
			_backBrush = null;
			_foreBrush = null;
			_font = null;
		}

		/// <summary>
		/// Gets the graphics used to paint the cell.
		/// </summary>
		public System.Drawing.Graphics Graphics
		{
			get { return _graphics; }
		}

		/// <summary>
		/// Gets the table whose cell is painted.
		/// </summary>
		public TreeTable TreeTable
		{
			get { return _treeTable; }
		}

		/// <summary>
		/// Gets the row index of the cell.
		/// </summary>
		public int Row
		{
			get { return _row; }
		}

		/// <summary>
		/// Gets the column index of the cell.
		/// </summary>
		public int Column
		{
			get { return _column; }
		}

		/// <summary>
		/// Gets the bounds of the cell.
		/// </summary>
		public System.Drawing.Rectangle Bounds
		{
			get { return _bounds; }
		}

		/// <summary>
		/// Gets the brush the table would use for the cell background.
		/// </summary>
		public System.Drawing.Brush BackBrush
		{
			get { return _backBrush; }
		}

		/// <summary>
		/// Gets the brush the table would use for the cell text.
		/// </summary>
		public System.Drawing.Brush ForeBrush
		{
			get { return _foreBrush; }
		}

		/// <summary>
		/// Gets the font the table would use for the cell text.
		/// </summary>
		public System.Drawing.Font Font
		{
			get { return _font; }
		}

		/// <summary>
		/// Gets whether the cell is painted right to left.
		/// </summary>
		public bool RightToLeft
		{
			get { return _rightToLeft; }
		}

		/// <summary>
		/// Paints the cell the way the table does when there is no owner drawing.
		/// </summary>
		public void DrawCell()
		{
			DrawCell(_bounds, _backBrush, _foreBrush, _font);
		}

		/// <summary>
		/// Paints the cell content with the given bounds, brushes and font.
		/// </summary>
		public void DrawCell(System.Drawing.Rectangle bounds, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, System.Drawing.Font font)
		{
			_treeTable.Columns[_column].Paint(_graphics, bounds, _row, backBrush, foreBrush, font, _rightToLeft);
		}
	}
}
