/*
 * Carries one hit test on an activity bar to a handler. Initialize stores the inputs and starts
 * the result as None for this style. The handler may set HitTestType itself or call
 * DefaultHitTesting, which replaces the whole result with the style's own test. The internal
 * HitTestInfo property hands the result back, and Clean drops the graphics, style and sheet
 * references.
 */
using System;
using System.Drawing;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    public class HitTestBarStyleEventArgs : EventArgs
    {
        Graphics _graphics;
        ActivityBarStyle _barStyle;
        /// <summary>
        /// Either a reservation or an activity; Activity and Reservation tell which.
        /// </summary>
        object _object;
        GanttSheet _sheet;
        int _rowIndex;
        int _pos;
        Point _point;
        ActivityBarStyle.HitTestInfo _hitTest;

        internal HitTestBarStyleEventArgs() { }

        internal void Initialize(Graphics g, ActivityBarStyle barStyle, object obj, GanttSheet sheet, int rowIndex, int pos, Point point)
        {
            if (g == null) { throw new ArgumentNullException("g"); }
            if (barStyle == null) { throw new ArgumentNullException("barStyle"); }
            _graphics = g;
            _barStyle = barStyle;
            _object = obj;
            _sheet = sheet;
            _rowIndex = rowIndex;
            _pos = pos;
            _point = point;
            // The result starts as no hit, tied to this style.
            _hitTest = new ActivityBarStyle.HitTestInfo(ActivityBarStyle.HitTestType.None, barStyle);
        }

        internal void Clean()
        {
            _graphics = null;
            _barStyle = null;
            _sheet = null;
            _hitTest.style = null;
        }

        internal ActivityBarStyle.HitTestInfo HitTestInfo { get { return _hitTest; } }

        public ActivityBarStyle.HitTestType HitTestType
        {
            get { return _hitTest.type; }
            set { _hitTest.type = value; }
        }

        public Graphics Graphics { get { return _graphics; } }
        public ActivityBarStyle ActivityBarStyle { get { return _barStyle; } }
        public GanttSheet GanttSheet { get { return _sheet; } }
        public int RowIndex { get { return _rowIndex; } }
        public int VerticalPosition { get { return _pos; } }
        public Point Point { get { return _point;}}

        /// <summary>
        /// A reservation yields its activity; otherwise the object is cast, so null gives null and
        /// any other type throws InvalidCastException.
        /// </summary>
        public IActivity Activity { get { IReservation reservation = _object as IReservation; if (reservation == null) { return (IActivity)_object; } return reservation.Activity; } }
        public IReservation Reservation { get { return _object as IReservation; } }
        

        public void DefaultHitTesting()
        {
            // Replaces the whole result, overriding any HitTestType set earlier.
            _hitTest = _barStyle.HitTest(_graphics, _object, _sheet, _rowIndex, _pos, _point);
        }

        /// <summary>
        /// Computed from the style on each read, using the stored vertical position.
        /// </summary>
        public RectangleF BarBounds { get { return _barStyle.GetBarBounds(_graphics, _object, _sheet, _pos); } }
        public RectangleF BarAndSymbolBounds { get { return _barStyle.GetBarAndSymbolBounds(_graphics, _object, _sheet, _pos); } }
    }
}
