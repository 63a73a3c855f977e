using System;
using System.Drawing;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Provides data for the <see cref="GanttSheet.DrawGanttSheetRow"/> event.
	/// </summary>
	public class DrawGanttSheetRowEventArgs : EventArgs
	{
		private Brush _backBrush;
		private Brush _foreBrush;
		private Font _font;

		private Graphics _graphics;
		private GanttSheet _sheet;
		private int _row;
		private System.Drawing.Rectangle _bounds;

		private bool _paintBackground;
		private bool _rightToLeft;
		private bool _selected;

		/// <summary>
		/// Instances are made only inside the assembly and reused: Initialize fills one before each
		/// row is drawn, and Clean clears it afterwards.
		/// </summary>
		internal DrawGanttSheetRowEventArgs() {}

		/// <summary>
		/// Graphics and sheet are required; the brushes and font may be null.
		/// </summary>
		internal void Initialize(Graphics g, GanttSheet sheet, int row, Rectangle bounds, Brush backBrush, Brush foreBrush, Font font, bool paintBackground, bool rightToLeft)
		{
			if (g == null)
				throw new ArgumentNullException("g");

			if (sheet == null)
				throw new ArgumentNullException("sheet");

			_graphics = g;
			_sheet = sheet;
			_row = row;
			_bounds = bounds;
			_backBrush = backBrush;
			_foreBrush = foreBrush;
			_font = font;
			_paintBackground = paintBackground;
			_rightToLeft = rightToLeft;
			// The selection state is read once here, so IsRowSelected does not change during the
			// event even if the selection does.
			_selected = sheet.RowController.IsSelected(_row);
		}

		/// <summary>
		/// Clean drops the references to the graphics, sheet, brushes and font so the reused
		/// instance does not hold them between paints; the row, bounds and flags keep their old
		/// values.
		/// </summary>
		internal void Clean()
		{
			_graphics = null;
			_sheet = null;
			_backBrush = null;
			_foreBrush = null;
			_font = null;
		}

		/// <summary>
		/// Gets the <see cref="System.Drawing.Graphics"/> to use to draw the row.
		/// </summary>
		public Graphics Graphics
		{
			get { return _graphics; }
		}

		/// <summary>
		/// Gets the <see cref="PrineNex.Common.Gantt.Windows.Forms.GanttSheet"/> where the drawing is carried out.
		/// </summary>
		public GanttSheet GanttSheet
		{
			get { return _sheet; }
		}

		/// <summary>
		/// Gets the index for the row to draw.
		/// </summary>
		public int Row
		{
			get { return _row; }
		}

		/// <summary>
		/// Gets the specific drawing area for the row.
		/// </summary>
		public Rectangle Bounds
		{
			get { return _bounds; }
		}

		/// <summary>
		/// Gets the <see cref="System.Drawing.Brush"/> to use to paint the row's background.
		/// In this case, the row's height is assumed to be already properly computed, using
		/// the font that <see cref="PrineNex.Common.Gantt.Windows.Forms.GanttSheet"/> suggests
		/// for drawing.
		/// </summary>
		public Brush BackBrush
		{
			get { return _backBrush; }
		}

		/// <summary>
		/// Gets the <see cref="System.Drawing.Brush"/> to use to draw the row's content.
		/// </summary>
		public Brush ForeBrush
		{
			get { return _foreBrush; }
		}

		/// <summary>
		/// Gets the <see cref="System.Drawing.Font"/> to use to draw the row's content.
		/// </summary>
		public Font Font
		{
			get { return _font; }
		}

		/// <summary>
		/// Gets a flag specifying if the environment is right-to-left.
		/// </summary>
		public bool IsRightToLeft
		{
			get { return _rightToLeft; }
		}

		/// <summary>
		/// Gets a flag specifying that the user is invoking the event to paint
		/// the row's background.
		/// </summary>
		public bool IsPaintingBackground
		{
			get { return _paintBackground; }
		}

		/// <summary>
		/// Gets a flag indicating that the managed row is selected.
		/// </summary>
		public bool IsRowSelected
		{
			get { return _selected; }
		}

		/// <summary>
		/// Draws the row using the properties passed in to the request to initiate painting.
		/// </summary>
		/// <seealso cref="GanttSheet.PaintRow(Graphics,int,Rectangle,Font,Brush,Brush,bool)"/>
		public void DrawRow()
		{
			// This uses the values given to Initialize, so calling it after Clean passes null
			// drawing objects.
			DrawRow(_bounds, _backBrush, _foreBrush, _font);
		}

		/// <summary>
		/// Draws the row using the properties passed in to the request to initiate painting.
		/// </summary>
		/// <param name="bounds">The area of the row to draw.</param>
		/// <param name="backBrush">
		/// <p>
		/// The brush to use to paint the row's background. Note in this case, the 
		/// row's height is assumed to be already properly computed, using
		/// the font that <see cref="PrineNex.Common.Gantt.Windows.Forms.GanttSheet"/> 
		/// suggests for drawing via the <see cref="Font"/> property and passed in 
		/// to this method as the argument <i>font</i>.
		/// </p>
		/// </param>
		/// <param name="foreBrush">
		/// The brush to use to paint the text.
		/// </param>
		/// <param name="font">
		/// The font, which the draw mechanism suggests.
		/// </param>
		/// <remarks>
		/// <p> 
		/// The method has no effect if the <see cref="Graphics"/> is <i>null</i>.
		/// For this reason, if you call this method in your overriding of the 
		/// <see cref="GanttSheet.DrawGanttSheetRow"/> event, take care of checking 
		/// whether this instance has been set and passed correctly as 
		/// event's argument.
		/// </p>
		/// <p>
		/// <b>Note:</b> This method is meant for customized, grid-like
		/// rendering of the rows in a gantt sheet. Given at least one of
		/// the row's background brush and foreground brush, this method calls
		/// the virtual method <see cref="GanttSheet.PaintRow(Graphics,int,Rectangle,Font,Brush,Brush,bool)"/>
		/// </p>
		/// </remarks>
		/// <seealso cref="GanttSheet.PaintRow(Graphics,int,Rectangle,Font,Brush,Brush,bool)"/>
		public void DrawRow(Rectangle bounds, Brush backBrush, Brush foreBrush, Font font)
		{
			// In the background pass only the background is painted, and nothing is drawn when
			// backBrush is null; the foreground brush and font are ignored.
			if (IsPaintingBackground)
			{
				if (backBrush != null)
					_sheet.PaintRowBackground(_graphics, _row, bounds, backBrush);

				return;
			}

			// The content pass goes through the sheet's PaintRow with both brushes and the
			// right-to-left flag captured at Initialize, ignoring IsPaintingBackground.
			_sheet.PaintRow(_graphics, _row, bounds, font, foreBrush, backBrush, _rightToLeft);
		}
	}
}
