/*
 * Carries one bar's paint state to a drawing handler and lets it draw the default pieces one at a
 * time. Initialize binds graphics, style and context, and snapshots the clip, the row's selection
 * and right-to-left layout. Clean drops the graphics, style and context references. Each Draw
 * method forwards to the bar style, and the bar and symbol ones skip shapes lying horizontally
 * outside the clip.
 */
using System;
using System.Drawing;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    public class DrawBarStyleEventArgs : EventArgs
    {
        Graphics _graphics;
        ActivityBarStyle _barStyle;
        ActivityBarStyle.ActivityBarStylePaintContext _context;
        RectangleF _clip;
        private bool _selected;
        private bool _isRightToLeft;

        /// <summary>
        /// Created empty; Initialize must run before any property or Draw method is used, since
        /// they read its fields.
        /// </summary>
        internal DrawBarStyleEventArgs() { }

        internal void Initialize(Graphics g, ActivityBarStyle barStyle, ActivityBarStyle.ActivityBarStylePaintContext context)
        {
            if (g == null) { throw new ArgumentNullException("g"); }
            if (barStyle == null) { throw new ArgumentNullException("barStyle"); }
            _graphics = g;
            _barStyle = barStyle;
            _context = context;
            // The clip grows by one unit on each side, so shapes touching the clip edge still pass
            // the overlap tests below.
            _clip = g.ClipBounds;
            _clip.Inflate(1, 1f);
            // Selection and layout direction are read once here and passed to every text paint
            // call.
            _selected = _context.GanttSheet.RowController.IsSelected(_context.RowIndex);
            _isRightToLeft = _context.GanttSheet.IsRightToLeft();
        }

        /// <summary>
        /// Clip, selection and direction stay as they are until the next Initialize overwrites
        /// them.
        /// </summary>
        internal void Clean()
        {
            _graphics = null;
            _barStyle = null;
            _context = null;
        }

        public Graphics Graphics { get { return _graphics; } }
        public ActivityBarStyle ActivityBarStyle { get { return _barStyle; } }
        public ActivityBarStyle.ActivityBarStylePaintContext Context { get { return _context; } }
        public bool IsRowSelected { get { return _selected; } }

        /// <summary>
        /// An even height is cut by one, so 12 becomes 11 while 11 or 11.5 stay; both symbol bounds
        /// are built from this result.
        /// </summary>
        public RectangleF BarBounds
        {
            get
            {
                RectangleF barBounds = _context.barBounds;
                if (barBounds.Height % 2 == 0)
                {
                    barBounds.Height -= 1;
                }
                return barBounds;
            }
        }
        /// <summary>
        /// A square of the bar's height centred on the leading edge: the left edge in left-to-right
        /// layout, the right edge in right-to-left. Example: X 100 and height 11 give X 94.5 and
        /// size 11 × 11.
        /// </summary>
        public RectangleF StartSymbolBounds
        {
            get
            {
                RectangleF bounds = BarBounds;
                if (!_isRightToLeft)
                {
                    return new RectangleF(bounds.X - bounds.Height / 2, bounds.Y, bounds.Height, bounds.Height);
                }
                return new RectangleF(bounds.Right - bounds.Height / 2, bounds.Y, bounds.Height, bounds.Height);
            }
        }
        /// <summary>
        /// The same square on the trailing edge, so start and end swap sides in right-to-left
        /// layout.
        /// </summary>
        public RectangleF EndSymbolBounds
        {
            get
            {
                RectangleF bounds = BarBounds;
                if (_isRightToLeft)
                {
                    return new RectangleF(bounds.X - bounds.Height / 2, bounds.Y, bounds.Height, bounds.Height);
                }
                return new RectangleF(bounds.Right - bounds.Height / 2, bounds.Y, bounds.Height, bounds.Height);
            }
        }
        /// <summary>
        /// Paints the whole style through the style itself, with no clip test here.
        /// </summary>
        public void DrawBarStyle()
        {
            _barStyle.Paint(_graphics, _context);
        }
        public void DrawBar()
        {
            RectangleF rect = BarBounds;
            // Tests horizontal overlap with the clip only; the vertical position is not checked.
            if (rect.X <= _clip.Right && rect.Right >= _clip.X)
            {
                _barStyle.Bar.Paint(_graphics, _context.activity, rect);
            }
        }
        public void DrawStartSymbol()
        {
            RectangleF rect = StartSymbolBounds;
            if (rect.X <= _clip.Right && rect.Right >= _clip.X)
            {
                _barStyle.StartSymbol.Paint(_graphics, Internal.Drawing.DrawUtil.CropRectangle(rect), _context.BackgroundBrush);
            }
        }
        public void DrawEndSymbol()
        {
            RectangleF rect = EndSymbolBounds;
            if (rect.X <= _clip.Right && rect.Right >= _clip.X)
            {
                _barStyle.EndSymbol.Paint(_graphics, Internal.Drawing.DrawUtil.CropRectangle(rect), _context.BackgroundBrush);
            }
        }

        /// <summary>
        /// These overloads pass a null font and brush through to the style's text painters.
        /// </summary>
        public void DrawLeftText()
        {
            DrawLeftText(null, null);
        }
        public void DrawRightText()
        {
            DrawRightText(null, null);
        }
        public void DrawTopText()
        {
            DrawTopText(null, null);
        }
        public void DrawBottomText()
        {
            DrawBottomText(null, null);
        }
        public void DrawInsideText()
        {
            DrawInsideText(null, null);
        }

        /// <summary>
        /// The bool selects left (true) or right (false); one style call serves both sides.
        /// </summary>
        public void DrawLeftText(Font font, Brush brush)
        {
            _barStyle.PaintLeftOrRightText(_graphics, _context, true, font, brush, _clip, _isRightToLeft, _selected);
        }
        public void DrawRightText(Font font, Brush brush)
        {
            _barStyle.PaintLeftOrRightText(_graphics, _context, false, font, brush, _clip, _isRightToLeft, _selected);
        }
        public void DrawTopText(Font font, Brush brush)
        {
            _barStyle.PaintTopOrBottomText(_graphics, _context, true, font, brush, _clip, _isRightToLeft, _selected);
        }
        public void DrawBottomText(Font font, Brush brush)
        {
            _barStyle.PaintTopOrBottomText(_graphics, _context, false, font, brush, _clip, _isRightToLeft, _selected);
        }
        public void DrawInsideText(Font font, Brush brush)
        {
            _barStyle.PaintInsideText(_graphics, _context, font, brush, _clip, _isRightToLeft, _selected);
        }
    }
}
