using System;
using System.Drawing;

using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Provides data for ConstraintLink exterior or interior drawing event.
    /// </summary>
    public class ConstraintLinkEventArgs : EventArgs
    {
        /// <summary>
        /// The sheet
        /// </summary>
        internal ActivitySheet _sheet;

        /// <summary>
        /// The constraint
        /// </summary>
        internal IConstraint _constraint;

        /// <summary>
        /// The points
        /// </summary>
        internal PointF[] _points;

        /// <summary>
        /// The arrow
        /// </summary>
        internal PointF[] _arrow;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConstraintLinkEventArgs"/> class.
        /// </summary>
        internal ConstraintLinkEventArgs()
        {
        }

        /// <summary>
        /// Initializes the specified sheet.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="constraint">The constraint.</param>
        /// <param name="points">The points.</param>
        /// <param name="arrow">The arrow.</param>
        internal void Initialize(ActivitySheet sheet, IConstraint constraint, PointF[] points, PointF[] arrow)
        {
            // Only the sheet is checked. The constraint, points and arrow may be null, and Points
            // would then throw on Clone.
            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }

            _sheet = sheet;
            _constraint = constraint;
            _points = points;
            _arrow = arrow;
        }

        /// <summary>
        /// Cleans this instance.
        /// </summary>
        internal virtual void Clean()
        {
            // The point arrays are kept on purpose. Initialize overwrites them on the next use of
            // this reusable instance.
            _sheet = null;
            _constraint = null;
        }

        /// <summary>
        /// Gets the activity sheet.
        /// </summary>
        /// <value>The activity sheet.</value>
        public ActivitySheet ActivitySheet
        {
            get
            {
                return _sheet;
            }
        }

        /// <summary>
        /// Gets the constraint.
        /// </summary>
        /// <value>The constraint.</value>
        public IConstraint Constraint
        {
            get
            {
                return _constraint;
            }
        }

        /// <summary>
        /// Gets a copy of the points drawing the polyline.
        /// </summary>
        /// <value>The points.</value>
        public PointF[] Points
        {
            get
            {
                // Returns a clone, so handlers cannot change the polyline used for drawing and hit
                // testing. Each call allocates a new array.
                return (PointF[])_points.Clone();
            }
        }
    }

    /// <summary>
    /// Provides data for ConstraintLink drawing notification event.
    /// </summary>
    public class DrawConstraintLinkEventArgs : ConstraintLinkEventArgs
    {
        /// <summary>
        /// The pen
        /// </summary>
        private Pen _pen;

        /// <summary>
        /// The brush
        /// </summary>
        private Brush _brush;

        /// <summary>
        /// The graphics
        /// </summary>
        private Graphics _graphics;

        internal DrawConstraintLinkEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Checks the Graphics object here. The base Initialize then rejects a null sheet.
        /// </summary>
        internal void Initialize(Graphics g, ActivitySheet sheet, IConstraint constraint, Pen pen, Brush brush, PointF[] points, PointF[] arrow)
        {
            if (g == null)
            {
                throw new ArgumentNullException("g");
            }

            Initialize(sheet, constraint, points, arrow);

            _graphics = g;
            _pen = pen;
            _brush = brush;
        }

        /// <summary>
        /// Drops the references to the Graphics, pen and brush so that this instance does not hold
        /// them between uses.
        /// </summary>
        internal override void Clean()
        {
            base.Clean();
            this._graphics = null;
            this._pen = null;
            this._brush = null;
        }

        /// <summary>
        /// The Graphics object to use to draw.
        /// </summary>
        public Graphics Graphics
        {
            get
            {
                return _graphics;
            }
        }

        /// <summary>
        /// Gets the pen.
        /// </summary>
        /// <value>The pen.</value>
        public Pen Pen
        {
            get
            {
                return _pen;
            }
        }

        /// <summary>
        /// Gets the brush.
        /// </summary>
        /// <value>The brush.</value>
        public Brush Brush
        {
            get
            {
                return _brush;
            }
        }

        /// <summary>
        /// Draws the ConstraintLink to the System.Drawing.Graphics using the Pen and Brush defined by the SheetElement.
        /// </summary>
        public void DrawConstraintLink()
        {
            DrawConstraintLink(_pen, _brush);
        }

        /// <summary>
        /// Draws the ConstraintLink to the System.Drawing.Graphics using the specified Pen and System.Drawing.Brush.
        /// </summary>
        /// <param name="pen">The pen.</param>
        /// <param name="brush">The brush.</param>
        public void DrawConstraintLink(Pen pen, Brush brush)
        {
            // Draws the stored points and arrow on the sheet. This is valid only between
            // Initialize and Clean, because afterwards the Graphics object and the sheet are null.
            _sheet.PaintConstraint(_graphics, pen, brush, _points, _arrow);
        }
    }

    /// <summary>
    /// Provides data for HitTest event on ConstraintLink.
    /// </summary>
    public class HitTestConstraintLinkEventArgs : ConstraintLinkEventArgs
    {
        /// <summary>
        /// The point
        /// </summary>
        private Point _point;

        /// <summary>
        /// The hit test
        /// </summary>
        private bool _hitTest;

        /// <summary>
        /// Initializes a new instance of the <see cref="HitTestConstraintLinkEventArgs"/> class.
        /// </summary>
        internal HitTestConstraintLinkEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Initializes the specified sheet.
        /// </summary>
        /// <param name="sheet">The sheet.</param>
        /// <param name="constraint">The constraint.</param>
        /// <param name="points">The points.</param>
        /// <param name="arrow">The arrow.</param>
        /// <param name="point">The point.</param>
        internal void Initialize(ActivitySheet sheet, IConstraint constraint, PointF[] points, PointF[] arrow, Point point)
        {
            Initialize(sheet, constraint, points, arrow);

            _point = point;
            _hitTest = false;
        }

        /// <summary>
        /// Hit test.
        /// </summary>
        /// <value><c>true</c> if [hit test]; otherwise, <c>false</c>.</value>
        public Boolean HitTest
        {
            // Handlers set this to report a hit. It starts false unless DefaultHitTesting is
            // called.
            set
            {
                _hitTest = value;
            }
            get
            {
                return _hitTest;
            }
        }

        /// <summary>
        /// Gets the point.
        /// </summary>
        /// <value>The point.</value>
        public Point Point
        {
            get
            {
                return _point;
            }
        }

        /// <summary>
        /// Defaults the hit testing.
        /// </summary>
        public void DefaultHitTesting()
        {
            // Default test of the stored point against the link polyline, which a handler can call
            // before applying its own rules.
            this._hitTest = ActivitySheet.HitTestPolyline(_point, _points);
        }
    }

    /// <summary>
    /// BeforeConstraintInteractionEventArgs
    /// </summary>
    public class BeforeConstraintInteractionEventArgs : EventArgs
    {
        /// <summary>
        /// The _from activity
        /// </summary>
        private PrineNex.Common.Gantt.Data.IActivity _fromActivity;

        /// <summary>
        /// Starts false. A handler sets it to true to prevent the link interaction from starting on
        /// FromActivity.
        /// </summary>
        private Boolean _cancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BeforeConstraintInteractionEventArgs"/> class.
        /// </summary>
        /// <param name="from">The from.</param>
        internal BeforeConstraintInteractionEventArgs(Data.IActivity from)
        {
            _fromActivity = from;
            _cancel = false;
        }

        /// <summary>
        /// Gets from activity.
        /// </summary>
        /// <value>From activity.</value>
        public PrineNex.Common.Gantt.Data.IActivity FromActivity
        {
            get
            {
                return _fromActivity;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BeforeConstraintInteractionEventArgs"/> is cancel.
        /// </summary>
        /// <value><c>true</c> if cancel; otherwise, <c>false</c>.</value>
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

    /// <summary>
    /// BeforeCreateConstraintEventArgs
    /// </summary>
    public class BeforeCreateConstraintEventArgs : EventArgs
    {
        /// <summary>
        /// The _from activity
        /// </summary>
        private PrineNex.Common.Gantt.Data.IActivity _fromActivity;

        /// <summary>
        /// The _to activity
        /// </summary>
        private PrineNex.Common.Gantt.Data.IActivity _toActivity;

        /// <summary>
        /// The _constraint type
        /// </summary>
        private Data.ConstraintType _constraintType;

        /// <summary>
        /// The _cancel
        /// </summary>
        private Boolean _cancel;

        /// <summary>
        /// Initializes a new instance of the <see cref="BeforeCreateConstraintEventArgs"/> class.
        /// </summary>
        /// <param name="from">The from.</param>
        /// <param name="to">To.</param>
        /// <param name="type">The type.</param>
        internal BeforeCreateConstraintEventArgs(Data.IActivity from, Data.IActivity to, Data.ConstraintType type)
        {
            _fromActivity = from;
            _toActivity = to;
            _constraintType = type;
            _cancel = false;
        }

        /// <summary>
        /// Gets from activity.
        /// </summary>
        /// <value>From activity.</value>
        public PrineNex.Common.Gantt.Data.IActivity FromActivity
        {
            get
            {
                return _fromActivity;
            }
        }

        /// <summary>
        /// Gets to activity.
        /// </summary>
        /// <value>To activity.</value>
        public PrineNex.Common.Gantt.Data.IActivity ToActivity
        {
            get
            {
                return _toActivity;
            }
        }

        /// <summary>
        /// Gets the constraint type.
        /// </summary>
        /// <value>The constraint type.</value>
        public Data.ConstraintType ConstraintType
        {
            get
            {
                return _constraintType;
            }
            // Writable, so a handler can change which kind of constraint gets created before it is
            // added.
            set
            {
                _constraintType = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BeforeCreateConstraintEventArgs"/> is cancel.
        /// </summary>
        /// <value><c>true</c> if cancel; otherwise, <c>false</c>.</value>
        public Boolean Cancel
        {
            // Starts false. Setting it to true asks that the constraint between FromActivity and
            // ToActivity not be created.
            set
            {
                _cancel = value;
            }
            get
            {
                return _cancel;
            }
        }
    }
}
