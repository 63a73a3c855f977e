using System;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using PrineNex.Common.Gantt.Windows.Forms.Printing;
using PrineNex.Common.Internal.Drawing;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// Defines the most common time behaviors for a control. This class is abstract.
    /// </summary>
    [DefaultProperty("TimeLine")]
    [DefaultEvent("TimeLineChanged")]
    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    public abstract partial class TimeControl : Control , ISupportInitialize, ITimeScrollable, ITimeLine
    {
        private static DateTime DefaultReferenceDate = new DateTime(2000, 1, 1);

        ///////////////////////////////////////////
        #region Constructors, Dispose
        ///////////////////////////////////////////

        // Constructs a Initialization with a default time line.
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeControl"/> class with the default initial property value.
        /// </summary>
        protected TimeControl() : this(null)
        {
        }
        
        /// <summary>
        /// Constructs a Initialization with a specified time line.
        /// </summary>
        /// <param name="timeLine">The time controller.</param>
        protected TimeControl(ITimeLine timeLine) : base()
        {
            // margins depend on the control it belongs to ...
            _margins = new Margins(this);

            // Enable user paint and prevent control from selection
            SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // The control is not selectable, so it never takes keyboard focus.
            SetStyle(ControlStyles.Selectable, false);

            // The layout direction is read once here and refreshed in OnRightToLeftChanged; the
            // cached flag drives all coordinate mapping.
            _rightToLeft = (RightToLeft == RightToLeft.Yes);
            TimeLine = timeLine;
        }
        
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed so a shared time line does not keep this disposed control alive
            // or call back into it.
            if (disposing)
            {
                if (_timeLine is IComponent) ((IComponent)_timeLine).Disposed -= DetachTimeLine;
                _timeLine.TimeLineChanging -= TimeLineIsChanging;
                _timeLine.TimeLineChanged -= TimeLineHasChanged;

                // release the time line (I don't want the default one to remain ...)
                _timeLine = new LinearTimeLine();
            }

            base.Dispose(disposing);
        }
        #endregion

        internal bool IsEmbeddedInAWebControl
        {
            get;
            set;
        }

        /////////////////////////////////////
        #region Visual properties
        /////////////////////////////////////

        /// <summary>
        /// Gets or sets the background image layout used as the time rectangle across the non-time rectangle.
        /// </summary>
        /// <value></value>
        /// <returns>One of the <see cref="T:System.Windows.Forms.ImageLayout"></see> values. The default is <see cref="F:System.Windows.Forms.ImageLayout.Tile"></see>.</returns>
        /// <exception cref="T:System.ComponentModel.InvalidEnumArgumentException">
        /// The assigned value is not one of the <see cref="T:System.Windows.Forms.ImageLayout"></see> values.</exception>
        /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode, ControlThread"/></PermissionSet>
        [Browsable(false)]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return base.BackgroundImageLayout;
            }
            set
            {
                base.BackgroundImageLayout = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the text associated with this control. Hidden at design time.
        /// </summary>
        /// <value></value>
        /// <returns>The text associated with this control.</returns>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        


        /// <summary>
        /// The margins of the control. Zero by default.
        /// </summary>
        [
         Category("Appearance"),
         Localizable(true),
         Description("The margins of the time rectangle."),
         TypeConverter(typeof(MarginsConverter)),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
        ]
        public Margins TimeMargins { 
            get 
            { 
                return _margins;
            } 
        }

        /// <summary>
        /// The margins of the control. Zero by default.
        /// </summary>
        /// <exclude />
        private Margins _margins;

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Reflection.PropertyInfo.SetValue(System.Object,System.Object,System.Object[])")]
        internal class MarginsConverter : TypeConverter
        {
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] attributes)
            {
                return TypeDescriptor.GetProperties(typeof(Margins), attributes).Sort(new string[] {"All","Left","Top","Right","Bottom"});
            }

            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        [
         Category("Colors"),
         Localizable(true),
         Description("The foreground color.")
        ]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }
               
        
        /// <summary>
        /// Gets or sets the background color of the control.
        /// </summary>
        [
         Category("Colors"),
         Localizable(true),
         Description("The background color."),
         RefreshProperties(RefreshProperties.All)
        ]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Paints the time rectangle when <see cref="BackColor"/> changes.
        /// </summary>
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            // BackgroundColor follows BackColor only while it has no explicit value, so only then
            // does a BackColor change alter it.
            if (_backgroundColor == Color.Empty)
            {
                InternalInvalidate();
                OnBackgroundColorChanged(EventArgs.Empty);
            }
        }
        
        private Color _backgroundColor = Color.Empty;

        /// <summary>
        /// Gets or sets the background color of the non-time part of the control.
        /// </summary>
        [
        Category("Colors"),
        Localizable(true),
        AmbientValue(typeof(Color), ""),
        Description("The color of the non-time rectangle area of the control.")
        ]
        public Color BackgroundColor
        {
            get
            {
                // An empty stored color means the margin area inherits BackColor.
                return ( _backgroundColor != Color.Empty ? _backgroundColor : BackColor);
            }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    InternalInvalidate();
                    OnBackgroundColorChanged(EventArgs.Empty);
                }
            }
        }

        internal bool ShouldSerializeBackgroundColor()
        {
            return _backgroundColor != Color.Empty;
        }

        private BorderStyle _borderStyle = BorderStyle.Fixed3D ;
        
        /// <summary>
        /// Raises the <see cref="BackgroundColorChanged"/> event.
        /// </summary>
        protected virtual void OnBackgroundColorChanged(EventArgs e)
        {
            if (BackgroundColorChanged != null) BackgroundColorChanged(this, e);
        }

        /// <summary>
        /// Gets or sets the border style.
        /// </summary>
        [
         Category("Appearance"),
         Localizable(true),
         DefaultValue(BorderStyle.Fixed3D),
         Description("The border style of the control.")
        ]
        public BorderStyle BorderStyle
        {
            get
            { 
                return _borderStyle ; 
            }

            set
            {
                if (_borderStyle != value)
                {
                    _borderStyle = value;

                    // force border change
                    UpdateStyles();
                    InternalInvalidate();
                    
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        /////////////////////////////////////////
        #region Time Line
        /////////////////////////////////////////

        /// <summary>
        /// Checks if some cycles are present in the TimeLine chain. Throws an Exception if a cycle is detected.
        /// </summary>
        internal static void CheckForTimeLineCycles(IComponent component, ITimeLine timeLine)
        {
            // Follows each TimeLine property link; reaching the control itself means the chain
            // loops back, and a null link ends the chain.
            while (timeLine != null && timeLine != component)
            {
                PropertyDescriptor timeLineProperty = TypeDescriptor.GetProperties(timeLine.GetType())["TimeLine"];
                timeLine = timeLineProperty == null ? null : timeLineProperty.GetValue(timeLine) as ITimeLine;
            }
            if (timeLine != null) throw new ArgumentException("Cycle detected in the time line chain !");
        }
        
        /// <summary>
        /// The attached time controller.
        /// </summary>
        private ITimeLine _timeLine;
        
        /// <summary>Occurs when the time line is changing.</summary>
        [
         Category("Time"),
         Description("Occurs when the time line is changing.")
        ]
        public event TimeLineChangeEventHandler TimeLineChanging;

        /// <summary>Occurs when the time line has changed.</summary>
        [
         Category("Time"),
         Description("Occurs when the time line has changed.")
        ]
        public event TimeLineChangeEventHandler TimeLineChanged;

        /// <summary>
        /// Specifies the controller for a time line.
        /// A time line may control several controls at the same time.
        /// </summary>
        /// <value>The time line.</value>
        /// <seealso cref="ITimeLine"/>
        [
         RefreshProperties(RefreshProperties.All),
         Category("Data"),
         Description("The time controller for the control.")
        ]
        public ITimeLine TimeLine
        {
            get
            {
                // While printing, the print context's time line replaces the attached one, so
                // callers during printing see the print settings.
                return (_printing ? PrintingContext.TimeLine : _timeLine);
            }
            set
            {
                // The cycle check runs only in design mode, where time lines can be chained
                // through their own TimeLine property.
                if ( this.DesignMode) CheckForTimeLineCycles(this, value);
                // Reassigning the same time line is a no-op; the null test lets the constructor
                // attach a default line on first assignment.
                if (_timeLine == null || _timeLine != value)
                {
                    if (_timeLine is IComponent)  ((IComponent)_timeLine).Disposed -= DetachTimeLine;
                    if (_timeLine != null)
                    {
                        _timeLine.TimeLineChanging -= TimeLineIsChanging;
                        _timeLine.TimeLineChanged -= TimeLineHasChanged;
                    }
                    
                    // if no time line, by default
                    _defaultTimeLine = (value == null);
                    _timeLine = value ?? new LinearTimeLine();
                    
                    // detach when unused
                    if (_timeLine is IComponent) ((IComponent)_timeLine).Disposed += DetachTimeLine;
                    _timeLine.TimeLineChanging += TimeLineIsChanging;
                    _timeLine.TimeLineChanged += TimeLineHasChanged;
                    
                    // reflect the changes ...
                    InternalInvalidate();

                    // notify listeners
                    OnTimeLineChanged();
                }
            }
        }

        private bool ShouldSerializeTimeLine()
        {
            return !_defaultTimeLine;
        }

        private void ResetTimeLine()
        {
            TimeLine = null;
        }

        /// <summary>
        /// Indicates that the time line must be reseted to its default value.
        /// </summary>
        private bool _defaultTimeLine;
        
        private void DetachTimeLine(Object sender, EventArgs e)
        {
            TimeLine = null;
        }
        #endregion

        //////////////////////////////////////////////
        #region Visible Rectangles and time scale
        //////////////////////////////////////////////

        /// <summary>
        /// Internal rectangle for caching.
        /// </summary>
        /// <exclude/>
        private Rectangle _timeRectangle;
        private bool _timeRectangleValid;

        /// <summary>
        /// Gets the time rectangle area of the control.
        /// </summary>
        /// <value></value>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Rectangle TimeRectangle
        {
            get
            {
                // While printing, the time rectangle is the page rectangle supplied by the print
                // context, not the cached client layout.
                if (_printing) return _printContext.ClientRect;
                if (!_timeRectangleValid)
                {
                    // The result is cached until OnTimeRectangleChanged clears the flag on resize,
                    // margin, border or layout direction change.
                    Rectangle rect = ClientRectangle;
                    rect.Width -= (_margins.Left + _margins.Right);
                    if (rect.Width < 0) rect.Width = 0;
                    rect.Height -= (_margins.Top + _margins.Bottom);
                    if (rect.Height < 0) rect.Height = 0;
                    // In RTL the rectangle starts after the right margin, because that margin then
                    // sits on the leading side.
                    rect.X = rect.X + (_rightToLeft ? _margins.Right : _margins.Left);
                    rect.Y = rect.Y + _margins.Top;
                    _timeRectangle = rect;
                    _timeRectangleValid = true;
                }
                return _timeRectangle;
            }
        }

        /// <summary>
        /// Gets or sets the visible time interval for the control.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTimeInterval VisibleTimeInterval
        {
            get
            {
                return new DateTimeInterval(FirstVisibleTime, LastVisibleTime);
            }
            set
            {
                SetTimeInterval(value.Start, value.End);
            }
        }

        private bool _rightToLeft;
        
        /// <summary>
        /// Switches the time position.
        /// </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            _rightToLeft = (RightToLeft == RightToLeft.Yes);
            base.OnRightToLeftChanged (e);
            OnTimeRectangleChanged(EventArgs.Empty);
        }
        #endregion
        
        /////////////////////////////////////////
        #region Property Initialization
        /////////////////////////////////////////

        /// <summary>
        /// Determines if the control is initializing to prevent construction time validation.
        /// </summary>
        /// <value></value>
        protected internal bool IsInitializing
        {
            get
            {
                return _initializing;
            }
        }
        private bool _initializing;

        /// <summary>
        /// Indicates that the calendar is initializing.
        /// This is used while the component designer adds the control to the container in order to prevent a refresh of the control size.
        /// The Initialization must then be terminated by a call to EndInit() In the InitializeComponent() method.
        /// </summary>
        public virtual void BeginInit()
        {
            _initializing = true;
        }

        /// <summary>
        /// Signals that the control has finished initializing `(in pair with BeginInit). - satisfies ISupportInitializing.
        /// </summary>
        public virtual void EndInit()
        {
            _initializing = false;
            OnTimeRectangleChanged(EventArgs.Empty);
            OnTimeLineChanged();
            
            // if unset while not initializing
            if ( IsHandleCreated && _duration > TimeSpan.Zero)
            {
                VisibleDuration = _duration;
                _duration = TimeSpan.Zero;
            }
        }
        #endregion

        /////////////////////////////////////////
        #region Properties
        /////////////////////////////////////////

        /// <summary>
        /// Gets or sets the fist time displayed on the control.
        /// </summary>
        [
         Category("Time"),
         Localizable(true),
         Description("The first visible time of the control.")
        ]
        public virtual DateTime FirstVisibleTime
        {
            get
            {
                return (_printing ? _printContext.StartTime : _timeLine.FirstVisibleTime);
            }
            set
            {
                _timeLine.FirstVisibleTime = value;
            }
        }

        private bool ShouldSerializeFirstVisibleTime()
        {
            return _defaultTimeLine;
        }

        /// <summary>
        /// Computes the duration between two dates (rounded to the previous minute) using the current <see cref="TimeLine"/> settings.
        /// </summary>
        public double GetUnits(DateTime startTime, DateTime endTime)
        {
            return (_printing ? _printContext.GetUnits(startTime, endTime) : _timeLine.GetUnits(startTime, endTime));
        }

        /// <summary>
        /// Computes a new date from a time span using the current <see cref="TimeLine"/> settings.
        /// </summary>
        public DateTime GetTime(DateTime reference, double units)
        {
            return (_printing ? _printContext.GetTime(reference, units) : _timeLine.GetTime(reference, units));
        }


        /// <overloads>Sets the time interval for the time line</overloads>
        /// <summary>
        /// Sets the start and end time of the control for a specific control width.
        /// </summary>
        /// <param name="width">A given width in pixels.</param>
        public void SetTimeInterval(DateTime startTime, DateTime endTime, float width)
        {
            _timeLine.SetTimeInterval(startTime, endTime, width);
        }
        
        bool ITimeLine.Adjusting
        {
            get
            {
                return _timeLine.Adjusting;
            }
            set
            {
                _timeLine.Adjusting = value;
            }
        }

        bool ITimeLine.IsLinear
        {
            get
            {
                return _timeLine.IsLinear;
            }
        }
        double ITimeLine.GetSizeOf(TimeSpan duration)
        {
            return _timeLine.GetSizeOf(duration);
        }

        DateTime ITimeLine.GetNextTime(DateTime time)
        {
            return _timeLine.GetNextTime(time);
        }
        DateTime ITimeLine.GetPreviousTime(DateTime time)
        {
            return _timeLine.GetPreviousTime(time);
        }

 
        /// <summary>
        /// Gets or sets the visible duration (resolution) of the control.
        /// </summary>
        [
         Category("Time"),
         Description("The visible duration of the control."),
         Localizable(true)
        ]
        public TimeSpan VisibleDuration
        {
            // The TimeLine handler is not accurate enough to specify to the user the exact wanted duration in pixels when the width is not deterministic enough (ie for very big durations (years for example), duration will be aligned on next year).
            get
            {
                // Before the handle exists or during initialization, the width is unknown, so the
                // cached duration is returned instead of one computed from pixels.
                return (IsHandleCreated && !IsInitializing ? LastVisibleTime.Subtract(FirstVisibleTime) : _duration);
            }
            set
            {
                // Zero or negative durations are rejected, except during initialization, when the
                // value is only stored.
                if ( value.Ticks > 0 || IsInitializing)
                {
                    // Without a handle the duration is cached and applied later by OnCreateControl
                    // or EndInit.
                    if (!IsHandleCreated || IsInitializing)
                        _duration = value;
                    else
                    {
                        DateTime start = FirstVisibleTime;
                        SetTimeInterval(start, start.Add(value));
                    }
                }
                else throw new ArgumentOutOfRangeException("value", "Visible Duration must be positive");
            }
        }
        
        /// <summary>
        /// Cached visible duration.
        /// </summary>
        private TimeSpan _duration ;
        
        private bool ShouldSerializeVisibleDuration()
        {
            return _defaultTimeLine;
        }

        int ITimeScrollable.VisibleWidth
        {
            get
            {
                return TimeRectangle.Width;
            }
        }
        #endregion



        /////////////////////////////////////////
        #region Control overrides
        /////////////////////////////////////////

        /// <summary>
        /// Sets a flat border color as the system color.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // 0x0085 is WM_NCPAINT; with visual styles the 3D border is drawn flat instead of by
            // the default handler.
            if ( m.Msg == 0x0085 && Application.RenderWithVisualStyles && _borderStyle == BorderStyle.Fixed3D)
                DrawUtil.DrawFlatVisualStyleBorder(ref m);
            else
                base.WndProc(ref m);
        }
        
        
        #region Speed Consideration

        internal void InternalInvalidate(Rectangle rect)
        {
            if (IsEmbeddedInAWebControl) return;
            if (CanInvalidate) Invalidate(rect);
        }
        
        internal void InternalInvalidate()
        {
            if (IsEmbeddedInAWebControl) return;
            if (CanInvalidate) Invalidate();
        }

        internal void InternalUpdate()
        {
            if (IsEmbeddedInAWebControl) return;
            if (CanInvalidate) Update();
        }

        internal bool CanInvalidate
        {
            get {
                // Any open BeginUpdate suppresses invalidation, so changes made between
                // BeginUpdate and EndUpdate repaint once at the end.
                return _updating == 0;
            }
        }
        /// <summary>
        /// Indicates if the control is in painting update.
        /// </summary>
        /// <seealso cref="BeginUpdate"/>
        private int _updating ;
        
        /// <summary>
        /// Indicates the begin of updating session (as opposed to EndUpdate), (call is cumulative: BeginUpdate can be called several times before reflecting updates, if EndUpdate is called as many times as BeginUpdate, the invalidation occurs).
        /// </summary>
        /// <remarks>You MUST call EndUpdate somewhere between try / finally section so that the <see cref="Control.Invalidate()"/> is called.</remarks>
        public void BeginUpdate()
        {
            _updating ++;
        }

        /// <summary>
        /// Sets the end of updating session (as opposed to <see cref="BeginUpdate"/>), (call is cumulative, BeginUpdate can be called several times before reflecting updates, if EndUpdate is called as many times as BeginUpdate, the invalidation occurs.
        /// </summary>
        public void EndUpdate()
        {
            // Only the call that brings the counter back to zero repaints; extra EndUpdate calls
            // while the counter is already 0 are ignored.
            if (_updating > 0 && (-- _updating) == 0 ) Invalidate(true);
        }
        
        #endregion

        #region Image computation

        /// <summary>
        /// Creates an Image with the ARGB format.
        /// </summary>
        /// <returns></returns>
        public Image ToImage()
        {
            return ToImage(PixelFormat.Format32bppArgb);
        }

        ///
        /// <summary>
        /// Creates an Image
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public virtual Image ToImage(PixelFormat format)
        {
            // A handle is needed so ClientSize and the time layout reflect a created control; a
            // zero-sized client returns null because a Bitmap cannot have zero width or height.
            if (!this.IsHandleCreated) CreateControl();
            if (ClientSize.Width == 0 || ClientSize.Height == 0) return null;
            Bitmap bitmap = new Bitmap(ClientSize.Width, ClientSize.Height, format);

            using(Graphics graphics = Graphics.FromImage(bitmap))
            using (PaintEventArgs pea = new PaintEventArgs(graphics,  ClientRectangle)) 
            {
                // Painting runs directly on the bitmap outside a paint message, so the clip is set
                // by hand to the client bounds.
                graphics.Clip = new Region(pea.ClipRectangle);
                OnPaintBackground(pea);
                OnPaint(pea);
            }
            return bitmap;
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Paints the background of the control rectangle.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e); // Fire events
        }

        /// <summary>
        /// Paints solid color from rectangles.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect">The rectangle</param>
        /// <param name="color">The color</param>
        internal void PaintBackground(Graphics g, Rectangle rect, Color color)
        {
            // System-color brushes are shared by the framework and must not be disposed, so only
            // brushes created here are disposed in the finally block.
            Brush brush = (color.IsSystemColor) ? SystemBrushes.FromSystemColor(color) : new SolidBrush(color);
            try
            {
                g.FillRectangle(brush, rect);
            }
            finally
            {
                if ( !color.IsSystemColor) brush.Dispose();
            }
        }

        /// <summary>
        /// Paints image a rectangles.
        /// </summary>
        internal void PaintBackgroundImage(Graphics g, Rectangle rect, Image img)
        {
            // draw image with scrolling
            TextureBrush brush = new TextureBrush(img, WrapMode.Tile);
            try
            {
                Matrix matrix = brush.Transform;
                matrix.Translate(rect.X, rect.Y);
                // The tile offset follows the reference date's screen position, so the background
                // image scrolls with the time axis rather than staying fixed to the control.
                float deltaX = (float)(GetLocation(ReferenceDate) % img.Width);
                // The vertical offset is negated so the tiles move up as content scrolls down; it
                // is always 0 unless a derived class overrides VerticalOffset.
                float deltaY = -VerticalOffset % img.Height;
                matrix.Translate(deltaX, deltaY);
                brush.Transform = matrix;
                g.FillRectangle(brush, rect);
            }
            finally
            {
                brush.Dispose();
            }
        }

        /// <summary>
        /// Paints background color and background image.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pe)
        {
            Rectangle timeRectangle = TimeRectangle;
            Rectangle nonTimeRectangle = ClientRectangle;
            // The time rectangle differs from the client area only when margins exist, and only
            // then do the margin strips need their own fill.
            bool coloredSpaces = ( timeRectangle != nonTimeRectangle );
            bool coloredBackground = (BackColor != BackgroundColor );
            Image img = BackgroundImage ;

            // Avoid painting with background images in high contrast
            bool imagePainting = (img != null && !SystemInformation.HighContrast);

            // fill the background (to prevent sides to become black under Win2K)
            if (coloredSpaces) PaintBackground (pe.Graphics, nonTimeRectangle , BackgroundColor);

            // paint the background image
            if (imagePainting)
            {
                PaintBackgroundImage (pe.Graphics, timeRectangle, img);
            }
            // or the background color is expected
            else if (!coloredSpaces | (coloredBackground ) ) PaintBackground (pe.Graphics, timeRectangle , BackColor);
        }

 
        #endregion
        
        #endregion

        /////////////////////////////////////////
        #region Reference Date
        /////////////////////////////////////////

        /// <summary>Event handler for when the reference date changes.</summary>
        [
         Category("Property Changed"),
         Description("Occurs when the ReferenceDate property is changed on the control.")
        ]
        public event EventHandler ReferenceDateChanged;
        
        /// <summary>
        /// Gets or sets the reference date for computing time. This is set initially to 2000/1/1 to guarantee the best resolution.
        /// </summary>
        [
        Category("Time"),
        Description("A date used as a reference to compute date intervals.")
        ]
        public DateTime ReferenceDate
        {
            get
            {
                return _referenceDate;
            }
            set
            {
                if (_referenceDate != value)
                {
                    _referenceDate = value;
                    OnReferenceDateChanged(EventArgs.Empty);
                    InternalInvalidate();
                }
            }
        }
        private DateTime _referenceDate = DefaultReferenceDate ;


        private void ResetReferenceDate()
        {
            ReferenceDate = DefaultReferenceDate;
        }

        private bool ShouldSerializeReferenceDate()
        {
            return _referenceDate != DefaultReferenceDate;
        }

        /// <summary>
        /// Raises the <see cref="ReferenceDateChanged"/> event.
        /// </summary>
        protected virtual void OnReferenceDateChanged(EventArgs e)
        {
            if ( this.ReferenceDateChanged != null) this.ReferenceDateChanged(this, e);
        }

        #endregion

        
        ////////////////////////////////////////////
        #region Scrolling
        ////////////////////////////////////////////

        /// <summary>
        /// Gets or sets the end of time interval (align to pixels). Setting it changes the time interval starting at FirstVisibleTime.
        /// </summary>
        [
        Category("Time"),
        Description("The last visible time for the control."),
        RefreshProperties(RefreshProperties.All),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public DateTime LastVisibleTime
        {
            get
            {
                if (_printing) return PrintingContext.EndTime;
                // The last visible time sits at the far edge of the time rectangle, which is its
                // left side in right-to-left layout.
                return GetTime(_rightToLeft ?  TimeRectangle.X : TimeRectangle.Right);
            }
            set
            {
                // Values not after the first visible time are ignored rather than producing an
                // empty or inverted interval.
                if (value > FirstVisibleTime) SetTimeInterval(FirstVisibleTime, value);
            }
        }

        /// <summary>
        /// Makes a given time visible
        /// </summary>
        public void EnsureVisible(DateTime time)
        {
            double pos = GetLocation(time);
            // In left-to-right layout an earlier time lies left of X; in RTL the same check picks
            // the opposite side, so the two branches swap which assignment scrolls forward.
            if (!_rightToLeft)
            {
                // time is before the control
                if (pos < TimeRectangle.X) FirstVisibleTime = time;

                    // time is after the control
                else if (pos > TimeRectangle.Right) FirstVisibleTime = time.Subtract(VisibleDuration);
            }
            else
            {
                // time is before the control
                if (pos < TimeRectangle.X) FirstVisibleTime = time.Subtract(VisibleDuration);

                    // time is after the control
                else if (pos > TimeRectangle.Right) FirstVisibleTime = time;
            }
        }
        #endregion

        ///////////////////////////
        #region Zooming
        ///////////////////////////

        /// <summary>
        /// Sets a new visible range in the time line.
        /// </summary>
        public void SetTimeInterval(DateTime startTime, DateTime endTime)
        {
            SetTimeInterval(startTime, endTime, false);
        }

        /// <summary>
        /// Sets a new visible range in the time line, optionally with a zoom animation.
        /// </summary>
        public void SetTimeInterval(DateTime startTime, DateTime endTime, bool animate)
        {
            if (!animate)
            {
                SetTimeInterval(startTime, endTime, (float)TimeRectangle.Width);
            }
            else
            {
                ZoomAnimator animator = new ZoomAnimator(this);
                animator.SetTimeInterval(startTime, endTime);
            }
        }

        /// <summary>
        /// Specifies how many intermedaite step wanted when zoom animation is used.
        /// </summary>
        [
         Browsable(true),
         Category("Behavior"),
         Description("The number of animation steps when zooming."),
         DefaultValue(0)
        ]
        public int ZoomAnimationSteps
        {
            get
            {
                return _animationSteps;
            }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value", "Animation steps must be a positive integer");
                _animationSteps = value;
            }
        }

        /// <summary>
        /// The number of animation steps when zooming.
        /// </summary>
        private int _animationSteps;
 
        /// <summary>
        /// Zooms in the time line by making the visible range three times smaller.
        /// </summary>
        public void ZoomIn()
        {
            int width = TimeRectangle.Width;
            
            // shrink the visible range by 3
            DateTime start = GetTime(FirstVisibleTime, width / 3);
            DateTime end  = GetTime(FirstVisibleTime, 2 * width / 3);
            ZoomAnimator animator = new ZoomAnimator(this);
            animator.SetTimeInterval (start, end);
        }
 
        /// <summary>
        /// Zooms out in the time line by making the visible range three times bigger.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int.")]
        public void ZoomOut()
        {
            int width =  TimeRectangle.Width;

            // expand the visible range by 3
            DateTime start = GetTime(FirstVisibleTime,  -width);
            DateTime end = GetTime(FirstVisibleTime,  2 * width);
            ZoomAnimator animator = new ZoomAnimator(this);
            animator.SetTimeInterval(start, end);
        }
        #endregion
        
        ///////////////////////////////
        #region Scrolling
        ///////////////////////////////

        /// <summary>
        /// Adjusts the FirstVisibleTime for a left shift.
        /// </summary>
        public void ScrollLeft()
        {
            try
            {
                // A tenth of the visible duration per step; stepping below DateTime.MinValue
                // throws, and the catch pins the start to MinValue.
                FirstVisibleTime -= new TimeSpan( VisibleDuration.Ticks / 10);
            }
            catch(Exception)
            {
                FirstVisibleTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Adjusts the FirstVisibleTime for a right shift.
        /// </summary>
        public void ScrollRight()
        {
            try
            {
                FirstVisibleTime += new TimeSpan(VisibleDuration.Ticks / 10);
            }
            catch(Exception)
            {
                // Overflow past MaxValue is handled by placing the window so its end touches
                // DateTime.MaxValue.
                FirstVisibleTime = DateTime.MaxValue - VisibleDuration;
            }
        }
        #endregion

        //////////////////////////////////////////////////////////
        #region Events
        //////////////////////////////////////////////////////////

        /// <summary>Occurs when the visible time duration has changed.</summary>
        [
         Category("Time"),
         Description("Occurs when the visible time duration has changed.")
        ]
        public event EventHandler VisibleDurationChanged;

        /// <summary>Occurs when the visible width has changed.</summary>
        [
         Category("Time"),
         Description("Occurs when the visible width has changed.")
        ]
        public event EventHandler VisibleWidthChanged;

        /// <summary>Occurs when the rectangle displaying time related information has changed.</summary>
        [
         Category("Time"),
         Description("Occurs when the rectangle displaying time related information has changed.")
        ]
        public event EventHandler TimeRectangleChanged;

        /// <summary>Occurs when the BorderStyle property is changed on the control.</summary>
        [
         Category("Property Changed"),
         Description("Occurs when the BorderStyle property is changed on the control.")
        ]
        public event EventHandler BorderStyleChanged;

        /// <summary>Occurs when the BackgroundColor property is changed on the control.</summary>
        [
         Category("Property Changed"),
         Description("Occurs when the BackgroundColor property is changed on the control.")
        ]
        public event EventHandler BackgroundColorChanged;

        /// <summary>
        /// Raises the <see cref="TimeRectangleChanged"/> event.
        /// </summary>
        /// <exclude/>
        protected virtual void OnTimeRectangleChanged(EventArgs e)
        {
            // Invalidates the cached rectangle and locations, since every pixel position depends
            // on the rectangle's bounds.
            _timeRectangleValid = false;
            ClearLocationCache();
            OnVisibleWidthChanged( e );
            if ( TimeRectangleChanged != null) TimeRectangleChanged(this, e);
        }

        /// <summary>
        /// Raises the <see cref="VisibleWidthChanged"/> event.
        /// </summary>
        /// <exclude/>
        protected virtual void OnVisibleWidthChanged(EventArgs e)
        {
            OnVisibleDurationChanged(e);

            // fire our event
            if ( VisibleWidthChanged != null) VisibleWidthChanged(this, e);
        }

        internal virtual void TimeGridChanged(TimeGrid grid)
        {
            InternalInvalidate();
            if (GridsChanged != null) GridsChanged(this, EventArgs.Empty);
        }
        internal virtual int VerticalOffset
        {
            get
            {
                return 0;
            }
        }

        internal event EventHandler GridsChanged;


        private void TimeLineIsChanging(Object sender, TimeLineChangeEventArgs e)
        {

            // We don't want first and last visible times to go out of the allowed range of dates
            if (e.EventType == TimeLineEventType.FirstVisibleTimeChanged)
            {
                // The sum is taken in double so that adding the visible duration to a late first
                // time cannot overflow DateTime; exceeding MaxValue.Ticks means the last visible
                // time would fall past the end of the calendar.
                double first = e.FirstVisibleTime.Ticks + VisibleDuration.Ticks;
                if (first > DateTime.MaxValue.Ticks)
                {
                    // The first time is clamped so the window ends at DateTime.MaxValue, or pinned
                    // to MinValue when the duration alone is longer than the whole range; the
                    // handler rewrites e.FirstVisibleTime before listeners see it.
                    e.FirstVisibleTime = DateTime.MaxValue.Ticks - VisibleDuration.Ticks < DateTime.MinValue.Ticks ? DateTime.MinValue : DateTime.MaxValue - VisibleDuration;
                }
            }
            OnTimeLineChanging(e);
        }

        private void TimeLineHasChanged(Object sender, TimeLineChangeEventArgs e)
        {
            // Any time line change can move every date, so all cached pixel positions are dropped.
            ClearLocationCache();
            OnTimeLineChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="VisibleDurationChanged"/> event.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", MessageId = "System.Windows.Forms.SendKeys.Send(System.String)")]
        protected virtual void OnVisibleDurationChanged(EventArgs e)
        {
            // notify
            if ( VisibleDurationChanged != null) VisibleDurationChanged(this, e);

            // control global visible times
            double first = FirstVisibleTime.Ticks + VisibleDuration.Ticks;
            // The same overflow guard as in the scrolling handler, applied after a width or
            // duration change, since a wider window can push the end past DateTime.MaxValue
            // without any scroll.
            if (first > DateTime.MaxValue.Ticks)
            {
                DateTime newFirstTime = DateTime.MaxValue.Ticks - VisibleDuration.Ticks < DateTime.MinValue.Ticks ? DateTime.MinValue : DateTime.MaxValue - VisibleDuration;
                // When the clamped start collapses to MinValue the duration itself cannot fit, so
                // the end is set to MaxValue instead of moving the start.
                if (newFirstTime > DateTime.MinValue) 
                    FirstVisibleTime = newFirstTime;
                else
                    LastVisibleTime = DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Raises the <see cref="BorderStyleChanged"/> event.
        /// </summary>
        protected virtual void OnBorderStyleChanged(EventArgs e)
        {
            // invalidate the time rectangle "border" surface
            OnTimeRectangleChanged(e);
            
            // fire event
            if ( BorderStyleChanged != null ) BorderStyleChanged(this, e);
        }

        /// <summary>
        /// Raises the <see cref="TimeLineChanging"/> event.
        /// </summary>
        protected virtual void OnTimeLineChanging(TimeLineChangeEventArgs e)
        {
            if ( TimeLineChanging != null) TimeLineChanging(this, e);
        }

        /// <summary>
        /// Raises the <see cref="TimeLineChanged"/> event.
        /// </summary>
        protected virtual void OnTimeLineChanged()
        {
            TimeLineChangeEventArgs e = new TimeLineChangeEventArgs();
            OnTimeLineChanged(e);
        }

        internal void RaiseTimeLineChanged(TimeLineChangeEventArgs e)
        {
            if (TimeLineChanged != null) TimeLineChanged(this, e);
        }

        /// <summary>
        /// Raises the <see cref="TimeLineChanged"/> event.
        /// </summary>
        protected virtual void OnTimeLineChanged(TimeLineChangeEventArgs e)
        {
            InternalInvalidate();

            // asynchronous update is needed in scrolling mode as MouseCapture is likely to remain
            // so we need to force updating to show something consistent for the users
            if (TimeLine.Adjusting) InternalUpdate();

            // Visible duration has changed according to VisibleDuration ...
            if (e.EventType == TimeLineEventType.ConversionChanged || !TimeLine.IsLinear)
                OnVisibleDurationChanged(EventArgs.Empty);

            RaiseTimeLineChanged(e);
        }
        #endregion
        
        ////////////////////////////
        #region Time location
        ////////////////////////////

        private Hashtable _timeLocationCache = new Hashtable();
        private DateTime _firstVisibleTimeCache = DateTime.Now;

        /// <summary>
        /// Gets the date and time that is represented by the specified point in client coordinates.
        /// </summary>
        public DateTime GetTime(int x)
        {
            // Converts a client x into units from the first visible time; in RTL the distance is
            // counted from the right edge, so x = Right maps to FirstVisibleTime.
            x = (_rightToLeft ? TimeRectangle.Right - x : x - TimeRectangle.X);
            return GetTime(FirstVisibleTime, x);
        }

        private void ClearLocationCache()
        {
            _timeLocationCache.Clear();
            _firstVisibleTimeCache = FirstVisibleTime;
        }

        /// <summary>
        /// Gets the bounds of a time interval represented in client coordinates.
        /// </summary>
        public double GetLocation(DateTime time)
        {
            double pos;
            double posOfTimeInClient;
            if (_printing)
                pos = _printContext.GetUnits(_printContext.StartTime, time);
            else
            {
                DateTime FirstVisibleTime = this.FirstVisibleTime;
                // Cached locations are only valid for the first visible time they were computed
                // against; after a scroll the cache is bypassed until ClearLocationCache resets
                // the anchor.
                if (_firstVisibleTimeCache.Ticks == FirstVisibleTime.Ticks)
                {
                    object cachedLocation = _timeLocationCache[time];
                    if (cachedLocation != null)
                        return (double) cachedLocation;
                }
                pos = _timeLine.GetUnits(FirstVisibleTime, time);
            }
            // Positions are measured from the left edge of the time rectangle, or back from its
            // right edge in right-to-left layout; for example pos 30 with X 10 gives 40, and with
            // Right 200 in RTL gives 170.
            posOfTimeInClient = _rightToLeft ? TimeRectangle.Right - pos : pos + TimeRectangle.X;
            // Flooring snaps to whole pixels, so neighbouring intervals share an exact boundary;
            // 40.7 becomes 40.
            double result = System.Math.Floor(posOfTimeInClient);
            // Print positions are never cached because they use the print context's start time and
            // rectangle, which would poison the on-screen cache.
            if (!_printing)
                _timeLocationCache[time] = result;
            return result;
        }

        /// <summary>
        /// Gets the width of the interval between two dates.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public float GetSizeOf(DateTime startTime, DateTime endTime)
        {
            return GetIntervalBounds(startTime, endTime).Width;
        }

        /// <summary>
        /// Gets the width of a DateTime Interval
        /// </summary>
        /// <param name="interval">A DateTime interval</param>
        /// <returns></returns>
        public float GetSizeOf(DateTimeInterval interval)
        {
            return GetIntervalBounds(interval).Width;
        }

        /// <summary>
        /// Gets the bounds of a time interval represented in client coordinates.
        /// </summary>
        public RectangleF GetIntervalBounds(DateTimeInterval interval)
        {
            float pos1 = (float)GetLocation(interval.Start);
            float pos2 = (float)GetLocation(interval.End);
            // In RTL the end lies to the left of the start, so pos2 becomes the left edge and the
            // width is taken as an absolute value.
            return new RectangleF(_rightToLeft ? pos2 : pos1, TimeRectangle.Y, Math.Abs(pos2 - pos1), TimeRectangle.Height);
        }
        /// <summary>
        /// Gets the bounds of a time interval represented in client coordinates.
        /// </summary>
        public RectangleF GetIntervalBounds(DateTime startTime, DateTime endTime)
        {
            return GetIntervalBounds(new DateTimeInterval(startTime, endTime));
        }
        #endregion

        ///////////////////////////////////////////////
        #region Control Appearance
        ///////////////////////////////////////////////

        /// <summary>
        /// Gets the creation parameters of the underlying window.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // With visual styles the Fixed3D border becomes a plain WS_BORDER, which the
                // WM_NCPAINT handling repaints flat; without them the classic client edge is used.
                if ( Application.RenderWithVisualStyles && _borderStyle == BorderStyle.Fixed3D) cp.Style |= 0x00800000; // WS_BORDER
                else
                {
                    switch(_borderStyle)
                    {
                    case BorderStyle.FixedSingle:
                        cp.Style |= 0x00800000; // WS_BORDER
                        break;
                    case BorderStyle.Fixed3D:
                        cp.ExStyle |= 0x00000200; // WS_EX_CLIENTEDGE
                        break;
                    }
                }
                return cp;
            }
        }

        
        /// <summary>
        /// Handles the resize messages.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // force time line parameters recomputation
            base.OnResize(e);
            InternalInvalidate();
            OnTimeRectangleChanged(EventArgs.Empty) ;
        }
        
        /// <summary>
        /// Applies the cached visible duration once the control is created.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Applies a duration cached before creation, unless EndInit is still expected to apply
            // it.
            if ( !IsInitializing && _duration > TimeSpan.Zero)
            {
                VisibleDuration = _duration;
                _duration = TimeSpan.Zero;
            }

            // recompute the visible width
            OnTimeRectangleChanged(EventArgs.Empty);
        }
        #endregion

        #region Printing

        internal bool _printing;
        private PrintContext _printContext;

        internal PrintContext PrintingContext
        {
            get
            {
                return _printContext; 
            }
            set
            {
                _printContext = value;
                // A non-null context switches every time query to print mode until the context is
                // cleared.
                _printing = (value == null) ? false : true;
            }
        }

        internal class PrintContext
        {
            internal PrintContext (TimePrintContext timeContext, Rectangle clientRect, int rowCount)
            {
                _timeContext = timeContext;
                _clientRect = clientRect;
                _rowCount = rowCount;
            }

            internal Rectangle ClientRect
            {
                get
                {
                    return _clientRect;
                }
            }
            internal int RowCount
            {
                get
                {
                    return _rowCount;
                }
            }

            internal DateTime StartTime
            {
                get
                {
                    return _timeContext.StartTime;
                }
            }

            internal DateTime EndTime
            {
                get
                {
                    return _timeContext.EndTime;
                }
            }

            internal ITimeLine TimeLine
            {
                get
                {
                    return _timeContext.TimeLine;
                }
            }

            internal float GetUnits (DateTime reference, DateTime time)
            {
                return (float) _timeContext.TimeLine.GetUnits(reference, time);
            }

            internal DateTime GetTime (DateTime reference, double units)
            {
                return _timeContext.TimeLine.GetTime(reference, units);
            }

            private TimePrintContext _timeContext;
            private Rectangle _clientRect;
            private int _rowCount;
        }

        internal bool IsPrinting()
        {
            return _printing;
        }
        #endregion
    }
}
