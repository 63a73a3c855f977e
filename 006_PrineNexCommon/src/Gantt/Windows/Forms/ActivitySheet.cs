/*
 * Implements a Gantt chart control in which each row shows one activity as a set of styled bars,
 * with constraint links drawn between rows and mouse gestures for editing. Model events
 * (activities, constraints, reservations) feed into repainting of rows or link bounds, style cache
 * resets, row resizing and updates to the ConstraintsCache. Painting draws each row's bar styles,
 * then the links (through the cache on screen, or every model constraint while printing), then the
 * feedback for any gesture in progress. A gesture starts in OnMouseDown with a pending-click flag.
 * OnMouseMove turns it into a move or resize, a constraint creation, or a row selection once the
 * pointer passes the drag threshold. OnMouseUp calls StopInteraction, which applies or discards
 * the result; all of these share the bit set in _flags and the click fields.
 */
namespace PrineNex.Common.Gantt.Windows.Forms {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Security.Permissions;
    using System.Text;

    using System.Windows.Forms;

    using PrineNex.Common.Gantt.Data;
    using Internal;
    using Internal.Drawing;
    using PrineNex.Common.Internal.Expressions;
    using static PrineNex.Common.Resources.IQResourceManager;

    /// <summary>
    /// Displays a chart where each line displays an activity bar along the time.
    /// The component must be connected to an activity table.
    /// </summary>
    [
    Description("Displays a chart where each line displays an activity bar along the time. The component must be connected to an activity table.")
    ]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class ActivitySheet : GanttSheet 
    {
        /// <summary>
        /// Length in pixels of a link's arrowhead along the link direction; the arrowhead's
        /// half-width is a fixed 3 pixels in GetConstraintLinkPath.
        /// </summary>
        private const int linkArrowSize = 6;
        /// <summary>
        /// Horizontal distance a link runs out from a bar edge before it turns. GetConstraintBounds
        /// also widens the link bounds by this amount on both sides so that repaints cover those
        /// stubs.
        /// </summary>
        internal const float constraintLinkOffset = 10f;

        /// <summary>
        /// Bits of _flags. InteractionStart, CreatingConstraint, MovingActivity and SelectingRows
        /// mark the gesture phase. The mouse handlers clear the current phase bit before they set
        /// the next one. CanCreateConstraint backs the public property of that name.
        /// </summary>
        private const UInt16 FlagMovingActivity = 1 << 0;
        private const UInt16 FlagCanCreateConstraint = 1 << 1;
        private const UInt16 FlagCreatingConstraint = 1 << 2;
        private const UInt16 FlagInteractionStart = 1 << 3;
        /// <summary>
        /// Set while a non-instant move is dragged more than three bar heights away vertically; it
        /// hides the ghost and stops the release from applying the edit.
        /// </summary>
        private const UInt16 FlagMoveAborted = 1 << 4;
        private const UInt16 FlagSelectingRows = 1 << 5;

        private bool _constraintsOwnerDraw;
        /// <summary>
        /// Color.Empty means no explicit color was set, so ConstraintsColor falls back to
        /// ForeColor.
        /// </summary>
        private Color _constraintsColor = Color.Empty;
        private ConstraintLinkStyle _constraintLinkStyle = ConstraintLinkStyle.Direct;
        /// <summary>
        /// LinkCursor is the default; ShouldSerializeCreateConstraintCursor and
        /// ResetCreateConstraintCursor both compare against it.
        /// </summary>
        private Cursor _createConstraintCursor = LinkCursor;
        /// <summary>
        /// TimeLine.Adjusting as it was at mouse down; every branch of StopInteraction puts this
        /// value back.
        /// </summary>
        private bool _oldTimeLineAdjusting;

        /// <summary>
        /// The raw tooltip text and its parsed Expression are kept in step by the ConstraintToolTip
        /// setter; the evaluation context is created lazily and reused for every constraint.
        /// </summary>
        private string _constraintTooltip;
        private Expression _constraintTooltipExpression;
        private GanttEvaluationContext _constraintTooltipContext = null;

        /// <summary>
        /// Holds all the bit flags above; it is read and written only through GetFlag and SetFlag.
        /// </summary>
        private UInt16 _flags = 0;

        /// <summary>
        /// Both painting and hit testing of links on screen go through this cache for the visible
        /// row range. Constraint add and delete events update it, and model changes, constraint
        /// resets and row collection changes invalidate it.
        /// </summary>
        private ConstraintsCache _cache;

        /// <summary>
        /// Default tooltip expression that joins the constraint's Type, FromActivity and ToActivity
        /// with $-prefixed names; ShouldSerializeConstraintToolTip compares the current text
        /// against this string.
        /// </summary>
        private static string _defaultConstraintToolTip = "$constraint + ' : ' + Type + '\\n' + $from + ' : ' + FromActivity + '\\n' + $to + ' : ' + ToActivity";

        // ActivityBarStyle.EditAction 
        private ActivityBarStyle.EditAction _activityInteractionMode;
        /// <summary>
        /// The style's time interval at mouse down. Drag offsets are added to its start or end
        /// location, and in ghost mode it is reported as the old interval when the edit is
        /// committed.
        /// </summary>
        private DateTimeInterval _initialTimeInterval;
        // for constraintCreation
        private DateTime _constraintCreationTime;
        /// <summary>
        /// Pointer time and Y of the live end of the constraint guide line;
        /// PaintCreateConstraintInteractionGhost draws to this point.
        /// </summary>
        private int _constraintCreationY;

        // the current activity affected by the interaction
        private IActivity _interactionActivity;
        /// <summary>
        /// Which style and which part of it was hit at mouse down; the edit action and every style
        /// setter call during the gesture use it.
        /// </summary>
        private ActivityBarStyle.HitTestInfo _interactionActivityBarStyleInfo;

        // the destination activity (target of constraint or reservation)
        private ActivityBarStyle.HitTestInfo _constraintCreationDestinationBarStyleInfo;

        // mouse down info
        private DateTime _clickTime;
        /// <summary>
        /// Bounds of the pressed style's bar at mouse down. The ghost borrows its Y and Height, and
        /// three times its height is the vertical distance that aborts a move.
        /// </summary>
        private RectangleF _clickedActivityBarBounds;
        /// <summary>
        /// Client-space point of the press; the drag threshold and the start of the constraint
        /// guide line are measured from it.
        /// </summary>
        private Point _clickPoint;
        /// <summary>
        /// Vertical scroll offset at the press. The guide line start is shifted by the change in
        /// offset since then, so it stays on the pressed bar while the sheet scrolls.
        /// </summary>
        private int _clickVerticalOffset;

        // ghosting
        private DateTimeInterval _ghostTimeInterval;

        // the destination activity (target of constraint or reservation)
        private IActivity _constraintCreationDestination;

            
        // CONSTRUCTOR METHODS /////////////////////////////////////////////////
        
        /// <summary>
        /// The constructor. Initializes all caches.
        /// </summary>
        public ActivitySheet() {
            // The row collection subclass invalidates the constraints cache whenever rows are
            // inserted, removed or cleared.
            _rows = new ActivitySheet.ActivitySheetRowCollection(this);

            _constraintTooltip = _defaultConstraintToolTip;
            // Parsed once here; after that, only the ConstraintToolTip setter re-parses the
            // expression.
            _constraintTooltipExpression = new Expression(_constraintTooltip);
            
            // Going through the property sets the flag bit and raises CanCreateConstraintChanged,
            // which no handler can be attached to yet.
            CanCreateConstraint = true;

            // The cache keeps a reference to this sheet and calls back into PaintConstraint and
            // HitTestConstraint for each link it handles.
            _cache = new ConstraintsCache(this);
        }

        // FIELD METHODS ////////////////////////////////////////////////////////
        private void SetFlag(UInt16 flag, bool value) {
            // OR sets the bit. AND with the complement clears it, and the cast is needed because ~
            // on a UInt16 yields an int.
            if (value) _flags |= flag; 
            else _flags = (UInt16) (_flags & ~flag);
        }

        private bool GetFlag(UInt16 flag) {
            // True if any bit of the mask is set; every caller passes a single flag, so this tests
            // that one flag.
            return (_flags & flag) != 0;
        }

        // INHERITED METHODS ////////////////////////////////////////////////

        /// <summary>
		/// Creates the default activity bar styles.
		/// </summary>
		protected override void CreateDefaultBarStyles() {
            // activity style
            ActivityBarStyle activityDefStyle = new ActivityBarStyle();
            // Four default styles are registered in this order: a plain bar for "Normal", a
            // thinner progress bar for "Normal" that ends at WorkComplete, a black summary bar for
            // "IsSummary", and a diamond milestone for "Milestone".
            activityDefStyle.RightText.Value = "Reservations";
			activityDefStyle.Name = StringResources.GetString("ActivityStyleName");
			activityDefStyle.StyleFor = "Normal";
			this.ActivityBarStyles.Add(activityDefStyle);

			// progress style
			ActivityBarStyle progressStyle = new ActivityBarStyle();
			progressStyle.Name = StringResources.GetString("ProgressStyleName");
			progressStyle.StyleFor = "Normal";
			// Top and bottom margins narrow the progress bar inside the row, so it shows within
			// the plain bar painted by the first style.
			progressStyle.Bar.TopMargin = .25f;
			progressStyle.Bar.BottomMargin = .25f;
			// The progress bar's end follows WorkComplete and is dragged with the percent cursor.
			// CanEditFromProperty is false, so only its end can be edited.
			progressStyle.ToProperty = "WorkComplete";
			progressStyle.Bar.Color = Color.ForestGreen;
			progressStyle.ToPropertyCursor = PercentCursor;
			progressStyle.CanEditFromProperty = false;
			this.ActivityBarStyles.Add(progressStyle);

			// summary style
			ActivityBarStyle summaryStyle = new ActivityBarStyle();
			summaryStyle.Name = StringResources.GetString("SummaryStyleName");
			summaryStyle.StyleFor = "IsSummary";
			summaryStyle.Bar.Color = Color.Black;
			summaryStyle.Bar.BorderColor = Color.Black;
			summaryStyle.Bar.BottomMargin = .5f;
			summaryStyle.StartSymbol.Color = Color.Black;
			summaryStyle.StartSymbol.BorderColor = Color.Black;
			summaryStyle.EndSymbol.Color = Color.Black;
			summaryStyle.EndSymbol.BorderColor = Color.Black;
			// Both end symbols of the summary bar use the down-pointing pentagon shape, in black
			// to match the bar.
			summaryStyle.StartSymbol.Shape = BarSymbolShape.DownPentagon;
			summaryStyle.EndSymbol.Shape = BarSymbolShape.DownPentagon;
			this.ActivityBarStyles.Add(summaryStyle);

			// milestone style
			ActivityBarStyle milestoneStyle = new ActivityBarStyle();
			milestoneStyle.Name = StringResources.GetString("MilestoneStyleName");
			// The milestone ends at StartTime, the same property as its start, and shows its start
			// date as right-hand text through the {StartTime:m} format.
			milestoneStyle.ToProperty = "StartTime";
			milestoneStyle.StyleFor = "Milestone";
			milestoneStyle.Bar.TopMargin = 1;
			milestoneStyle.RightText.Value = "{StartTime:m}";
			milestoneStyle.StartSymbol.Color = Color.Black;
			milestoneStyle.StartSymbol.BorderColor = Color.Black;
			milestoneStyle.StartSymbol.Shape = BarSymbolShape.Diamond;
			this.ActivityBarStyles.Add(milestoneStyle);
		}

        /// <summary>
        /// Indicates if the user will handle the painting and hit testing of 
        /// constraint links.
        /// </summary>
        [
        Category("Behavior"),
        Description("Indicates if the user will handle the painting and hit testing of constraint links."),
        DefaultValue(false),
        Localizable(true)
        ]
        public bool ConstraintsOwnerDraw {
            get {
                return _constraintsOwnerDraw;
            }
            set {
                // Only a real change repaints the control and raises the change event; assigning
                // the same value again does nothing.
                if (_constraintsOwnerDraw != value) {
                    _constraintsOwnerDraw = value;
                    InternalInvalidate();
                    OnConstraintsOwnerDrawChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the ConstraintsOwnerDraw property is changed
        /// on the control.
        /// </summary>
        [
        Category("Property Changed"),
        Description("Occurs when the ConstraintsOwnerDraw property is changed on the control.")
        ]
        public event EventHandler ConstraintsOwnerDrawChanged {
            add {
                // Handlers are stored in the component's Events list under a private static key,
                // and FireEvent reads them back with that key.
                Events.AddHandler(EventConstraintsOwnerDrawChanged, value);
            }
            remove {
                Events.RemoveHandler(EventConstraintsOwnerDrawChanged, value);
            }
        }

        static readonly object EventConstraintsOwnerDrawChanged = new object();

        /// <summary>
        /// Raises the OnConstraintsOwnerDrawChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected virtual void OnConstraintsOwnerDrawChanged(EventArgs e) {
            // FireEvent is a no-op when no handler was registered for this key.
            FireEvent(EventConstraintsOwnerDrawChanged, e);
        }

        /// <summary>
        /// Called from PaintConstraint for each link in owner-draw mode, with a shared args
        /// instance that is initialized before and cleaned after each call.
        /// </summary>
        protected virtual void OnDrawConstraintLink(DrawConstraintLinkEventArgs e) {
            if (DrawConstraintLink != null)
                DrawConstraintLink(this, e);
        }

        /// <summary>
        /// Called from HitTestConstraint in owner-draw mode; the handler reports a hit through the
        /// args' HitTest property.
        /// </summary>
        protected virtual void OnHitTestConstraintLink(HitTestConstraintLinkEventArgs e) {
            if (HitTestConstraintLink != null)
                HitTestConstraintLink(this, e);
        }

        /// <summary>
        /// Looks up the delegate registered under the key and invokes it with this control as
        /// sender. The list returns null for a key that has no handlers, so nothing runs.
        /// </summary>
        private void FireEvent(Object key, EventArgs e) {
			// Get the event using the key
			EventHandler eventHandler = (EventHandler) Events[key];

            if (eventHandler != null)
                eventHandler(this, e);
        }

        private bool ConstraintsVisible()
        {
            // Only the None style hides links. Bounds, invalidation, hit testing and painting of
            // constraints are all skipped while it is set.
            return ConstraintLinkStyle != ConstraintLinkStyle.None;
        }

        /// <summary>
        /// The style of constraint links between activities.
        /// </summary>
        [
        Category("Appearance"),
        Description("The style of constraint links between activities."),
        DefaultValue(ConstraintLinkStyle.Direct)
        ]
        public ConstraintLinkStyle ConstraintLinkStyle {
            get {
                return _constraintLinkStyle;
            }
            set {
                // A style change can change the shape of every link, so the whole control is
                // repainted, not single links.
                if (this._constraintLinkStyle != value) {
                    _constraintLinkStyle = value;
                    InternalInvalidate();
                    OnConstraintLinkStyleChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the ConstraintLinkStyle property is changed
        /// on the control.
        /// </summary>
        [
        Category("Property Changed"),
        Description("Occurs when the ConstraintLinkStyle property is changed on the control.")
        ]
        public event EventHandler ConstraintLinkStyleChanged {
            add {
                Events.AddHandler(EventConstraintLinkStyleChanged, value);
            }
            remove {
                Events.RemoveHandler(EventConstraintLinkStyleChanged, value);
            }
        }

        static readonly object EventConstraintLinkStyleChanged = new object();

        /// <summary>
        /// Raises the OnConstraintLinkStyleChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected virtual void OnConstraintLinkStyleChanged(EventArgs e) {
            FireEvent(EventConstraintLinkStyleChanged, e);
        }

        /// <summary>
        /// Raises the ForeColorChanged event.
        /// </summary>
        /// <remarks>Added to change the rendering color of constraint lines when the ForeColor of
        /// the control is changed.
        /// Calling the base class OnForeColorChanged method causes the control to be repainted using
        /// the new color.
        /// </remarks>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected override void OnForeColorChanged(EventArgs e){
            // With no explicit constraint color, the links' effective color is ForeColor, so they
            // are repainted and ConstraintsColorChanged is raised as well.
            base.OnForeColorChanged(e);
		    //if the ConstraintsColor wasn't changed seperately, inform chart
            if (_constraintsColor == Color.Empty){
                if (ConstraintsVisible()) InternalInvalidate();
                OnConstraintsColorChanged(EventArgs.Empty);
            }
	    }

        /// <summary>
        /// The color of constraint links.
        /// </summary>
        [
        Description("The color of constraint links."),
        Category("Colors"),
        AmbientValue(typeof(Color), "")
        ]
        public Color ConstraintsColor {
            get {
                // Reading while no color is set returns the current ForeColor, so the getter never
                // returns Color.Empty.
                if (_constraintsColor == Color.Empty)
                    return ForeColor;

                return _constraintsColor;
            }
            set {
                // The stored field is compared, not the effective color. Assigning Color.Empty
                // therefore returns the links to following ForeColor.
                if (_constraintsColor != value) {
                    _constraintsColor = value;
                    if (ConstraintsVisible()) InternalInvalidate();
                    OnConstraintsColorChanged(EventArgs.Empty);
                }
            }
        }
	
        /// <summary>
        /// The designer writes the color only when one was set explicitly, not when it follows
        /// ForeColor.
        /// </summary>
        internal bool ShouldSerializeConstraintsColor() {
            return _constraintsColor != Color.Empty;
        }

        /// <summary>
        /// Occurs when the ConstraintsColor property is changed
        /// on the control.
        /// </summary>
        [
        Category("Property Changed"),
        Description("Occurs when the ConstraintsColor property is changed on the control.")
        ]
        public event EventHandler ConstraintsColorChanged {
            add {
                Events.AddHandler(EventConstraintsColorChanged, value);
            }
            remove {
                Events.RemoveHandler(EventConstraintsColorChanged, value);
            }
        }

        static readonly object EventConstraintsColorChanged = new object();

        /// <summary>
        /// Raises the OnConstraintsColorChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected virtual void OnConstraintsColorChanged(EventArgs e) {
            FireEvent(EventConstraintsColorChanged, e);
        }
        
        /// <summary>
        /// The row controller for this activity sheet.
        /// </summary>
        [
        Category("Data"),
        Description("The row controller for this activity sheet."),
        DefaultValue(null)
        ]
        public new IActivityRowController RowController {
            get {
                // The cast is valid because OnGanttRowControllerChanging rejects every non-null
                // controller that does not implement IActivityRowController.
                return (IActivityRowController) base.RowController;
            }
            set {
                base.RowController = value;
            }
        }
        /// <summary>
        /// Gets the index of the the row displaying the specified activity.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <returns>Returns the row index
        /// or -1 if no row displays the activity
        /// or the row controller is null.</returns>
        public int GetRowIndex(IActivity activity) {
            // Returns -1 when no row controller is set; otherwise the controller decides, and it
            // also returns -1 for activities not shown in any row.
            IActivityRowController rc = RowController;

            if (rc == null)
                return -1;

            return rc.IndexOfRow(activity);
        }

        /// <summary>
        /// Gets the activity being displayed by
        /// the row of the specified index.
        /// </summary>
        /// <param name="rowIndex">The index of the row for which
        /// the activity should be retrieved.</param>
        /// <returns>The activity being displayed by the specified row.
        /// If the row controller is null, this method returns null.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">rowIndex
        /// is out of range.</exception>
        public IActivity GetActivityAt(int rowIndex) {
            // With no row controller this returns null, so callers such as AutoResizeRow and
            // PaintRow treat the row as empty.
            IActivityRowController rc = RowController;

            if (rc == null)
                return null;

            return rc.GetActivityAt(rowIndex);
        }
	
        protected override void OnGanttRowControllerChanging(IGanttRowController rowController) {
            // The check runs before the base handler, so an unsuitable controller throws before
            // any switch takes place.
            if (rowController != null && !(rowController is IActivityRowController))
                throw new NotSupportedException("The row controller must implement IActivityRowController");
            base.OnGanttRowControllerChanging(rowController);
        }

        /// <summary>
        /// Raises the <see cref="GanttModelChanging"/> event.
        /// </summary>
        protected override void OnGanttModelChanging() {
            // References into the current model (tooltip target, dragged activity, constraint
            // destination and their hit infos) are cleared, and the link cache is invalidated,
            // before the model is replaced.
            _tooltipObject = null;

            _interactionActivity = null;
            _interactionActivityBarStyleInfo.Reset();

            _constraintCreationDestination = null;
            _constraintCreationDestinationBarStyleInfo.Reset();

            InvalidateConstraintsCache();

            base.OnGanttModelChanging();
            
            // The six handlers are detached from GanttModel here and OnGanttModelChanged attaches
            // the same six, so every subscription gets a matching removal.
            if (GanttModel != null) {
                GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
                GanttModel.ActivitiesChanging -= new ActivitiesChangeEventHandler(ActivitiesChanging);
                GanttModel.ConstraintsChanged -= new ConstraintsChangeEventHandler(ConstraintsChanged);
                GanttModel.ConstraintsChanging -= new ConstraintsChangeEventHandler(ConstraintsChanging);
                GanttModel.ReservationsChanging -= new ReservationsChangeEventHandler(ReservationsChanging);
                GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
            }
        }
        
        protected override void OnGanttModelChanged() {
            base.OnGanttModelChanged();

            if (GanttModel != null) {
                // Subscribes after the base has handled the change, so these handlers are attached
                // to the model that is set by then.
                GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
                GanttModel.ActivitiesChanging += new ActivitiesChangeEventHandler(ActivitiesChanging);
                GanttModel.ConstraintsChanged += new ConstraintsChangeEventHandler(ConstraintsChanged);
                GanttModel.ConstraintsChanging += new ConstraintsChangeEventHandler(ConstraintsChanging);
                GanttModel.ReservationsChanging += new ReservationsChangeEventHandler(ReservationsChanging);
                GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
            }
        }

        /// <summary>
        /// Row heights are recomputed only when AutoSizedRows is on; otherwise rows keep the
        /// heights they were given.
        /// </summary>
        internal override void CheckRowSizes() {
            if (AutoSizedRows) AutoResizeRows();
        }
        
        private void AutoResizeRows() {
            // BeginUpdate and EndUpdate around the loop batch the row height changes, so the rows
            // are not laid out again one by one.
            BeginUpdate();

            for (int i=0; i<RowCount; i++) 
                AutoResizeRow(i);

            EndUpdate();
        }

	    private void AutoResizeRow(int rowIndex) {
            // Rows with no activity or no matching styles keep their height. Otherwise the height
            // comes from GetStyleHeight over the row's styles.
            IActivity activity = GetActivityAt(rowIndex);
            if (activity == null) return;

            ActivityBarStyleCollection styles = GetActivityBarStyles(activity);
            if (styles == null) return;

            int height = GetStyleHeight(styles, 4);

            // set the row height
            SetRowHeight(rowIndex, height);
        }

        private void ActivitiesRemoved(ICollection<IActivity> activities) {
            // Walks the removed activities and, depth first, all their children, dropping each
            // one's cached bar styles.
            foreach (IActivity activity in activities) {
                // invalidate all styles
                ResetActivityBarStyleCache(activity);

                // recurse children
                if (activity.ChildActivities.Count != 0) ActivitiesRemoved(activity.ChildActivities);
            }
        }

        private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e) {
            // The cached tooltip target is cleared first because it may refer to a changed or
            // removed activity.
            _tooltipObject = null;
            // If the dragged activity was removed from the model, the gesture is ended without
            // validation so that no field points to a deleted activity.
            if (_interactionActivity != null && !_interactionActivity.IsInModel)
                StopInteraction(false);
            
            switch (e.Action) {
                case ActivitiesAction.Delete:
                    // A activity or one of its childrens was removed. 
                    // We have to remove all related BarStyleCaches.
                    // We can't call ActivityChanged recursively because it is invoked
                    // for every deleted activity after it was already removed from the
                    // sheets data.
                    ActivitiesRemoved(e.Children);
                    break;
                case ActivitiesAction.Add:
                    // Only rows the controller already shows are resized; an added activity
                    // without a row yields -1 and is skipped.
                    if (AutoSizedRows) {
                        // The ActivityChanged method might be called once for
                        // each new activity before the activity is actually added.
                        // This would lead to the row index being -1.
                        // Therefore the event args arriving here contain a 
                        // list of activities which are really added to the
                        // data.
                        foreach (IActivity activity in e.Children) {
                            int rowIndex = GetRowIndex(activity);
                            if (rowIndex != -1) 
                                AutoResizeRow(rowIndex);
                        }
                    }
                    break;
                case ActivitiesAction.PropertyChange:
                    // The activity's cached styles are dropped so that they are looked up again
                    // for its new property values before resizing or painting.
                    ResetActivityBarStyleCache(e.Activity);

                    if (AutoSizedRows) {
                        int rowIndex = GetRowIndex(e.Activity);
                        if (rowIndex != -1) 
                            AutoResizeRow(rowIndex);
                    }

                    // While the activity reports Adjusting, the repaint after the change is
                    // skipped. ActivitiesChanging has already invalidated its old area. During a
                    // move, InternalUpdate repaints at once so the bar follows the pointer.
                    if (! e.Activity.Adjusting) {
                        InvalidateActivity(e.Activity);
                        if (GetFlag(FlagMovingActivity))
                            InternalUpdate();
                    }
                    break;
                default:
                    // Any other action (for example a reset) drops every cached style, resizes all
                    // rows when auto-sizing, and repaints the whole control.
                    ResetActivityBarStylesCache();

                    if (AutoSizedRows)
                        AutoResizeRows();

                    InternalInvalidate();
                    break;
            }
        }

        private void ActivitiesChanging(object sender, ActivitiesChangeEventArgs e) {
            // Invalidating before a property change marks the activity's old area, so it is
            // erased; ActivitiesChanged then marks the new area.
            switch (e.Action) {
                case ActivitiesAction.PropertyChange:
                    InvalidateActivity(e.Activity);
                    break;
            }
        }
        
        private void ConstraintsChanged(object sender, ConstraintsChangeEventArgs e) {
            // Batches of 20 or more trigger one full repaint instead of per-link invalidation. For
            // example, 25 added constraints cause one InternalInvalidate and 25 cache adds, while
            // 3 cause 3 cache adds, each followed by an InvalidateConstraint.
            _tooltipObject = null;

            switch (e.Action) {
                case ConstraintsAction.Add:
                    if (e.Constraints.Length >= 20) InternalInvalidate();
                    foreach (IConstraint constraint in e.Constraints) {
                        _cache.Add(constraint);
                        if (e.Constraints.Length < 20) InvalidateConstraint(constraint);
                    }
                    break;
                // Delete is handled in ConstraintsChanging
                case ConstraintsAction.PropertyChange:
                    InvalidateConstraint(e.Constraint);
                    break;
                case ConstraintsAction.Reset:
                    // A reset rebuilds nothing here; the cache is only marked invalid and the
                    // whole control repaints.
                    InvalidateConstraintsCache();
                    InternalInvalidate();
                    break;
            }
        }

        private void ConstraintsChanging(object sender, ConstraintsChangeEventArgs e) {
            switch (e.Action) {
                // Deletion is handled before the change, while both ends of each link still
                // resolve to rows, so their bounds can be invalidated before the link leaves the
                // cache.
                case ConstraintsAction.Delete:
                    if (e.Constraints.Length >= 20) InternalInvalidate();
                    foreach (IConstraint constraint in e.Constraints) {
                        if (e.Constraints.Length < 20) InvalidateConstraint(constraint);
                        _cache.Remove(constraint);
                    }
                    break;
                case ConstraintsAction.PropertyChange:
                    InvalidateConstraint(e.Constraint);
                    break;
            }
        }

        private void ReservationsChanging(object sender, ReservationsChangeEventArgs e) {
            // Resets and batches of 20 or more are skipped here because ReservationsChanged
            // repaints the whole control for them. Smaller batches invalidate each reservation's
            // activity at its old state.
            if (e.Action != ReservationsAction.Reset && e.Reservations.Length < 20) {
                foreach (IReservation reservation in e.Reservations)
                    InvalidateActivity(reservation.Activity);
            }
        }

        private void ReservationsChanged(object sender, ReservationsChangeEventArgs e) {
            // After the change, small batches invalidate each affected activity again so the new
            // state is drawn; resets and large batches repaint everything.
            if (e.Action == ReservationsAction.Reset || e.Reservations.Length >= 20) InternalInvalidate();
            else foreach (IReservation reservation in e.Reservations) 
                InvalidateActivity(reservation.Activity);
        }

        // used for landscape since grid rects and bar rects have different constraints
        private RectangleF GetStrictActivityBounds(IActivity activity, ActivityBarStyle style, int row) {
            // Returns the bar and symbol bounds of one style only, at the row position with
            // alignment applied. The mouse-down code uses it for the ghost's vertical extent and
            // the move-abort distance.
            RectangleF result;

            using(Graphics g = CreateGraphics()) {
                ActivityBarStyleCollection styles = GetActivityBarStyles(activity);
                result = style.GetBarAndSymbolBounds(g, activity, this, GetRowPositionWithAlignment(row, styles));
            }
            return result;
        }

        /// <summary>
        /// Returns the bounds of the specified activity, not including the bounds of
        /// constraints.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <returns>The unclipped bounds or <see cref="RectangleF.Empty"/> if the activity
        /// is not visible.</returns>
        public RectangleF GetActivityBounds(IActivity activity) {
            // Creates a Graphics for the measurement and disposes it; the overload that takes a
            // Graphics avoids this when one is already available.
            using (Graphics g = CreateGraphics()) {
                return GetActivityBounds(g, activity);
            }
        }

        /// <summary>
        /// Returns the bounds of the specified activity, not including the bounds of
        /// constraints.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <param name="g">The graphics context</param>
        /// <returns>The unclipped bounds or <see cref="RectangleF.Empty"/> if the activity
        /// is not visible.</returns>
        public RectangleF GetActivityBounds(Graphics g, IActivity activity) {
            ActivityBarStyleCollection styles = GetActivityBarStyles(activity);

            if (styles != null) {
                // Uses all of the activity's styles, including texts, at its aligned row position;
                // an activity without styles yields RectangleF.Empty.
                return styles.GetBounds(g, activity, this, Font, GetRowPositionWithAlignment(GetRowIndex(activity), styles));
            } 
            
            return RectangleF.Empty;
        }

        /// <summary>
        /// Returns the bounds of the bar of the specified activity.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <returns>The unclipped bounds or <see cref="RectangleF.Empty"/> if the activity
        /// is not visible.</returns>
        /// <remarks>
        /// <para>
        /// To get the bounds of the activity including its texts, call <see cref="GetActivityBounds(Graphics, IActivity)"/>.
        /// </para>
        /// </remarks>
        public RectangleF GetActivityBarBounds(IActivity activity) {
            using (Graphics g = CreateGraphics()) {
                return GetActivityBarBounds(g, activity);
            }
        }

        /// <summary>
        /// Returns the bounds of the bar of the specified activity.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <param name="g">The graphics context</param>
        /// <returns>The unclipped bounds or <see cref="RectangleF.Empty"/> if the activity
        /// is not visible.</returns>
        /// <remarks>
        /// <para>
        /// To get the bounds of the activity including its texts, call <see cref="GetActivityBounds(Graphics, IActivity)"/>.
        /// </para>
        /// </remarks>
        public RectangleF GetActivityBarBounds(Graphics g, IActivity activity) {
            // Activities not shown in any row yield RectangleF.Empty without their styles being
            // looked up.
            int rowIndex = GetRowIndex(activity);

            if (rowIndex != -1)
                return GetActivityBarBounds(g, rowIndex, activity, GetRowPosition(rowIndex));
            
            return RectangleF.Empty;
        }

        internal RectangleF GetActivityBarBounds(Graphics g, int rowIndex, IActivity activity, int rowPosition) {
            ActivityBarStyleCollection styles = GetActivityBarStyles(activity);
            if (styles == null) return RectangleF.Empty;

            // The caller passes the plain row position, and the style alignment offset is added
            // here before measuring.
            rowPosition += GetRowOffsetWithAlignment(rowIndex, styles);
            return styles.GetBarAndSymbolBounds(g, activity, this, rowPosition);
        }

        internal RectangleF GetBoundsForLinks(Graphics g, int rowIndex) {
            // A row index of -1 yields RectangleF.Empty; otherwise the row's current position is
            // used.
            if (rowIndex == -1) return RectangleF.Empty;
            else return GetBoundsForLinks(g, rowIndex, GetRowPosition(rowIndex));
        }

        internal RectangleF GetBoundsForLinks(Graphics g, int rowIndex, int rowPosition) {
            IActivity activity = GetActivityAt(rowIndex);
            ActivityBarStyleCollection styles = GetActivityBarStyles(activity);
            if (styles == null) return RectangleF.Empty;

            rowPosition += GetRowOffsetWithAlignment(rowIndex, styles);
            // These are the bounds link endpoints attach to, which may differ from the full
            // activity bounds that include texts.
            return styles.GetBoundsForLinks(g, activity, this, rowPosition);
        }

        /// <summary>
        /// Returns the bounds of the specified constraint link and the activities being connected.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <returns>The bound or empty rectangle of it is not visible.</returns>
        public RectangleF GetConstraintBounds(IConstraint constraint) {
            if (!ConstraintsVisible())
                return RectangleF.Empty;
            using (Graphics g = CreateGraphics()) {
                return GetConstraintBounds(g, constraint);
            }
        }

        /// <summary>
        /// Returns the bounds of the specified constraint link and the filled marker (if.
        /// any).
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <param name="g">The graphics context.</param>
        /// <returns>The bound or empty rectangle of it is not visible.</returns>
        public RectangleF GetConstraintBounds(Graphics g, IConstraint constraint) {
            if (!ConstraintsVisible())
                return RectangleF.Empty;

            // Both ends must be displayed in rows, and both bars must have non-empty bounds, or
            // the link has no bounds.
            if (GetRowIndex(constraint.ToActivity) != -1 && GetRowIndex(constraint.FromActivity) != -1) {
                RectangleF fromRect = GetActivityBarBounds(g, constraint.FromActivity);
                RectangleF toRect = GetActivityBarBounds(g, constraint.ToActivity);
                if(fromRect.IsEmpty || toRect.IsEmpty) return RectangleF.Empty;
                // Takes the union of both bars, widened by constraintLinkOffset on each side. For
                // example, bars spanning x 100–150 and 160–220 give x = 90 and right = 230, so the
                // width is 141 after the +1 that includes the last pixel.
                float x = Math.Min(fromRect.X, toRect.X);
                float y = Math.Min(fromRect.Y, toRect.Y);
                float right = Math.Max(fromRect.Right, toRect.Right);
                float bottom = Math.Max(fromRect.Bottom, toRect.Bottom);

                //offset to make a bit of room
                x -= constraintLinkOffset;
                right += constraintLinkOffset;

                return new RectangleF(x, y, right - x + 1, (bottom - y) + 1);
            }

            return RectangleF.Empty;
        }

        /// <summary>
        /// Counts a link as visible unless both rows lie above the first visible row or both below
        /// the last. With visible rows 10–20, a link from row 5 to row 25 crosses the view and
        /// counts as visible.
        /// </summary>
        private bool IsConstraintVisible(IConstraint constraint) {
            //calculate row bounds including those not visible
            int fromRow = GetRowIndex(constraint.FromActivity);
            if (fromRow == -1) return false;
            int toRow = GetRowIndex(constraint.ToActivity);
            if (toRow == -1) return false;
            int firstRow = FirstVisibleRow;
            //check constarints are in bounds
            if (fromRow < firstRow && toRow < firstRow) return false;
            int lastRow = LastVisibleRow;
            return !(fromRow > lastRow && toRow > lastRow);
        }

        /// <summary>
        /// Invalidates the bounds of the specified constraint.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        public void InvalidateConstraint(IConstraint constraint) {
            // Returns without work when the control cannot invalidate, links are hidden, or the
            // link is entirely off screen by rows.
            if (!CanInvalidate || !ConstraintsVisible() || !IsConstraintVisible(constraint)) 
                return;
            
            using (Graphics g = CreateGraphics()) {
                RectangleF rect = GetConstraintBounds(g, constraint);
                // The bounds are clipped to the time area and skipped if empty. They are then
                // rounded to whole pixels and grown by one pixel on each side so edge pixels of
                // the line are repainted too.
                rect.Intersect(TimeRectangle);
                if (rect.Width != 0 && rect.Height != 0) {
                    Rectangle invalidatedRect = DrawUtil.CropRectangle(rect);
                    invalidatedRect.Inflate(1,1);
                    Invalidate(invalidatedRect);
                }
            }
        }

        /// <summary>
        /// Invalidates the full activity bounds, texts included, clipped to the time area; unlike
        /// InvalidateActivity it leaves the row's links alone.
        /// </summary>
        private void InvalidateActivityBar(IActivity activity) {
            if (CanInvalidate) {
                RectangleF rect = GetActivityBounds(activity);
                rect.Intersect(TimeRectangle);
                if (rect.Width != 0 && rect.Height != 0) {
                    Rectangle invalidatedRect = DrawUtil.CropRectangle(rect);
                    invalidatedRect.Inflate(1, 1);
                    Invalidate(invalidatedRect);
                }
            }
        }

        /// <summary>
        /// Invalidates the bounds of the specified activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <remarks>
        /// <para>
        /// If the activity is out of the visible time range, this method does not invalidate anything.
        /// </para>
        /// <para>
        /// This method invalidates the bounds of the activity and all the constraint links connected to the activity.
        /// </para>
        /// </remarks>
        public void InvalidateActivity(IActivity activity) {
            // The whole row is invalidated rather than just the bar, and when links are shown,
            // every link starting or ending at the activity is invalidated too.
            if (CanInvalidate) {
                int rowIndex = GetRowIndex(activity);

                if (rowIndex != -1) {
                    InvalidateRow(rowIndex);

                    if (ConstraintsVisible()) {
                        foreach (IConstraint constraint in activity.FromConstraints)
                            InvalidateConstraint(constraint);

                        foreach (IConstraint constraint in activity.ToConstraints)
                            InvalidateConstraint(constraint);
                    }
                }
            }
        }

        // INTERACTION /////////////////////////////////////////////////////////

        private bool InInteraction() {
            // True during any gesture phase, including a press that has not yet passed the drag
            // threshold.
            return GetFlag(FlagInteractionStart) || GetFlag(FlagCreatingConstraint) || GetFlag(FlagMovingActivity) || GetFlag(FlagSelectingRows);
        }

        #region Constraint
        /// <summary>
        /// Stored as a bit in _flags instead of a field of its own; the constructor turns it on.
        /// </summary>
        [
        Category("Behavior"),
        Description("Indicates whether constraints can be created using the mouse."),
        DefaultValue(true)
        ]
        public bool CanCreateConstraint {
            get {
                return GetFlag(FlagCanCreateConstraint);
            }
            set {
                if (value != CanCreateConstraint) {
                    SetFlag(FlagCanCreateConstraint, value);
                    OnCanCreateConstraintChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when the CanCreateConstraint property is changed
        /// on the control.
        /// </summary>
        [
        Category("Property Changed"),
        Description("Occurs when the CanCreateConstraint property is changed on the control.")
        ]
        public event EventHandler CanCreateConstraintChanged {
            add {
                Events.AddHandler(EventCanCreateConstraintChanged, value);
            }
            remove {
                Events.RemoveHandler(EventCanCreateConstraintChanged, value);
            }
        }

        static readonly object EventCanCreateConstraintChanged = new object();

        /// <summary>
        /// Raises the OnCanCreateConstraintChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected virtual void OnCanCreateConstraintChanged(EventArgs e) {
            FireEvent(EventCanCreateConstraintChanged, e);
        }

        /// <summary>
        /// The Cursor displayed when creating a constraint.
        /// </summary>
        [
        Browsable(true), 
        Category("Appearance"),
        Description("The Cursor displayed when creating a constraint.")
        ]	
	    public Cursor CreateConstraintCursor {
            get {
                return _createConstraintCursor;
            }
            set {
                if (!value.Equals(_createConstraintCursor)) {
                    _createConstraintCursor = value;
                    OnCreateConstraintCursorChanged(EventArgs.Empty);
                }
            }
        }

        internal void ResetCreateConstraintCursor() {
            // Restores the default without raising CreateConstraintCursorChanged.
            _createConstraintCursor = LinkCursor;
        }

        internal bool ShouldSerializeCreateConstraintCursor() {
            return _createConstraintCursor != LinkCursor;
        }

        /// <summary>
        /// Occurs when the CreateConstraintCursor property is changed
        /// on the control.
        /// </summary>
        [
        Category("Property Changed"),
        Description("Occurs when the CreateConstraintCursor property is changed on the control.")
        ]
        public event EventHandler CreateConstraintCursorChanged {
            add {
                Events.AddHandler(EventCreateConstraintCursorChanged, value);
            }
            remove {
                Events.RemoveHandler(EventCreateConstraintCursorChanged, value);
            }
        }

        static readonly object EventCreateConstraintCursorChanged = new object();

        /// <summary>
        /// Raises the OnCreateConstraintCursorChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected virtual void OnCreateConstraintCursorChanged(EventArgs e) {
            FireEvent(EventCreateConstraintCursorChanged, e);
        }

        /// <summary>
        /// Event fired before a constraint is created using the mouse.
        /// </summary>
        [
        Category("Behavior"),
        Description("Event fired before a constraint is created using the mouse.")
        ]
        public event BeforeCreateConstraintEventHandler BeforeCreateConstraint;

        /// <summary>
        /// Event fired before a constraint is created using the mouse.
        /// </summary>
        [
        Category("Behavior"),
        Description("Event fired before a constraint is created using the mouse.")
        ]
        public event BeforeConstraintInteractionEventHandler BeforeConstraintInteraction;

        /// <summary>
        /// Method invoked when the event BeforeCreateConstraint occurs.
        /// </summary>
        protected virtual void OnBeforeCreateConstraint(BeforeCreateConstraintEventArgs e) {
            if (BeforeCreateConstraint != null) BeforeCreateConstraint(this, e);
        }
        #endregion

        #region Mouse
        private void InvalidateActivityGhost() {
            // Must be called both before and after _ghostTimeInterval changes, so the old ghost
            // area is erased and the new one drawn.
            Rectangle rect = GetActivityGhostBounds();
            rect.Inflate(1, 1);
            Invalidate(rect);
        }

        private Rectangle GetActivityGhostBounds() {
            // The horizontal extent comes from the ghost interval and the vertical extent from the
            // pressed bar. Narrow results are widened: width 2 grows by 2 on each side to 6, width
            // 5 by 1 on each side to 7, and width 0 by 3 on each side to 6.
            RectangleF spanBounds = GetIntervalBounds(_ghostTimeInterval);
            spanBounds.Y = _clickedActivityBarBounds.Y;
            spanBounds.Height = _clickedActivityBarBounds.Height;
            
            Rectangle result = DrawUtil.CropRectangle(spanBounds);

            if (result.Width < 6) 
                result.Inflate(Math.Max(1, (6 - result.Width) / 2), 0);
            
            return result;
        }

        /// <summary>
        /// Gets the interactive activity (if any).
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property returns the activity which is currently being manipulated using the mouse, i.e.
        /// being moved, resized, etc. If no manipulation is currently being performed or the currently
        /// manipulated object is not an activity, this property returns <c>null</c>.
        /// </para>
        /// <para>
        /// Be aware that the interactive activity can only be changed by mouse manipulations as it is done
        /// in the GUI. You cannot change the interactive activity by setting this property.
        /// </para>
        /// </remarks>
        [
        Browsable(false)
        ]
        public IActivity InteractiveActivity {
            get { 
                return _interactionActivity;
            }
        }

        /// <summary>
        /// Gets the current info of the interactive activity.
        /// </summary>
        [
        Browsable(false)
        ]
        public ActivityBarStyle.HitTestInfo InteractiveBarStyleInfo {
            get { 
                return _interactionActivityBarStyleInfo;
            }
        }

        private void OnActivityMouseMove(MouseEventArgs e, GanttSheet.HitTestInfo hti) {
            
            // While hovering, the cursor reflects the edit action of the bar part under the
            // pointer, and it falls back to the normal cursor when the activity cannot be edited.
            IActivity activity = hti.Activity;
            ActivityBarStyle style = hti.StyleInfo.Style;

            // change the mouse cursor if activity will be edited here
            if (CanEditActivities && IsActivityEditable(activity)) {
                ActivityBarStyle.EditAction act = GetStyleEditAction(activity, style, hti.StyleInfo.Type);
                Cursor cur = GetStyleCursor(activity, style, act);
                if (cur != null)
                    SetTemporaryCursor(cur);
                else
                    RestoreCursor();
            } else RestoreCursor();
                
            // show the tool tip
            if (_tooltip != null && ShowTooltips) {
                // The tooltip is rebuilt only when the hovered style or activity differs from the
                // last one, so moving within one bar does not reset the tip.
                if (_tooltipObject == null || _tooltipObject.Value.StyleInfo.Style != style || _tooltipObject.Value.Activity != activity) {
                    // before showing a new one, deactivate the active tool tip
                    _tooltip.Active = false;

                    string activityToolTip = null;
                    // With style tooltips enabled, text appears only for styles that allow it;
                    // otherwise the activity-level tooltip is used regardless of style.
                    if (EnableStyleToolTips) {
                        if (hti.StyleInfo.style.ShowToolTip) 
                            activityToolTip = GetStyleToolTip(activity, style);
                    } else activityToolTip = GetActivityToolTip(activity);

                    // update the tool tip
                    if (activityToolTip != null && activityToolTip.Length > 0) {
                        _tooltip.SetToolTip(this, activityToolTip);
                        _tooltip.Active = true;
                    } else {
                        _tooltip.SetToolTip(this, null);
                    }
                    
                    _tooltipObject = hti;
                }
            }
        }

        private void OnActivityMouseDown(MouseEventArgs e, HitTestInfo hti) {
            // With both editing and constraint creation disabled, a press on a bar starts nothing.
            if (!CanEditActivities && !CanCreateConstraint) return;

            // only branch into constraint creation when ctrl key is pressed
            bool ctrlPressed = (Control.ModifierKeys & Keys.Control) != 0;
            // Ctrl+press shows the link cursor at once and selects only the pressed row,
            // announcing a constraint drag before the pointer moves.
            if (CanCreateConstraint && ctrlPressed) {
                SetTemporaryCursor(CreateConstraintCursor);
                RowController.SetSelectionInterval(hti.Row, hti.Row);
			}

            IActivity activity = hti.Activity;
            _interactionActivityBarStyleInfo = hti.StyleInfo;
            // The edit action depends on which part of the style was hit, so pressing different
            // parts of one bar can start different edits.
            _activityInteractionMode = GetStyleEditAction(activity, _interactionActivityBarStyleInfo.Style, _interactionActivityBarStyleInfo.Type);

            // A gesture is recorded only if the bar can be edited with a real action or
            // constraints may be created; otherwise the press is dropped after storing the hit
            // info.
            if (!((CanEditActivities && IsActivityEditable(activity) && _activityInteractionMode != ActivityBarStyle.EditAction.None) || CanCreateConstraint))
                return;

            _interactionActivity = activity;
            // The starting interval and the strict bar bounds are captured now, because all later
            // drag math is relative to them.
            _initialTimeInterval = _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity);
            _clickedActivityBarBounds = GetStrictActivityBounds(activity, _interactionActivityBarStyleInfo.Style, hti.Row);
        
            SetFlag(FlagMoveAborted, false);

            // In ghost mode the ghost starts out as the current interval and is drawn right away,
            // while the click is still pending.
            if (!InstantEditing) {
                _ghostTimeInterval = _initialTimeInterval;
                InvalidateActivityGhost();
            }

            SetFlag(FlagInteractionStart, true);
            // The timeline is held in adjusting mode for the whole gesture; StopInteraction
            // restores the saved value in each of its branches.
            _oldTimeLineAdjusting = this.TimeLine.Adjusting;
            this.TimeLine.Adjusting = true;

            if (ShowEditingToolTips && _interactionActivityBarStyleInfo.Style.ShowEditingToolTip) {
                // The editing tooltip is anchored at the pointer's X and the top of the pressed
                // row.
                EditingToolTip.ShowToolTip(this, _interactionActivity, new Point(e.X, GetRowPosition(hti.Row)), _interactionActivityBarStyleInfo.Style, _activityInteractionMode, _initialTimeInterval);
			}
        }

        private void OnConstraintMouseMove(MouseEventArgs e, HitTestInfo hti) {
            // Links have no edit cursor, so hovering one restores the normal cursor.
            RestoreCursor();
            if (_tooltip != null && ShowTooltips) {
                // The link tooltip is rebuilt only when a different constraint is hovered.
                if (_tooltipObject==null || _tooltipObject.Value.Constraint!=hti.Constraint) {
                    _tooltip.Active = false;
                    _tooltip.SetToolTip(this, GetConstraintToolTip(hti.Constraint));
                    _tooltipObject = hti;
                    _tooltip.Active = true;
                }
            }
        }

        /// <summary>
        /// WM_CANCELMODE ends any gesture without applying it and sets _cancelInteraction so a
        /// press in progress stops after its base handler. WM_CONTEXTMENU is swallowed during a
        /// gesture so no context menu opens mid-drag.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "message")]
        [SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity")]
        protected override void WndProc(ref Message m) {
            // According to microsoft it is an undocumented feature of Form that 
            // this message is sent to it.
            // http://support.microsoft.com/kb/261335/en-us
            if (m.Msg == (int) UnsafeNativeMethods.WM_CANCELMODE) {
                if (InInteraction()) {
                    StopInteraction(false);
                    InternalInvalidate();
                }
                _cancelInteraction = true;
            }
            else if (m.Msg == (int)UnsafeNativeMethods.WM_CONTEXTMENU) {
                if (InInteraction()) return;
            }
 
            base.WndProc(ref m);
        }

        /// <summary>
        /// Set by WM_CANCELMODE; OnMouseDown clears it on entry and checks it after the base
        /// handler has run.
        /// </summary>
        bool _cancelInteraction;

        protected override void OnMouseDown(MouseEventArgs e) {
            try {
                // Cleared first so that only a cancel arriving during this press, for example one
                // caused by base.OnMouseDown, stops it.
                _cancelInteraction = false;

                // The base press handling is skipped while a gesture is already running.
                if (!InInteraction()) base.OnMouseDown(e);

                // Deactivate flag, when the focus was lost
                // A InvalidOperationException when receiving the LocationChanged event in OnMouseDown
                // was canceled in the event and a WM_CANCELMODE message is sent
                if (_cancelInteraction) return;

                // Only a single left click can start a gesture; double clicks and other buttons
                // end here.
                if (e.Button != MouseButtons.Left || e.Clicks != 1) return;

                // capture the mouse
                _clickPoint = new Point(e.X, e.Y);
                // The press point, the time under it and the scroll offset are stored for
                // threshold checks, drag math and the guide line.
                HitTestInfo hti = HitTest(_clickPoint);
                _clickTime = hti.Date;
                _clickVerticalOffset = VerticalOffset;

                switch (hti.Type) {
                    case HitTestType.Activity:
                        OnActivityMouseDown(e, hti);
                        break;
                    default: // Check click in empty time area => selection
                        // A press on empty time area arms row selection only when MultiSelect is
                        // on, no Shift or Ctrl is held, and the pointer is over a row; otherwise
                        // the anchor is still stored but no gesture starts.
                        if (TimeRectangle.Contains(_clickPoint)) {
                            _selectionAnchor = hti.Row;

                            bool shift = ((Control.ModifierKeys & Keys.Shift) != 0);
                            bool control = ((Control.ModifierKeys & Keys.Control) != 0);

                            if (_selectionAnchor != -1 && MultiSelect && !shift && !control)
                                SetFlag(FlagInteractionStart, true);
                        }
                        break;
                }
            } catch (Exception ex) {
                // Exceptions are passed to OnInteractionException with IsTerminating false and are
                // not rethrown from the mouse handler.
                UnhandledExceptionEventArgs eventArgs = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(eventArgs);
            }
        }
        
        /// <summary>
        /// Used on mouse up; validating means the finished gesture is applied.
        /// </summary>
        private void StopInteraction() {
            StopInteraction(true);
        }

        /// <summary>
        /// Ends whichever phase is active. With validate false the work is discarded: no constraint
        /// is created and no ghost edit is applied.
        /// </summary>
        private void StopInteraction(bool validate) {

            bool endInteraction = false;

            try {
                // A click that never passed the drag threshold only restores the timeline, erases
                // the ghost and forgets the clicked activity. It does not raise EndInteraction
                // because no BeginInteraction was raised for it.
                if (GetFlag(FlagInteractionStart)) {
                    SetFlag(FlagInteractionStart, false);
                    // Besides the timeline and ghost, the stored activity and hit info are cleared
                    // so the next press starts fresh.
                    TimeLine.Adjusting = _oldTimeLineAdjusting;
                    InvalidateActivityGhost();
                    _interactionActivity = null;
                    _interactionActivityBarStyleInfo.Reset();
                }
                
                else if (GetFlag(FlagCreatingConstraint)) {
                    // All gesture state is cleared and the control repainted before validating, so
                    // handlers and model events raised while creating the constraint see no
                    // interaction in progress.
                    endInteraction = true;
                    SetFlag(FlagCreatingConstraint, false);
                    TimeLine.Adjusting = _oldTimeLineAdjusting;
                    RestoreCursor();

                    IActivity from = _interactionActivity;
                    IActivity to = _constraintCreationDestination;
                    _constraintCreationDestination = null;
                    _constraintCreationDestinationBarStyleInfo.Reset();

                    // clear stuff
                    _interactionActivity = null;
                    _interactionActivityBarStyleInfo.Reset();

                    InternalInvalidate();

                    if (validate) {
                        IGanttModel gm = GanttModel;

                        if (from != null && to != null) {
                            // EndToStart is proposed. The handler may cancel or change the type,
                            // and the model's NewConstraint may return null, in which case nothing
                            // is added.
                            BeforeCreateConstraintEventArgs beforeArgs = new BeforeCreateConstraintEventArgs(from, to, ConstraintType.EndToStart);
                            OnBeforeCreateConstraint(beforeArgs);
                            if (!beforeArgs.Cancel) {
                                IConstraint newConstraint = gm.NewConstraint(from, to, beforeArgs.ConstraintType);
                                if (newConstraint != null) gm.Constraints.Add(newConstraint);
                            }
                        }
                    }
                }
                
                else if (GetFlag(FlagMovingActivity)) {
                    // Ghost-mode edits are applied only on release; instant-mode edits were
                    // already applied while dragging.
                    endInteraction = true;
                    SetFlag(FlagMovingActivity, false);
                    TimeLine.Adjusting = _oldTimeLineAdjusting;

                    if (!InstantEditing)
                    {
                        // erase the guide
                        InvalidateActivityGhost();

                        if (validate) {
                            // An aborted move (pointer too far from the row) is dropped on
                            // release. Otherwise BeforeEditActivity can cancel, or change the
                            // action and interval, before the style setters write to the activity.
                            if (!GetFlag(FlagMoveAborted)) {
                                BeforeEditActivityEventArgs e = new BeforeEditActivityEventArgs(_interactionActivity, _initialTimeInterval, _ghostTimeInterval,
                                    _interactionActivityBarStyleInfo.Style, _activityInteractionMode);

                                OnBeforeEditActivity(e);

                                if (!e.Cancel) {
                                    switch (e.Action) {
                                        case ActivityBarStyle.EditAction.FromAndToProperties:
                                            _interactionActivityBarStyleInfo.Style.SetFromAndToPropertyValue(_interactionActivity, e.NewTimeInterval);
                                            break;
                                        case ActivityBarStyle.EditAction.FromProperty:
                                            _interactionActivityBarStyleInfo.Style.SetFromPropertyValue(_interactionActivity, e.NewTimeInterval.Start);
                                            break;
                                        case ActivityBarStyle.EditAction.ToProperty:
                                            _interactionActivityBarStyleInfo.Style.SetToPropertyValue(_interactionActivity, e.NewTimeInterval.End);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    else _interactionActivity.Adjusting = false;
                        
                    _interactionActivity = null;
                    _interactionActivityBarStyleInfo.Reset(); 
                }
                else if (GetFlag(FlagSelectingRows)) {
                    // Row selection needs no commit; the selection was updated on every move, so
                    // only the anchor and flag are reset.
                    endInteraction = true;
                    _selectionAnchor = -1;
                    SetFlag(FlagSelectingRows, false);
                }
            } finally {
                // The editing tooltip is hidden in every case. EndInteraction is raised only for
                // phases that raised BeginInteraction, which excludes a click that never became a
                // drag.
                EditingToolTip.HideToolTip(this);
                if (endInteraction) OnEndInteraction(EventArgs.Empty); 
            }
        }
        
        protected override void OnMouseUp(MouseEventArgs e) {
            try {
                base.OnMouseUp(e);
                // Only the left button ends a gesture; other buttons pass through the base handler
                // only.
                if (e.Button == MouseButtons.Left) StopInteraction();
            } catch (Exception ex) {
                UnhandledExceptionEventArgs eventArgs = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(eventArgs);
            }
        }

        /// <summary>
        /// Row index where a selection drag began, or -1 when none; the selection spans from it to
        /// the row under the pointer.
        /// </summary>
        private int _selectionAnchor = -1;
        
        /// <summary>
        /// Dispatches on the gesture phase: pending click, constraint creation, moving, row
        /// selection, or plain hover.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            try {
                base.OnMouseMove(e);
                if (GetFlag(FlagInteractionStart)) {
                    // The timeline scrolls so the time under the pointer stays visible during the
                    // gesture.
                    EnsureVisible(GetTime(e.X));
                    // check if we should start dragging the scope/activity or creating a constraint
                    int deltaX = Math.Abs(e.X - _clickPoint.X);
                    int deltaY = Math.Abs(e.Y - _clickPoint.Y);
                    // The press becomes a drag only after moving further than the system drag
                    // size. With a 4×4 drag size, a 3-pixel jitter keeps the click pending and a
                    // 5-pixel move starts the gesture.
                    Size dragSize = SystemInformation.DragSize;

                    // did we drag?
                    if ((deltaX > dragSize.Width) || (deltaY > dragSize.Height)) {
                        // start interaction only if an activity was hit before
                        if (_interactionActivity != null) {
                            // Reservation bars can be moved but never start a constraint.
                            bool canCreateConstraint = !_interactionActivity.IsReservation;

                            // check if we move the activity or create the constraint
                            bool editableActivity = CanEditActivities && IsActivityEditable(_interactionActivity) && _activityInteractionMode != ActivityBarStyle.EditAction.None;
                            bool ctrlPressed = (Control.ModifierKeys & Keys.Control) != 0;
                            SetFlag(FlagInteractionStart, false);

                            // A constraint is created when allowed and either Ctrl is held, the
                            // bar cannot be edited, or the drag is more vertical than horizontal
                            // outside instant editing. In ghost mode on an editable bar, dx 2 and
                            // dy 8 create a constraint, while dx 8 and dy 2 start a move.
                            if (CanCreateConstraint && canCreateConstraint && ((deltaY > deltaX && !InstantEditing || !editableActivity) || ctrlPressed)) {
                                // start constraint creation
                                SetFlag(FlagCreatingConstraint, true);
                                SetTemporaryCursor(CreateConstraintCursor);
                                EditingToolTip.HideToolTip(this);
                                OnBeginInteraction(EventArgs.Empty);
                            } else if (editableActivity) {
                                // start moving the activity
                                if (_activityInteractionMode == ActivityBarStyle.EditAction.FromAndToProperties)
                                {
                                    // set the move cursor to hint the user that he can: move, 
                                    // cancel or confirm the move-action
                                    SetTemporaryCursor(MoveActivityCursor);
                                }
                                // The move cursor is shown only for whole-bar moves; start and end
                                // edits keep the cursor chosen while hovering.
                                SetFlag(FlagMovingActivity, true);

                                // Instant mode marks the activity as adjusting. Ghost mode erases
                                // the old ghost, resets it to the current interval and draws it
                                // again.
                                if (InstantEditing) _interactionActivity.Adjusting = true;
                                else {
                                    InvalidateActivityGhost();
                                    _ghostTimeInterval = _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity);
                                    InvalidateActivityGhost();
                                }

                                OnBeginInteraction(EventArgs.Empty);
                            } else {
                                // The bar can be neither linked nor edited, so the pending flag is
                                // set back for StopInteraction(false) to tidy up without raising
                                // EndInteraction.
                                SetFlag(FlagInteractionStart, true);
                                StopInteraction(false);
                            }
                        }
                        else {
                            // No activity was pressed, so the pending click can only have come
                            // from empty time area; it becomes a row selection.
                            SetFlag(FlagInteractionStart, false);
                            SetFlag(FlagSelectingRows, true);

                            OnBeginInteraction(EventArgs.Empty);
                        }
                    }
                } else if (GetFlag(FlagCreatingConstraint)) {
                    EnsureVisible(GetTime(e.X));

                    // The pointer's row is computed in scrolled content coordinates, clamped to
                    // the first or last row, and scrolled into view so the guide can reach rows
                    // off screen.
                    int destinationRow = RowIndexFromPosition(e.Y + VerticalOffset - TimeRectangle.Y);
                    if (destinationRow < 0) destinationRow = 0;
                    else if (destinationRow >= RowCount) destinationRow = RowCount-1;
                    EnsureRowVisible(destinationRow);

                    HitTestInfo hti = HitTest(new Point(e.X, e.Y));
                    _constraintCreationTime = hti.Date;
                    _constraintCreationY = e.Y;

                    // Only a bar of another activity can be the destination; hovering the source
                    // bar or empty space clears it.
                    if (hti.Type == HitTestType.Activity && hti.Activity != _interactionActivity) {
                        _constraintCreationDestination = hti.Activity;
                        _constraintCreationDestinationBarStyleInfo = hti.StyleInfo;
                    } else {
                        _constraintCreationDestination = null;
                        _constraintCreationDestinationBarStyleInfo.Reset();
                    }

                    // The whole control is repainted at once so that the guide line and highlights
                    // follow the pointer.
                    InternalInvalidate();
                    InternalUpdate();
                } else if (GetFlag(FlagMovingActivity)) {
                    EnsureVisible(GetTime(e.X));

                    // change time
                    if (!this.InstantEditing) {
                        // In ghost mode, holding Ctrl or dragging onto another activity's bar
                        // switches the move into constraint creation. The ghost is erased and the
                        // destination comes from the current hit test.
                        bool canCreateConstraint = !_interactionActivity.IsReservation;
                        // check if we should branch into constraint creation
                        if (CanCreateConstraint && canCreateConstraint) {
                            bool ctrlPressed = (Control.ModifierKeys & Keys.Control) != 0;

                            HitTestInfo hti = HitTest(new Point(e.X, e.Y));

                            if (ctrlPressed || hti.Type == HitTestType.Activity && hti.Activity != _interactionActivity) {
                                SetFlag(FlagMovingActivity, false);

                                EditingToolTip.HideToolTip(this);
                                InvalidateActivityGhost();
                                SetFlag(FlagCreatingConstraint, true);
                                SetTemporaryCursor(CreateConstraintCursor);
                                _constraintCreationTime = hti.Date;
                                _constraintCreationY = e.Y;
                                _constraintCreationDestination = hti.Activity;
                                _constraintCreationDestinationBarStyleInfo = hti.StyleInfo;

                                InternalInvalidate();
                                return;
                            }
                        }

                        // check if we are far away from the activity
                        if (Math.Abs(e.Y - _clickPoint.Y) > ((float)3 * _clickedActivityBarBounds.Height)) {
                            if (!GetFlag(FlagMoveAborted)) {
                                SetFlag(FlagMoveAborted, true);
                                InvalidateActivityGhost();
                                EditingToolTip.Update(this, _activityInteractionMode, _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity));
                            }
                        } else {
                            if (GetFlag(FlagMoveAborted)) {
                                SetFlag(FlagMoveAborted, false);
                                InvalidateActivityGhost();
                            }
                        }
                    } 
                                        
                    // The offset is measured from where the clicked time is now drawn, not from
                    // the raw click X, so scrolling during the drag keeps the offset in time
                    // terms.
                    double clickX = GetLocation(_clickTime);
                    double deltaX = e.X - clickX;

                    // save initial data for compare
                    DateTimeInterval old = (this.InstantEditing) ? _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity) : _ghostTimeInterval;

                    DateTime newStart;
                    DateTime newEnd;

                    switch (_activityInteractionMode) {
                        case ActivityBarStyle.EditAction.FromAndToProperties:
                        case ActivityBarStyle.EditAction.FromProperty:
                            // The start's original location is shifted by the pointer offset and
                            // snapped. For example, a start at x 200 with a 30-pixel offset gives
                            // GetTime(230) before snapping.
                            double oldStartLoc = GetLocation(_initialTimeInterval.Start);
                            newStart = SnapTime(GetTime((int)(oldStartLoc + deltaX)), _interactionActivity, _interactionActivityBarStyleInfo.Style, _activityInteractionMode);
                            // A move keeps the previous duration and shifts the end with the
                            // start, as does a start edit of a scheduling activity, whose model
                            // keeps its duration. Any other start edit keeps the end, and a ghost's
                            // start is clamped to it.
                            newEnd = _activityInteractionMode == ActivityBarStyle.EditAction.FromProperty && !(_interactionActivity is SchedulingActivity) ? old.End : newStart.Add(old.Duration);
                            // Outside instant editing, a start edit past the end collapses to a
                            // zero-length interval instead of inverting.
                            if (!this.InstantEditing && newStart > newEnd)
                                newStart = newEnd;
                            break;
                        case ActivityBarStyle.EditAction.ToProperty:
                            double oldEndLoc = GetLocation(_initialTimeInterval.End);
                            // Only the end moves, snapped the same way; the start stays as in the
                            // reference interval.
                            newEnd = SnapTime(GetTime((int)(oldEndLoc + deltaX)), _interactionActivity, _interactionActivityBarStyleInfo.Style, _activityInteractionMode);
                            newStart = old.Start;

                            // prevent activity inversion
                            if (!this.InstantEditing && newEnd < newStart) 
                                newEnd = newStart;

                            break;
                        default:
                            // With no edit action the interval is left unchanged.
                            newStart = old.Start;
                            newEnd = old.End;
                            break;
                    }

                    DateTimeInterval newGhostInterval = new DateTimeInterval(newStart, newEnd);
                    // Instant mode asks BeforeEditActivity on every move, with the current data as
                    // old interval, and writes the possibly changed interval through the style.
                    if (InstantEditing) {
                        // pass these changes to the data but before ask the user
                        BeforeEditActivityEventArgs e2 = new BeforeEditActivityEventArgs(_interactionActivity, old, newGhostInterval,
                            _interactionActivityBarStyleInfo.Style, _activityInteractionMode);

                        OnBeforeEditActivity(e2);

                        if (!e2.Cancel) { 
                            switch (e2.Action) {
                                case ActivityBarStyle.EditAction.FromAndToProperties:
                                    _interactionActivityBarStyleInfo.Style.SetFromAndToPropertyValue(_interactionActivity, e2.NewTimeInterval);
                                    break;
                                case ActivityBarStyle.EditAction.FromProperty:
                                    _interactionActivityBarStyleInfo.Style.SetFromPropertyValue(_interactionActivity, e2.NewTimeInterval.Start);
                                    break;
                                case ActivityBarStyle.EditAction.ToProperty:
                                    _interactionActivityBarStyleInfo.Style.SetToPropertyValue(_interactionActivity, e2.NewTimeInterval.End);
                                    break;
                            }
                        }
                    }

                    else {
                        // Ghost mode only repaints the ghost; the data is untouched until release.
                        InvalidateActivityGhost();
                        _ghostTimeInterval = newGhostInterval;
                        InvalidateActivityGhost();
                    }
                        
                    // The tooltip is not updated while the move is aborted. In instant mode it
                    // reads the interval back from the activity, because the handler may have
                    // changed or cancelled the edit.
                    if (!GetFlag(FlagMoveAborted)) {
                        //  erase tooltip during drag (flicker) | show endpoint information
                        if (InstantEditing) {
                            newGhostInterval = _interactionActivityBarStyleInfo.Style.GetTimeInterval(_interactionActivity);
                        }

                        EditingToolTip.Update(this, _activityInteractionMode, newGhostInterval);
                    }

                    InternalUpdate();
                } else if (GetFlag(FlagSelectingRows)) {
                    // The target row is clamped into range and the selection is set from the
                    // anchor to it on every move.
                    int destinationRow = RowIndexFromPosition(e.Y + VerticalOffset - TimeRectangle.Y);
                    if (destinationRow < 0) destinationRow = 0;
                    else if (destinationRow >= RowCount) destinationRow = RowCount-1;
                    RowController.SetSelectionInterval(_selectionAnchor, destinationRow);

			        //don't call FirstVisible-Adjusting because the SelectionChanged event leads to a EnsureRowVisible
			        bool oldValue = RowController.FirstVisibleRowAdjusting;
                    RowController.FirstVisibleRowAdjusting = true;
                    EnsureRowVisible(destinationRow);
                    // The previous value is restored rather than false, so an adjusting state set
                    // elsewhere survives this call.
                    RowController.FirstVisibleRowAdjusting = oldValue;

                    InternalUpdate();
                } else {
                    // Without a gesture, hovering updates the cursor and tooltip according to what
                    // is under the pointer.
                    HitTestInfo hti = HitTest(new Point(e.X, e.Y));
                    switch (hti.Type) {
                        case HitTestType.Activity:
                            OnActivityMouseMove(e, hti);
                            break;
                        case HitTestType.Constraint:
                            OnConstraintMouseMove(e, hti);
                            break;
                        case HitTestType.None:
                            // Over empty space the tooltip text and its cached target are cleared,
                            // so hovering the same bar again rebuilds its tip.
                            if (_tooltip!=null) _tooltip.SetToolTip(this, null);
                            _tooltipObject = null;
                            RestoreCursor();
                            break;
                    }
                }
            } catch (Exception ex) {
                UnhandledExceptionEventArgs eventArgs = new UnhandledExceptionEventArgs(ex, false);
                OnInteractionException(eventArgs);
            }
        }
        #endregion

        #region Tool Tips
        /// <summary>
        /// The format of tooltip for constraints.
        /// </summary>
        [
        Category("Behavior"),
        Description("The format of tooltip for constraints.")
        ]
        public string ConstraintToolTip {
            get { 
                return _constraintTooltip; 
            }
            set { 
                if (value != _constraintTooltip) {
                    _constraintTooltip = value;
                    // A null value is kept as null in the property but parsed as an empty
                    // expression.
                    _constraintTooltipExpression.Value = (value!=null) ? value : "";
                    _constraintTooltipExpression.Parse();   
                    OnConstraintToolTipChanged(EventArgs.Empty);
                }
            }
	    }

        internal bool ShouldSerializeConstraintToolTip() {
            return ConstraintToolTip != _defaultConstraintToolTip;
        }

        /// <summary>
        /// Goes through the setter, so the expression is re-parsed and the change event raised.
        /// </summary>
        internal void ResetConstraintToolTip() {
            ConstraintToolTip = _defaultConstraintToolTip;
        }

        /// <summary>
        /// Occurs when the ConstraintToolTip property is changed
        /// on the control.
        /// </summary>
        [
        Category("Property Changed"),
        Description("Occurs when the ConstraintToolTip property is changed on the control.")
        ]
        public event EventHandler ConstraintToolTipChanged {
            add {
                Events.AddHandler(EventConstraintTooltipChanged, value);
            }
            remove {
                Events.RemoveHandler(EventConstraintTooltipChanged, value);
            }
        }

        static readonly object EventConstraintTooltipChanged = new object();

        /// <summary>
        /// Raises the OnConstraintToolTipChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected virtual void OnConstraintToolTipChanged(EventArgs e) {
            FireEvent(EventConstraintTooltipChanged, e);
        }

        /// <summary>
        /// The single context is pointed at the constraint, the expression evaluated, and Object
        /// cleared in finally so the context holds no reference afterwards. Format, argument and
        /// cast errors show "Bad Format"; other exceptions propagate.
        /// </summary>
        protected virtual string GetConstraintToolTip(IConstraint constraint) {
            if (_constraintTooltipContext == null) _constraintTooltipContext = new GanttEvaluationContext(constraint);
            else _constraintTooltipContext.Object = constraint;

            string result;
            try {
                result = _constraintTooltipExpression.EvalString(_constraintTooltipContext);
            } catch (FormatException) {
                result = "Bad Format";
            } catch (ArgumentException) {
                result = "Bad Format";
            } catch (InvalidCastException) {
                result = "Bad Format";
            } catch {
                throw;
            } finally {
                _constraintTooltipContext.Object = null;
            }
                                
            return result;
        }
        #endregion

        #region Printing
        /// <summary>
        /// A printing context covering all rows is created only when none exists, and only that one
        /// is removed afterwards, so a caller's own context survives.
        /// </summary>
        public override void Print(System.Drawing.Printing.PrintPageEventArgs pe, Printing.TimePrintContext context, RectangleF bounds) {
            bool newContext = false;

            if (!IsPrinting()) {
                PrintingContext = new GanttSheet.GanttSheetPrintContext(context, bounds, RowCount);
                newContext = true;
            }

            try {
                base.Print(pe, context, bounds);

                // paint constraints
                if (ConstraintLinkStyle != ConstraintLinkStyle.None)
                    PaintConstraints(pe.Graphics);
            } finally {
                if (newContext) PrintingContext = null;
            }
        }
        #endregion

        #region Constraint stuff
        /// <summary>
        /// Occurs when the activity sheet draws constraint links in owner draw mode.
        /// </summary>
        [
        Category("Behavior"),
        Description("Occurs when the activity sheet draws constraint links in owner draw mode.")
        ]
        public event DrawConstraintLinkEventHandler DrawConstraintLink;

        /// <summary>
        /// Occurs when the activity sheet does hit testing on constraint links in owner draw mode.
        /// </summary>
        [
        Category("Behavior"),
        Description("Occurs when the activity sheet does hit testing on constraint links in owner draw mode.")
        ]
        public event HitTestConstraintLinkEventHandler HitTestConstraintLink;
        #endregion
        // PRIVATE METHODS /////////////////////////////////////////////////////
        #region Constraint stuff
        private void InvalidateConstraintsCache() {
            // Forwarding point used by the row collection and by model and constraint resets.
            _cache.Invalidate();
        }
        
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "3")]
        protected internal override void PaintRow(
            Graphics g, int rowIndex, 
            Rectangle rowBounds, Font font, 
            Brush fore, Brush back, bool rightToLeft) {

            // Activity styles are painted before the base row painting. The top position includes
            // the vertical alignment offset of the row's styles.
            IActivity activity = GetActivityAt(rowIndex);
            if (activity != null) {
                // also paint reservations
                ActivityBarStyleCollection styles = GetActivityBarStyles(activity);
                if (styles != null) 
                {
                    int topPos = rowBounds.Y + GetVerticalOffsetWithAlignment(rowBounds.Height, styles);
                    
                    ActivityBarStyle.ActivityBarStylePaintContext pc =
                        new ActivityBarStyle.ActivityBarStylePaintContext(this, rowIndex, activity, font, fore, back, topPos);

                    styles.Paint(g, pc);
                }
            }

            base.PaintRow(g, rowIndex, rowBounds, font, fore, back, rightToLeft);
        }

        [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
        [SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity")]
        protected override void OnPaint(PaintEventArgs pe) {
            // Paint order is rows, then links, then gesture feedback, so guides and ghosts are
            // drawn on top.
            base.OnPaint(pe);

            Graphics g = pe.Graphics;
            
            // draw constraints
            if (ConstraintLinkStyle != ConstraintLinkStyle.None) {
                PaintConstraints(g);
            }

            PaintCurrentInteraction(g);
        }

        private void PaintHightLightedRectangle(Graphics g, Rectangle rect) {
            // A 2-pixel half-tone pen is used, and the rectangle shrinks by one pixel so the
            // stroke stays inside the invalidated area.
            using(Pen lightPen = new Pen(new HatchBrush(HatchStyle.Percent50, SystemColors.WindowText, Color.Transparent), 2)) {
                rect.Inflate(-1, -1);
                g.DrawRectangle(lightPen, rect);
            }
        }

        private void PaintEditInteractionGhost(Graphics g) {
            // The ghost is drawn only in ghost mode and when not aborted, both while the click is
            // pending and during a move.
            if (!GetFlag(FlagMoveAborted)) {
                if ((GetFlag(FlagInteractionStart) || GetFlag(FlagMovingActivity)) && !InstantEditing) {
                    Rectangle ghostRect = GetActivityGhostBounds();
                    PaintHightLightedRectangle(g, ghostRect);
                }
            }
        }

        private void PaintHighlightedActivity(Graphics g, IActivity activity, ActivityBarStyle.HitTestInfo info) {
            // The highlight uses the bounds of the specific style that was hit, not of all the
            // activity's styles.
            int position = GetRowPositionWithAlignment(GetRowIndex(activity), GetActivityBarStyles(activity));
            RectangleF rectBounds = info.Style.GetBarAndSymbolBounds(g, activity, this, position);
            PaintHightLightedRectangle(g, DrawUtil.CropRectangle(rectBounds));
        }

        private void PaintCreateConstraintInteractionGhost(Graphics g) {
            if (GetFlag(FlagCreatingConstraint)) {
                // draw guide line
                int clickX = (int) GetLocation(_clickTime);
                int curX = (int) GetLocation(_constraintCreationTime);
                int yoffs = _clickPoint.Y + _clickVerticalOffset - VerticalOffset;
                g.DrawLine(SystemPens.WindowText, clickX, yoffs, curX, _constraintCreationY);

                // Highlight bounds of source and destination bars
                PaintHighlightedActivity(g, _interactionActivity, _interactionActivityBarStyleInfo);
                
                if (_constraintCreationDestination != null)
                    PaintHighlightedActivity(g, _constraintCreationDestination, _constraintCreationDestinationBarStyleInfo);
            }
        }

        private void PaintCurrentInteraction(Graphics g) {
            PaintEditInteractionGhost(g);
            PaintCreateConstraintInteractionGhost(g);
        }
        
        /// <summary>
        /// Adds row heights from the first visible row until they exceed the time area height. With
        /// height 100 and 30-pixel rows from row 5, the sums 30, 60, 90, 120 stop at row 8, the
        /// partly visible row; if rows run out first, RowCount is returned.
        /// </summary>
        private int LastVisibleRow {
            get {
                int visibleHeight = TimeRectangle.Height;
                int rowHeightSum = 0;
                int rowCount = RowCount;
                int result = FirstVisibleRow;
                for (;result < rowCount;result++) {
                    rowHeightSum += GetRowHeight(result);
                    if (rowHeightSum > visibleHeight)
                        break;
                }
                return result;
            }
        }

        private void PaintConstraints(Graphics g) {
            IGanttModel gm = GanttModel;
            if (gm == null) return;
            // Without rows no link can have both ends shown, so nothing is painted.
            if (RowCount == 0) return; //optimize for fast model output

            Color constraintColor = ConstraintsColor;
            Pen pen = new Pen(constraintColor);
            Brush brush = new SolidBrush(constraintColor);
            Region oldClip = g.Clip;
            // Links are clipped to the time area. The previous clip is restored and the pen and
            // brush disposed in finally, even when painting throws.
            g.IntersectClip(TimeRectangle);

            try {
                // Printing walks every model constraint and relies on path culling; on screen the
                // cache paints only links touching the visible row range.
                if (IsPrinting()) {
                    foreach (IConstraint constraint in gm.Constraints) 
                        PaintConstraint(constraint, g, pen, brush);
                } else _cache.Paint(FirstVisibleRow, LastVisibleRow, g, pen, brush);
            } finally {
                g.Clip = oldClip;
                pen.Dispose(); brush.Dispose();
            }
        }

        /// <summary>
        /// Clips the link points and returns true if one ore more points were out of range.
        /// </summary>
        /// <param name="points">The points to clip</param>
        /// <returns>True iff one ore more points were out of range.</returns>
        private bool ClipLinkPoints(PointF[] points) {
            // Clamps every point in place into the time area grown by 2 pixels. Returns true only
            // when all points lie beyond one side, for example every X left of the area, so the
            // caller can skip drawing; mixed points are clamped and drawn.
            bool allLeft = true, allTop = true, allRight = true, allBottom = true;
            Rectangle clip = TimeRectangle;
            clip.Inflate(2, 2);
            
            int length = points.Length;
            int left = clip.X;
            int top = clip.Y;
            int right = clip.Right;
            int bottom = clip.Bottom;

            for (int i = 0; i < length; ++i) {
                if (points[i].X < left) {
                    points[i].X = left;
                    allRight = false;
                }
                else {
                    allLeft = false;
                    if (points[i].X > right) {
                        points[i].X = right;
                    }
                    else {
                        allRight = false;
                    }
                }
                
                if (points[i].Y < top) {
                    points[i].Y = top;
                    allBottom = false;
                }
                else {
                    allTop = false;
                    if (points[i].Y > bottom) {
                        points[i].Y = bottom;
                    }
                    else {
                        allBottom = false;
                    }
                }
            }
            
            // The four flags are combined with non-short-circuit OR; any one being true means the
            // polyline cannot cross the visible area.
            return allLeft | allRight | allTop | allBottom;
        }

        internal void PaintConstraint(IConstraint constraint, Graphics g, Pen pen, Brush brush) {
            // The vertical range used to cull links is the current clip intersected with the time
            // area.
            RectangleF clipBounds = g.ClipBounds;
            clipBounds.Intersect(TimeRectangle);
            Rectangle clip = DrawUtil.CropRectangle(clipBounds);
            PaintConstraint(constraint, g, clip.Top, clip.Bottom, pen, brush);
        }

        internal void PaintConstraint(IConstraint constraint, Graphics g, int top, int bottom, Pen pen, Brush brush) {
            PointF[] points;
            PointF[] arrow;
            // A link is drawn only when a path was produced; in owner-draw mode the shared args
            // carry the path to the handler and are cleaned afterwards.
            if (GetConstraintLinkPath(g, top, bottom, constraint, out points, out arrow)) {
                // Check owner draw mode
                if (ConstraintsOwnerDraw) {
                    _constraintsOwnerDrawArgs.Initialize(g, this, constraint, pen, brush, points, arrow);
                    OnDrawConstraintLink(_constraintsOwnerDrawArgs);
                    _constraintsOwnerDrawArgs.Clean();
                }
                else PaintConstraint(g, pen, brush, points, arrow);
            } 
        }

        internal void PaintConstraint(Graphics g, Pen pen, Brush brush, PointF[] points, PointF[] arrow) {
  
            // A null pen skips the line and a null brush skips the arrowhead; each part is also
            // skipped when entirely outside the clipped area.
            if (pen != null && !ClipLinkPoints(points)) g.DrawLines(pen, points);
            if (brush != null && !ClipLinkPoints(arrow)) g.FillPolygon(brush, arrow);
        }

        private bool GetConstraintLinkPath(Graphics g, IConstraint constraint, out PointF[] points, out PointF[] arrow) {
            RectangleF clipBounds = g.ClipBounds;
            clipBounds.Intersect(TimeRectangle);
            Rectangle clip = DrawUtil.CropRectangle(clipBounds);
            return GetConstraintLinkPath(g, clip.Top, clip.Bottom, constraint, out points, out arrow);
        }

        /// <summary>
        /// Returns false when either end has no row, both rows lie fully above top or below bottom,
        /// or either bar has empty link bounds. Otherwise it builds the polyline and arrowhead for
        /// the constraint type and text direction.
        /// </summary>
        private bool GetConstraintLinkPath(Graphics g, int top, int bottom, IConstraint constraint, out PointF[] points, out PointF[] arrow) {
            points = null;
            arrow = null;

            IActivity fromActivity = constraint.FromActivity;
            int fromRow = GetRowIndex(fromActivity);
            if (fromRow == -1) return false;
            IActivity toActivity = constraint.ToActivity;
            int toRow = GetRowIndex(toActivity);
            if (toRow == -1) return false;

            bool printing = IsPrinting();
    
            int fromRowPos = GetRowPosition(fromRow);
            int toRowPos = GetRowPosition(toRow);
            // While printing, row positions are made relative to row 0 so pages map from the top
            // of the first row.
            if (printing) {
                int offset = GetRowPosition(0);
                fromRowPos -= offset;
                toRowPos -= offset;
            }
            
            // no visible part?
            if (fromRowPos > bottom && toRowPos > bottom
                || (fromRowPos + GetRowHeight(fromRow) < top) && (toRowPos + GetRowHeight(toRow)) < top)
                return false;

            RectangleF fromBounds;
            RectangleF toBounds;
            if (printing) {
                fromBounds = GetBoundsForLinks(g, fromRow);
                toBounds = GetBoundsForLinks(g, toRow);
            } else {
                fromBounds = GetBoundsForLinks(g, fromRow, fromRowPos);
                toBounds = GetBoundsForLinks(g, toRow, toRowPos);
            }
            if (fromBounds.IsEmpty || toBounds.IsEmpty) return false;
            
            // Printing bounds were taken at absolute row positions, so they get the same shift as
            // the row positions above.
            if (printing) {
                int offset = GetRowPosition(0);
                fromBounds.Offset(0, -offset);
                toBounds.Offset(0, -offset);
            }

            // is b below a?
            int lastRowPosition = (fromRow < toRow) ? toRowPos : fromRowPos;

            switch(constraint.Type) {
                case ConstraintType.EndToStart:
                    if (IsRightToLeft()) {
                        // Endpoints sit at the vertical middle of the bounds, floored: a 15-pixel
                        // bar at top 40 gives Y 47. In right-to-left layout the link leaves the
                        // source's left edge and enters the target's right edge.
                        PointF pStart = new PointF(fromBounds.Left, fromBounds.Top + (float) Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Right, toBounds.Top + (float) Math.Floor((float)(toBounds.Height / 2)));
                        // Mirrors the left-to-right case: middle is how far left the elbow turns,
                        // at least constraintLinkOffset.
                        float middle = Math.Max(-pEnd.X + pStart.X, constraintLinkOffset);
                        // Mirrored version of the left-to-right choice below: an elbow into the
                        // target's top when it fits, otherwise a stepped or detour path ending at
                        // the target's right edge.
                        if (this.ConstraintLinkStyle == ConstraintLinkStyle.Horizontal || (pStart.Y > pEnd.Y || fromActivity.EndTime > toActivity.StartTime || pStart.X - middle < toBounds.Left)) {
                            if (pEnd.X + constraintLinkOffset > pStart.X - constraintLinkOffset) {
                                points = new PointF[6];
                                points[0] = new PointF(pStart.X, pStart.Y);
                                points[1] = new PointF(pStart.X - constraintLinkOffset, pStart.Y);
                                points[2] = new PointF(pStart.X - constraintLinkOffset, lastRowPosition);
                                points[3] = new PointF(pEnd.X + constraintLinkOffset, lastRowPosition);
                                points[4] = new PointF(pEnd.X + constraintLinkOffset, pEnd.Y);
                                points[5] = new PointF(pEnd.X, pEnd.Y);
                            } else {
                                points = new PointF[4];
                                points[0] = new PointF(pStart.X, pStart.Y);
                                points[1] = new PointF(pStart.X - constraintLinkOffset, pStart.Y);
                                points[2] = new PointF(pStart.X - constraintLinkOffset, pEnd.Y);
                                points[3] = new PointF(pEnd.X, pEnd.Y);
                            }
                            arrow = new PointF[3];
                            arrow[0] = new PointF(pEnd.X, pEnd.Y);
                            arrow[1] = new PointF(pEnd.X + linkArrowSize, pEnd.Y - 3);
                            arrow[2] = new PointF(pEnd.X + linkArrowSize, pEnd.Y + 3);
                        } else {
                            points = new PointF[3];
                            points[0] = new PointF(pStart.X, pStart.Y);
                            points[1] = new PointF(pStart.X - middle, pStart.Y);
                            points[2] = new PointF(pStart.X - middle, toBounds.Y);

                            arrow = new PointF[3];
                            arrow[0] = points[2];
                            arrow[1] = new PointF(arrow[0].X - 3, arrow[0].Y - 6);
                            arrow[2] = new PointF(arrow[0].X + 3, arrow[0].Y - 6);
                        }
                    }
                    else {
                        PointF pStart = new PointF(fromBounds.Right, fromBounds.Top + (float)Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Left, toBounds.Top + (float)Math.Floor((float)(toBounds.Height / 2)));
                        // Middle is how far right the elbow turns. With the source's right edge at
                        // 100 and the target's left edge at 150, it is 50; if the target starts at
                        // 105, it is the minimum 10.
                        float middle = Math.Max(pEnd.X - pStart.X, constraintLinkOffset);
                        // Horizontal style, an upward target, overlapping times, or an elbow past
                        // the target's right edge force a stepped path. Otherwise a three-point
                        // elbow drops onto the target's top with a downward arrow.
                        if (this.ConstraintLinkStyle == ConstraintLinkStyle.Horizontal || (pStart.Y > pEnd.Y || fromActivity.EndTime > toActivity.StartTime || pStart.X + middle >= toBounds.Right)) {
                            // Less than 2×constraintLinkOffset of horizontal gap needs a six-point
                            // detour along the row boundary. From X 100 to X 115, 105 < 110 gives
                            // the detour; to X 150 gives four points.
                            if (pEnd.X - constraintLinkOffset < pStart.X + constraintLinkOffset) {
                                points = new PointF[6];
                                points[0] = new PointF(pStart.X, pStart.Y);
                                points[1] = new PointF(pStart.X + constraintLinkOffset, pStart.Y);
                                points[2] = new PointF(pStart.X + constraintLinkOffset, lastRowPosition);
                                points[3] = new PointF(pEnd.X - constraintLinkOffset, lastRowPosition);
                                points[4] = new PointF(pEnd.X - constraintLinkOffset, pEnd.Y);
                                points[5] = new PointF(pEnd.X, pEnd.Y);
                            } else {
                                points = new PointF[4];
                                points[0] = new PointF(pStart.X, pStart.Y);
                                points[1] = new PointF(pStart.X + constraintLinkOffset, pStart.Y);
                                points[2] = new PointF(pStart.X + constraintLinkOffset, pEnd.Y);
                                points[3] = new PointF(pEnd.X, pEnd.Y);
                            }
                            // The arrowhead's tip is at the target edge and its base 6 pixels
                            // back, 3 pixels above and below, so it points right into the target.
                            arrow = new PointF[3];
                            arrow[0] = new PointF(pEnd.X, pEnd.Y);
                            arrow[1] = new PointF(pEnd.X - linkArrowSize, pEnd.Y - 3);
                            arrow[2] = new PointF(pEnd.X - linkArrowSize, pEnd.Y + 3);
                        } else {
                            // Elbow path: right to the turn X, then straight down to the target
                            // bar's top edge.
                            points = new PointF[3];
                            points[0] = new PointF(pStart.X, pStart.Y);
                            points[1] = new PointF(pStart.X + middle, pStart.Y);
                            points[2] = new PointF(pStart.X + middle, toBounds.Y);

                            // The tip is at the bar's top, with the base 6 pixels above, so the
                            // arrow points down.
                            arrow = new PointF[3];
                            arrow[0] = points[2];
                            arrow[1] = new PointF(arrow[0].X - 3, arrow[0].Y - 6);
                            arrow[2] = new PointF(arrow[0].X + 3, arrow[0].Y - 6);
                        }
                    }
                    break;
                case ConstraintType.EndToEnd:
                    if (IsRightToLeft()) {
                        PointF pStart = new PointF(fromBounds.Left, fromBounds.Top + (float) Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Left, toBounds.Top + (float) Math.Floor((float)(toBounds.Height / 2)));
                        // End-to-end in right-to-left layout joins the left edges, with a vertical
                        // connector constraintLinkOffset left of the leftmost of the two.
                        float side = Math.Min(pStart.X, pEnd.X);

                        points = new PointF[4];
                        points[0] = new PointF(pStart.X, pStart.Y);
                        points[1] = new PointF(side - constraintLinkOffset, pStart.Y);
                        points[2] = new PointF(side - constraintLinkOffset, pEnd.Y);
                        points[3] = new PointF(pEnd.X, pEnd.Y);

                        arrow = new PointF[3];
                        arrow[0] = new PointF(pEnd.X, pEnd.Y);
                        arrow[1] = new PointF(pEnd.X - linkArrowSize, pEnd.Y - 3);
                        arrow[2] = new PointF(pEnd.X - linkArrowSize, pEnd.Y + 3);
                    }
                    else {
                        PointF pStart = new PointF(fromBounds.Right, fromBounds.Top + (float)Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Right, toBounds.Top + (float)Math.Floor((float)(toBounds.Height / 2)));
                        // End-to-end joins both right edges, with a connector constraintLinkOffset
                        // right of the rightmost, and the arrow points left into the target's end.
                        float side = Math.Max(pStart.X, pEnd.X);

                        points = new PointF[4];
                        points[0] = new PointF(pStart.X, pStart.Y);
                        points[1] = new PointF(side + constraintLinkOffset, pStart.Y);
                        points[2] = new PointF(side + constraintLinkOffset, pEnd.Y);
                        points[3] = new PointF(pEnd.X, pEnd.Y);

                        arrow = new PointF[3];
                        arrow[0] = new PointF(pEnd.X, pEnd.Y);
                        arrow[1] = new PointF(pEnd.X + linkArrowSize, pEnd.Y - 3);
                        arrow[2] = new PointF(pEnd.X + linkArrowSize, pEnd.Y + 3);
                    }
                    break;
                case ConstraintType.StartToEnd:
                    if (IsRightToLeft()) {
                        PointF pStart = new PointF(fromBounds.Right, fromBounds.Top + (float) Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Left, toBounds.Top + (float) Math.Floor((float)(toBounds.Height / 2)));
                        // Right-to-left start-to-end leaves the source's right edge and enters the
                        // target's left edge, needing a detour when the gap is under
                        // 2×constraintLinkOffset.
                        if (pEnd.X - constraintLinkOffset < pStart.X + constraintLinkOffset) {
                            points = new PointF[6];
                            points[0] = new PointF(pStart.X, pStart.Y);
                            points[1] = new PointF(pStart.X + constraintLinkOffset, pStart.Y);
                            points[2] = new PointF(pStart.X + constraintLinkOffset, lastRowPosition);
                            points[3] = new PointF(pEnd.X - constraintLinkOffset, lastRowPosition);
                            points[4] = new PointF(pEnd.X - constraintLinkOffset, pEnd.Y);
                            points[5] = new PointF(pEnd.X, pEnd.Y);
                        }
                        else {
                            points = new PointF[4];
                            points[0] = new PointF(pStart.X, pStart.Y);
                            points[1] = new PointF(pStart.X + constraintLinkOffset, pStart.Y);
                            points[2] = new PointF(pStart.X + constraintLinkOffset, pEnd.Y);
                            points[3] = new PointF(pEnd.X, pEnd.Y);
                        }
                        arrow = new PointF[3];
                        arrow[0] = new PointF(pEnd.X, pEnd.Y);
                        arrow[1] = new PointF(pEnd.X - linkArrowSize, pEnd.Y - 3);
                        arrow[2] = new PointF(pEnd.X - linkArrowSize, pEnd.Y + 3);
                    }
                    else {
                        PointF pStart = new PointF(fromBounds.Left, fromBounds.Top + (float)Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Right, toBounds.Top + (float)Math.Floor((float)(toBounds.Height / 2)));
                        // Leaves the source's left edge for the target's right edge. When the
                        // target's end is not at least 2×constraintLinkOffset left of the source's
                        // start, the path detours along the row boundary.
                        if (pEnd.X + constraintLinkOffset > pStart.X - constraintLinkOffset) {
                            points = new PointF[6];
                            points[0] = new PointF(pStart.X, pStart.Y);
                            points[1] = new PointF(pStart.X - constraintLinkOffset, pStart.Y);
                            points[2] = new PointF(pStart.X - constraintLinkOffset, lastRowPosition);
                            points[3] = new PointF(pEnd.X + constraintLinkOffset, lastRowPosition);
                            points[4] = new PointF(pEnd.X + constraintLinkOffset, pEnd.Y);
                            points[5] = new PointF(pEnd.X, pEnd.Y);
                        }
                        else {
                            points = new PointF[4];
                            points[0] = new PointF(pStart.X, pStart.Y);
                            points[1] = new PointF(pStart.X - constraintLinkOffset, pStart.Y);
                            points[2] = new PointF(pStart.X - constraintLinkOffset, pEnd.Y);
                            points[3] = new PointF(pEnd.X, pEnd.Y);
                        }
                        arrow = new PointF[3];
                        arrow[0] = new PointF(pEnd.X, pEnd.Y);
                        arrow[1] = new PointF(pEnd.X + linkArrowSize, pEnd.Y - 3);
                        arrow[2] = new PointF(pEnd.X + linkArrowSize, pEnd.Y + 3);
                    }
                    break;
                case ConstraintType.StartToStart:
                    if (IsRightToLeft()) {
                        PointF pStart = new PointF(fromBounds.Right, fromBounds.Top + (float) Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Right, toBounds.Top + (float) Math.Floor((float)(toBounds.Height / 2)));
                        // Right-to-left start-to-start joins right edges, with the connector
                        // constraintLinkOffset right of the rightmost edge.
                        float side = Math.Max(pStart.X, pEnd.X);

                        points = new PointF[4];
                        points[0] = new PointF(pStart.X, pStart.Y);
                        points[1] = new PointF(side + constraintLinkOffset, pStart.Y);
                        points[2] = new PointF(side + constraintLinkOffset, pEnd.Y);
                        points[3] = new PointF(pEnd.X, pEnd.Y);

                        arrow = new PointF[3];
                        arrow[0] = new PointF(pEnd.X, pEnd.Y);
                        arrow[1] = new PointF(pEnd.X + linkArrowSize, pEnd.Y - 3);
                        arrow[2] = new PointF(pEnd.X + linkArrowSize, pEnd.Y + 3);
                    }
                    else {
                        PointF pStart = new PointF(fromBounds.Left, fromBounds.Top + (float)Math.Floor((float)(fromBounds.Height / 2)));
                        PointF pEnd = new PointF(toBounds.Left, toBounds.Top + (float)Math.Floor((float)(toBounds.Height / 2)));
                        // Start-to-start joins both left edges, with a connector
                        // constraintLinkOffset left of the leftmost, and the arrow points right
                        // into the target's start.
                        float side = Math.Min(pStart.X, pEnd.X);

                        points = new PointF[4];
                        points[0] = new PointF(pStart.X, pStart.Y);
                        points[1] = new PointF(side - constraintLinkOffset, pStart.Y);
                        points[2] = new PointF(side - constraintLinkOffset, pEnd.Y);
                        points[3] = new PointF(pEnd.X, pEnd.Y);

                        arrow = new PointF[3];
                        arrow[0] = new PointF(pEnd.X, pEnd.Y);
                        arrow[1] = new PointF(pEnd.X - linkArrowSize, pEnd.Y - 3);
                        arrow[2] = new PointF(pEnd.X - linkArrowSize, pEnd.Y + 3);
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Always fills in the date under the point. A row is taken only inside the time area, and
        /// a style hit on the row's activity takes precedence over links, which are tested only
        /// when no bar part was hit.
        /// </summary>
        public override HitTestInfo HitTest(Point point) {
            HitTestInfo hti = default(HitTestInfo);
            hti.type = HitTestType.None;
            hti.date = GetTime(point.X);
            hti.rowIndex = TimeRectangle.Contains(point) ? RowFromPosition(point.Y) : -1;
            
            if (hti.rowIndex != -1) { 
                IActivity activity = GetActivityAt(hti.rowIndex);
                if (activity != null) {
                    ActivityBarStyleCollection styles = GetActivityBarStyles(activity);
                    if (styles != null) {
                        using (Graphics g = CreateGraphics()) {
                            int rowPositon = GetRowOffsetWithAlignment(hti.rowIndex, styles);
                            hti.styleInfo = styles.HitTest(g, activity, this, hti.rowIndex, rowPositon, point);
                        }
                    }

                    if (hti.styleInfo.Type != ActivityBarStyle.HitTestType.None) {
                        hti.type = HitTestType.Activity;
                        hti.activity = activity;
                    } else if (ConstraintsVisible()) {
                        IConstraint constraint = HitTestConstraints(point);
                        if (constraint != null) {
                            hti.type = HitTestType.Constraint;
                            hti.constraint = constraint;
                        }
                    }
                }
            }
            return hti;
        }

        /// <summary>
        /// Hit tolerance in pixels around a link segment, compared as a squared distance of 4.
        /// </summary>
        const int HitTestLineDelta = 2;

        // Checks if a point is within delta range of a line segment
        private static bool HitTestLine(Point p, PointF from, PointF to) {
            // Exact endpoint matches hit at once. Otherwise the point must lie in the segment's
            // box grown by 2 pixels, and then within 2 pixels of the segment.
            float x = p.X, y = p.Y;

            float x1 = from.X, y1 = from.Y;
            float x2 = to.X, y2 = to.Y;

            if ((x == x1 && y == y1) || (x == x2 && y == y2))
                return true;

            double dist;

            float xmin = Math.Min(x1, x2);
            float ymin = Math.Min(y1, y2);
            float xdist = (Math.Max(x1, x2) - xmin) + HitTestLineDelta * 2;
            float ydist = (Math.Max(y1, y2) - ymin) + HitTestLineDelta * 2;
            xmin -= HitTestLineDelta;
            ymin -= HitTestLineDelta;

            if (x >= xmin && x <= xmin + xdist && y >= ymin && y <= ymin + ydist) {
                // find the shortest distance between the line segment and the point

                if ((x - x1) * (x2 - x1) + (y - y1) * (y2 - y1) < 0) {
                    dist = (x - x1) * (x - x1) + (y - y1) * (y - y1);
                } else if ((x2 - x) * (x2 - x1) + (y2 - y) * (y2 - y1) < 0) {
                    dist = (x - x2) * (x - x2) + (y - y2) * (y - y2);
                } else {
                    double nom = (y - y1) * (x2 - x1) - (x - x1) * (y2 - y1);
                    // Squared perpendicular distance is cross²/length². For segment (0,0)–(10,0)
                    // and point (5,2): cross 20, so 400/100 = 4, which is not above 4, so it hits;
                    // (5,3) already falls outside the grown box.
                    dist = (nom * nom) / ((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
                }
                if (dist > HitTestLineDelta * HitTestLineDelta) {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Null or single-point polylines never hit; otherwise each consecutive segment is tested
        /// and the first hit returns true.
        /// </summary>
        internal static bool HitTestPolyline(Point p, PointF[] polyline) {
            if (polyline == null)
                return false;

            int count = polyline.Length;
            if (count < 2)
                return false;
            for (int i = 0; i < count - 1; ++i) {
                PointF from = polyline[i];
                PointF to = polyline[i + 1];
                if (HitTestLine(p, from, to)) {
                    return true;
                }
            }
            return false;
        }

        [SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity")]
        private IConstraint HitTestConstraints(Point p) {
            if (ConstraintLinkStyle == ConstraintLinkStyle.None)
                return null;
            
            if (RowCount == 0) 
                return null; // optimize for fast model output
            
            IGanttModel gm = GanttModel;
            using (Graphics g = CreateGraphics()) {
                // Only links touching the visible row range are tested, through the cache, with a
                // Graphics created and disposed for the measurement.
                return _cache.HitTestConstraint(FirstVisibleRow, LastVisibleRow, g, p);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "constraint")]
        internal bool HitTestConstraint(Graphics g, IConstraint constraint, Point p) {
            PointF[] points;
            PointF[] arrow;
            // No path means no hit. Only the polyline is tested, never the arrowhead; in
            // owner-draw mode the handler decides and reports through the shared args.
            if (!GetConstraintLinkPath(g, constraint, out points, out arrow))
                return false;
            
            if (ConstraintsOwnerDraw) {
                _constraintsOwnerHitTestArgs.Initialize(this, constraint, points, arrow, p);
                try {
                    OnHitTestConstraintLink(_constraintsOwnerHitTestArgs);
                }
                finally {
                    _constraintsOwnerHitTestArgs.Clean();
                }
                return _constraintsOwnerHitTestArgs.HitTest;
            }
            else return HitTestPolyline(p, points);
            // arrow is ignored
        }

        /// <summary>
        /// One args instance each is reused for every owner-drawn link and hit test, with
        /// Initialize before and Clean after each use.
        /// </summary>
        private DrawConstraintLinkEventArgs _constraintsOwnerDrawArgs = new DrawConstraintLinkEventArgs();
        private HitTestConstraintLinkEventArgs _constraintsOwnerHitTestArgs = new HitTestConstraintLinkEventArgs();
        #endregion

        #region TimeRange
        #region Default Value
        /// <summary>
        /// Creates the default time range <see cref="ActivitiesTimeRange"/>.
        /// </summary>
        protected override ITimeRange CreateDefaultTimeRange() {
            // The default time range is built over the current GanttModel.
            return new ActivitiesTimeRange(GanttModel);
        }
        #endregion
        #endregion

        #region inner type: ActivitySheetRowCollection
        /// <summary>
        /// Keeps the link cache in step with the rows. Inserts invalidate after the base adds rows;
        /// removes and clears invalidate before the base changes the collection.
        /// </summary>
        class ActivitySheetRowCollection : GanttSheet.GanttSheetRowCollection {
            public ActivitySheetRowCollection(ActivitySheet sheet) : base(sheet) {}

            protected override void InsertItems(int index, IEnumerable<GanttSheetRow> collection) {
                base.InsertItems(index, collection);
                ((ActivitySheet)Sheet).InvalidateConstraintsCache();
            }

            protected override void RemoveItems(int index, int count) {
                ((ActivitySheet)Sheet).InvalidateConstraintsCache();
                base.RemoveItems(index, count);
            }

            protected override void ClearItems() {
                ((ActivitySheet)Sheet).InvalidateConstraintsCache();
                base.ClearItems();
            }
        }
        #endregion
    }
}
