/*
 * Shows a Gantt chart with one row per reservation, taking the rows from an
 * IReservationRowController. It listens to the model's resource, activity and reservation change
 * events, and for each one it resets cached bar styles, resizes rows when they are auto-sized, and
 * repaints the area the affected bars cover. Mouse input runs a small state machine kept in
 * _flags. A press on an editable bar, or on an empty row, arms an interaction. Moving past the
 * system drag size turns that into either an activity edit or a row selection. Mouse up or
 * WM_CANCELMODE ends it through StopInteraction. An edit is either written to the reservation on
 * every move (InstantEditing) or kept as a ghost interval, drawn as a hatched rectangle and
 * written only on release; in both cases OnBeforeEditActivity first gets the chance to cancel it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Security;
using System.Security.Permissions;
using PrineNex.Common.Gantt.Data;
using System.Windows.Forms;
using PrineNex.Common.Gantt;
using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Displays a chart where each line represents a reservation bar along the time.
	/// The component must be connected to a reservation table.
	/// </summary>
	[Description("Displays a chart where each line represents a reservation bar along the time. The component must be connected to a reservation table.")]
	public class ReservationSheet : GanttSheet
	{
		/// <summary>
		/// Adds nothing to GanttSheetRowCollection; it only binds the base collection to this
		/// sheet.
		/// </summary>
		private class ReservationSheetRowCollection : GanttSheetRowCollection
		{
			public ReservationSheetRowCollection(ReservationSheet sheet)
				: base(sheet)
			{
			}
		}



		// Flags constants
		private const ushort FlagMovingActivity = 0x0001;
		/// <summary>
		/// Each flag is a separate bit in _flags. This one means the left button is down on a bar
		/// or an empty row but has not yet moved past the drag threshold.
		/// </summary>
		private const ushort FlagInteractionStart = 0x0002;
		/// <summary>
		/// Set once a press on an empty row in the time area has moved past the drag threshold; it
		/// stays set until StopInteraction clears it.
		/// </summary>
		private const ushort FlagSelectingRows = 0x0004;

		/// <summary>
		/// Initializes a new instance of this type.
		/// </summary>
		public ReservationSheet()
		{
			// Replaces the base row collection with this sheet's own type as soon as the sheet is
			// built.
			_rows = new ReservationSheetRowCollection(this);
		}

		/// <summary>
		/// Sets or clears every bit in flag. The complement is cast back to ushort because ~ on a
		/// ushort gives an int.
		/// </summary>
		private void SetFlag(ushort flag, bool value)
		{
			if( value ) _flags |= flag;
			else _flags &= (ushort)~flag;
		}
		/// <summary>
		/// Returns true if any bit of the mask is set, which lets InInteraction test all three
		/// states in one call.
		/// </summary>
		private bool GetFlag(ushort flag)
		{
			return ((_flags & flag) != 0);
		}

		#region General appearance

		/// <summary>Called when the default styles are created.</summary>
		protected override void CreateDefaultBarStyles()
		{
			// Three default styles are added, each picked by its StyleFor value. The normal one
			// writes the Name property inside the bar.
			ActivityBarStyle style = new ActivityBarStyle();
			style.InsideText.Value = "Name";
			style.Name = IQResourceManager.StringResources.GetString("ActivityStyleName");
			style.StyleFor = "Normal";
			this.ActivityBarStyles.Add( style );

			// Summary reservations style
			style = new ActivityBarStyle();
			style.Name = IQResourceManager.StringResources.GetString("SummaryStyleName");
			// Summary reservations are drawn in black, with half the bottom margin and a down
			// pentagon at both ends.
			style.StyleFor = "IsSummary";
			style.Bar.Color = Color.Black;
			style.Bar.BorderColor = Color.Black;
			style.Bar.BottomMargin = 0.5f;
			style.StartSymbol.Color = Color.Black;
			style.StartSymbol.BorderColor = Color.Black;
			style.EndSymbol.Color = Color.Black;
			style.EndSymbol.BorderColor = Color.Black;
			style.StartSymbol.Shape = BarSymbolShape.DownPentagon;
			style.EndSymbol.Shape = BarSymbolShape.DownPentagon;
			this.ActivityBarStyles.Add( style );

			// Milestone style
			style = new ActivityBarStyle();
			style.Name = IQResourceManager.StringResources.GetString("MilestoneStyleName");
			// The bar's end is read from StartTime, and only a black diamond start symbol is set.
			style.ToProperty = "StartTime";
			style.StyleFor = "Milestone";
			style.Bar.TopMargin = 1;
			style.StartSymbol.Color = Color.Black;
			style.StartSymbol.BorderColor = Color.Black;
			style.StartSymbol.Shape = BarSymbolShape.Diamond;
			this.ActivityBarStyles.Add( style );

		}

		/// <summary>
		/// Looks up the EventHandler stored under key in the component's Events list and calls it
		/// if one is present. A delegate of another type stored under that key would make the cast
		/// throw.
		/// </summary>
		private void FireEvent(object key, EventArgs e)
		{
			EventHandler handler = (EventHandler) this.Events[key];
			if( handler != null ) handler( this, e );
		}

		#endregion

		#region Services

		/// <summary>
		/// Gets or sets the object that manages source rows for this object.
		/// This object can assign the <see cref="IReservationRowController"/> interface only.
		/// </summary>
		/// <remarks>The row controller provides the collection of rows in the sheet.
		/// The reservation sheet shows one row per reservation.</remarks>
		[Category("Data"), Description("The row controller for this reservation sheet."), DefaultValue( null )]
		public new IReservationRowController RowController
		{
			get
			{
                // The cast holds because OnGanttRowControllerChanging refuses any controller that
                // does not implement IReservationRowController.
                return (IReservationRowController)base.RowController;
			}
			set
			{
				base.RowController = value;
			}
		}

		/// <summary>
		/// Returns the index of a specified reservation.
		/// </summary>
		/// <param name="reservation">The reservation to find.</param>
		/// <returns>The zero-based index of the reservation's row, -1 if the reservation isn't found.</returns>
		public int GetRowIndex( IReservation reservation )
		{
            // Returns -1 while no row controller is attached. Callers test for -1 before they
            // resize or invalidate.
            IReservationRowController rc = this.RowController;
			if( rc == null ) return -1;
			return rc.IndexOfRow( reservation );
		}

        /// <summary>
        /// Returns a reservation associated to the specified row.
        /// </summary>
        /// <param name="rowIndex">The zero-based index of the row.</param>
        /// <returns>The row's reservation, null if not found.</returns>
        public IReservation GetReservationAt( int rowIndex )
        {
            IReservationRowController rc = this.RowController;
            // With no row controller attached there is no reservation for any row, so row-based
            // painting and hit testing skip that row.
            if( rc == null ) return null;
            return rc.GetReservationAt( rowIndex );
        }

		/// <summary>
		/// Actions to perform before setting a new reservation row controller.
		/// </summary>
		/// <param name="rowController">The new reservation row controller.</param>
		/// <exception cref="System.NotSupportedException">rowController must be implement IReservationRowController.</exception>
		protected override void OnGanttRowControllerChanging(IGanttRowController rowController)
		{
			// Throws before the base call, so a controller of the wrong kind is never stored. Null
			// is accepted and detaches the rows.
			if( rowController != null && !(rowController is IReservationRowController) ) throw new NotSupportedException( "The row controller must implement IReservationRowController" );
			base.OnGanttRowControllerChanging (rowController);
		}

		/// <summary>
		/// Actions to perform before setting a new reservation model.
		/// </summary>
		protected override void OnGanttModelChanging()
		{
			base.OnGanttModelChanging();
			// Removes the handlers from the model still attached here, so a model that is being
			// replaced no longer drives repaints of this sheet.
			if( this.GanttModel != null )
			{
                // Reservations
                this.GanttModel.ResourcesChanged -= new ResourcesChangeEventHandler(ResourcesChanged);
                this.GanttModel.ResourcesChanging -= new ResourcesChangeEventHandler(ResourcesChanging);
                this.GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
                this.GanttModel.ActivitiesChanging -= new ActivitiesChangeEventHandler(ActivitiesChanging);
				this.GanttModel.ReservationsChanging -= new ReservationsChangeEventHandler(ReservationsChanging);
				this.GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
			}

		}

		/// <summary>
		/// Actions to perform after setting a new reservation model.
		/// </summary>
		protected override void OnGanttModelChanged()
		{
			base.OnGanttModelChanged();
			
			// Adds the same six handlers that OnGanttModelChanging removes, so each model carries
			// this sheet's handlers once.
			if( this.GanttModel != null )
			{
				// Reservations
                this.GanttModel.ResourcesChanged += new ResourcesChangeEventHandler(ResourcesChanged);
                this.GanttModel.ResourcesChanging += new ResourcesChangeEventHandler(ResourcesChanging);
                this.GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
                this.GanttModel.ActivitiesChanging += new ActivitiesChangeEventHandler(ActivitiesChanging);
				this.GanttModel.ReservationsChanging += new ReservationsChangeEventHandler(ReservationsChanging);
				this.GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		#endregion

		#region Rows

		/// <summary>
		/// Does nothing unless AutoSizedRows is set; fixed row heights are left alone.
		/// </summary>
		internal override void CheckRowSizes()
		{
			if( this.AutoSizedRows )
			{
				this.AutoResizeRows();
			}
		}

		private void AutoResizeRows()
		{
			// BeginUpdate and EndUpdate wrap the loop so that all row height changes are handled
			// as one batch.
			this.BeginUpdate();

			for( int i=0; i<this.RowCount; i++ )
			{
				this.AutoResizeRow( i );
			}

			this.EndUpdate();
		}

		private void AutoResizeRow(int rowIndex)
		{
            // A row with no reservation or no matching styles keeps its current height.
            IReservation reservation = GetReservationAt(rowIndex);
			if( reservation == null ) return;

			ActivityBarStyleCollection styles = this.GetActivityBarStyles( reservation );
			if( styles == null ) return;

			int height = this.GetStyleHeight( styles, 4 );
			this.SetRowHeight( rowIndex, height );
		}

		#endregion

		#region Model events
		#region Resources

        private void ResourcesChanging(object sender, ResourcesChangeEventArgs e)
        {
            // Runs before the change, so the bar areas drawn with the old values are marked for
            // repaint. Only resources with fewer than 20 reservations take this step; larger ones
            // get a full repaint in ResourcesChanged.
            if (e.Action == ResourcesAction.PropertyChange && e.Resource.Reservations.Count < 20)
            {
                foreach (IReservation reservation in e.Resource.Reservations)
                {
                    InvalidateReservation(reservation);
                }
            }
        }

        private void ResourcesChanged(object sender, ResourcesChangeEventArgs e)
        {
            if (e.Action == ResourcesAction.PropertyChange)
            {
                // Fewer than 20 reservations are handled one by one. For example, 5 reservations
                // give 5 cache resets and 5 small invalidations, while 20 or more reset the whole
                // cache, resize every row and repaint the entire control.
                if (e.Resource.Reservations.Count < 20)
                {
                    foreach (IReservation reservation in e.Resource.Reservations)
                    {
                        // The style cache is reset first, so the resize and invalidation below use
                        // a style lookup made after the change.
                        ResetActivityBarStyleCache(reservation);
                        if (this.AutoSizedRows)
                        {
                            int index = GetRowIndex(reservation);
                            if (index != -1) this.AutoResizeRow(index);
                        }
                        InvalidateReservation(reservation);
                    }
                }
                else
                {
                    ResetActivityBarStylesCache();
                    if (this.AutoSizedRows) AutoResizeRows();
                    InternalInvalidate();
                }
            }
        }

		#endregion

		#region Activities

        private void ActivitiesChanging(object sender, ActivitiesChangeEventArgs e)
        {
            // Same early invalidation as ResourcesChanging, here applied to the reservations of
            // the changed activity, with the same limit of 20.
            if (e.Action == ActivitiesAction.PropertyChange && e.Activity.Reservations.Count < 20)
            {
                foreach (IReservation reservation in e.Activity.Reservations)
                {
                    InvalidateReservation(reservation);
                }
            }
        }

        private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
        {
            if (e.Action == ActivitiesAction.PropertyChange)
            {
                // Follows the same rule as ResourcesChanged: below 20 reservations each one is
                // refreshed on its own, otherwise the whole sheet is refreshed.
                if (e.Activity.Reservations.Count < 20)
                {
                    foreach (IReservation reservation in e.Activity.Reservations)
                    {
                        ResetActivityBarStyleCache(reservation);
                        if (this.AutoSizedRows)
                        {
                            int index = GetRowIndex(reservation);
                            if (index != -1) this.AutoResizeRow(index);
                        }
                        InvalidateReservation(reservation);
                    }
                }
                else
                {
                    ResetActivityBarStylesCache();
                    if (this.AutoSizedRows) AutoResizeRows();
                    InternalInvalidate();
                }
            }
        }
		#endregion
		#region Reservations

		private void ReservationsChanging(object sender, ReservationsChangeEventArgs e)
		{
			// Only property changes invalidate the old bar area ahead of time; every other action
			// is handled after the change.
			if( e.Action == ReservationsAction.PropertyChange )
			{
				InvalidateReservation( e.Reservation );
			}
		}

		private void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
		{
			// Clears the remembered tooltip target, so the next hover over a bar rebuilds the
			// tooltip instead of reusing one tied to a reservation that may have changed.
			this._tooltipObject = null;

			switch( e.Action )
			{
				// For deletions, only the cached styles of the removed reservations are dropped.
				case ReservationsAction.Delete:
					foreach( IReservation reservation in e.Reservations )
					{
						this.ResetActivityBarStyleCache( reservation );
					}
					break;
				// Added reservations are resized only when rows are auto-sized and the reservation
				// already has a row in the controller.
				case ReservationsAction.Add:
					if( this.AutoSizedRows )
					{
						foreach( IReservation reservation in e.Reservations )
						{
							int rowIndex = this.GetRowIndex( reservation );
							if( rowIndex != -1 ) this.AutoResizeRow( rowIndex );
						}
					}
					break;
				case ReservationsAction.PropertyChange:
					this.ResetActivityBarStyleCache( e.Reservation );
					if( this.AutoSizedRows )
					{
						int rowIndex = this.GetRowIndex( e.Reservation );
						if( rowIndex != -1 ) this.AutoResizeRow( rowIndex );
					}
					this.InvalidateReservation( e.Reservation );
					break;
				// Any other action resets all cached styles, resizes every row if needed and
				// repaints the whole control.
				default:
					this.ResetActivityBarStylesCache();
					if( this.AutoSizedRows ) this.AutoResizeRows();
					InternalInvalidate();
					break;
			}
		}

		#endregion
		#endregion

		#region Invalidation & Status updating
		/// <summary>
		/// Invalidates the specified reservation.
		/// </summary>
		/// <param name="reservation">The reservation to invalidate.</param>
		public void InvalidateReservation( IReservation reservation )
		{
			// Reservations without a row are skipped. The bounds are intersected with the time
			// area, so nothing outside it is invalidated, and an empty intersection invalidates
			// nothing.
			if( this.CanInvalidate && this.GetRowIndex( reservation ) != -1 )
			{
				RectangleF bounds = this.GetActivityBounds( reservation );
				// Calculate intersection
				bounds.Intersect( (RectangleF) this.TimeRectangle );
				if( bounds.Width != 0 && bounds.Height != 0 )
				{
					// The float bounds are cropped to whole pixels and then grown by one pixel on
					// every side, so the pixels along the bar's edge are repainted as well.
					Rectangle rect = DrawUtil.CropRectangle( bounds );
					rect.Inflate( 1, 1 );
					this.Invalidate( rect );
				}
			}
		}

		/// <summary>
		/// Invalidates the specified activity.
		/// </summary>
		/// <param name="activity">The activity to invalidate.</param>
		public void InvalidateActivity( IActivity activity )
		{
			if( CanInvalidate )
			{
				// Every reservation of the activity is passed on; those that have no row are
				// filtered out by InvalidateReservation.
				foreach( IReservation reservation in activity.Reservations )
				{
					InvalidateReservation( reservation );
				}
			}
		}

        /// <summary>
        /// Returns the bounds (in pixels) of the specified reservation.
        /// This includes text, symbols, links and bullets.
        /// </summary>
        /// <param name="reservation">The reservation.</param>
        /// <returns>The requested bounds.</returns>
        public RectangleF GetActivityBounds(IReservation reservation)
        {
            // A Graphics object is created from the control on each call and disposed right after
            // the measurement.
            using( Graphics g = CreateGraphics() )
            {
                return GetActivityBounds(g, reservation);
            }
        }

        /// <summary>
        /// Returns the bounds (in pixels) of the specified reservation.
        /// This includes text, symbols, links and bullets.
        /// </summary>
        /// <param name="g">The drawing surface.</param>
        /// <param name="reservation">The reservation.</param>
        /// <returns>The requested bounds.</returns>
        public RectangleF GetActivityBounds(Graphics g, IReservation reservation)
        {
            ActivityBarStyleCollection styles = GetActivityBarStyles(reservation);
            // Measures with the whole style collection at the reservation's own row, aligned the
            // way the styles require. It returns RectangleF.Empty when no style applies.
            if( styles != null ) return styles.GetBounds(g, reservation, this, this.Font, this.GetRowPositionWithAlignment( this.GetRowIndex(reservation), styles));
            return RectangleF.Empty;
        }

		/// <summary>
		/// Returns the bounds (in pixels) of the specified reservation bar.
		/// </summary>
		/// <param name="reservation">The reservation.</param>
		/// <returns>The requested bounds.</returns>
		public RectangleF GetActivityBarBounds(IReservation reservation)
		{
			using( Graphics g = CreateGraphics() )
			{
				return GetActivityBarBounds( g, reservation );
			}
		}

		/// <summary>
		/// Returns the bounds (in pixels) of the specified reservation bar.
		/// </summary>
		/// <param name="g">The drawing surface.</param>
		/// <param name="reservation">The reservation.</param>
		/// <returns>The requested bounds.</returns>
		public RectangleF GetActivityBarBounds(Graphics g, IReservation reservation)
		{
            ActivityBarStyleCollection styles = GetActivityBarStyles(reservation);
            // Like GetActivityBounds, but asks the styles only for the bar and its symbols.
            if( styles != null ) return styles.GetBarAndSymbolBounds(g, reservation, this, GetRowPositionWithAlignment( GetRowIndex(reservation), styles));
            return RectangleF.Empty;
		}

		/// <summary>
		/// Measures the bar of one style at a row given by the caller, not looked up from the
		/// reservation. The alignment is still taken from the reservation's full style collection.
		/// </summary>
		internal RectangleF GetStrictReservationBounds(IReservation reservation, ActivityBarStyle style, int row)
		{
			RectangleF result;

			using( Graphics g = CreateGraphics() )
			{
				ActivityBarStyleCollection styles = GetActivityBarStyles( reservation );
				result = style.GetBarAndSymbolBounds(g, reservation, this, GetRowPositionWithAlignment( row, styles ) );
			}

			return result;
		}
		#endregion

		#region User interaction
		/// <summary>
		/// True while an interaction is armed, an activity is being edited, or rows are being
		/// selected.
		/// </summary>
		private bool InInteraction()
		{
			return GetFlag( FlagInteractionStart | FlagMovingActivity | FlagSelectingRows );
		}

		private ushort _flags;
		/// <summary>
		/// The edit action chosen at mouse down from the style and the part of the bar that was
		/// hit; it decides which interval ends a drag changes.
		/// </summary>
		private ActivityBarStyle.EditAction _activityInteractionMode;
		/// <summary>
		/// Mouse-down position, used only to measure against the drag threshold.
		/// </summary>
		private Point _clickPoint;
		/// <summary>
		/// Time under the cursor at mouse down. Drags measure their pixel offset from where this
		/// time is drawn now.
		/// </summary>
		private DateTime _clickTime;
		/// <summary>
		/// The reservation's interval under the clicked style when the press began. Drags are
		/// computed from it, and it is the old interval passed when the ghost is applied.
		/// </summary>
		private DateTimeInterval _initialTimeInterval;
		private IReservation _movedReservation;
		private ActivityBarStyle.HitTestInfo _movedReservationBarStyleInfo;
		/// <summary>
		/// Interval of the ghost bar in non-instant editing; this is what StopInteraction applies
		/// on release.
		/// </summary>
		private DateTimeInterval _ghostTimeInterval;
		/// <summary>
		/// Gives the ghost its vertical position and height, so the ghost follows the clicked bar's
		/// row.
		/// </summary>
		private RectangleF _clickedActivityBarBounds;
		/// <summary>
		/// Value of TimeLine.Adjusting before the interaction, restored when the interaction stops.
		/// </summary>
		private bool _oldTimeLineAdjusting;
		/// <summary>
		/// Set by WM_CANCELMODE so that OnMouseDown stops if a cancel arrives while
		/// base.OnMouseDown runs.
		/// </summary>
		private bool _cancelInteraction;
		/// <summary>
		/// Row where a possible drag selection started; -1 when none.
		/// </summary>
		private int _selectionAnchor = -1;

		#region Invalidation & Status updating
		/// <summary>
		/// The rectangle is grown by one pixel so the whole hatched outline drawn around the ghost
		/// is repainted.
		/// </summary>
		private void InvalidateActivityGhost()
		{
			Rectangle rect = this.GetActivityGhostBounds();
			rect.Inflate( 1, 1 );
			this.Invalidate( rect );
		}

		/// <summary>
		/// The horizontal span comes from the ghost interval and the vertical span from the clicked
		/// bar. Narrow ghosts are widened toward 6 pixels: width 2 grows by 2 on each side to 6,
		/// width 0 grows by 3 to 6, and width 5 still grows by at least 1 on each side to 7.
		/// </summary>
		private Rectangle GetActivityGhostBounds()
		{
			RectangleF bounds = GetIntervalBounds(_ghostTimeInterval);
			bounds.Y = _clickedActivityBarBounds.Y;
			bounds.Height = _clickedActivityBarBounds.Height;

			Rectangle rect = DrawUtil.CropRectangle( bounds );
			if( rect.Width < 6 ) rect.Inflate( Math.Max( 1, (6 - rect.Width) / 2 ), 0 );

			return rect;
		}
		#endregion // Invalidation & Status updating

		/// <summary>
		/// Gets the reservation that's going to be edited.
		/// </summary>
		/// <remarks>The returned reservation may be read-only.</remarks>
		[Browsable( false )]
		public IReservation InteractiveReservation { get { return _movedReservation; } }

		/// <summary>
		/// Hit-test information of the bar being edited; reset when the interaction stops.
		/// </summary>
		[Browsable( false )]
		public ActivityBarStyle.HitTestInfo InteractiveBarStyleInfo { get { return _movedReservationBarStyleInfo; } }

		/// <summary>
		/// Handles hovering over a bar: sets the cursor for the edit action under the pointer, and
		/// rebuilds the tooltip only when the style or reservation under the pointer changes.
		/// </summary>
		private void OnReservationMouseMove( MouseEventArgs e, GanttSheet.HitTestInfo hti )
		{
			IReservation reservation = hti.Reservation;
			IActivity activity = reservation.Activity;

			ActivityBarStyle style = hti.StyleInfo.Style;

			// Change the cursor
			if( this.CanEditActivities && IsActivityEditable( activity ) )
			{
				ActivityBarStyle.EditAction mode = GetStyleEditAction( reservation, style, hti.StyleInfo.Type );
				Cursor cursor = GetStyleCursor( reservation, style, mode );
				if( cursor != null ) this.SetTemporaryCursor( cursor );
				else this.RestoreCursor();
			}
			else this.RestoreCursor();


			// Do nothing else if tooltips are not enabled
			if( ShowTooltips )
			{
				// Compares against the last hovered target, so moving within the same bar does not
				// reset the tooltip.
				if( _tooltipObject == null || _tooltipObject.Value.styleInfo.style != style || _tooltipObject.Value.reservation != reservation )
				{
					this._tooltip.Active = false;

					string toolTip = null;
					// With style tooltips on, only styles that set ShowToolTip give text.
					// Otherwise the activity's tooltip is used, and a null or empty text clears
					// the tooltip.
					if( EnableStyleToolTips )
					{
						if( hti.StyleInfo.style.ShowToolTip ) toolTip = GetStyleToolTip( reservation, style );
					}
					else
					{
						toolTip = GetActivityToolTip( activity );
					}

					if( toolTip != null && toolTip.Length != 0 )
					{
						_tooltip.SetToolTip( this, toolTip );
						_tooltip.Active = true;
					}
					else this._tooltip.SetToolTip( this, null );

					// The target is remembered even when it has no text, so nothing is recomputed
					// until the pointer reaches another bar or style.
					_tooltipObject = hti;
				}
			}
		}

		private void OnReservationMouseDown( MouseEventArgs e, GanttSheet.HitTestInfo hti )
		{
			if( !this.CanEditActivities ) return;

            IReservation reservation = hti.Reservation;
            // The clicked reservation's row becomes current whenever activity editing is enabled,
            // even if the drag below is refused.
            this.RowController.CurrentRow = this.RowController.IndexOfRow(reservation);

			this._activityInteractionMode = GetStyleEditAction( reservation, hti.StyleInfo.Style, hti.StyleInfo.Type );
			// A read-only activity, or a hit on a part of the bar with no edit action, stops here
			// without setting any flag, so no drag can begin.
			if( ! IsActivityEditable( reservation.Activity ) || this._activityInteractionMode == ActivityBarStyle.EditAction.None ) return;

			_movedReservation = reservation;
			_movedReservationBarStyleInfo = hti.StyleInfo;

			// The ghost starts equal to the bar's current interval, and in non-instant mode it is
			// drawn at once.
			_initialTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval( _movedReservation );
			_clickedActivityBarBounds = GetStrictReservationBounds( reservation, _movedReservationBarStyleInfo.Style, hti.Row );

			_ghostTimeInterval = _initialTimeInterval;
			if( ! InstantEditing ) InvalidateActivityGhost();

			#region Start a possible drag
			this.SetFlag( FlagInteractionStart, true );
			// TimeLine.Adjusting is kept true for the whole interaction; StopInteraction restores
			// the saved value.
			_oldTimeLineAdjusting = this.TimeLine.Adjusting;
			this.TimeLine.Adjusting = true;
			#endregion

			#region Show editing ToolTip
			// The editing tooltip is placed at the cursor's X and the top of the clicked row.
			if( ShowEditingToolTips && _movedReservationBarStyleInfo.Style.ShowEditingToolTip ) EditingToolTip.ShowToolTip( this, _movedReservation, new Point(e.X, GetRowPosition(hti.Row)), _movedReservationBarStyleInfo.Style, _activityInteractionMode, _initialTimeInterval );
			#endregion
		}

		/// <summary>Processes Windows messages.</summary>
		/// <param name="m">The Windows <see cref="Message"/> to process.</param>
		protected override void WndProc(ref Message m)
		{
			const int WM_CANCELMODE = 0x001F;
			const int WM_CONTEXTMENU = 0x007B;

			// A cancel ends any interaction without applying the ghost and repaints everything.
			// _cancelInteraction is set in every case, so a mouse-down still being handled gives
			// up.
			if( m.Msg == WM_CANCELMODE )
			{
				if( InInteraction() )
				{
					StopInteraction( false );
					InternalInvalidate();
				}
				_cancelInteraction = true;
			}
			else if( m.Msg == WM_CONTEXTMENU && InInteraction() )
			{
				// During an interaction the context-menu message is swallowed and never reaches
				// the base control.
				return;
			}

			base.WndProc( ref m );
		}

		/// <summary>
		/// Called when a mouse button is pressed.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> object.</param>
		protected override void OnMouseDown( MouseEventArgs e )
		{
			try
			{
				// The flag is cleared before the base handler, because the base call may cause
				// WM_CANCELMODE to set it. While an interaction is running the base handler is
				// skipped.
				_cancelInteraction = false;
				if( !InInteraction() ) base.OnMouseDown( e );
				if( _cancelInteraction ) return;
				// Only a single left click starts an edit or a selection; double clicks and other
				// buttons stop here.
				if( e.Button != MouseButtons.Left || e.Clicks != 1 ) return;

				_clickPoint = new Point( e.X, e.Y );

				HitTestInfo hti = this.HitTest( _clickPoint );
				// This time is the reference that later drags measure from.
				_clickTime = hti.Date;
				HitTestType type = hti.Type;
				switch( type )
				{
					case HitTestType.Reservation:
					{
						OnReservationMouseDown( e, hti );
						break;
					}
					default:
					{
						// Outside the bars, only clicks inside the time area count. The clicked
						// row becomes the anchor, and a drag selection is armed only with
						// MultiSelect on and neither Shift nor Control held.
						if( this.TimeRectangle.Contains( _clickPoint ) )
						{
							_selectionAnchor = hti.Row;
							bool hitSelected = ( Control.ModifierKeys & Keys.Shift ) != 0;
							bool hitCheckbox = ( Control.ModifierKeys & Keys.Control ) != 0;
							if( _selectionAnchor != -1 && this.MultiSelect && !hitSelected && !hitCheckbox )
							{
								SetFlag( FlagInteractionStart, true );
							}
						}
						break;
					}
				}
			}
			catch( Exception ex )
			{
				// Exceptions are handed to OnInteractionException, marked as not terminating, and
				// are not thrown again.
				System.UnhandledExceptionEventArgs ev = new System.UnhandledExceptionEventArgs( ex, false );
				OnInteractionException( ev );
			}
		}

		/// <summary>
		/// Used on mouse up, so a finished ghost drag is applied.
		/// </summary>
		private void StopInteraction()
		{
			StopInteraction( true );
		}

		/// <summary>
		/// Checks the flags in order and takes only one branch. An armed interaction that never
		/// began is only undone and does not raise OnEndInteraction. An edit is applied only if
		/// validate is true. A selection just drops its anchor.
		/// </summary>
		private void StopInteraction(bool validate)
		{
			bool interaction = false;

			try
			{
				if( GetFlag( FlagInteractionStart ) == true )
				{
					SetFlag( FlagInteractionStart, false );
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					InvalidateActivityGhost();
					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
				}
				else if( GetFlag( FlagMovingActivity ) == true )
				{
					interaction = true;

					SetFlag( FlagMovingActivity, false );
					TimeLine.Adjusting = _oldTimeLineAdjusting;

					// In instant mode the values were already written during the moves, so only
					// Activity.Adjusting is cleared. Otherwise the ghost is erased and, if
					// validate is set, applied once.
					if ( InstantEditing ) _movedReservation.Activity.Adjusting = false;
					else
					{
						InvalidateActivityGhost();
						if( validate )
						{
							// The old interval is the one from mouse down, and the new interval is
							// the ghost.
							BeforeEditActivityEventArgs ev = new BeforeEditActivityEventArgs( _movedReservation.Activity, this._initialTimeInterval, this._ghostTimeInterval, this._movedReservationBarStyleInfo.Style, this._activityInteractionMode );
							OnBeforeEditActivity( ev );
							if( !ev.Cancel )
							{
								// The Action in the event args decides which properties are
								// written; any other action writes nothing.
								switch( ev.Action )
								{
									case ActivityBarStyle.EditAction.FromAndToProperties:
									{
										_movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue( _movedReservation, ev.NewTimeInterval );
										break;
									}
									case ActivityBarStyle.EditAction.FromProperty:
									{
										_movedReservationBarStyleInfo.Style.SetFromPropertyValue( _movedReservation, ev.NewTimeInterval.Start );
										break;
									}
									case ActivityBarStyle.EditAction.ToProperty:
									{
										_movedReservationBarStyleInfo.Style.SetToPropertyValue( _movedReservation, ev.NewTimeInterval.End );
										break;
									}
								}
							}
						}
					}

					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
				}
				else if( GetFlag( FlagSelectingRows ) == true )
				{
					interaction = true;

					_selectionAnchor = -1;
					SetFlag( FlagSelectingRows, false );
				}
			}
			finally
			{
				// Runs even if a setter throws, so the editing tooltip is always hidden and a
				// begun interaction always reports its end.
				EditingToolTip.HideToolTip( this );
				if( interaction ) OnEndInteraction( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Called when a mouse button is released.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> object.</param>
		protected override void OnMouseUp( MouseEventArgs e )
		{
			try
			{
				base.OnMouseUp( e );
				// Only releasing the left button ends an interaction.
				if( e.Button == MouseButtons.Left ) StopInteraction();
			}
			catch( Exception ex )
			{
				System.UnhandledExceptionEventArgs ev = new System.UnhandledExceptionEventArgs( ex, false );
				OnInteractionException( ev );
			}
		}

		/// <summary>
		/// Called when the mouse moves.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> object.</param>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			try
			{
				base.OnMouseMove( e );

				#region Calculate an eventual underlying object
				// Update start dragging
				if( GetFlag( FlagInteractionStart ) == true )
				{
					// While the button is held, the timeline is scrolled so the time under the
					// cursor stays visible.
					this.EnsureVisible( GetTime( e.X ) );

					int deltaX = Math.Abs( (int) (e.X - this._clickPoint.X) );
					int deltaY = Math.Abs( (int) (e.Y - this._clickPoint.Y) );
					Size dragSize = SystemInformation.DragSize;
					// The drag starts only after the movement exceeds SystemInformation.DragSize
					// on either axis. With a 4 by 4 drag size, a 3 pixel jitter keeps waiting and
					// a 5 pixel move starts the drag.
					if( deltaX > dragSize.Width || deltaY > dragSize.Height )
					{
						if( _movedReservation != null )
						{
							bool supportsEdit = IsActivityEditable( _movedReservation.Activity ) && this._activityInteractionMode != ActivityBarStyle.EditAction.None;

							// The armed flag is cleared either way. If the bar cannot be edited,
							// the press simply ends without any interaction.
							this.SetFlag( FlagInteractionStart, false );

							// Start editing
							if( supportsEdit )
							{
								// Only a whole-bar move shows the move cursor.
								if( this._activityInteractionMode == ActivityBarStyle.EditAction.FromAndToProperties ) SetTemporaryCursor( MoveActivityCursor );
								this.SetFlag( FlagMovingActivity, true );
								// In instant mode the activity stays marked as adjusting until
								// StopInteraction clears it.
								if( InstantEditing ) _movedReservation.Activity.Adjusting = true;
								else
								{
									// Erase old ghosted bar
									InvalidateActivityGhost();
									// Ensure no odd data in ghost variables
									_ghostTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval( _movedReservation );
									// Update ghost variables
									InvalidateActivityGhost();
								}
								OnBeginInteraction( EventArgs.Empty );
							}
						}
						else
						{
							this.SetFlag( FlagInteractionStart, false );
							this.SetFlag( FlagSelectingRows, true );
							OnBeginInteraction( EventArgs.Empty );
						}
					}
				}
				#endregion

				#region Update editing

				else if( GetFlag( FlagMovingActivity ) == true )
				{
					this.EnsureVisible( GetTime( e.X ) );

					// m is the cursor's pixel offset from where the clicked time is drawn now. For
					// example, with the click time drawn at x=200, the initial start at x=150 and
					// the cursor at x=260, m is 60 and the new start is the time at x=210 before
					// snapping.
					double i = GetLocation( _clickTime );
					double m = e.X - i;

					DateTime start, end;
					DateTimeInterval oldInterval = ( InstantEditing ? this._movedReservationBarStyleInfo.Style.GetTimeInterval( _movedReservation ) : this._ghostTimeInterval );
					DateTimeInterval inter;
					switch( this._activityInteractionMode )
					{
						case ActivityBarStyle.EditAction.FromAndToProperties:
						case ActivityBarStyle.EditAction.FromProperty:
						{
							double l = GetLocation( this._initialTimeInterval.Start );
							start = SnapTime(GetTime((int)(l + m)), _movedReservation, this._movedReservationBarStyleInfo.Style, this._activityInteractionMode);
							// Moving keeps the duration of oldInterval, as does a start drag of a
							// scheduling reservation, whose model keeps its task's duration; any
							// other start drag keeps its end, and with a ghost the start is clamped
							// to it. When editing is instant, oldInterval is the reservation's
							// current interval, not the ghost.
							end = this._activityInteractionMode == ActivityBarStyle.EditAction.FromProperty && !( _movedReservation is SchedulingReservation ) ? oldInterval.End : start.Add( oldInterval.Duration );
							if( ! InstantEditing && start > end ) start = end;
							break;
						}
						case ActivityBarStyle.EditAction.ToProperty:
						{
							// Dragging the end mirrors the start drag: the start is kept, and with
							// a ghost the end cannot move before it.
							double l = GetLocation( this._initialTimeInterval.End );
							end = SnapTime(GetTime((int)(l + m)), _movedReservation, this._movedReservationBarStyleInfo.Style, this._activityInteractionMode);
							start = oldInterval.Start;
							if( ! InstantEditing && end < start ) end = start;
							break;
						}
						default:
						{
							// Any other action leaves the interval unchanged.
							start = oldInterval.Start;
							end = oldInterval.End;
							break;
						}
					}
					inter = new DateTimeInterval( start, end );
					if ( InstantEditing )
					{
						// In instant mode every move is sent through OnBeforeEditActivity against
						// the current interval and written if not cancelled. The interval is then
						// read back from the style, so the tooltip shows the stored values.
						BeforeEditActivityEventArgs ev = new BeforeEditActivityEventArgs( _movedReservation.Activity, oldInterval, inter, this._movedReservationBarStyleInfo.Style, this._activityInteractionMode );
						OnBeforeEditActivity( ev );
						if( !ev.Cancel )
						{
							switch( ev.Action )
							{
								case ActivityBarStyle.EditAction.FromAndToProperties:
								{
									_movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue( _movedReservation, ev.NewTimeInterval );
									break;
								}
								case ActivityBarStyle.EditAction.FromProperty:
								{
									_movedReservationBarStyleInfo.Style.SetFromPropertyValue( _movedReservation, ev.NewTimeInterval.Start );
									break;
								}
								case ActivityBarStyle.EditAction.ToProperty:
								{
									_movedReservationBarStyleInfo.Style.SetToPropertyValue( _movedReservation, ev.NewTimeInterval.End );
									break;
								}
							}
						}
						// Update the interval
						inter = this._movedReservationBarStyleInfo.Style.GetTimeInterval( _movedReservation );
					}
					else
					{
						// The ghost is erased at its old place, moved, and drawn at its new place.
						InvalidateActivityGhost();
						// Update the ghosted bar position
						_ghostTimeInterval = inter;
						InvalidateActivityGhost();
					}
					// The editing tooltip follows the new interval, and the control is updated
					// while the drag goes on.
					EditingToolTip.Update( this, this._activityInteractionMode, inter );
					InternalUpdate();
				}
				#endregion

				#region Rows selection
				else if( GetFlag( FlagSelectingRows ) )
				{
					// calculate row under cursor
					int row = RowIndexFromPosition( e.Y + VerticalOffset - TimeRectangle.Y );
					if( row < 0 ) row = 0;
					else if( row >= RowCount ) row = RowCount - 1;

					// Manage selection
					RowController.SetSelectionInterval( this._selectionAnchor, row );
					bool adjusting = RowController.FirstVisibleRowAdjusting;
					RowController.FirstVisibleRowAdjusting = true;
					EnsureRowVisible( row );
					RowController.FirstVisibleRowAdjusting = adjusting;

					InternalUpdate();
				}
				#endregion
				#region Only a move over the control
				else  // Nothing else to do
				{
					// Plain hovering: a bar updates the cursor and tooltip, and empty space clears
					// the tooltip, its remembered target and the temporary cursor.
					HitTestInfo hti = HitTest( new Point( e.X, e.Y ) );
					switch( hti.Type )
					{
						case HitTestType.Reservation:
						{
							OnReservationMouseMove( e, hti );
							break;
						}
						case HitTestType.None:
						{
							// Reset style tooltips
							_tooltip.SetToolTip( this, null );
							_tooltipObject = null;

							this.RestoreCursor();
							break;
						}
					}
				}
				#endregion
			}
			catch( Exception ex )
			{
				System.UnhandledExceptionEventArgs ev = new System.UnhandledExceptionEventArgs( ex, false );
				OnInteractionException( ev );
			}
		}
		#endregion


		#region Painting
        // paints rows, called internally from base class with transforms, offsets... well set in the graphic param !
		protected internal override void PaintRow(Graphics g, int rowIndex, Rectangle rowBounds, Font font, Brush fore, Brush back, bool rightToLeft)
		{
            // The reservation's style bars are painted first and base.PaintRow after them, at a
            // row position shifted by the styles' vertical alignment.
            IReservation reservation = GetReservationAt(rowIndex);
			if( reservation != null )
			{
				ActivityBarStyleCollection styles = GetActivityBarStyles( reservation );
				if( styles != null )
				{
					int rowPos = rowBounds.Y + this.GetVerticalOffsetWithAlignment( rowBounds.Height, styles );
					ActivityBarStyle.ActivityBarStylePaintContext context = new ActivityBarStyle.ActivityBarStylePaintContext( this, rowIndex, reservation, font, fore, back, rowPos );
					styles.Paint( g, context );
				}
			}

            base.PaintRow(g, rowIndex, rowBounds, font, fore, back, rightToLeft);
		}

		/// <summary>
		/// The interaction ghost is drawn after the base painting, so it appears on top of the
		/// rows.
		/// </summary>
		[SecurityPermission(SecurityAction.Assert,Unrestricted=true)]
		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint (pe);
			PaintCurrentInteraction( pe.Graphics );
		}
		#region Private paint functions

        private void PaintHightLightedRectangle(Graphics g, Rectangle rect)
        {
            // Draws a 2 pixel, 50 percent hatched outline inside the rectangle shrunk by one pixel
            // on each side.
            using( Pen pen = new Pen( new HatchBrush( HatchStyle.Percent50, SystemColors.WindowText, Color.Transparent ), 2.0F ) )
            {
                rect.Inflate( -1, -1 );
                g.DrawRectangle( pen, rect );
            }
        }

		private void PaintEditInteractionGhost( Graphics g )
		{
			// The ghost is painted while an edit is armed or in progress, and only when editing is
			// not instant.
			if( GetFlag( FlagInteractionStart ) == true || GetFlag( FlagMovingActivity ) == true )
			{
				if( !InstantEditing )
				{
					Rectangle ghostBounds = GetActivityGhostBounds();
					PaintHightLightedRectangle( g, ghostBounds );
				}
			}
		}

		private void PaintCurrentInteraction( Graphics g )
		{
			this.PaintEditInteractionGhost( g );
		}
		#endregion // Private paint functions
		#endregion


		#region Metrics

		/// <summary>
		/// Adds row heights from FirstVisibleRow until the total exceeds the time area's height,
		/// and returns that row's index, or RowCount if every row fits. With 20 pixel rows, a 50
		/// pixel area and first row 0, the totals are 20, 40, 60, so it returns 2, the row that is
		/// cut off.
		/// </summary>
		private int LastVisibleRow
		{
			get
			{
				// Get the first row out of the bounds of the rows rectangle
				int visibleHeight = this.TimeRectangle.Height;
				int i, h = 0, count = RowCount;
				for( i = FirstVisibleRow; i < count; i++ )
				{
					h += GetRowHeight( i );
					if( h > visibleHeight ) break;
				}
				return i;
			}
		}
		#endregion

		#region HitTest
		/// <summary>
		/// Returns a HitTestInfo structure that holds information about the location specified.
		/// </summary>
		/// <param name="point">A point to evaluate.</param>
		/// <returns>The information about the specified location.</returns>
		public override GanttSheet.HitTestInfo HitTest(Point point)
		{
			// The date is always filled in. The row is -1 outside the time area, and the type
			// becomes Reservation only when the reservation's styles report a hit on one of their
			// parts.
			GanttSheet.HitTestInfo result = new GanttSheet.HitTestInfo();
			result.type = HitTestType.None;
			result.date = this.GetTime( point.X );
			result.rowIndex = this.TimeRectangle.Contains( point ) ? this.RowFromPosition( point.Y ) : -1;

			if( result.rowIndex != -1 ) // could be HitTestType.None too
			{
                IReservation reservation = this.GetReservationAt(result.rowIndex);
				if( reservation != null )
				{
					ActivityBarStyleCollection styles = GetActivityBarStyles( reservation );
					if( styles != null )
					{
						using( Graphics g  = CreateGraphics() )
						{
							// The row offset is taken with the styles' alignment, so the hit areas
							// match where PaintRow draws the bars.
							int rowOffset = this.GetRowOffsetWithAlignment( result.rowIndex, styles);
							result.styleInfo = styles.HitTest( g, reservation, this, result.rowIndex, rowOffset, point );
						}
					}

					// Get the HitTestType
					if( result.styleInfo.Type != ActivityBarStyle.HitTestType.None )
					{
						result.type = HitTestType.Reservation;
						result.reservation = reservation;
					}
				}
			}
			return result;
		}
		#endregion


		/// <summary>
		/// Creates the default time range implementation.
		/// </summary>
		/// <returns>An object implementing the ITimeRange interface that covers the time interval of this model.</returns>
		protected override ITimeRange CreateDefaultTimeRange()
		{
			// The default time range is built from the model's reservations.
			return new ReservationsTimeRange( this.GanttModel );
		}
	}
}
