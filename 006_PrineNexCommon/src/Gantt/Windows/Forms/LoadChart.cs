namespace PrineNex.Common.Gantt.Windows.Forms
{
    using PrineNex.Common.Resources;
    using PrineNex.Common.Gantt.Data;
    using PrineNex.Common.Internal.Drawing;
    using PrineNex.Common.Windows.Forms;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Globalization;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Control to display the load of a resource along the time.
    /// </summary>
    /// <remarks>
    /// <para>The control displays the given resource's load along its time rectangle, i.e. the visible
    /// part of the time line on which it is integrated.  The vertical bars represent the number of occupied units on
    /// each time interval.  The maximum number of units is indicated by a line on the control.
    /// The base of the control provides a time scale.
    /// If the resource can take several units, then the control will also display a hatching above the normal bar
    /// when the resource is overallocated.  In that case, the maximum unit line is particularly noticeable as it
    /// represents the maximum value the resource can allocate (i.e. the maximum value on the vertical axis).</para>
    /// 
    /// <para>You can specify the resource to display in the control through the <see cref="Resource"/> property.  Alternatively
    /// you can set the <see cref="GanttModel"/> and <see cref="ResourceID"/> properties.</para>
    /// 
    /// <para>To change the appearance of the control, set its various properties.</para>
    /// </remarks>
    /// <threadsafety static="false" instance="false"/>
    /// <see cref="IGanttModel.FindResource"/>
    [Designer("PrineNex.Common.Gantt.Windows.Forms.Design.LoadChartDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (IDesigner))]
    [DefaultProperty("GanttModel")]
    [Description("Displays the load of a resource along the time.")]
    [System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Unrestricted = true)]
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Assert, Unrestricted =true)]
    public class LoadChart : TimeControl, IGanttModelProvider
    {
        private class DoublePoints
        {
            private int _count;
            private double[] _xValues;
            private double[] _yValues;
            private static double[] NULL_ARRAY = new double[0];
            private static double COORD_EPSILON = 1e-06;

            /// <summary>Double points without coordinates</summary>
            public DoublePoints() : this(0, NULL_ARRAY, NULL_ARRAY) { }

            public DoublePoints(int count, double[] xValues, double[] yValues)
            {
                _xValues = xValues;
                _yValues = yValues;
                _count = count;
            }

            /// <summary>Constructs a set of points with reserved memory space</summary>
            /// <param name="count">Memory space to reserve</param>
            public DoublePoints(int count)
            {
                _count = 0;
                _xValues = new double[count];
                _yValues = new double[count];
            }

            public DoublePoints(double x, double y) : this(1)
            {
                Add(x, y);
            }

            public virtual void Add(double x, double y)
            {
                if (_xValues.Length == _count || _yValues.Length == _count)
                {
                    Add(new double[1] { x }, new double[1] { y }, 1);
                    return;
                }

                _xValues[_count] = x;
                _yValues[_count++] = y;
            }

            /// <summary>
            /// Appends count points from x and y. The arrays only grow to the exact total, so
            /// repeated single adds reallocate each time. x and y must hold at least count entries,
            /// and CopyTo copies their whole length, so longer arrays overflow the target.
            /// </summary>
            public virtual void Add(double[] x, double[] y, int count)
            {
                int total = _count + count;

                if (_xValues != NULL_ARRAY)
                {
                    double[] arr;

                    if (total > _xValues.Length)
                    {
                        // We need to reallocate
                        arr = new double[total];
                        _xValues.CopyTo(arr, 0);
                        _xValues = arr;
                    }

                    if (total > _yValues.Length)
                    {
                        // We need to reallocate
                        arr = new double[total];
                        _yValues.CopyTo(arr, 0);
                        _yValues = arr;
                    }
                }
                // Allocation of the arrays:
                else
                {
                    // The shared empty array must never be written to, so it is replaced here and
                    // not grown.
                    _xValues = new double[count];
                    _yValues = new double[count];
                }

                x.CopyTo(_xValues, _count);
                y.CopyTo(_yValues, _count);
                _count = total;
            }

            /// <summary>
            /// Inserts count points before insertIdx, moving the points from insertIdx on upward.
            /// The old values are saved in d first because the arrays may be replaced or
            /// overwritten in place.
            /// </summary>
            public virtual void Add(int insertIdx, double[] x, double[] y, int count)
            {
                if (insertIdx < 0 || insertIdx > _count)
                {
                    throw new IndexOutOfRangeException("Insertion index out of bounds");
                }

                if (insertIdx == _count)
                {
                    Add(x, y, count);
                    return;
                }

                int total = _count + count;
                double[] d = new double[_count];

                // First copy the old data in the new array is it needs to be enlarged:
                _xValues.CopyTo(d, 0);
                if (total > _xValues.Length)
                {
                    _xValues = new double[total];
                    // copy the data and move it up if insertIdx is not zero:
                    if (insertIdx > 0)
                    {
                        for (int i = 0; i < insertIdx; i++)
                        {
                            _xValues[i] = d[i];
                        }
                    }
                }

                // insert the new data at the right position:
                for (int i = 0; i < count; i++)
                {
                    _xValues[insertIdx + i] = x[i];
                }

                // move up the old data
                for (int i = 0; i < _count - insertIdx; i++)
                {
                    _xValues[insertIdx + count + i] = d[insertIdx + i];
                }

                // Do the same thing with the ordinate:
                _yValues.CopyTo(d, 0);
                if (total > _yValues.Length)
                {
                    _yValues = new double[total];
                    if (insertIdx > 0)
                    {
                        for (int i = 0; i < insertIdx; i++)
                        {
                            _yValues[i] = d[i];
                        }
                    }
                }

                // insert the new data at the right position:
                for (int i = 0; i < count; i++)
                {
                    _yValues[insertIdx + i] = y[i];
                }

                // move the old one
                for (int i = 0; i < _count - insertIdx; i++)
                {
                    _yValues[insertIdx + count + i] = d[insertIdx + i];
                }


                _count = total;
            }


            public virtual void Remove(int start, int count)
            {
                if (count <= 0)
                {
                    throw new IndexOutOfRangeException("count must be strictly positive");
                }

                // Removes points [start, start+count) by moving the tail down. The backing arrays
                // keep their length, and only _count shrinks.
                int end = start + count; // end is first index past the body to delete

                int tmpCount = _count - end;
                if (tmpCount < 0)
                {
                    throw new IndexOutOfRangeException("Points out of bounds");
                }


                if (tmpCount > 0)
                {
                    for (int i = 0; i < tmpCount; i++)
                    {
                        _xValues[start + i] = _xValues[end + i];
                        _yValues[start + i] = _yValues[end + i];
                    }
                }

                _count -= count;
            }

            public void Add(DoublePoints pts)
            {
                Add(pts.XValues, pts.YValues, pts.Count);
            }

            public double GetX(int i)
            {
                return _xValues[i];
            }

            /// <summary>Returns the graphic X at the specified index</summary>
            /// <param name="i"></param>
            /// <returns></returns>
            public int GetXFloor(int i)
            {
                return ToInt(_xValues[i]);
            }

            /// <summary>Returns the graphic Y at the specified index</summary>
            /// <param name="i"></param>
            /// <returns></returns>
            public double GetY(int i)
            {
                return _yValues[i];
            }

            /// <summary>Returns the graphic Y at the specified index</summary>
            /// <param name="i"></param>
            /// <returns></returns>
            public int GetYFloor(int i)
            {
                return ToInt(_yValues[i]);
            }

            public void SetX(int i, double x)
            {
                _xValues[i] = x;
            }

            public void SetY(int i, double y)
            {
                _yValues[i] = y;
            }

            public void Set(int idx, double x, double y)
            {
                _xValues[idx] = x;
                _yValues[idx] = y;
            }

            /// <summary>Returns the number of points in the set</summary>
            /// <returns></returns>
            public int Size()
            {
                return _count;
            }

            public int Count => _count;

            public double[] XValues => _xValues;

            public double[] YValues => _yValues;

            public double[] GetXValues()
            {
                return _xValues;
            }

            public double[] GetYValues()
            {
                return _yValues;
            }


            /// <summary>
            /// Can only shrink or restore the logical count within the allocated space; the arrays
            /// are never resized here.
            /// </summary>
            public virtual void SetSize(int count)
            {
                if (count > _xValues.Length)
                {
                    throw new IndexOutOfRangeException("Number of points cannot exceed available space");
                }

                _count = count;
            }

            public virtual void Reset()
            {
                SetSize(0);
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder(_count);

                sb.Append('[');
                for (int i = 0; i < _count; i++)
                {
                    sb.Append('(');
                    sb.Append(_xValues[i]);
                    sb.Append(',');
                    sb.Append(_yValues[i]);
                    sb.Append(')');
                    if (i != _count - 1)
                    {
                        sb.Append(", ");
                    }

                    if (i % 16 == 0 && i > 0)
                    {
                        sb.Append('\n');
                    }
                    // use a compact format that gives both coords on one line
                }

                sb.Append(']');
                return sb.ToString();
            }

            public static int ToInt(double coord)
            {
                // Truncation with a small epsilon so values such as 2.9999999 map to 3. Negative
                // values are floored, so -0.5 gives -1 instead of 0.
                return (int) (coord < 0 ? Math.Floor(coord - COORD_EPSILON) : (int) (coord + COORD_EPSILON));
            }
        } // End of private class DoublePoints

        private IGanttModel _ganttModel;

        private IResource _res;

        private string _resID = string.Empty;

        private GridLineStyle _gridLineStyle = GridLineStyle.Solid;

        private Color _defaultChartForeColor;

        private Color _chartForeColor;

        private Color _chartBackColor;

        private Color _gridLineColor;

        private Color _maxLineColor;

        private DoublePoints _chartPoints = null;

        private double _stepUnit = 1.0;

        private int _chartRows;

        private int _nbStep = 1;

        private int _stepsSpacing = 0;

        private float _labelsHeight; //Height of the scale bar labels

        private bool _updateScale = true;

        private int _maxScaleValue = 1;

        private int _scaleMargin = 2;

        private Rectangle _scaleBBox = new Rectangle(0, 0, 45, 0);
        private string[] _scaleLabels = null;
        bool _gridsModified;

        private readonly TimeGridCollection _grids;
        private readonly DateIndicatorCollection _timeIndicators;

        private const ushort FlagTimeRectangleValid = 0x1;
        private const ushort FlagScaleBBoxValid = 0x2;
        private const ushort FlagStepUnitValid = 0x4;
        private ushort _flags;

        private bool _isMaterialResource;

        private Rectangle _timeRectangle = Rectangle.Empty;
        private bool _forgetGridModif = false;
        private int _useCompatibleTextRendering = -1;

        /// <summary>
        /// Constructs a resource load chart.
        /// </summary>
        public LoadChart() : base(null)
        {
            _timeIndicators = new DateIndicatorCollection(this);
            _grids = new TimeGridCollection(this);
            // Creating the default grids counts as a change, so the modified flag is cleared
            // afterwards.
            CreateDefaultGrids();
            _gridsModified = false;

            _gridLineStyle = GridLineStyle.Solid;
            InitColors();
        }

        private void InitColors()
        {
            _defaultChartForeColor = Color.FromArgb(0, 134, 198);
            _chartForeColor = SystemColors.ActiveCaption;
            _chartBackColor = Color.Empty;
            _gridLineColor = SystemColors.Control;
            _maxLineColor = SystemColors.HotTrack;
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
        }

        /// <summary>
        /// Releases the resources used by this control and optionally makes it unavailable for garbage collection.
        /// This method is the implementation of <see cref="IDisposable.Dispose"/> in this class.
        /// </summary>
        /// <param name="disposing"><code>true</code> to release managed resources</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The Disposed handler is removed so a later disposal of the model does not call
                // back into this disposed control.
                if (_ganttModel is IComponent)
                {
                    ((IComponent) _ganttModel).Disposed -= this.DetachGanttModel;
                }

                _ganttModel = null;
                if (_res != null)
                {
                    DisconnectResource(_res);
                    _res = null;
                }

                foreach (TimeGrid g in this.TimeGrids)
                {
                    g.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void SetFlag(ushort flag, bool value)
        {
            if (value)
            {
                _flags |= flag;
            }
            else
            {
                _flags = (ushort) (_flags & ~flag);
            }
        }

        private bool GetFlag(ushort flag)
        {
            return (_flags & flag) != 0;
        }

        /// <summary>
        /// Returns or sets the style of horizontal grid lines.
        /// </summary>
        /// <value>The horizontal line style.</value>
        [Category("Appearance")]
        [Description("The style of horizontal grid lines.")]
        [DefaultValue(GridLineStyle.Solid)]
        [Localizable(true)]
        public GridLineStyle GridLineStyle
        {
            get { return _gridLineStyle; }
            set
            {
                if (_gridLineStyle != value)
                {
                    _gridLineStyle = value;
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Returns or sets the color of the scale labels.
        /// </summary>
        [DefaultValue(typeof (Color), "WindowText")]
        [Category("Colors")]
        [Description("The color of the scale labels.")]
        [Localizable(true)]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        /// <summary>
        /// Returns or sets the background color of the chart.
        /// </summary>
        /// <remarks>
        /// Note that changing the value of the BackColor
        /// will also change the value of the BackgroundColor property to the same value.
        /// </remarks>
        [DefaultValue(typeof (Color), "Window")]
        [Category("Colors")]
        [Description("The background color of the chart.")]
        [Localizable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Returns or sets the color of the non-chart area of the control.
        /// </summary>
        /// <remarks>
        /// <para>The "non-chart" area is the area on which the grid is not drawn (if partially drawn it will be
        /// drawn with <see cref="Control.BackColor"/>).</para>
        /// <para>If this property is set to <see cref="Color.Empty"/> the <see cref="BackColor"/> value is
        /// always used.  Otherwise the property takes a precedence to <see cref="Control.BackColor"/>.</para>
        /// </remarks>
        [Category("Colors")]
        [Description("The color of the non-chart area of the control.")]
        [Localizable(true)]
        public Color BackgroundColor
        {
            get { return base.BackgroundColor; }
            set { base.BackgroundColor = value; }
        }

        private bool ShouldSerializeBackgroundColor()
        {
            return base.ShouldSerializeBackgroundColor();
        }

        /// <summary>
        /// Returns or sets the color of load chart bars.
        /// </summary>
        [DefaultValue(typeof (Color), "ActiveCaption")]
        [Category("Colors")]
        [Description("The color of load chart bars.")]
        [Localizable(true)]
        public Color ChartColor
        {
            get { return _chartForeColor; }
            set
            {
                if (_chartForeColor != value)
                {
                    _chartForeColor = value;
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Returns or sets the color of grid lines.
        /// </summary>
        [DefaultValue(typeof (Color), "Control")]
        [Category("Colors")]
        [Description("The color of grid lines.")]
        [Localizable(true)]
        public Color GridLineColor
        {
            get { return _gridLineColor; }
            set
            {
                if (_gridLineColor != value)
                {
                    _gridLineColor = value;
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Returns or sets the color of the maximum line.
        /// </summary>
        [DefaultValue(typeof (Color), "HotTrack")]
        [Category("Colors")]
        [Description("The color of the maximum line.")]
        [Localizable(true)]
        public Color MaxLineColor
        {
            get { return _maxLineColor; }
            set
            {
                if (_maxLineColor != value)
                {
                    _maxLineColor = value;
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Returns or sets the Gantt data model that contains the data to display in the chart.
        /// </summary>
        [Category("Data")]
        [Description("The Gantt data model that contains the data to display in the chart.")]
        public IGanttModel GanttModel
        {
            get { return _ganttModel; }
            set
            {
                // When the model changes, the resolved resource belongs to the old model, so it is
                // unhooked and cleared. It is looked up again lazily through Resource.
                if (_ganttModel != value)
                {
                    if (_ganttModel is IComponent)
                    {
                        ((IComponent) _ganttModel).Disposed -= this.DetachGanttModel;
                    }

                    if (_res != null)
                    {
                        DisconnectResource(_res);
                    }

                    _res = null;

                    _ganttModel = value;

                    if (_ganttModel is IComponent)
                    {
                        ((IComponent) _ganttModel).Disposed += this.DetachGanttModel;
                    }

                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Returns or sets the identifier of the resource to display in the control.
        /// </summary>
        [Category("Data")]
        [Description("The identifier of the resource to display in the control.")]
        [DefaultValue("")]
        public string ResourceID
        {
            get { return _resID; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ResourceID");
                }

                if (_resID != value)
                {
                    if (_res != null)
                    {
                        DisconnectResource(_res);
                    }

                    _resID = value;

                    _res = null;

                    InternalInvalidate();
                }
            }
        }

        private void DisconnectResource(IResource res)
        {
            if (res.GanttModel != null)
            {
                res.GanttModel.ResourcesChanged -= ResourcesChanged;
                res.GanttModel.ActivitiesChanged -= ActivitiesChanged;
                res.GanttModel.ReservationsChanged -= ReservationsChanged;
            }
        }

        private void ConnectResource(IResource res)
        {
            if (res.GanttModel != null)
            {
                res.GanttModel.ResourcesChanged += ResourcesChanged;
                res.GanttModel.ActivitiesChanged += ActivitiesChanged;
                res.GanttModel.ReservationsChanged += ReservationsChanged;
            }
        }

        private void DetachGanttModel(object sender, EventArgs e)
        {
            GanttModel = null;
        }

        /// <summary>
        /// Returns or sets the resource that this control displays.
        /// </summary>
        /// <remarks>
        /// This property returns the resolved form of the string in the <see cref="ResourceID"/> property (i.e the resource
        /// if it is known, otherwise <see keyword="null"/>).  When getting this property the resource is resolved
        /// if it was not already the case.  When very first setting this property (i.e. assigning the ResourceID property)
        /// the specified resource is used but is not bound until it gets requested.
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IResource Resource
        {
            get
            {
                // The resource is resolved lazily by ID on first access and hooked to the model's
                // change events only when found.
                if (_res == null && _ganttModel != null && _resID.Length != 0)
                {
                    _res = _ganttModel.FindResource(_resID);
                    if (_res != null)
                    {
                        ConnectResource(_res);
                    }
                }

                return _res;
            }

            set
            {
                if (_res != value)
                {
                    if (_res != null)
                    {
                        DisconnectResource(_res);
                    }

                    _res = value;
                    if (_res != null)
                    {
                        // Setting the resource directly also takes its model and ID, keeping the
                        // three consistent.
                        _ganttModel = _res.GanttModel;
                        ConnectResource(_res);
                        _resID = _res.ID;
                    }
                    else
                    {
                        _ganttModel = null;
                        _resID = "";
                    }

                    InternalInvalidate();
                }
            }
        }

        private void ResourcesChanged(object sender, ResourcesChangeEventArgs e)
        {
            if (_res != null)
            {
                if (e.Action == ResourcesAction.Delete || e.Action == ResourcesAction.Reset)
                {
                    // Only a delete or reset that removed this resource unhooks the events; the
                    // sender is the model that raised them.
                    if (!_res.IsInModel)
                    {
                        IGanttModel model = (IGanttModel) sender;
                        model.ResourcesChanged -= ResourcesChanged;
                        model.ActivitiesChanged -= ActivitiesChanged;
                        model.ReservationsChanged -= ReservationsChanged;
                        _res = null;
                        InternalInvalidate();
                        return;
                    }
                }

                else if (e.Action == ResourcesAction.PropertyChange)
                {
                    if (e.Resource == _res)
                    {
                        InternalInvalidate();
                    }
                }
            }
        }

        private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
        {
            if (_res != null)
            {
                // A null activity means a change of unknown scope, so the chart is always
                // repainted.
                if (e.Activity != null)
                {
                    foreach (IReservation j in e.Activity.Reservations)
                    {
                        if (j.Resource == _res)
                        {
                            InternalInvalidate();
                            break;
                        }
                    }
                }

                else
                {
                    InternalInvalidate();
                }
            }
        }

        private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
        {
            if (_res != null)
            {
                if (e.Reservations != null)
                {
                    foreach (IReservation j in e.Reservations)
                    {
                        if (j.Resource == _res)
                        {
                            InternalInvalidate();
                            break;
                        }
                    }
                }

                else
                {
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Overridden. 
        /// </summary>
        /// <value></value>
        protected override Size DefaultSize => new Size(300, 300);

        /// <summary>
        /// Overridden. 
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            UpdateLabelHeight();
        }

        /// <summary>
        /// Overridden. 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTimeRectangleChanged(EventArgs e)
        {
            SetFlag(FlagTimeRectangleValid, false);
            SetFlag(FlagScaleBBoxValid, false);
            base.OnTimeRectangleChanged(e);
        }

        /// <summary>
        /// Returns the time rectangle.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Rectangle TimeRectangle
        {
            get
            {
                // The chart area is the base time rectangle minus the scale width on the leading
                // side. It is also inset vertically by the label height plus the margin, so the
                // top and bottom scale labels fit. The result is cached until the time rectangle
                // changes.
                if (!GetFlag(FlagTimeRectangleValid))
                {
                    Rectangle rect = base.TimeRectangle;
                    // In right-to-left mode the scale is on the right, so only the width shrinks
                    // and X stays put.
                    if (RightToLeft == RightToLeft.No)
                    {
                        rect.X += ChartPosition;
                    }

                    rect.Width -= ChartPosition;
                    if (rect.Width < 0)
                    {
                        rect.Width = 0;
                    }

                    // Half of the inset goes to the top, and the full inset comes off the height.
                    // Example: a label height of 14 and a margin of 2 move Y down by 8 and remove
                    // 16 from the height.
                    rect.Y += (int) (_labelsHeight + _scaleMargin)/2;
                    rect.Height -= (int) _labelsHeight + _scaleMargin;
                    if (rect.Height < 0)
                    {
                        rect.Height = 0;
                    }

                    _timeRectangle = rect;
                    SetFlag(FlagTimeRectangleValid, true);
                }

                return _timeRectangle;
            }
        }

        /// <summary>
        /// Returns the 'scale' bounding box.
        /// </summary>
        [Browsable(false)]
        public Rectangle ScaleBBox
        {
            get
            {
                // X and height come from the client area, while the width is kept because it is
                // the user-set ChartPosition.
                if (!GetFlag(FlagScaleBBoxValid))
                {
                    int oldScaleWidth = _scaleBBox.Width;
                    int oldHeight = _scaleBBox.Height;
                    _scaleBBox = ClientRectangle;
                    _scaleBBox.Width = oldScaleWidth;
                    _scaleBBox.Height -= _scaleMargin;
                    _scaleBBox.Y += _scaleMargin/2;
                    // The step unit depends on the scale height, so a height change must force
                    // UpdateInformation to recompute it.
                    if (_scaleBBox.Height != oldHeight)
                    {
                        // If the height changed, we must also recalculate the step unit:
                        SetFlag(FlagStepUnitValid, false);
                    }

                    if (RightToLeft == RightToLeft.Yes)
                    {
                        _scaleBBox.X = ClientRectangle.Right - oldScaleWidth;
                    }

                    SetFlag(FlagScaleBBoxValid, true);
                }

                return _scaleBBox;
            }
        }

        /// <summary>
        /// Returns the horizontal position of the chart.
        /// </summary>
        /// <remarks>
        /// The horizontal position is expressed in pixels and is the width of the scale area
        /// to the side of the chart area.  The chart area begins that amount of pixels after the
        /// edge of the control.
        /// </remarks>
        [Category("Layout")]
        [Description("The horizontal position of the chart.")]
        [RefreshProperties(RefreshProperties.All)]
        [Localizable(true)]
        public int ChartPosition
        {
            // The scale width doubles as the chart's horizontal offset, so changing it also
            // invalidates the cached time rectangle.
            get { return _scaleBBox.Width; }
            set
            {
                if (_scaleBBox.Width != value)
                {
                    _scaleBBox.Width = value;
                    OnTimeRectangleChanged(EventArgs.Empty);
                    InternalInvalidate();
                }
            }
        }

        private void UpdateLabelHeight()
        {
            // The label height is measured on a sample of digits and '%' with the current
            // rendering mode, so the layout matches how the labels are drawn.
            using (Graphics g = CreateGraphics())
            {
                SizeF size;
                if (UseCompatibleTextRendering)
                    size = g.MeasureString("0123456789%", Font);
                else
                    size = TextRenderer.MeasureText("0123456789%", Font);

                _labelsHeight = size.Height;
                // The label height is part of the time-rectangle inset, so the cached rectangle
                // must be dropped.
                OnTimeRectangleChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// If set to true then <see cref="Graphics.DrawString(string, Font, Brush, float, float)"/> is used for painting
        /// text; otherwise <see cref="TextRenderer"/> is used.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior"), Description("Specifies if the text rendering should be compatible with old version of Gantt for .NET")]
        public bool UseCompatibleTextRendering
        {
            get
            {
                // -1 means the value was never set, and the library-wide default applies.
                if (_useCompatibleTextRendering != -1)
                    return _useCompatibleTextRendering == 1;
                else
                    return DrawUtil.UseCompatibleTextRenderingDefault;
            }
            set
            {
                if (UseCompatibleTextRendering != value)
                {
                    _useCompatibleTextRendering = (value == true ? 1 : 0);
                    UpdateLabelHeight();
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Overridden. 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFontChanged(EventArgs e)
        {
            // Steps are spaced at least one font height apart, so the spacing follows font
            // changes.
            _stepsSpacing = Font.Height;
            base.OnFontChanged(e);
            UpdateLabelHeight();
        }

        /// <summary>
        /// Returns or sets whether the maximum value of the scale is calculated 
        /// with the visible reservations.
        /// </summary>
        /// <remarks>
        /// <para>When this property is <see langword="true"/>, the maximum value on the scale displayed to the left
        /// of the control is recalculated every time the chart area is scrolled.  This value is always greater
        /// or equal to the effective maximum displayed number of units of a resource, i.e. the number of
        /// units represented by the bars.</para>
        /// 
        /// <para>When this property is <see langword="false"/>, the maximum value displayed for the scale is set by the
        /// <see cref="MaxScaleValue"/> property.</para>
        /// <para>The default value is <see langword="true"/>.</para>
        /// </remarks>
        [DefaultValue(true)]
        [Category("Appearance")]
        [Description(
             "Indicates whether the maximum value of the scale is calculated with the visible reservations.")]
        [Localizable(true)]
        public bool AutoScaleUpdate
        {
            get { return _updateScale; }
            set
            {
                if (_updateScale != value)
                {
                    _updateScale = value;
                }

                // This runs even when the value did not change, so setting the property always
                // forces a rescale.
                SetFlag(FlagStepUnitValid, false);
                InternalInvalidate();
            }
        }

        /// <summary>
        /// Returns or sets whether the resource should be treated as a material or not.
        /// </summary>
        /// <remarks>
        /// Materials chart does not show values per percentage. The default value of this property
        /// is <see langword="false"/>.
        /// </remarks>
        [DefaultValue(false)]
        [Category("Appearance")]
        [Description("Indicates if the resource is a material.")]
        [Localizable(true)]
        public bool IsMaterialResource
        {
            get { return _isMaterialResource; }
            set
            {
                if (_isMaterialResource != value)
                {
                    _isMaterialResource = value;
                    SetFlag(FlagStepUnitValid, false);
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Returns or sets the maximum value for the scale when <see cref="AutoScaleUpdate"/> is set to <see langword="false"/>.
        /// </summary>
        /// <remarks>
        /// <para>When <see cref="AutoScaleUpdate"/> property is set to <see langword="true"/>, the value of this property
        /// is not taken in account in the drawing of the control.</para>
        /// 
        /// <para>The default value is 1.</para>
        /// </remarks>
        [DefaultValue(1)]
        [Category("Appearance")]
        [Description("The maximum value for the scale when AutoScaleUpdate is false.")]
        [Localizable(true)]
        public int MaxScaleValue
        {
            get { return _maxScaleValue; }
            set
            {
                if (_maxScaleValue != value)
                {
                    _maxScaleValue = value;
                    SetFlag(FlagStepUnitValid, false);
                    InternalInvalidate();
                }
            }
        }

        /// <summary>
        /// Returns the real maximal value of the scale when <see cref="AutoScaleUpdate"/> is set to <see langword="false"/>.
        /// </summary>
        /// <remarks>
        /// <para>When <see cref="AutoScaleUpdate"/> property is set to <see langword="true"/>, the value of this property
        /// is not taken in account in the drawing of the control.</para>
        /// 
        /// <para>The value is detect in the control's "OnPaint": if you want to have a correct result, you must
        /// do something like :
        /// </para>
        /// <code>
        /// loadChart.MaxScaleValue = 1;
        /// loadChart.RealMaxScaleValue; //Inside the control we have made a refresh
        /// // and the result is 1.15 (as an example).
        /// </code>
        /// <para>The real maximal value permit to know at which value was preferable to set the MaxScaleValue property</para>
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double RealMaxScaleValue
        {
            get
            {
                using (Graphics g = CreateGraphics())
                {
                    UpdateInformation(g);
                    // The value at the top label, which is at or above the row count because the
                    // step count was rounded up.
                    return (_stepUnit*(_nbStep - 1));
                }
            }
        }

        #region grids

        /// <summary>
        /// Called when control is created, and creates and adds to grids collection 2 grids: DefaultTimeGrid for base calendar, and WorkingTimesGrid for any additional working periods defined at reservation level
        /// </summary>
        protected virtual void CreateDefaultGrids()
        {
            TimeGrids.AddRange(new TimeGrid[]
                               {
                                   new DefaultTimeGrid() {UseDataContext = true},
                                   new WorkingTimesGrid() {UseDataContext = true}
                               });
        }

        /// <summary>
        /// Returns the collection of vertical grids that are drawn over the control.
        /// </summary>
        [Editor("PrineNex.Common.Gantt.Windows.Forms.Design.TimeGridCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        [Description("The collection of vertical grids.")]
        [MergableProperty(false)]
        public TimeGridCollection TimeGrids => _grids;

        internal bool ShouldSerializeTimeGrids()
        {
            return _gridsModified;
        }

        private void ForgetGridModification(bool forget)
        {
            _forgetGridModif = forget;
        }

        internal bool IsGridsModified()
        {
            return _gridsModified;
        }

        internal void ResetTimeGrids()
        {
            ResetTimeGrids(this, "TimeGrids");
        }

        /// <summary>
        /// Resets the grids to the defaults. Under a designer host this runs as one designer
        /// transaction, and sited grids are destroyed so they leave the designer. Grid-change
        /// tracking is suspended so the reset does not mark the grids as modified.
        /// </summary>
        internal void ResetTimeGrids(IComponent component, String propertyName)
        {
            ForgetGridModification(true);
            try
            {
                IDesignerHost host = component != null && component.Site != null
                    ? component.Site.GetService(typeof (IDesignerHost)) as IDesignerHost
                    : null;
                if (host == null)
                {
                    TimeGrids.Clear();
                    CreateDefaultGrids();
                }
                else
                {
                    PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[propertyName];

                    using (DesignerTransaction transaction =
                        host.CreateTransaction("Reset Time Grids"))
                    {
                        IComponentChangeService iccs =
                            host.GetService(
                                typeof (IComponentChangeService)) as IComponentChangeService;
                        if (iccs != null)
                        {
                            iccs.OnComponentChanging(component, prop);
                        }

                        TimeGrid[] grids = TimeGrids.ToArray();
                        TimeGrids.Clear();
                        if (iccs != null)
                        {
                            iccs.OnComponentChanged(component, prop, null, null);
                        }

                        foreach (TimeGrid tg in grids)
                        {
                            if (tg.Site != null)
                            {
                                host.DestroyComponent(tg);
                            }
                        }

                        transaction.Commit();
                    }

                    CreateDefaultGrids();
                }

                _gridsModified = false;
            }
            finally
            {
                ForgetGridModification(false);
            }
        }

        internal override void TimeGridChanged(TimeGrid grid)
        {
            // Changes made during a reset do not count as user edits, so the defaults are not
            // serialized.
            if (!_forgetGridModif)
            {
                _gridsModified = true;
            }

            base.TimeGridChanged(grid);
        }

        #endregion

        #region date indicators

        /// <summary>
        /// Contains the collection of <see cref="DateIndicator"/> objects.
        /// </summary>
        [Editor("PrineNex.Common.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof (UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        [Description("The collection of date indicators.")]
        [MergableProperty(false)]
        public DateIndicatorCollection DateIndicators => _timeIndicators;

        internal bool ShouldSerializeDateIndicators()
        {
            return DateIndicators.Count != 0;
        }

        internal void ResetDateIndicators()
        {
            DateIndicators.Clear();
        }

        #endregion date indicators

        #region Private methods

        /// <summary>
        /// Luminance (index 3) is reduced more for dark colors (÷1.6) than for light ones (÷1.4).
        /// Example: 0.8 becomes about 0.57, and 0.4 becomes 0.25.
        /// </summary>
        private static Color GetDarkerColor(Color c)
        {
            float[] hsb = HSBColor.ColortoHSB(c, null);
            float luminance = hsb[3];

            if (luminance > 0.5)
            {
                hsb[3] = (float) Math.Min(1.0, luminance/1.4);
            }
            else
            {
                hsb[3] = (float) Math.Min(1.0, luminance/1.6);
            }

            return Color.FromArgb(HSBColor.HSBtoRGB(hsb));
        }

        private static DoublePoints GetDoublePoints(ICollection reservations)
        {
            DoublePoints points = new DoublePoints(0);

            foreach (IReservation res in reservations)
            {
                IActivity act = res.Activity;
                AddActivity(points, act, res.Units);
            }

            return points;
        }

        /// <summary>
        /// Merges one activity into a step function sorted by time: each point holds the load from
        /// its X up to the next point's X, and the last point closes the range at 0. Example: empty
        /// set, activity 8h-12h at 1 unit gives (8h,1),(12h,0); then 10h-14h at 0.5 gives
        /// (8h,1),(10h,1.5),(12h,0.5),(14h,0).
        /// </summary>
        private static void AddActivity(DoublePoints points, IActivity activity, float units)
        {
            long startTime = activity.StartTime.Ticks;
            long endTime = activity.EndTime.Ticks;
            // Zero-length activities would add two points at the same time and a zero-width step,
            // so they are dropped.
            if (startTime == endTime)
            {
                // Nothing to add
                return;
            }

            int count = points.Size();
            if (count == 0)
            {
                points.Add(startTime, units);
                points.Add(endTime, 0.0);
                return;
            }

            int first = -1;
            int last = -1;
            for (int i = 0; i < count; i++)
            {
                double d = points.GetX(i);
                double y = points.GetY(i);
                // Only points inside [start, end) carry the activity's load; the point at endTime
                // is the first one past it and keeps its value.
                if (startTime <= d && d < endTime)
                {
                    points.SetY(i, y + units);
                }

                if (startTime <= d && first == -1)
                {
                    first = i;
                }

                if (endTime <= d && last == -1)
                {
                    last = i;
                }
            }

            // Every existing point is before startTime, so the activity is appended after the
            // current end and the load between stays 0.
            if (first == -1)
            {
                points.Add(startTime, units);
                points.Add(endTime, 0.0);
                return;
            }

            // A new step is needed at startTime. Its value is the load just before it (the
            // previous point's Y) plus this activity's units, or just the units when it becomes
            // the first point.
            if (startTime != points.GetX(first))
            {
                double y = units;
                if (first > 0)
                {
                    y += points.GetY(first - 1);
                }

                InsertPoint(points, first, startTime, y);
                if (last >= 0)
                {
                    // The insertion shifted every later index by one, so last must follow the
                    // point it referred to.
                    last++;
                }
            }

            // No point lies at or after endTime, so the activity ends past the current range and
            // the closing point goes back to 0.
            if (last == -1)
            {
                // A point at the end of the available range
                points.Add(endTime, 0.0);
            }
            else if (endTime != points.GetX(last))
            {
                // The load after endTime is the raised load before it minus this activity's units.
                // This relies on last > 0, which holds because first < last here.
                InsertPoint(points, last, endTime, points.GetY(last - 1) - units);
            }
        }

        private static void InsertPoint(DoublePoints points, int i, double x, double y)
        {
            points.Add(i, new double[] {x}, new double[] {y}, 1);
        }


        /// <summary>
        /// Returns the integer height of the value axis in units. A fixed MaxScaleValue wins when
        /// auto-scaling is off; otherwise the peak load is rounded up, with a minimum of 1.
        /// Example: a peak of 2.3 gives 3.
        /// </summary>
        private int GetChartRows()
        {
            if (!_updateScale && _maxScaleValue > 0)
            {
                return _maxScaleValue;
            }

            // DOUBLE POINTS:
            // this collection is used to know how many reservations has to be drawn:
            DoublePoints dp;
            // Auto-scaling uses only the points built from the visible reservations in OnPaint.
            // Otherwise every reservation of the resource is used, so the scale does not change
            // while scrolling.
            if (_updateScale)
            {
                dp = _chartPoints;
            }
            else if (_res != null)
            {
                dp = GetDoublePoints(_res.Reservations);
            }
            else
            {
                dp = null;
            }

            // We need to know the max y:
            double maxy = 1;
            if (dp != null)
            {
                // This scans the whole backing array, not only the first Count entries.
                double[] ys = dp.GetYValues();
                for (int i = 0; i < ys.Length; i++)
                {
                    if (ys[i] > maxy)
                    {
                        maxy = ys[i];
                    }
                }
            }

            if (maxy != Math.Floor(maxy))
            {
                maxy = Math.Floor(maxy) + 1.0;
            }
            return (int) maxy;
        }

        /// <summary>
        /// Returns the first value of the 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, ... sequence that is
        /// not below limit, so scale steps stay round. Example: limit 0.3 gives 0.5; limit 3 gives
        /// 5.
        /// </summary>
        private double GetMultiple(double limit)
        {
            limit = Math.Abs(limit);
            double actStepValue = Math.Pow(10, -2)/2;
            int cnt = 0;
            do
            {
                // Increment step
                if (cnt == 0 || cnt == 1)
                {
                    actStepValue *= 2;
                    cnt++;
                }
                else if (cnt == 2)
                {
                    // This is the 2 to 5 step of each decade; the next two doublings reach 10 and
                    // then 20.
                    actStepValue = actStepValue*5/2;
                    cnt = 0;
                }
            } while (actStepValue < limit);

            return actStepValue;
        }

        /// <summary>Calculates step unit value</summary>
        /// <param name="g">Current graphics</param>
        /// <param name="nbStep">Number of value steps in the chart</param>
        /// <param name="scaleHeight">Ruler height in pixels</param>
        /// <returns>Step value</returns>
        protected double ComputeStepUnit(Graphics g, int nbStep, int scaleHeight)
        {
            if (_stepsSpacing == 0)
            {
                // the steps spacing has not been initialized from the font yet
                _stepsSpacing = Font.Height;
            }

            int maxStepCount = GetMaxStepCount(scaleHeight, _stepsSpacing);

            // Step count and row count set the value per step. Example: 4 rows and a maximum of 5
            // labels gives 4/4 = 1 unit per step.
            double maxStepValue = (double) nbStep/(maxStepCount - 1);

            return GetMultiple(maxStepValue);
        }

        private int GetMaxStepCount(int scaleHeight, int stepsSpacing)
        {
            // At least two labels are always kept so the scale has a bottom and a top.
            return (int) Math.Max(Math.Round((double) (scaleHeight/(_labelsHeight + stepsSpacing))), 2);
        }


        /// <summary>
        /// Updates the cached values used for computing top's load chart scale if required 
        /// </summary>
        private void UpdateInformation(Graphics g)
        {
            // Results are cached and rebuilt only when the row count changed or the flag was
            // cleared by a height, scale or material change.
            int nbRows = GetChartRows();
            // Chart rows & steps spacing define the top's scale info. Update it on the first occasion.

            if (_chartRows == nbRows && GetFlag(FlagStepUnitValid))
            {
                return;
            }

            _chartRows = nbRows;

            //calculate the step unit
            SetFlag(FlagStepUnitValid, true);

            _stepUnit = ComputeStepUnit(g, nbRows, TimeRectangle.Height);
            // Rounds to whole units above 1, to one decimal above 0.1, and to two decimals
            // otherwise. A result of 0 is replaced by 0.05 so the divisions below stay finite.
            _stepUnit = Math.Round(_stepUnit, _stepUnit > 1 ? 0 : _stepUnit > 0.1 ? 1 : 2);
            if (_stepUnit == 0)
            {
                _stepUnit = 0.05;
            }

            // Units of a material resource are never inferior to one
            if (_isMaterialResource && _stepUnit < 1)
            {
                _stepUnit = 1;
            }

            // Now, calculate nbStep with our new step unit :
            _nbStep = (int) ((float) nbRows/_stepUnit);
            if (_nbStep*_stepUnit < nbRows)
            {
                _nbStep++;
            }

            _nbStep++;
            _scaleLabels = new string[_nbStep];
            for (int i = 0; i < _nbStep; i++)
            {
                _scaleLabels[i] = ComputeScaleLabel((float) (i*_stepUnit));
            }
        }

        /// <summary>
        /// Gets the text label for scale bar markers for specified scale value
        /// </summary>
        /// <param name="value">The value</param>
        /// <returns>The label text</returns>
        protected virtual string ComputeScaleLabel(float value)
        {
            if (!_isMaterialResource)
            {
                // Non-material units are shown as percentages, so 0.5 units becomes "50%".
                return ((float) (value*100)).ToString(CultureInfo.CurrentCulture) + "%";
            }
            else
            {
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Raises the <see cref="Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Rebuilds the points on every paint. They must exist before UpdateInformation, which
            // reads them when auto-scaling.
            Graphics g = e.Graphics;

            // Make sure we reset the _chartPoints value:
            _chartPoints = null;

            IResource res = Resource;
            if (TimeLine != null)
            {
                // The visible interval runs from the first visible time to the time at the chart
                // area's width.
                DateTime dt = TimeLine.GetTime(TimeLine.FirstVisibleTime, TimeRectangle.Width);
                DateTimeInterval interval = new DateTimeInterval(TimeLine.FirstVisibleTime, dt);

                if (res != null)
                {
                    // _chartPoints hold the load of the resource at each change time of the visible reservations.
                    _chartPoints = GetDoublePoints(res.GetReservations(interval));
                }
            }

            UpdateInformation(g);

            // paint into the rectangle of the time unit.
            Region old = g.Clip;
            g.IntersectClip(TimeRectangle);

            // The order matters: background grids go below the bars, then the bars, then the grids
            // flagged to show on top, then the date indicators above everything.
            try
            {
                PaintHorizontalGrid(g);
                PaintGrids(g, false);
                PaintChart(g);

                PaintGrids(g, true);
                PaintDateIndicators(g);
            }
            finally
            {
                // Restores the clip so the border and the scale, which lie outside the chart area,
                // can still be drawn.
                g.Clip = old;
            }

            using (Pen borderPen = new Pen(ForeColor))
            {
                Rectangle chartRect = TimeRectangle;
                if (RightToLeft != RightToLeft.Yes)
                {
                    // Moves the border one pixel left in left-to-right mode, so it sits against
                    // the scale and leaves the first chart column uncovered.
                    chartRect.X -= 1;
                }

                g.DrawRectangle(borderPen, chartRect);
            }

            PaintScale(g);
            base.OnPaint(e);
        }

        /// <summary>
        /// Paints the load chart scale and ruler
        /// </summary>
        /// <param name="g">The current graphics</param>
        /// <remarks>Note the scale/ruler is painted into the scale box on the left side of the control.</remarks>
        protected virtual void PaintScale(Graphics g)
        {
            if (_scaleLabels == null)
            {
                return;
            }

            bool useTextRendering = UseCompatibleTextRendering;

            Rectangle timeRectangle = TimeRectangle;
            Rectangle scaleBBox = new Rectangle(ScaleBBox.X, timeRectangle.Y, ScaleBBox.Width, timeRectangle.Height);

            Pen pen = new Pen(ForeColor);
            Brush brush = null;
            StringFormat format = null;
             
            TextFormatFlags textFormarFlags= TextFormatFlags.NoPrefix;

            if (useTextRendering)
            {
                format = new StringFormat();
               brush = new SolidBrush(ForeColor);
            }
          

            try
            {

                bool leftToRight = RightToLeft == RightToLeft.No;
                if (useTextRendering)
                {
                    if(!leftToRight)
                        format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                else
                {
                    if (!leftToRight)
                        textFormarFlags = TextFormatFlags.RightToLeft;
                }

                // sx is the scale edge next to the chart, and the tick marks run 3 pixels toward
                // the labels.
                int sx = leftToRight ? scaleBBox.Right - 1 : scaleBBox.Left;
                int lx = sx + (leftToRight ? -3 : 3);
                // Labels are spread evenly from the bottom (value 0) to the top, matching the
                // spacing of the horizontal grid lines.
                float dy = (float) scaleBBox.Height/(_scaleLabels.Length - 1);

                float widestLabelWidth = 0;

                // When the area is shorter than one label, only the top label is drawn.
                for (int i = (scaleBBox.Height < _labelsHeight ? _scaleLabels.Length - 1 : 0);
                     i < _scaleLabels.Length;
                     i++)
                {
                    float y = scaleBBox.Bottom - i*dy;
                    g.DrawLine(pen, lx, y, sx, y);
                    y -= _labelsHeight/2;
                    float x = lx;

                    SizeF s;
                    if (useTextRendering)
                        s = g.MeasureString(_scaleLabels[i], Font);
                    else
                        s = TextRenderer.MeasureText(g, _scaleLabels[i], Font);


                    widestLabelWidth = Math.Max(widestLabelWidth, s.Width);
                    if (leftToRight)
                    {
                        x -= s.Width;
                    }
                    else
                    {
                        // With DrawString in right-to-left mode, the text extends leftward from x,
                        // so x moves by the label width. TextRenderer already draws from the given
                        // point.
                        if (useTextRendering)
                            x += s.Width;
                    }

                    if (useTextRendering)
                        g.DrawString(_scaleLabels[i], Font, brush, x, y, format);
                    else
                        TextRenderer.DrawText(g, _scaleLabels[i], Font, new Point((int)x, (int)y), ForeColor, textFormarFlags);
                }

                // Print information about the resource in the empty space of the left part of the load chart.
                if (_res != null)
                {
                    // The legend box uses the space left in the scale area after the widest label
                    // and a 10-pixel margin on each side.
                    Rectangle infoRect = _scaleBBox;
                    int xMargin = 10;
                    infoRect.Width -= (int) (widestLabelWidth + 2*xMargin);
                    infoRect.Height -= 2*xMargin;
                    infoRect.X += xMargin;
                    infoRect.Y += xMargin;
                    if (!leftToRight)
                    {
                        infoRect.X += (int) widestLabelWidth;
                    }

                    PaintResourceInformation(g, pen, infoRect);
                }
            }
            finally
            {
                if (format != null)
                    format.Dispose();
                if (brush != null)
                    brush.Dispose();


                pen.Dispose();
            }
        }


        private void PaintResourceInformation(Graphics g, Pen pen, Rectangle rect)
        {
            SizeF resNameSize;
            if (UseCompatibleTextRendering)
                resNameSize = g.MeasureString(_res.Name, Font);
            else
                resNameSize = TextRenderer.MeasureText(_res.Name, Font);
            // Add a 5 pixel margin:
            float overallocatedHeight = resNameSize.Height + 10;

            // Nothing is drawn unless at least the name box fits.
            if (overallocatedHeight > rect.Height || 10 > rect.Width)
            {
                return;
            }

            String overAllocatedStr = IQResourceManager.StringResources.GetString("LoadChart.overallocated");
            String allocatedStr = IQResourceManager.StringResources.GetString("LoadChart.allocated");

            SizeF overAllocatedSize;
            SizeF allocatedSize;

            bool useTextRendering = UseCompatibleTextRendering;

            if (useTextRendering)
            {
                overAllocatedSize = g.MeasureString(overAllocatedStr, Font);
                allocatedSize = g.MeasureString(allocatedStr, Font);
            }
            else
            {
                overAllocatedSize = TextRenderer.MeasureText(g, overAllocatedStr, Font);
                allocatedSize = TextRenderer.MeasureText(g, allocatedStr, Font);
            }

            // Totals heights & widths:
            float comparisonHeight = Math.Max(overAllocatedSize.Height, allocatedSize.Height);
            float comparisonWidth = 25 /* squares */ + comparisonHeight + 5 /* space */ +
                                    Math.Max(overAllocatedSize.Width, allocatedSize.Width) + 5 /* margin */;
            float comparisonTotalHeight = comparisonHeight + 5 /* space */ + comparisonHeight + 5 /* margin */;

            // heights & widths of the box with the resource's name:
            bool showComparison = false;
            float nameWidth = resNameSize.Width + 10;
            float boxHeight = overallocatedHeight;
            float boxWidth = nameWidth;

            // Check if we need only the name box or both:
            if (rect.Width >= comparisonWidth && rect.Height >= (overallocatedHeight + comparisonTotalHeight))
            {
                showComparison = true;
                boxHeight = overallocatedHeight + comparisonTotalHeight;
                boxWidth = Math.Max(nameWidth, comparisonWidth);
            }

            else
            {
                boxHeight = overallocatedHeight;
                boxWidth = nameWidth;
            }

            boxWidth = Math.Min(rect.Width, boxWidth);

            Rectangle box =
                new Rectangle((int)(rect.X + (rect.Width - boxWidth)/2),
                    (int)(rect.Y + (rect.Height - boxHeight)/2),
                    (int) boxWidth, (int) boxHeight);
            g.DrawRectangle(pen, box); // Draws the box

            // Writes the resource name.
            bool lefttoRight = RightToLeft == RightToLeft.No;

            // Draw name and legend strings
            Brush brush = null;
            StringFormat tFormat = null;
            TextFormatFlags textRendererFormat = TextFormatFlags.Default;
            if (useTextRendering)
            {
                brush = new SolidBrush(ForeColor);
                tFormat = new StringFormat();
                if (!lefttoRight)
                {
                    tFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }

                tFormat.FormatFlags |= StringFormatFlags.NoWrap;
            }
            else
            {
                textRendererFormat =  TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
                if (!lefttoRight)
                    textRendererFormat |= TextFormatFlags.RightToLeft;

            }
         
        
                

            try
            {

                // The name is placed with a 5-pixel inset and trimmed with an ellipsis when the
                // box is narrower than the name.
                RectangleF nameRect = new RectangleF(box.X + 5, box.Y + 5, box.Width - 10 + 1, resNameSize.Height);

                if (useTextRendering)
                {
                    tFormat.Trimming = StringTrimming.EllipsisCharacter;
                    g.DrawString(_res.Name, Font, brush, nameRect, tFormat);
                }
                else
                {
                    Rectangle rr = Rectangle.Ceiling(nameRect);
                    TextFormatFlags tff = textRendererFormat;
                    tff |= TextFormatFlags.EndEllipsis;
                    if (!lefttoRight)
                        tff |= TextFormatFlags.Right;

                    TextRenderer.DrawText(g, _res.Name, Font, rr, ForeColor, tff);
                }


                if (showComparison)
                {
                    // The overallocated box
                    Brush chartBrush = new SolidBrush(ChartColor);
                    Color darker = GetDarkerColor(ChartColor);
                    Pen darkPen = new Pen(darker);
                    Brush hb = new HatchBrush(HatchStyle.LightDownwardDiagonal, darker, ChartColor);
                    try
                    {
                        // The legend squares sit 25 pixels in from the leading edge of the box,
                        // and the labels follow 5 pixels after them.
                        float horSquareX = lefttoRight ? (box.X + 25) : (box.Right - (25 + comparisonHeight));
                        float verSquareY = box.Y + overallocatedHeight;
                        g.FillRectangle(chartBrush, horSquareX, verSquareY, comparisonHeight, comparisonHeight);
                        g.DrawRectangle(darkPen, horSquareX, verSquareY, comparisonHeight, comparisonHeight);
                        verSquareY = box.Y + overallocatedHeight + 5 + comparisonHeight;
                        g.FillRectangle(hb, horSquareX, verSquareY, comparisonHeight, comparisonHeight);
                        g.DrawRectangle(darkPen, horSquareX, verSquareY, comparisonHeight, comparisonHeight);
                        float strX = lefttoRight ? (horSquareX + comparisonHeight + 5) : (horSquareX - 5);

                        if (useTextRendering)
                        {
                            g.DrawString(overAllocatedStr, Font, brush, strX, verSquareY, tFormat);
                            verSquareY = box.Y + overallocatedHeight;
                            g.DrawString(allocatedStr, Font, brush, strX, verSquareY, tFormat);
                        }
                        else
                        {
                            int lX = (int)strX;
                            // TextRenderer draws from the left of the point, so in right-to-left
                            // mode the text width is subtracted to end it at strX.
                            if (!lefttoRight)
                                lX -= TextRenderer.MeasureText(overAllocatedStr, Font, new Size(int.MaxValue, int.MaxValue), textRendererFormat).Width;


                            TextRenderer.DrawText(g, overAllocatedStr, Font, new Point(lX, (int)verSquareY), ForeColor, textRendererFormat);
                            lX = (int)strX;
                            if (!lefttoRight)
                                lX -= TextRenderer.MeasureText(allocatedStr, Font, new Size(int.MaxValue, int.MaxValue), textRendererFormat).Width;
                            verSquareY = box.Y + overallocatedHeight;

                            TextRenderer.DrawText(g, allocatedStr, Font, new Point(lX, (int)verSquareY), ForeColor, textRendererFormat);

                        }

                    }
                    finally
                    {
                        chartBrush.Dispose();
                        hb.Dispose();
                        darkPen.Dispose();
                    }
                }
            }
            finally
            {
                // The brush and format exist only in the compatible-rendering path.
                if (useTextRendering)
                {
                    tFormat.Dispose();
                    brush.Dispose();
                }
            }
        }

        /// <summary>
        /// Paints the horizontal grid (value scale grid) of the chart area.
        /// </summary>
        /// <param name="g">the <see cref="Graphics"/> object.</param>
        /// <remarks>
        /// Subclassers may override this method to get a different horizontal grid.  This method should
        /// restrict its drawing to the <see cref="TimeRectangle"/>.
        /// </remarks>
        protected virtual void PaintHorizontalGrid(Graphics g)
        {
            Rectangle tr = TimeRectangle;
            if (tr.Height <= 0)
            {
                return;
            }

            if (_gridLineStyle == GridLineStyle.None)
            {
                return;
            }

            int total = 0;

            Pen p = new Pen(_gridLineColor);

            switch (_gridLineStyle)
            {
                case GridLineStyle.Dash:
                    p.DashStyle = DashStyle.Dash;
                    break;
                case GridLineStyle.Dot:
                    p.DashStyle = DashStyle.Dot;
                    break;
                case GridLineStyle.DashDot:
                    p.DashStyle = DashStyle.DashDot;
                    break;
                case GridLineStyle.DashDotDot:
                    p.DashStyle = DashStyle.DashDotDot;
                    break;
            }

            // This will allow the dash pattern of the grid line properly aligned over the time.
            int phase = 0;
            if (p.DashStyle != DashStyle.Solid)
            {
                foreach (float dashLength in p.DashPattern)
                {
                    total += (int) dashLength;
                }
            }

            if (total != 0)
            {
                // This is a modulo of the dash pattern length, brought into [0, total) so the line
                // can start phase pixels before the chart edge.
                phase = (int) Math.Floor(-GetLocation(ReferenceDate))%total;
                if (phase < 0)
                {
                    phase = total + phase;
                }
            }

            // There is one line per scale label, so lines land on the same heights as the scale
            // ticks.
            float spacing = (float) tr.Height/(_nbStep - 1);
            try
            {
                for (int i = 0; i < _nbStep; i++)
                {
                    float y = tr.Y + i*spacing;
                    g.DrawLine(p, tr.X - phase, y, tr.X + tr.Width, y);
                }
            }
            finally
            {
                p.Dispose();
            }
        }

        /// <summary>
        /// Paints the chart area.
        /// </summary>
        /// <param name="g">the <see cref="Graphics"/> object.</param>
        /// <remarks>
        /// Subclassers may override this method to get a different chart appearance.  This method should
        /// restrict its drawing to the <see cref="TimeRectangle"/>.
        /// </remarks>
        protected virtual void PaintChart(Graphics g)
        {
            if (_chartPoints == null)
            {
                return;
            }

            Rectangle tr = TimeRectangle;
            if (tr.Height <= 0)
            {
                return;
            }

            Brush below = new SolidBrush(ChartColor);
            Color darkCol = GetDarkerColor(ChartColor);
            Pen darkPen = new Pen(darkCol);
            Brush darkBrush = new HatchBrush(HatchStyle.LightDownwardDiagonal, darkCol, ChartColor);
            Pen maxPen = new Pen(_maxLineColor);
            maxPen.DashStyle = darkPen.DashStyle;

            try
            {
                // Resource is not null here, because _chartPoints is only built when a resource
                // was found.
                float max = Resource.MaxUnits;


                // Actual painting:

                // _chartPoints: [0]: x, [1]: value;
                double[] xVals = _chartPoints.GetXValues();
                _chartPoints.GetYValues();

                DateTime cDate = TimeLine.FirstVisibleTime;
                DateTime chartDate;
                double lastValue = 0;
                int displayedWidth;
                // This starts at tr.X, since the offset from the first visible time to itself is
                // 0.
                int horPos = tr.X + (int) TimeLine.GetUnits(cDate, TimeLine.FirstVisibleTime);

                // Pixels per unit of load. The top label value (_nbStep - 1) * _stepUnit maps to
                // the full chart height.
                double factor = (float) TimeRectangle.Height/((_nbStep - 1)*_stepUnit);
                bool leftToRight = RightToLeft == RightToLeft.No;
                // Each segment runs from the previous point to this one and is drawn at the
                // previous point's load, because the load is constant until the next change.
                for (int i = 0; i < _chartPoints.Count; i++) // x is the time value, y is the chart
                {
                    chartDate = new DateTime((long) xVals[i]);
                    displayedWidth = tr.X + (int) TimeLine.GetUnits(cDate, chartDate) - horPos;
                    // Points before the visible start give a position left of the chart, so that
                    // part is clipped off the width.
                    if (horPos < tr.X)
                    {
                        displayedWidth -= tr.X - horPos;
                        horPos = tr.X;
                    }

                    if (displayedWidth > 0)
                    {
                        // First fill the background
                        int bgx = leftToRight ? horPos : tr.Right - horPos - displayedWidth;

                        float barHeight = (float) (factor*lastValue);
                        float barY = tr.Bottom - barHeight;
                        if (barHeight > 0)
                        {
                            // Loads above the resource's MaxUnits are filled with the hatched
                            // brush to show overbooking.
                            g.FillRectangle(lastValue <= max ? below : darkBrush, bgx,
                                barY,
                                displayedWidth, barHeight);
                        }

                        // now, draw an horizontal line giving the top
                        if (lastValue > 0)
                        {
                            g.DrawLine(darkPen, bgx,
                                barY,
                                (bgx + displayedWidth - 1),
                                barY);
                        }

                        // Then a vertical line to the next reservation value
                        float topY =
                            (float) (tr.Bottom - (factor*_chartPoints.GetY(i)));
                        // The riser to the next level is drawn at the trailing edge of the
                        // segment, which is the left side in right-to-left mode.
                        int actualBarX = (leftToRight ? bgx + displayedWidth - 1 : bgx);
                        g.DrawLine(darkPen, actualBarX, topY, actualBarX,
                            barY);
                    }

                    horPos += displayedWidth;
                    lastValue = _chartPoints.GetY(i);
                }

                // Now, paint a marker line for the maximum value

                float speVal = TimeRectangle.Bottom - (float) (Resource.MaxUnits*factor);

                g.DrawLine(maxPen, TimeRectangle.X, speVal, TimeRectangle.Right, speVal);
                // The capacity line is two pixels thick so it stands out over the bars.
                speVal += 1;
                g.DrawLine(maxPen, TimeRectangle.X, speVal, TimeRectangle.Right, speVal);
            }
            finally
            {
                below.Dispose();
                darkBrush.Dispose();
                darkPen.Dispose();
                maxPen.Dispose();
            }
        }

        private void PaintDateIndicators(Graphics g)
        {
            if (DateIndicators.Count != 0)
            {
                Region clip = g.Clip;
                RectangleF bounds = TimeRectangle;
                if (bounds.Height == 0 || bounds.Width == 0)
                {
                    return;
                }

                g.IntersectClip(bounds);
                try
                {
                    IEnumerator e = DateIndicators.GetEnumerator();
                    while (e.MoveNext())
                    {
                        ((DateIndicator) e.Current).Paint(g, bounds);
                    }
                }
                finally
                {
                    g.Clip = clip;
                }
            }
        }

        private void PaintGrids(Graphics g, bool showOnTop)
        {
            _grids.Paint(g, TimeRectangle, showOnTop, Resource != null, Resource);
        }

        #endregion
    }
}
