/*
 * Shows one row per resource in a Gantt-style sheet and lets the user edit reservations with the
 * mouse. Each row keeps one graphic record per reservation, and every record is also entered in a
 * sheet-wide table keyed by reservation. Before painting or hit-testing, a row stacks overlapping
 * reservations into vertical levels. Model change events add, remove or re-lay out these records
 * and invalidate only the rows affected. Mouse down, move and up drive a small state machine held
 * in a bit-flag field: a press starts a pending interaction, a drag past the system drag size
 * turns it into a reservation move or copy, an activity time edit or a row selection, and mouse up
 * commits or drops it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Collections;
using PrineNex.Common.Internal.Drawing;

using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Displays a chart where each line represents activity bars for the reservations
	/// of a resource along the time. The component must be connected to a resource table.
	/// </summary>
	[Description("Displays a chart where each line represents activity bars for the reservations of a resource along the time. The component must be connected to a resource table.")]
	public class ScheduleSheet : GanttSheet
	{
		/// <summary>
		/// Bit set holding both the live interaction state and the CanMove/CanCopy permissions,
		/// read and written only through GetFlag and SetFlag with the constants below.
		/// </summary>
		ushort _flags;

		/// <summary>
		/// Which edge or edges of the bar the current drag changes, taken from the bar style under
		/// the pointer at mouse down.
		/// </summary>
		ActivityBarStyle.EditAction _activityInteractionMode;
		/// <summary>
		/// Reservation grabbed at mouse down; null when no reservation interaction is active.
		/// </summary>
		IReservation _movedReservation;
		ActivityBarStyle.HitTestInfo _movedReservationBarStyleInfo;
		/// <summary>
		/// Target resource of a move or copy. Starts as the grabbed reservation's own resource, so
		/// releasing over the same row changes nothing.
		/// </summary>
		IResource _toResource;
		Point _clickPoint;
		/// <summary>
		/// Time under the mouse-down point; horizontal drag distance is measured from its screen
		/// position.
		/// </summary>
		DateTime _clickTime;
		/// <summary>
		/// Interval the bar had when the drag began. Edits are computed from it plus the drag
		/// distance, not added up step by step.
		/// </summary>
		DateTimeInterval _initialTimeInterval;
		/// <summary>
		/// Interval of the dashed ghost rectangle drawn while editing without instant updates;
		/// _ghostY and _ghostHeight give its vertical extent.
		/// </summary>
		DateTimeInterval _ghostTimeInterval;
		float _ghostY;
		float _ghostHeight;
		/// <summary>
		/// TimeLine.Adjusting value saved at mouse down so StopInteraction can put it back.
		/// </summary>
		bool _oldTimeLineAdjusting;

		private const ushort FlagMovingActivity = 1;
		private const ushort FlagMovingReservation = 2;
		/// <summary>
		/// Copying sets the moving bit as well as its own, so GetFlag(FlagMovingReservation) is
		/// also true during a copy, and clearing FlagCopyingReservation clears both bits.
		/// </summary>
		private const ushort FlagCopyingReservation = (1<<2) | FlagMovingReservation;

		private const ushort FlagCanMoveReservation = 1<<3;
		private const ushort FlagCanCopyReservation = 1<<4;

		private const ushort FlagSelectingRows = 1<<5;

		private const ushort FlagInteractionStart = 1<<6;

		/// <summary>
		/// In Automatic mode these two bits stay clear until the drag direction is decided, which
		/// is what allows a resource switch until then.
		/// </summary>
		private const ushort FlagMovingActivityStarted = 1<<7;
		private const ushort FlagMovingReservationAllowed = 1<<8;

		Cursor _moveReservationCursor;
		Cursor _copyReservationCursor;

		/// <summary>
		/// Sheet-wide default layout style; RowLayoutStyle handlers can override it per resource.
		/// </summary>
		ActivityLayoutStyle _activityLayout = ActivityLayoutStyle.Pretty;

		/// <summary>
		/// One event-args object reused for every RowLayoutStyle query, so a query does not
		/// allocate.
		/// </summary>
		RowLayoutStyleEventArgs _rowLayoutStyleEventArgs;

		readonly LevelComparer _levelComparer = new LevelComparer();
		readonly StartTimeComparer _startTimeComparer = new StartTimeComparer();
		readonly ZOrderComparer _zOrderComparer = new ZOrderComparer();
		QueryReservationZOrderEventArgs _queryZOrderArgs;

		/// <summary>
		/// Maps each reservation to its single ReservationGraphicInfo across all rows. Rows consult
		/// it before adding, so a reservation already present in any row is not added again.
		/// </summary>
		Hashtable _reservations = new Hashtable(10, 0.5F);
		/// <summary>
		/// Row where a drag selection started; -1 when none.
		/// </summary>
		int _selectionAnchor = -1;
		/// <summary>
		/// Set by WndProc on WM_CANCELMODE so OnMouseDown can tell that the base handler cancelled
		/// the press.
		/// </summary>
		bool _cancelInteraction;

		MoveReservationMode _moveReservationMode = MoveReservationMode.WithKeyboardOnly;

		public ScheduleSheet()
		{
			// Rows must exist before the properties below run, because the layout-related members
			// iterate over them.
			_rows = new ScheduleSheetRowCollection(this);

			_moveReservationCursor = SizeNSCursor;
			_copyReservationCursor = SizeNSPlusCursor;
			// Both permissions start enabled, which matches their DefaultValue attributes.
			CanMoveReservation = true;
			CanCopyReservation = true;
		}

		void SetFlag(ushort flag, bool value)
		{
			// Multi-bit masks set or clear all their bits together; for example clearing
			// FlagCopyingReservation (binary 110) also clears FlagMovingReservation.
			if (value) _flags |= flag;
			else _flags = (ushort) (_flags & ~flag);
		}

		bool GetFlag(ushort flag)
		{
			// True only when every bit of the mask is set, so FlagCopyingReservation needs both
			// bit 1 and bit 2.
			return (_flags & flag) == flag;
		}

		[Category(@"Appearance")]
		[Description("The style of layout for activities in a schedule sheet row.")]
		[DefaultValue(ActivityLayoutStyle.Pretty)]
		[Browsable(true)]
		[Localizable(true)]
		public ActivityLayoutStyle ActivityLayoutStyle
		{
			get { return _activityLayout; }
			set
			{
				// Changing the style invalidates every row's layout, since level stacking depends
				// on it, and then raises ActivityLayoutStyleChanged.
				if (value != _activityLayout)
				{
					_activityLayout = value;
					ReLayoutRows();
					OnActivityLayoutStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Event fired to query the layout style that will be used to layout the reservation
		/// of a specified resource.
		/// </summary>
		[Category(@"Appearance")]
		[Description("Event fired to query the layout style that will be used to layout the reservation of a specified resource.")]
		public event RowLayoutStyleEventHandler RowLayoutStyle;
		
		/// <summary>
		/// Gets the row layout style that prevails.
		/// <seealso cref="RowLayoutStyle"/>
		/// </summary>
		/// <param name="resource"></param>
		/// <returns></returns>
		public virtual ActivityLayoutStyle GetActivityLayoutStyle(IResource resource)
		{
			if (RowLayoutStyle != null)
			{
				// The handler starts from the sheet-wide style and may replace it. The resource is
				// cleared afterwards so the reused args object does not keep the last resource
				// referenced.
				if (_rowLayoutStyleEventArgs == null)
				{
					_rowLayoutStyleEventArgs = new RowLayoutStyleEventArgs(resource);
				}
				else
				{
					_rowLayoutStyleEventArgs.SetResource(resource);
				}

				_rowLayoutStyleEventArgs.ActivityLayoutStyle = ActivityLayoutStyle;

				RowLayoutStyle(this, _rowLayoutStyleEventArgs);

				_rowLayoutStyleEventArgs.SetResource(null);

				return _rowLayoutStyleEventArgs.ActivityLayoutStyle;
			}

			return ActivityLayoutStyle;
		}

		/// <summary>
		/// Only marks rows dirty and invalidates the control; each row recomputes its layout lazily
		/// the next time it is painted or hit-tested.
		/// </summary>
		public void ReLayoutRows()
		{
			for (int i=0, count=RowCount; i<count;++i)
			{
				ScheduleSheetRow row = ScheduleSheetRowAt(i);
				if (row != null) row.InvalidateLayout();
			}
			InternalInvalidate();
		}

		[Category(@"Property Changed")]
		[Description(@"Occurs when the ActivityLayoutStyle property is changed on the control.")]
		public event System.EventHandler ActivityLayoutStyleChanged
		{
			add { Events.AddHandler(EVENT_ACTIVITYLAYOUT, value); }
			remove { Events.RemoveHandler(EVENT_ACTIVITYLAYOUT, value); }
		}

		protected virtual void OnActivityLayoutStyleChanged(EventArgs e)
		{
			FireEvent(EVENT_ACTIVITYLAYOUT, e);
		}

		/// <summary>
		/// Handlers of the simple property-changed events are kept in the control's Events list
		/// under the static keys below.
		/// </summary>
		void FireEvent(object key, EventArgs e)
		{
			EventHandler eh = (EventHandler) Events[key];
			if (eh != null) eh(this, e);
		}

		private static readonly object EVENT_ACTIVITYLAYOUT = new object();
		private static readonly object EVENT_CANMOVERESERVATION = new object();
		private static readonly object EVENT_MOVERESERVATION_MODE = new object();
		private static readonly object EVENT_MOVERESERVATION_CURSOR = new object();
		private static readonly object EVENT_BEFORE_MOVERESERVATION = new object();
		private static readonly object EVENT_CANCOPYRESERVATION = new object();
		private static readonly object EVENT_COPYRESERVATION_CURSOR = new object();

		/// <summary>
		/// Adds three default styles: a plain bar with the name inside, a black bar with
		/// down-pentagon end symbols for StyleFor "IsSummary", and a diamond at the start for
		/// "Milestone", whose ToProperty is also StartTime so the bar has no length.
		/// </summary>
		protected override void CreateDefaultBarStyles()
		{
			ActivityBarStyle ts = new ActivityBarStyle();

			ts.InsideText.Value = "Name";
			ts.Name = Resources.IQResourceManager.StringResources.GetString("ActivityStyleName");
			ts.StyleFor = "Normal";
			ActivityBarStyles.Add(ts);

			ts = new ActivityBarStyle();
			ts.Name = Resources.IQResourceManager.StringResources.GetString("SummaryStyleName");
			ts.StyleFor = "IsSummary";
			ts.Bar.Color = System.Drawing.Color.Black;
			ts.Bar.BorderColor = System.Drawing.Color.Black;
			ts.Bar.BottomMargin = 0.5F;
			ts.StartSymbol.Color = System.Drawing.Color.Black;
			ts.StartSymbol.BorderColor = System.Drawing.Color.Black;
			ts.EndSymbol.Color = System.Drawing.Color.Black;
			ts.EndSymbol.BorderColor = System.Drawing.Color.Black;
			ts.StartSymbol.Shape = BarSymbolShape.DownPentagon;
			ts.EndSymbol.Shape = BarSymbolShape.DownPentagon;
			ActivityBarStyles.Add(ts);

			ts = new ActivityBarStyle();
			ts.Name = Resources.IQResourceManager.StringResources.GetString("MilestoneStyleName");
			ts.ToProperty = "StartTime";
			ts.StyleFor = "Milestone";
			ts.Bar.TopMargin = 1.0F;
			ts.StartSymbol.Color = System.Drawing.Color.Black;
			ts.StartSymbol.BorderColor = System.Drawing.Color.Black;
			ts.StartSymbol.Shape = BarSymbolShape.Diamond;
			ActivityBarStyles.Add(ts);
		}
	
		/// <summary>
		/// Gets the Z-Order of <see cref="IReservation"/>s
		/// </summary>
		/// <param name="reservation">the reservation for which to query the z-order.</param>
		/// <returns>the model z-order of the reservation</returns>
		/// <seealso cref="QueryReservationZOrder"/>
		int GetZOrder(IReservation reservation)
		{
			// Returns 0 when no handler is attached. The reused args object has its ZOrder reset
			// before each query, so a handler that sets nothing yields 0 rather than the previous
			// reservation's value.
			if (QueryReservationZOrder != null)
			{
				if (_queryZOrderArgs == null)
				{
					_queryZOrderArgs = new QueryReservationZOrderEventArgs(reservation);
				}
				_queryZOrderArgs.ZOrder = 0;
				_queryZOrderArgs.SetReservation(reservation);
				QueryReservationZOrder(this, _queryZOrderArgs);
				_queryZOrderArgs.SetReservation(null);
				return _queryZOrderArgs.ZOrder;
			}
			return 0;
		}

		void DoLayoutReservations(ScheduleSheetRow row)
		{
			// Raised from a row's DoLayout after the built-in level assignment and before the
			// final sort, so the sort orders whatever the handler leaves in the row's graphics.
			if (LayoutReservations != null)
			{
				LayoutReservationsEventArgs lrea = new LayoutReservationsEventArgs(row);
				LayoutReservations(this, lrea);
			}
		}

		/// <summary>
		/// Event fired to query the z-order of a reservation in a row. Subscribe to
		/// this event to specify the z-order of reservations.
		/// </summary>
		[Description("Event fired to query the z-order of a reservation in a row.")]
		[Category(@"Appearance")]
		public event QueryReservationZOrderEventHandler QueryReservationZOrder;

		/// <summary>
		/// Event fired to layout activities in a sheet row.
		/// <see cref="LayoutReservationsEventHandler"/>
		/// </summary>
		[Description("Event fired to layout reservations in a row.")]
		[Category(@"Appearance")]
		public event LayoutReservationsEventHandler LayoutReservations;

		[SecurityPermissionAttribute(SecurityAction.Assert, Unrestricted= true)]
		protected override void OnPaint(PaintEventArgs pe)
		{
			// The ghost is drawn after the base paint so it sits on top of the rows.
			base.OnPaint(pe);
			PaintCurrentInteraction(pe.Graphics);
		}

		void PaintCurrentInteraction(Graphics g)
		{
			// A ghost is shown during a move or copy, and, when edits are not applied instantly,
			// during an activity drag or a pending press.
			if (GetFlag(FlagMovingReservation) ||
				( !InstantEditing && (GetFlag(FlagMovingActivity) || GetFlag(FlagInteractionStart))))
			{
				// A 2-pixel pen with a 50% hatch gives a dotted outline; the rectangle is shrunk
				// by one pixel so the pen stays inside the area InvalidateActivityGhost repaints.
				using (Pen p = new Pen(new HatchBrush(HatchStyle.Percent50,
					SystemColors.WindowText , System.Drawing.Color.Transparent),2.0F))
				{
					Rectangle r  = GetActivityGhostBounds();
					r.Inflate(-1,-1);
					g.DrawRectangle(p, r);
				}
			}
		}

		
		/// <summary>
		/// Paint a sheet row indicated by a row index.
		/// </summary>
		/// <param name="g">the graphics onto which to paint</param>
		/// <param name="rowIndex">the index of the row to paint.</param>
		/// <param name="rowBounds"></param>
		/// <param name="font"></param>
		/// <param name="fore"></param>
		/// <param name="back"></param>
		/// <param name="rightToLeft"></param>
		internal protected override void PaintRow(Graphics g, int rowIndex, Rectangle rowBounds,
			Font font, Brush fore, Brush back, bool rightToLeft)
		{
			// Rows built for nodes that are not resources are plain GanttSheetRows; the cast then
			// returns null and only the base painting runs.
			ScheduleSheetRow row = ScheduleSheetRowAt(rowIndex);
			if (row != null)
			{
				row.Paint(g, rowIndex, rowBounds, font, fore, back, rightToLeft);
			}
			base.PaintRow(g, rowIndex, rowBounds, font, fore, back, rightToLeft);
		}

		/// <summary>
		/// Gets the index of the row for the specified resource.
		/// </summary>
		/// <param name="resource">the resource for which to get the row index.
		/// <seealso cref="IGanttRowController.IndexOfRow(object)"/></param>
		/// <returns>the zero-based index if found, or <c>-1</c> if not</returns>
		public int GetRowIndex(IResource resource)
		{
			IResourceRowController rc = RowController;
			if (rc ==null) return -1;
			return rc.IndexOfRow(resource);
		}

		/// <summary>
		/// Gets the resource at a specified row index.
		/// </summary>
		/// <param name="rowIndex">the index of the row whose resource is to be returned.</param>
		/// <seealso cref="IGanttRowController.IndexOfRow(object)"/>
		/// <returns>the resource at the specified index</returns>
		public IResource GetResourceAt(int rowIndex)
		{
			IResourceRowController rc = RowController;
			if (rc != null)
			{
				return rc.GetResourceAt(rowIndex);
			}
			return null;
		}

		/// <summary>
		/// Gets or sets the row controller that this scheduler will display.
		/// </summary>
		[Category("Data")]
		[DefaultValue(null)]
		[Description("The row controller for this schedule sheet.")]
		public new IResourceRowController RowController
		{
			get { return (IResourceRowController) base.RowController; }
			set {  base.RowController = value; }
		}

		protected override void OnGanttRowControllerChanging(IGanttRowController rowController)
		{
			// Rejects controllers that are not resource controllers before the base class accepts
			// them, which lets the RowController property cast without a check.
			if (rowController != null && !(rowController is IResourceRowController))
			{
				throw new NotSupportedException("The row controller must implement IResourceRowController");
			}

			base.OnGanttRowControllerChanging (rowController);
		}

		/// <summary>
		/// The old model is unhooked before the change and the new one hooked after it, so the
		/// sheet never listens to two models and each handler is attached once.
		/// </summary>
		protected override void OnGanttModelChanging()
		{
			base.OnGanttModelChanging ();
			if (GanttModel != null)
			{
				GanttModel.ResourcesChanged -= new ResourcesChangeEventHandler(ResourcesChanged);
				GanttModel.ResourcesChanging -= new ResourcesChangeEventHandler(ResourcesChanging);
				GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging -= new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ReservationsChanging -= new ReservationsChangeEventHandler(ReservationsChanging);
				GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		protected override void OnGanttModelChanged()
		{
			base.OnGanttModelChanged ();
			if (GanttModel != null)
			{
				GanttModel.ResourcesChanged += new ResourcesChangeEventHandler(ResourcesChanged);
				GanttModel.ResourcesChanging += new ResourcesChangeEventHandler(ResourcesChanging);
				GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
				GanttModel.ActivitiesChanging += new ActivitiesChangeEventHandler(ActivitiesChanging);
				GanttModel.ReservationsChanging += new ReservationsChangeEventHandler(ReservationsChanging);
				GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
			}
		}

		void ResourcesChanged(object sender, ResourcesChangeEventArgs e)
		{
			// If the dragged reservation has left the model, the interaction is ended (with
			// validation) before its stale reference is used.
			if (_movedReservation != null && !_movedReservation.IsInModel)
			{
				StopInteraction();
			}

			switch (e.Action)
			{
				case ResourcesAction.PropertyChange:
					// Only property changes are handled here; other resource actions leave the
					// rows as they are.
					ResetActivityBarStyleCache(e.Resource.Reservations);
					InvalidateResource(e.Resource);
					break;
			}
		}

		void ResourcesChanging(object sender, ResourcesChangeEventArgs e)
		{
		}

		/// <summary>
		/// Recurses into child activities so cached styles of a deleted summary's whole subtree are
		/// reset.
		/// </summary>
		void ActivitiesRemoved(System.Collections.Generic.ICollection<IActivity> activities)
		{
			foreach (IActivity act in activities)
			{
				ResetActivityBarStyleCache(act.Reservations);
				if (act.ChildActivities.Count > 0) ActivitiesRemoved(act.ChildActivities);
			}
		}
		
		void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
		{
			switch (e.Action)
			{
				case ActivitiesAction.Delete:
					ActivitiesRemoved(e.Children);
					break;
				case ActivitiesAction.PropertyChange:
					OnActivityPropertyChanged(e);
					break;
				// Adding activities needs nothing here; their reservations reach the rows through
				// the ReservationsChanged Add action.
				case ActivitiesAction.Add:
					break;
				default:
					ResetActivityBarStylesCache();
					InternalInvalidate();
					break;
			}
		}

		void ActivitiesChanging(object sender, ActivitiesChangeEventArgs e)
		{
			switch (e.Action)
			{
				case ActivitiesAction.PropertyChange:
					OnActivityPropertyChanging(e);
					break;
			}
		}

		/// <summary>
		/// Runs before the change, so invalidating here repaints the area the reservation occupies
		/// before it moves or is removed. A Resource change is left to the Changed handler, which
		/// moves the graphic between rows.
		/// </summary>
		void ReservationsChanging(object sender, ReservationsChangeEventArgs e)
		{
			switch (e.Action)
			{
				case ReservationsAction.Delete:
					OnReservationsDeleting(e.Reservations);
					break;
				case ReservationsAction.PropertyChange:
					if (e.Property != "Resource") InvalidateReservation(e.Reservation);
					break;
			}
		}

		void ReservationsChanged(object sender, ReservationsChangeEventArgs e)
		{
			// Clearing the remembered tooltip target makes the next mouse move build a fresh
			// tooltip for the changed data.
			_tooltipObject = null;
			switch (e.Action)
			{
				case ReservationsAction.Add:
					OnReservationsAdded(e.Reservations);
					break;
				case ReservationsAction.Delete:
					OnReservationsDeleted(e.Reservations);
					break;
				case ReservationsAction.PropertyChange:
					OnReservationPropertyChanged(e);
					break;
				case ReservationsAction.Reset:
					OnReservationsReset();
					break;
			}
		}

		void OnReservationPropertyChanged(ReservationsChangeEventArgs e)
		{

			// Cached styles are reset first because the property that changed may select a
			// different bar style.
			ResetActivityBarStyleCache(e.Reservation);
			if (e.Property == "Resource")
			{
				OnReservationResourceChanged(e.Reservation, e.Value as IResource, e.OldValue as IResource);
			}
			else
			{
				InvalidateReservation(e.Reservation);
			}
		}

		void OnReservationResourceChanged(IReservation reservation, IResource newResource, IResource oldResource)
		{
			// The graphic is taken out of the old row before the new row adds it. AddReservation
			// skips reservations still listed in the sheet table, so the reverse order would leave
			// the new row without it.
			if (oldResource != null)
			{
				int oldRowIndex = GetRowIndex(oldResource);
				if (oldRowIndex != -1)
				{
					ScheduleSheetRow row = ScheduleSheetRowAt(oldRowIndex);
					if (row != null)
					{
						row.RemoveReservation(reservation);
						InvalidateResource(row.Resource);
					}
				}				
			}

			if (newResource != null)
			{
				int newRowIndex = GetRowIndex(newResource);				
				if (newRowIndex != -1)
				{
					ScheduleSheetRow row = ScheduleSheetRowAt(newRowIndex);
					if (row != null)
					{
						row.AddReservation(reservation);
						InvalidateResource(row.Resource);
					}
				}
			}
		}

		void OnActivityPropertyChanging(ActivitiesChangeEventArgs e)
		{
			// Invalidates the old bounds before the change only when the change cannot move the
			// bar (not a time event and a single style line); otherwise OnActivityPropertyChanged
			// relays out whole rows.
			if (!e.TimeEvent && ComputeStyleLines() == 1) InvalidateActivity(e.Activity);
		}

		void OnActivityPropertyChanged(ActivitiesChangeEventArgs e)
		{
			ResetActivityBarStyleCache(e.Activity.Reservations);
			// A change of the activity's reservation list is handled by the reservation events, so
			// only the cache reset is done here.
			if (e.Property == "Reservations") return;

			if (e.TimeEvent || ComputeStyleLines() != 1)
			{
				// A set keeps each row to one relayout and invalidation even when several
				// reservations of the activity share a resource.
				HashSet set = new HashSet(2, 1F);
				foreach(IReservation reservation in e.Activity.Reservations)
				{
					int rowIndex = GetRowIndex(reservation.Resource);
					if (rowIndex != -1)
					{
						ScheduleSheetRow row = ScheduleSheetRowAt(rowIndex);
						if (row != null) set.Add(row);
					}
				}
				foreach (ScheduleSheetRow row in set)
				{
					row.InvalidateLayout();
					InvalidateResource(row.Resource);
				}

				// During an activity drag the control is repainted at once so the bar follows the
				// pointer.
				if (GetFlag(FlagMovingActivity)) InternalUpdate();
			}
			else
			{
				InvalidateActivity(e.Activity);
			}
		}

		/// <summary>
		/// This method optimizes invalidation of rows when several reservations are added
		/// to the sheet.
		/// </summary>
		/// <param name="reservations"></param>
		void OnReservationsAdded(IReservation[] reservations)
		{
			int count = reservations.Length;
			// In the batch path, consecutive reservations of the same resource reuse the last row
			// found and skip the index lookup. For example, four reservations on R1, R1, R2, R1
			// need three lookups, and the set then holds two rows to invalidate.
			if (count > 1)
			{
				HashSet set = new HashSet(2, 1F);
				ScheduleSheetRow row = null;
				for (int i=0;i<count;++i)
				{
					IReservation reservation = reservations[i];
					IResource resource = reservation.Resource;
					if (row != null && row.Resource == resource)
					{
						row.AddReservation(reservation);
					}
					else
					{
						int rowIndex = GetRowIndex(reservation.Resource);
						if (rowIndex != -1)
						{
							ScheduleSheetRow sheetRow = ScheduleSheetRowAt(rowIndex);
							if (sheetRow != null)
							{
								row = sheetRow;
								sheetRow.AddReservation(reservation);
								set.Add(sheetRow);
							}
						}	
					}
				}
				foreach (ScheduleSheetRow sheetRow in set)
				{
					InvalidateResource(sheetRow.Resource);
				}
			}
			else if (count == 1)
			{
				IReservation reservation = reservations[0];
				int rowIndex = GetRowIndex(reservation.Resource);
				if (rowIndex != -1)
				{
					ScheduleSheetRow sheetRow = ScheduleSheetRowAt(rowIndex);
					if (sheetRow != null)
					{
						sheetRow.AddReservation(reservation);
						InvalidateResource(sheetRow.Resource);
					}
				}
			}
		}

		/// <summary>
		/// A reset drops the whole reservation table and rebuilds each row from its resource's
		/// current reservations.
		/// </summary>
		void OnReservationsReset()
		{
			ResetActivityBarStylesCache();

			_reservations.Clear();
			for (int i=0, count=RowCount; i<count;++i)
			{
				ScheduleSheetRow row = ScheduleSheetRowAt(i);
				if (row != null) row.Reset();
			}

			InternalInvalidate();
		}

		void OnReservationsDeleting(IReservation[] reservations)
		{
			// Runs before removal, while the reservations still have graphics and resources, so
			// their rows are invalidated.
			for (int i=0;i<reservations.Length;++i)
			{
				IReservation r = reservations[i];
				InvalidateResource(r.Resource);
			}
		}

		/// <summary>
		/// This method optimizes invalidation of rows when several reservations are removed
		/// from the sheet.
		/// </summary>
		/// <param name="reservations"></param>
		void OnReservationsDeleted(IReservation[] reservations)
		{
			HashSet set = new HashSet(2, 1F);
			for (int i=0;i<reservations.Length;++i)
			{
				IReservation reservation = reservations[i];
				// The graphic is dropped from the row and from the sheet table. When the resource
				// has no row, any leftover table entry is still removed so the table does not keep
				// deleted reservations.
				ResetActivityBarStyleCache(reservation);
				int rowIndex = GetRowIndex(reservation.Resource);
				if (rowIndex != -1)
				{
					ScheduleSheetRow sheetRow = ScheduleSheetRowAt(rowIndex);
					if (sheetRow != null)
					{
						sheetRow.RemoveReservation(reservation);
						set.Add(sheetRow);
					}				
				}
				else
				{
					// the reservation can't be found on the current row controller,
					// let's see if a reservation graphic was created for this reservation
					if (GetReservationGraphic(reservation) != null)
					{
						RemoveReservationGraphic(reservation);
					}
				}
				foreach (ScheduleSheetRow sheetRow in set)
				{
					InvalidateResource(sheetRow.Resource);
				}
			}
		}
			
		/// <summary>
		/// Returns null for indexes whose row is not a schedule row.
		/// </summary>
		ScheduleSheetRow ScheduleSheetRowAt(int index)
		{
			return GetRow(index) as ScheduleSheetRow;
		}

		ReservationGraphicInfo GetReservationGraphic(IReservation reservation)
		{
			return (ReservationGraphicInfo) _reservations[reservation]; 
		}

		void SetReservationGraphic(IReservation reservation, ReservationGraphicInfo info)
		{
			_reservations[reservation] = info;
		}

		void RemoveReservationGraphic(IReservation reservation)
		{
			_reservations.Remove(reservation);
		}

		public void InvalidateResource(IResource resource)
		{
			// Invalidation goes row by row because a reservation change can restack the whole row.
			if (!CanInvalidate) return;
			int rowIndex = GetRowIndex(resource);
			if (rowIndex != -1)
			{
				InvalidateRow(rowIndex);
			}			
		}

		public void InvalidateReservation(IReservation reservation)
		{
			if (!CanInvalidate) return;
			// The bounds are cut to the time area and converted to integer pixels; a zero-size
			// result is skipped.
			RectangleF r = GetActivityBounds(reservation);
			if (r.IntersectsWith(TimeRectangle))
			{
				r.Intersect(TimeRectangle);
				if (r.Width != 0 && r.Height != 0)
				{
					Invalidate(DrawUtil.CropRectangle(r));
				}
			}
		}

		public void InvalidateActivity(IActivity activity)
		{
			if (!CanInvalidate) return;
			foreach (IReservation reservation in activity.Reservations)
			{
				InvalidateReservation(reservation);
			}			
		}

		/// <summary>
		/// These overloads create a Graphics on each call; code that measures many reservations
		/// should use the overload that takes a Graphics.
		/// </summary>
		public System.Drawing.RectangleF GetActivityBounds(IReservation reservation)
		{
			using (Graphics g = CreateGraphics())
			{
				return GetActivityBounds(g, reservation);
			}			
		}

		/// <summary>
		/// Returns RectangleF.Empty for reservations without a graphic, such as those whose
		/// resource has no row.
		/// </summary>
		public RectangleF GetActivityBounds(Graphics g, IReservation reservation)
		{
			ReservationGraphicInfo ri = GetReservationGraphic(reservation);
			if (ri == null) return RectangleF.Empty;
			return ri.GetBounds(g);
		}

		internal int GetReservationSlotYPos(IReservation reservation)
		{
			ReservationGraphicInfo ri = GetReservationGraphic(reservation);
			if (ri == null) return 0;
			// Absolute y of the reservation's slot: its row's top plus the level offset computed
			// by the row layout.
			return (int) (GetRowPosition(GetRowIndex(reservation.Resource))+ri.Offset);
		}

		public RectangleF GetActivityBarBounds(IReservation reservation)
		{
			using (Graphics g = CreateGraphics())
			{
				return GetActivityBarBounds(g, reservation);
			}						
		}

		public RectangleF GetActivityBarBounds(Graphics g, IReservation reservation)
		{
			ReservationGraphicInfo ri = GetReservationGraphic(reservation);
			if (ri == null) return RectangleF.Empty;
			return ri.GetBarBounds(g);
		}

		internal RectangleF GetStrictReservationBounds(IReservation reservation,
			ActivityBarStyle style, int row)
		{
			ReservationGraphicInfo ri = GetReservationGraphic(reservation);
			if (ri == null) return RectangleF.Empty;
			RectangleF r;
			using (Graphics g = CreateGraphics())
			{
				// Measures only with the given style rather than the whole style collection, so
				// the ghost of an edit matches the bar being edited.
				r = style.GetBarAndSymbolBounds(g, reservation, this, (int) (GetRowPosition(row)+ri.Offset));
			}
			return r;
		}

		/// <summary>
		/// Gets test information for a specified point.
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		public override HitTestInfo HitTest(Point point)
		{
			HitTestInfo info = new HitTestInfo();
			info.type = HitTestType.None;
			info.date = GetTime(point.X);
			// Points outside the time rectangle get row -1 and are reported as HitTestType.None.
			info.rowIndex = TimeRectangle.Contains(point) ? RowFromPosition(point.Y) : - 1;
			if (info.rowIndex != -1)
			{
				ScheduleSheetRow row = ScheduleSheetRowAt(info.rowIndex);
				if (row != null)
				{
					// The row returns the topmost reservation whose bar contains the point; the
					// style collection then reports which part of the bar was hit.
					IReservation reservation = row.GetReservation(point);
					if (reservation != null)
					{
						ActivityBarStyleCollection coll = GetActivityBarStyles(reservation);
						if (coll != null)
						{
							ReservationGraphicInfo ri = GetReservationGraphic(reservation);
							if (ri != null)
							{
								using (Graphics g = CreateGraphics())
								{
									info.styleInfo = coll.HitTest(g, reservation, this, info.rowIndex, (int) ri.Offset, point);
								}
							}
						}
						// A reservation counts as hit only if a style part was hit; otherwise the
						// result stays None with the date and row filled in.
						if (info.styleInfo.Type != ActivityBarStyle.HitTestType.None)
						{
							info.type = HitTestType.Reservation;
							info.reservation = reservation;
						}
					}
				}
			}
			return info;
		}

		bool InInteraction()
		{
			return GetFlag(FlagInteractionStart) ||
				GetFlag(FlagCopyingReservation) || 
				GetFlag(FlagMovingActivity) || 
				GetFlag(FlagMovingReservation) || 
				GetFlag(FlagSelectingRows);
		}

		internal override void CheckRowSizes()
		{
			// Row height checks are met by a full relayout, since auto-sized rows set their height
			// during layout.
			ReLayoutRows();
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether reservations can have their resource changed interactively.")]
		public bool CanMoveReservation
		{
			get { return GetFlag(FlagCanMoveReservation); }
			set
			{
				if (value != CanMoveReservation)
				{
					SetFlag(FlagCanMoveReservation, value);
					OnCanMoveReservationChanged(EventArgs.Empty);
				}
			}
		}

		[Category(@"Property Changed")]
		[Description(@"Occurs when the CanMoveReservation property is changed on the control.")]
		public event System.EventHandler CanMoveReservationChanged
		{
			add { Events.AddHandler(EVENT_CANMOVERESERVATION, value); }
			remove { Events.RemoveHandler(EVENT_CANMOVERESERVATION, value); }
		}

		protected virtual void OnCanMoveReservationChanged(EventArgs e)
		{
			FireEvent(EVENT_CANMOVERESERVATION, e);
		}

		[Category("Behavior")]
		[DefaultValue(MoveReservationMode.WithKeyboardOnly)]
		[Description("Indicates how reservations can be assigned to new resources during an interaction.")]
		public MoveReservationMode MoveReservationMode
		{
			get { return _moveReservationMode; }
			set
			{
				if (value != MoveReservationMode)
				{
					_moveReservationMode = value;
					OnMoveReservationModeChanged(EventArgs.Empty);
				}
			}
		}

		[Category(@"Property Changed")]
		[Description(@"Occurs when the MoveReservationMode property is changed on the control.")]
		public event System.EventHandler CanMoveReservationModeChanged
		{
			add { Events.AddHandler(EVENT_MOVERESERVATION_MODE, value); }
			remove { Events.RemoveHandler(EVENT_MOVERESERVATION_MODE, value); }
		}

		protected virtual void OnMoveReservationModeChanged(EventArgs e)
		{
			FireEvent(EVENT_MOVERESERVATION_MODE, e);
		}

		[Category("Appearance")]
		[Description("The cursor used when changing the resource of a reservation.")]
		[Browsable(true)]
		public Cursor MoveReservationCursor 
		{
			get {return _moveReservationCursor;}
			set
			{
				// Reset and ShouldSerialize compare against the shared SizeNS cursor object by
				// reference, which lets the designer leave the default out of generated code.
				if (!value.Equals(_moveReservationCursor)) 
				{
					_moveReservationCursor = value;
					OnMoveReservationCursorChanged (EventArgs.Empty);
				}
			}
		}

		internal void ResetMoveReservationCursor()
		{
			_moveReservationCursor = SizeNSCursor;
		}

		internal bool ShouldSerializeMoveReservationCursor()
		{
			return (_moveReservationCursor != SizeNSCursor);
		}

		[Category(@"Property Changed")]
		[Description(@"Occurs when the MoveReservationCursor property is changed on the control.")]
		public event System.EventHandler MoveReservationCursorChanged
		{
			add { Events.AddHandler(EVENT_MOVERESERVATION_CURSOR, value); }
			remove { Events.RemoveHandler(EVENT_MOVERESERVATION_CURSOR, value); }
		}

		protected virtual void OnMoveReservationCursorChanged(EventArgs e)
		{
			FireEvent(EVENT_MOVERESERVATION_CURSOR, e);
		}

		/// <summary>
		/// Event fired before a reservation is moved to another resource.
		/// Catch this event to cancel the operation.
		/// </summary>
		[Category("Behavior")]
		[Description("Event fired before a reservation is moved to another resource using the mouse pointer.")]
		public event BeforeMoveReservationEventHandler BeforeMoveReservation;

		protected virtual void OnBeforeMoveReservation(BeforeMoveReservationEventArgs e)
		{
			if (BeforeMoveReservation != null) BeforeMoveReservation(this, e);
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether reservations can be copied to other resources interactively.")]
		public bool CanCopyReservation
		{
			get { return GetFlag(FlagCanCopyReservation); }
			set
			{
				if (value != CanCopyReservation)
				{
					SetFlag(FlagCanCopyReservation, value);
					OnCanCopyReservationChanged(EventArgs.Empty);
				}
			}
		}

		[Category(@"Property Changed")]
		[Description(@"Occurs when the CanCopyReservation property is changed on the control.")]
		public event System.EventHandler CanCopyReservationChanged
		{
			add { Events.AddHandler(EVENT_CANCOPYRESERVATION, value); }
			remove { Events.RemoveHandler(EVENT_CANCOPYRESERVATION, value); }
		}

		protected virtual void OnCanCopyReservationChanged(EventArgs e)
		{
			FireEvent(EVENT_CANCOPYRESERVATION, e);
		}

		[Category("Appearance")]
		[Description("The cursor used when copying a reservation.")]
		[Browsable(true)]
		public Cursor CopyReservationCursor 
		{
			set 
			{
				if (!value.Equals (_copyReservationCursor)) 
				{
					_copyReservationCursor = value;
					OnCopyReservationCursorChanged  (EventArgs.Empty);
				}
			}
			get {return _copyReservationCursor;}
		}

		internal void ResetCopyReservationCursor()
		{
			_copyReservationCursor = SizeNSPlusCursor;
		}

		internal bool ShouldSerializeCopyReservationCursor()
		{
			return (_copyReservationCursor != SizeNSPlusCursor);
		}

		[Category(@"Property Changed")]
		[Description(@"Occurs when the CopyReservationCursor property is changed on the control.")]
		public event System.EventHandler CopyReservationCursorChanged
		{
			add { Events.AddHandler(EVENT_COPYRESERVATION_CURSOR, value); }
			remove { Events.RemoveHandler(EVENT_COPYRESERVATION_CURSOR, value); }
		}

		protected virtual void OnCopyReservationCursorChanged(EventArgs e)
		{
			FireEvent(EVENT_COPYRESERVATION_CURSOR, e);
		}


#region Interactive editing


		/// <summary>
		/// Per-reservation layout record: the row it belongs to, the vertical Offset of its bar
		/// from the row top, its stacking YLevel, the number of Levels in its overlap group, and a
		/// zOrder from QueryReservationZOrder.
		/// </summary>
		internal sealed class ReservationGraphicInfo
		{
			IReservation _reservation;
			ScheduleSheet _sheet;
			ScheduleSheetRow _row;
			float _offset;
			int _yLevel;
			int _levels;
			internal int zOrder;

			public ReservationGraphicInfo(ScheduleSheetRow row, IReservation reservation)
			{
				_sheet = row.Sheet;
				_row = row;
				_reservation = reservation;
			}

			public ScheduleSheetRow Row
			{
				get { return _row; }
			}

			public IReservation Reservation
			{
				get { return _reservation; }
			}

			public IActivity Activity
			{
				get {return _reservation.Activity;}
			}

			public float Offset
			{
				get {return _offset;}
				set {_offset = value;}
			}

			public int YLevel
			{
				get {return _yLevel;}
				set {_yLevel = value;}
			}

			public int Levels
			{
				get {return _levels;}
				set {_levels = value;}
			}

			public ActivityBarStyleCollection GetActivityBarStyles()
			{
				return _sheet.GetActivityBarStyles(_reservation);
			}

			public void Paint(Graphics g, int rowIndex, Rectangle rowBounds,
				Font font, Brush fore, Brush back, object nextAboveTextBBox, object nextBelowTextBBox)
			{
				ActivityBarStyleCollection scoll = _sheet.GetActivityBarStyles(_reservation);
				if (scoll != null)
				{
					ActivityBarStyle.ActivityBarStylePaintContext context = new ActivityBarStyle.ActivityBarStylePaintContext(_sheet,
						rowIndex, _reservation, font, fore, back, (int) (rowBounds.Y + _offset));
					context.topTextClip = nextAboveTextBBox;
					context.bottomTextClip = nextBelowTextBBox;
					// Top text is drawn when layout is Simple, when the bar is on level 0, or when
					// levels are spaced at least one full style height apart. Otherwise, with
					// compressed spacing, it would overlap the bar above.
					context.paintTopText = (_sheet.GetActivityLayoutStyle(_reservation.Resource) == ActivityLayoutStyle.Simple) || ( _yLevel <= 0) ||
						(_offset >= (_yLevel*_sheet.GetStyleHeight(2)));
					scoll.Paint(g, context);
				}
			}

			public RectangleF GetTextBounds(Graphics g, bool top)
			{
				// Each bounds method lays out the row first, since the offset it uses is valid
				// only after layout.
				if (!_row.LayoutValid) _row.Layout();

				ActivityBarStyleCollection scoll = _sheet.GetActivityBarStyles(_reservation);
				if (scoll == null) return Rectangle.Empty;

				// The y passed to the style is the row top plus this reservation's level offset.
				return scoll.GetTextBounds(g, _reservation, _sheet, _sheet.Font,
					(int)(_sheet.GetRowPosition(_sheet.GetRowIndex(_reservation.Resource))+_offset),
						top);
			}

			public RectangleF GetBarBounds(Graphics g)
			{
				if (!_row.LayoutValid) _row.Layout();

				ActivityBarStyleCollection scoll = _sheet.GetActivityBarStyles(_reservation);
				if (scoll == null) return Rectangle.Empty;

				return scoll.GetBarAndSymbolBounds(g, _reservation, _sheet,
					(int)(_sheet.GetRowPosition(_sheet.GetRowIndex(_reservation.Resource))+_offset));
			}
			
			public RectangleF GetBounds(Graphics g)
			{
				if (!_row.LayoutValid) _row.Layout();

				ActivityBarStyleCollection scoll = _sheet.GetActivityBarStyles(_reservation);
				if (scoll == null) return RectangleF.Empty;

				return scoll.GetBounds(g, _reservation, _sheet, _sheet.Font,
					(int)(_sheet.GetRowPosition(_sheet.GetRowIndex(_reservation.Resource))+_offset));
			}

			public bool ContainsBar(Graphics g, Point point)
			{
				RectangleF r = GetBarBounds(g);
				return r.Contains(point);
			}

		}

		/// <summary>
		/// Orders by zOrder, then by level, so lower levels of the same zOrder come first; used for
		/// Pretty layout.
		/// </summary>
		sealed class LevelComparer : IComparer<ReservationGraphicInfo>
		{
			int IComparer<ReservationGraphicInfo>.Compare (ReservationGraphicInfo a, ReservationGraphicInfo b)
			{
				int z1 = a.zOrder;
				int z2 = b.zOrder;
				if (z1 == z2)
				{
					return a.YLevel.CompareTo(b.YLevel);
				}
				return (z1 < z2)?-1:1;
			}
		}

		sealed class ZOrderComparer : IComparer<ReservationGraphicInfo>
		{
			int IComparer<ReservationGraphicInfo>.Compare (ReservationGraphicInfo a, ReservationGraphicInfo b)
			{
				return a.zOrder.CompareTo(b.zOrder);
			}
		}

		/// <summary>
		/// Orders by activity start, the order the level stacking algorithm needs.
		/// </summary>
		sealed class StartTimeComparer : IComparer<ReservationGraphicInfo>
		{
			int IComparer<ReservationGraphicInfo>.Compare (ReservationGraphicInfo x, ReservationGraphicInfo y)
			{
				return x.Activity.StartTime.CompareTo(y.Activity.StartTime);
			}
		}

		/// <summary>
		/// Row for one resource; keeps the ordered graphics of its reservations and two validity
		/// flags, one for full layout and one for just the vertical distribution, both starting
		/// false.
		/// </summary>
		internal class ScheduleSheetRow : GanttSheetRow
		{
			IResource _resource;
			List<ReservationGraphicInfo> _graphics;
			bool _layoutValid;
			bool _distributionValid;
			int _preferredHeight = -1;

			public ScheduleSheetRow(ScheduleSheet sheet,
				Int32 height,
				IResource resource) : base(sheet, height, resource)
			{
				_resource = resource;

				// Every reservation of the resource already present at construction gets a graphic
				// here; later ones arrive through model events.
				ICollection reservations = resource.Reservations;
				int count = reservations.Count;
				_graphics = new List<ReservationGraphicInfo>(count);
				foreach (IReservation r in reservations)
				{
					AddReservation(r);
				}
			}

			public IResource Resource
			{
				get { return _resource; }
			}

			public ScheduleSheet Sheet
			{
				get { return (ScheduleSheet) sheet; }
			}

			public IList<ReservationGraphicInfo> Graphics
			{
				get { return _graphics; }
			}

			public void AddReservations(ICollection reservations)
			{
				// Batch form of AddReservation: graphics are collected first and the layout is
				// invalidated only once. Reservations already in the sheet table are skipped.
				List<ReservationGraphicInfo> a = new List<ReservationGraphicInfo>(reservations.Count);
				foreach (PrineNex.Common.Gantt.Data.IReservation r in reservations)
				{
					ReservationGraphicInfo ri = Sheet.GetReservationGraphic(r);
					if (ri == null)
					{
						ri = new ReservationGraphicInfo(this, r);
						a.Add(ri);
						Sheet.SetReservationGraphic(r, ri);
					}
				}
				if (a.Count >0)
				{
					_graphics.AddRange(a);
					InvalidateLayout();
				}
			}

			public void AddReservation(IReservation reservation)
			{
				ReservationGraphicInfo ri = Sheet.GetReservationGraphic(reservation);
				if (ri == null)
				{
					ri = new ReservationGraphicInfo(this, reservation);
					_graphics.Add(ri);
					Sheet.SetReservationGraphic(reservation, ri);
					InvalidateLayout();
				}
			}

			public void RemoveReservation(IReservation reservation)
			{
				int count = _graphics.Count;
				// Removes the first matching graphic only; the sheet table holds at most one
				// graphic per reservation.
				for (int i=0; i<count; ++i)
				{
					if (_graphics[i].Reservation == reservation)
					{
						_graphics.RemoveAt(i);
						Sheet.RemoveReservationGraphic(reservation);
						InvalidateLayout();
						return;
					}
				}
			}

			/// <summary>
			/// Marks only the offsets stale, for when the row height changes but the stacking does
			/// not.
			/// </summary>
			public void InvalidateLayoutDistribution()
			{
				_distributionValid = false;
			}

			public void InvalidateLayout()
			{
				_layoutValid = false;
			}

			public bool LayoutValid
			{
				get {return _layoutValid && _distributionValid;}
			}

			internal void Layout()
			{
				// A full layout also sets the offsets, so the lighter distribution update is
				// needed only when the stacking is still valid.
				if (!_layoutValid)
				{
					DoLayout();
				}
				else if (!_distributionValid)
				{
					UpdateReservationsDistribution();
				}
				_layoutValid = true;
				_distributionValid = true;
			}

			void DoLayout()
			{
				int count = _graphics.Count;
				if (count != 0)
				{
					for (int i=0; i<count; ++i)
					{
						ReservationGraphicInfo ri = _graphics[i];
						// Offsets and levels are cleared so that Simple layout, which skips level
						// stacking, puts every bar at the row top.
						ri.Offset = 0;
						ri.YLevel = 0;
						ri.zOrder = Sheet.GetZOrder(ri.Reservation);
					}
					// Sorted by start time first because LayoutReservations needs that order; the
					// second sort sets the final paint order, where later entries are drawn on
					// top.
					MergeSort<ReservationGraphicInfo>.Sort(_graphics, Sheet._startTimeComparer);

					ActivityLayoutStyle style = Sheet.GetActivityLayoutStyle(Resource);

					if (style != ActivityLayoutStyle.Simple)
					{
						LayoutReservations();
					}

					Sheet.DoLayoutReservations(this);

					IComparer<ReservationGraphicInfo> activityComparer =
						style != ActivityLayoutStyle.Pretty ? Sheet._zOrderComparer : Sheet._levelComparer as IComparer<ReservationGraphicInfo>;
					MergeSort<ReservationGraphicInfo>.Sort(_graphics, activityComparer);
				}

				if (Sheet.AutoSizedRows)
				{
					float maxOffset = 0;
					for (int i=0; i<count; ++i)
					{
						ReservationGraphicInfo ri = _graphics[i];
						maxOffset = Math.Max(maxOffset, ri.Offset);
					}
					// Auto-sized height is the lowest bar offset plus one style height and a
					// 2-pixel margin. For example, an offset of 16 and a style height of 20 give
					// ceil(38) = 38.
					_preferredHeight = (int) Math.Ceiling(maxOffset + Sheet.GetStyleHeight(2) + 2);
					Sheet.SetRowHeight(Sheet.GetRowIndex(_resource) , _preferredHeight);
				}
			}

			protected override void OnRowHeightChanged()
			{
				// For fixed-height rows, a height change only respreads the levels, unless a
				// LayoutReservations handler exists; then a full layout is requested so the event
				// fires again.
				if (!Sheet.AutoSizedRows)
				{
					InvalidateLayoutDistribution();
					if (Sheet.LayoutReservations != null)
					{
						InvalidateLayout();
					}
				}
			}

			float GetChannelHeight()
			{
				// Space left for bars after a 4-pixel margin, never negative.
				return Math.Max(0, Height - 4);
			}

			/// <summary>
			/// Vertical step between levels. Auto-sized rows use one style height. Fixed rows share
			/// the free space among the levels, clamped to between 0 and one style height. For
			/// example, channel 36, style height 20 and 3 levels give (36 - 20) / 2 = 8, so level 2
			/// sits at offset 16.
			/// </summary>
			float ComputeActivityGraphicOffset(int levels)
			{
				if (Sheet.AutoSizedRows) return sheet.GetStyleHeight(2);
				float f = levels > 1 ? (GetChannelHeight() - sheet.GetStyleHeight()) / (levels - 1) : 0.0F;
				return Math.Max(0.0F, Math.Min(f, (float) sheet.GetStyleHeight(2)));
			}

			/// <summary>
			/// Recomputes offsets from the stored levels only, after a height change.
			/// </summary>
			void UpdateReservationsDistribution()
			{
				for (int i=0, count=_graphics.Count; i<count; ++i)
				{
					ReservationGraphicInfo ri = _graphics[i];
					float o = ComputeActivityGraphicOffset(ri.Levels);
					ri.Offset = o * ri.YLevel;
				}
			}

			/// <summary>
			/// Gives every graphic in the index range the same level count and an offset of its
			/// level times the step for that count.
			/// </summary>
			void DistributeReservations(int start, int end, int levels)
			{
				float o = ComputeActivityGraphicOffset(levels);
				for (;start <= end; ++start)
				{
					ReservationGraphicInfo ri = _graphics[start];
					ri.Offset = o * ri.YLevel;
					ri.Levels = levels;
				}
			}

			/// <summary>
			/// Assigns levels in start-time order. A group runs until a start comes after the
			/// latest end so far, and the list holds the end time of each level. Each reservation
			/// takes the first level whose end is not after its start. Example: A 8-10, B 9-11, C
			/// 10-12 form one group; A gets level 0 (ends [10]), B overlaps it and gets level 1
			/// (ends [10,11]), and C reuses level 0 (ends [12,11]). All three are then spread over
			/// 2 levels.
			/// </summary>
			void LayoutReservations()
			{
				ArrayList list = new ArrayList(5);
				int rangeStart = -1;
				int count = _graphics.Count;

				int startZOrder = 0;
				DateTime lastStartTime = DateTime.MinValue;
				DateTime lastRangeEndTime = DateTime.MinValue;

				for (int i=0; i<count; ++i)
				{
					ReservationGraphicInfo info = _graphics[i];
					IActivity activity = info.Activity;
					DateTime start = activity.StartTime;
					if (start > lastRangeEndTime)
					{
						// A new group begins, so the previous one is spread using its own number
						// of levels.
						if (rangeStart >= 0) DistributeReservations(rangeStart, i-1, list.Count);
						startZOrder = 0;
						rangeStart = i;
						list.Clear();
					}

					// reset the starting Z-Order when starting a new group of conflicts
					if (rangeStart == i || start > lastStartTime)
					{
						startZOrder = 0;
					}

					int j = startZOrder;
					int length = list.Count;
					for (; j<length; ++j)
					{
						DateTime gend = (DateTime) list[j];
						if (start >= gend)
						{
							break;
						}
					}

					info.YLevel = j;
					startZOrder = j;

					lastStartTime = start;
					DateTime end = activity.EndTime;
					if (j < length)
					{
						// Reusing a level extends its end only if this reservation ends later.
						if (end > (DateTime) list[j]) list[j] = end;
					}
					else
					{
						list.Add(end);
					}

					if (end > lastRangeEndTime)
					{
						lastRangeEndTime = end;
					}
				}

				// The last group is spread after the loop.
				if (rangeStart >= 0) DistributeReservations(rangeStart, count-1, list.Count);
			}

			public void Clear()
			{
				// The sheet table entries are removed too, so the reservations can later be added
				// to another row.
				foreach (ReservationGraphicInfo ri in _graphics)
				{
					Sheet.RemoveReservationGraphic(ri.Reservation);
				}
				_graphics.Clear();
				InvalidateLayout();
			}

			public void Reset()
			{
				Clear();
				
				ICollection reservations = _resource.Reservations;
				int count = reservations.Count;
				_graphics = new List<ReservationGraphicInfo>(count);
				AddReservations(reservations);
				InvalidateLayout();
			}

			DateTimeInterval GetPaintInterval()
			{
				// The visible interval widened by its own length on both sides. For example,
				// 10:00-12:00 becomes 08:00-14:00, so bars whose symbols or text reach into view
				// are still considered.
				DateTimeInterval visible = sheet.VisibleTimeInterval;
				TimeSpan ts = visible.Duration;
				visible.SetInterval(visible.Start.Subtract(ts),visible.End.Add(ts));
				return visible;
			}

			public IReservation GetReservation(Point p)
			{
				if (!LayoutValid) Layout();
				using (Graphics g = Sheet.CreateGraphics())
				{
					DateTimeInterval visible = GetPaintInterval();
	
					// Searched from the end because later entries are painted on top, so the
					// topmost bar under the point wins.
					for (int i=_graphics.Count-1; i>=0; --i)
					{
						ReservationGraphicInfo ri = _graphics[i];
						if (ri.Reservation.Activity.TimeInterval.Overlaps(visible) && ri.ContainsBar(g, p))
						{
							return ri.Reservation;
						}
					}
					return null;
				}
			}

			public void Paint(Graphics g, int rowIndex, Rectangle rowBounds,
				Font font, Brush fore, Brush back, bool rightToLeft)
			{
				if (!LayoutValid) Layout();

				int topLevels = Sheet.ActivityBarStyles.TopLinesCount();
				int bottomLevels = Sheet.ActivityBarStyles.BottomLinesCount();

				DateTimeInterval visible = GetPaintInterval();

				// For each bar, later bars on the same level are scanned for the first one with
				// top text and the first with bottom text; their bounds are passed as clips so
				// this bar's text does not run over them. The scan stops at the first bar outside
				// the widened visible interval.
				for (int i=0, count=_graphics.Count;i<count;++i)
				{
					ReservationGraphicInfo info = _graphics[i];
					object topTextBounds=null;
					object bottomTextBounds=null;
				
					if (topLevels!=0 || bottomLevels!=0)
					{
						bool topDone = topLevels == 0;
						bool bottomDone = bottomLevels == 0;
						for (int j=i+1; j<count;++j)
						{
							ReservationGraphicInfo next = _graphics[j];
							IActivity nextActivity = next.Activity;
							if (!nextActivity.TimeInterval.Overlaps(visible)) break;
							if (next.Offset == info.Offset)
							{
								ActivityBarStyleCollection coll = next.GetActivityBarStyles();

								if (!topDone && coll.HasTopOrBottomText(nextActivity, true))
								{
									topTextBounds = next.GetTextBounds(g, true);
									topDone = true;
								}
								if (!bottomDone && coll.HasTopOrBottomText(nextActivity, false))
								{
									bottomTextBounds = next.GetTextBounds(g, false);
									bottomDone = true;
								}
							}
							if (topDone && bottomDone)
							{
								break;
							}
						}
					}
					if (info.Activity.TimeInterval.Overlaps(visible))
					{
						info.Paint(g, rowIndex, rowBounds, font, fore, back, topTextBounds, bottomTextBounds);
					}
				}
			}

		}
		
		class ScheduleSheetRowCollection : GanttSheetRowCollection
		{
			public ScheduleSheetRowCollection(ScheduleSheet sheet) : base(sheet)
			{
			}

			public new ScheduleSheetRow this[int index]
			{
				// Returns null for rows that are not schedule rows.
				get { return this.Items[index] as ScheduleSheetRow; }
				set {Items[index] = value;}
			}

			public new ScheduleSheet Sheet
			{
				get { return (ScheduleSheet) base.Sheet; }
			}

			public override GanttSheetRow NewInstance(int height, object node)
			{
				// Only resource nodes get schedule rows; other nodes get plain rows that hold no
				// reservations.
				if (node is IResource)
				{
					return new ScheduleSheetRow(Sheet, height, (IResource)node);
				}
				return new GanttSheetRow(Sheet, height, node);
			}

			protected override void ClearItems()
			{
				// Clearing all rows also empties the sheet-wide reservation table.
				base.ClearItems ();
				Sheet._reservations.Clear();
			}

			protected override void RemoveItems(int index, int count)
			{
				// Graphics are cleared while the rows are still in the collection, so each removed
				// row's table entries are dropped before the indexes shift.
				for (int i=index; i<index+count;++i)
				{
					ScheduleSheetRow sr = this[i];
					if (sr != null) sr.Clear();
				}
				base.RemoveItems (index, count);
			}
		}

		/// <summary>
		/// Gets the reservation that is currently being interacted with.
		/// </summary>
		[Browsable(false)]
		public IReservation InteractiveReservation
		{
			get { return _movedReservation; }
		}

		/// <summary>
		/// Gets the reservation bar style info for the reservation being
		/// interacted with.
		/// </summary>
		[Browsable(false)]
		public ActivityBarStyle.HitTestInfo InteractiveBarStyleInfo
		{
			get { return _movedReservationBarStyleInfo; }
		}

		void OnReservationMouseMove(MouseEventArgs e, HitTestInfo hti)
		{
			IReservation reservation = hti.Reservation;
			IActivity activity = reservation.Activity;

			ActivityBarStyle style = hti.StyleInfo.Style;

			// The cursor reflects the edit the hovered part would allow, and is restored when the
			// activity cannot be edited.
			if (CanEditActivities && IsActivityEditable(activity))
			{
				ActivityBarStyle.EditAction action = GetStyleEditAction(reservation, style, hti.StyleInfo.Type);
	
				Cursor cursor = GetStyleCursor(reservation, style, action);

				if (cursor != null) SetTemporaryCursor(cursor);
				else RestoreCursor();
			}
			else
			{
				RestoreCursor();
			}

			if (ShowTooltips)
			{
				// The tooltip is rebuilt only when the pointer moves to another reservation or
				// another style part, which avoids resetting it on every move.
				if (_tooltipObject == null || _tooltipObject.Value.StyleInfo.Style != style || _tooltipObject.Value.Reservation != reservation)
				{
					_tooltip.Active = false;
	
					string tip = null;
					// With style tooltips on, only styles that allow a tooltip give text;
					// otherwise the activity tooltip is used.
					if (EnableStyleToolTips)
					{
						if (hti.StyleInfo.style.ShowToolTip)
						{
							tip = GetStyleToolTip(reservation, hti.StyleInfo.Style);
						}
					}
					else
					{
						tip = GetActivityToolTip(activity);
					}
					if (tip != null && tip.Length != 0)
					{
						_tooltip.SetToolTip(this, tip);
						_tooltip.Active = true;
					}
					else
					{
						_tooltip.SetToolTip(this, null);
					}
					_tooltipObject = hti;
				}
			}
		}

		void OnReservationMouseDown(MouseEventArgs e, HitTestInfo hti)
		{
			bool shiftDown =  ((Control.ModifierKeys & Keys.Shift) != 0);
			bool ctrlDown = ((Control.ModifierKeys & Keys.Control) != 0);

			// Ctrl with copy allowed, or Shift with move allowed, starts a pending move or copy.
			// When both are held, Ctrl wins and the copy cursor is shown.
			if ((ctrlDown & CanCopyReservation) || (shiftDown & CanMoveReservation))
			{
				if (ctrlDown)
				{
					SetTemporaryCursor(CopyReservationCursor);
				} 
				else 
				{
					SetTemporaryCursor(MoveReservationCursor);
				}
				// The grabbed reservation's row becomes the only selected row.
				RowController.SetSelectionInterval(hti.Row, hti.Row);
				SetFlag(FlagInteractionStart, true);
				IReservation reservation = hti.Reservation;

				RectangleF barRect = GetActivityBarBounds(reservation);
				_movedReservation = reservation;
				_movedReservationBarStyleInfo = hti.StyleInfo;
				_toResource = reservation.Resource;
				// The ghost starts as the bar's current interval and rectangle; a move or copy
				// changes only its row, not its times.
				_ghostTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
				_ghostY = barRect.Y;
				_ghostHeight = barRect.Height;

				_initialTimeInterval = _ghostTimeInterval;
				InvalidateActivityGhost();
			}
			else if (CanEditActivities)
			{
				IReservation reservation = hti.Reservation;

				// Pressing on a reservation makes its resource's row current even when the edit is
				// then refused.
				RowController.CurrentRow = RowController.IndexOfRow(reservation.Resource);

				_activityInteractionMode = GetStyleEditAction(reservation, hti.StyleInfo.Style, hti.StyleInfo.Type);
				if (!IsActivityEditable(reservation.Activity) || (_activityInteractionMode == ActivityBarStyle.EditAction.None))
				{
					return;
				}
				_movedReservation = reservation;
				_movedReservationBarStyleInfo = hti.StyleInfo;
				_initialTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);

				// For a time edit the ghost uses the bounds of the grabbed style alone, so it
				// matches that bar part.
				RectangleF r = GetStrictReservationBounds(reservation, _movedReservationBarStyleInfo.Style, hti.Row);
				_ghostY = r.Y;
				_ghostHeight = r.Height;
				_ghostTimeInterval = _initialTimeInterval;
				if (!InstantEditing) InvalidateActivityGhost();

				SetFlag(FlagInteractionStart, true);

				_oldTimeLineAdjusting = TimeLine.Adjusting;
				// The time line is held in adjusting mode for the whole drag and restored in
				// StopInteraction.
				TimeLine.Adjusting = true;

				if (ShowEditingToolTips && _movedReservationBarStyleInfo.Style.ShowEditingToolTip)
					EditingToolTip.ShowToolTip(this, _movedReservation,
						new Point(e.X, GetRowPosition(hti.Row)),
						_movedReservationBarStyleInfo.Style, _activityInteractionMode, _initialTimeInterval);
			}
		}

		protected override void WndProc(ref Message m)
		{
			// On WM_CANCELMODE, for example when capture is lost, any interaction ends without
			// applying its changes, and the flag tells OnMouseDown to ignore the current press.
			if (m.Msg == (int)UnsafeNativeMethods.WM_CANCELMODE)
			{
				if (InInteraction())
				{
					StopInteraction(false);
					InternalInvalidate();
				}
				_cancelInteraction = true;
			}
			else if (m.Msg == (int) UnsafeNativeMethods.WM_CONTEXTMENU && InInteraction())
			{
				return;
			}
			base.WndProc (ref m);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				_cancelInteraction = false;

				// The base press is skipped during an interaction. Any WM_CANCELMODE it triggers
				// sets _cancelInteraction and ends the handling here.
				if (!InInteraction()) base.OnMouseDown (e);
				if (_cancelInteraction) return;

				// Only single left clicks start interactions; double clicks are left to the base
				// class.
				if (e.Button != MouseButtons.Left || e.Clicks != 1) return;

				_clickPoint = new Point(e.X, e.Y);
				HitTestInfo hti = HitTest(_clickPoint);
				_clickTime = hti.Date;
				HitTestType hit = hti.Type;

				if (hit == HitTestType.Reservation)
				{
					OnReservationMouseDown(e, hti);
				}
				else if (TimeRectangle.Contains(_clickPoint))
				{
					_selectionAnchor = hti.Row;
					bool shiftDown =  ((Control.ModifierKeys & Keys.Shift) != 0);
					bool ctrlDown = ((Control.ModifierKeys & Keys.Control) != 0);
					// A plain press on a row, with multi-selection enabled, becomes a pending row
					// selection that OnMouseMove starts once the drag threshold is passed.
					if (_selectionAnchor != -1 && MultiSelect && !shiftDown && !ctrlDown)
					{
						SetFlag(FlagInteractionStart, true);
					}
				}
			}
			catch (Exception ex)
			{
				System.UnhandledExceptionEventArgs evargs = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(evargs);
			}
		}

		bool CanDropReservation(IReservation reservation, IResource resource)
		{
			// Dropping back on the reservation's own resource is always accepted; other targets
			// must not already hold a reservation of the same activity.
			if (reservation.Resource == resource) return true;
			
			return CanDropReservation(reservation.Activity, resource);
		}

		bool CanDropReservation(IActivity activity, IResource resource)
		{
			foreach (IReservation res in resource.Reservations)
			{
				if (res.Activity == activity) return false;
			}
			return true;
		}

		internal void MoveReservation(IReservation reservation, IResource resource, bool copy)
		{
			// The handler may cancel. A copy onto a resource that already holds the activity does
			// nothing. A move onto such a resource deletes the moved reservation, leaving the
			// target's existing reservation of that activity.
			if (resource == null || reservation.Resource == resource) return;
			BeforeMoveReservationEventArgs beforeMove = new BeforeMoveReservationEventArgs(reservation, resource, copy);
			OnBeforeMoveReservation(beforeMove);
			if (beforeMove.Cancel) return;

			bool drop = CanDropReservation(reservation.Activity, resource);
			if (copy)
			{
				if (drop)
				{
					IReservation copyOfReservation = GanttModel.NewReservation(reservation.Activity, resource);
					GanttModel.Reservations.Add(copyOfReservation);
					return;
				}
			}
			else
			{
				if (drop)
				{
					reservation.Resource = resource;
					return;
				}
				GanttModel.Reservations.Remove(reservation);
			}
		}

		void StopInteraction()
		{
			StopInteraction(true);
		}

		/// <summary>
		/// Ends whichever interaction is active, checked in this order. A press that never became a
		/// drag only clears its ghost. The validate argument decides whether a move, copy or
		/// deferred time edit is written to the model; only real drags raise EndInteraction.
		/// </summary>
		void StopInteraction(bool validate)
		{
			bool flag = false;
			try
			{
				if (GetFlag(FlagInteractionStart))
				{
					SetFlag(FlagInteractionStart, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;
					InvalidateActivityGhost();
					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
					return;
				}

				if (GetFlag(FlagMovingReservation))
				{
					flag = true;

					bool copy = GetFlag(FlagCopyingReservation);
					// Clearing the copy mask also clears the moving bit, so each branch leaves no
					// reservation-drag bits set.
					if (copy)
					{
						SetFlag(FlagCopyingReservation, false);
					}
					else
					{
						SetFlag(FlagMovingReservation, false);
					}
					InvalidateActivityGhost();

					if (validate)
					{
						MoveReservation(_movedReservation, _toResource, copy);
					}
					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
					_toResource = null;
					return;
				}

				if (GetFlag(FlagMovingActivity))
				{
					flag = true;
					SetFlag(FlagMovingActivity, false);
					TimeLine.Adjusting = _oldTimeLineAdjusting;

					if (!InstantEditing)
					{
						InvalidateActivityGhost();
						if (validate)
						{
							// The handler sees the initial and ghost intervals and may cancel or
							// change the edit action. The resource move to _toResource runs
							// whether or not the time edit was cancelled.
							BeforeEditActivityEventArgs ev = new BeforeEditActivityEventArgs(_movedReservation.Activity, _initialTimeInterval,
								_ghostTimeInterval, _movedReservationBarStyleInfo.Style, _activityInteractionMode);
							OnBeforeEditActivity(ev);
							if (!ev.Cancel)
							{
								switch (ev.Action)
								{
									case ActivityBarStyle.EditAction.FromAndToProperties:
										_movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue(_movedReservation, ev.NewTimeInterval);
										break;
									case ActivityBarStyle.EditAction.FromProperty:
										_movedReservationBarStyleInfo.Style.SetFromPropertyValue(_movedReservation, ev.NewTimeInterval.Start);
										break;
									case ActivityBarStyle.EditAction.ToProperty:
										_movedReservationBarStyleInfo.Style.SetToPropertyValue(_movedReservation, ev.NewTimeInterval.End);
										break;
								}
							}
							MoveReservation(_movedReservation, _toResource, false);
						}
					}
					else
					{
						// With instant editing the model was updated during the drag, so only the
						// activity's adjusting state is ended.
						_movedReservation.Activity.Adjusting = false;
					}
					_movedReservation = null;
					_movedReservationBarStyleInfo.Reset();
					return;
				}

				if (GetFlag(FlagSelectingRows))
				{
					flag = true;
					_selectionAnchor = -1;

					SetFlag(FlagSelectingRows, false);
				}
			}
			finally
			{
				EditingToolTip.HideToolTip(this);
				if (flag)
				{
					OnEndInteraction(EventArgs.Empty);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				base.OnMouseUp (e);
				// Any left-button release ends the interaction and commits it.
				if (e.Button == MouseButtons.Left) StopInteraction();
			}
			catch (Exception ex)
			{
				System.UnhandledExceptionEventArgs evargs = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(evargs);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				base.OnMouseMove(e);

				if (GetFlag(FlagInteractionStart))
				{
					// While waiting for the drag threshold, the time axis still scrolls to follow
					// the pointer.
					EnsureVisible(GetTime(e.X));

					int dx = Math.Abs(e.X -  _clickPoint.X);
					int dy = Math.Abs(e.Y - _clickPoint.Y);
					Size dragSize = SystemInformation.DragSize;
					// Nothing starts until the pointer leaves the system drag rectangle around the
					// press point, so small jitters stay clicks.
					if (dx > dragSize.Width || dy > dragSize.Height)
					{
						if (_movedReservation != null)
						{
							bool canEdit = IsActivityEditable(_movedReservation.Activity)
								&& (_activityInteractionMode != ActivityBarStyle.EditAction.None);

							bool shiftDown =  ((Control.ModifierKeys & Keys.Shift) != 0);
							bool ctrlDown = ((Control.ModifierKeys & Keys.Control) != 0);

							SetFlag(FlagInteractionStart, false);

							// The modifier keys are checked again here, so holding Ctrl or Shift
							// only after the press still turns the drag into a copy or move.
							if ((ctrlDown & CanCopyReservation) || (shiftDown & CanMoveReservation))
							{
								if (ctrlDown)
								{
									SetTemporaryCursor(CopyReservationCursor);
									SetFlag(FlagCopyingReservation, true);
									
								} 
								else 
								{
									SetFlag(FlagMovingReservation, true);
									SetTemporaryCursor(MoveReservationCursor);
								}
								EditingToolTip.HideToolTip(this);
								OnBeginInteraction(EventArgs.Empty);
							}
							else if (canEdit)
							{
								if (_activityInteractionMode == ActivityBarStyle.EditAction.FromAndToProperties)
								{
									SetTemporaryCursor(MoveActivityCursor);
								}

								SetFlag(FlagMovingActivity, true);

								// WithKeyboardOnly decides at once that no resource switch is
								// allowed. Automatic leaves the choice open until the drag
								// direction is known. Free allows switching from the start.
								switch (_moveReservationMode)
								{
									case MoveReservationMode.WithKeyboardOnly:
										SetFlag(FlagMovingActivityStarted, true);
										SetFlag(FlagMovingReservationAllowed, false);
										break;
									case MoveReservationMode.Automatic:
										SetFlag(FlagMovingActivityStarted, false);
										SetFlag(FlagMovingReservationAllowed, false);
										break;
									case MoveReservationMode.Free:
										SetFlag(FlagMovingActivityStarted, true);
										SetFlag(FlagMovingReservationAllowed, true);
										break;
								}

								if (InstantEditing)
								{
									_movedReservation.Activity.Adjusting = true;
								}
								else
								{
									InvalidateActivityGhost();
									// The ghost is repainted at its old and new places because the
									// interval is re-read from the style at drag start.
									_ghostTimeInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);
									InvalidateActivityGhost();
								}
								OnBeginInteraction(EventArgs.Empty);
							}
						}
						else
						{
							SetFlag(FlagInteractionStart, false);
							SetFlag(FlagSelectingRows, true);
							OnBeginInteraction(EventArgs.Empty);
						}

					}
				}
				else if (GetFlag(FlagMovingReservation))
				{
					int row = RowFromPosition(e.Y);
					if (row != -1)
					{
						IResource overResource = GetResourceAt(row);
						if (overResource != null)
						{
							bool copy = GetFlag(FlagCopyingReservation);
							// A move may target any row. A copy skips rows that already hold the
							// activity, so its ghost stays on the last valid row.
							bool dragOnNextResource = _toResource != overResource && (!copy || CanDropReservation(_movedReservation, overResource));

							if (dragOnNextResource)
							{
								_toResource = overResource;
								InvalidateActivityGhost();
							}
							EnsureRowVisible(row);
							if (dragOnNextResource)
							{
								// The ghost's top on the target row: row top plus 2 pixels plus
								// one font height for each top text line, matching where a level-0
								// bar starts.
								_ghostY = GetRowPosition(row) + 2 + ActivityBarStyles.TopLinesCount() * GetFontHeight();
								InvalidateActivityGhost();
							}
						}
						else
						{
							EnsureRowVisible(row);
						}
					}
				}
				else if (GetFlag(FlagMovingActivity))
				{
					bool enableResourceSwitch = true;
					// Switching follows the allowed bit once the drag is decided, is open while it
					// is undecided, and is always off when CanMoveReservation is false.
					if (GetFlag(FlagMovingActivityStarted)) enableResourceSwitch = GetFlag(FlagMovingReservationAllowed);
					if (!CanMoveReservation) enableResourceSwitch = false;

					EnsureVisible(GetTime(e.X));

					double startLocation = GetLocation(_clickTime);
					// Horizontal drag distance in pixels from the press point. For example, a
					// press at x 150 and a pointer at x 180 give 30, so a start that was at x 100
					// is moved to the snapped time under x 130.
					double dif = e.X - startLocation;

					DateTime start, end;

					DateTimeInterval ghostInterval = InstantEditing ? 
						_movedReservationBarStyleInfo.Style.GetTimeInterval( _movedReservation) 
						: _ghostTimeInterval;

					switch (_activityInteractionMode)
					{
						case ActivityBarStyle.EditAction.FromAndToProperties:
						case ActivityBarStyle.EditAction.FromProperty:
							// Shift during a whole-bar drag with switching enabled pins the times
							// to the initial interval, so only the resource changes.
							if (enableResourceSwitch && ((Control.ModifierKeys & Keys.Shift) != 0 && _activityInteractionMode == ActivityBarStyle.EditAction.FromAndToProperties))
							{
								start = _initialTimeInterval.Start;
								end = _initialTimeInterval.End;
								EnsureVisible(start);
								EnsureVisible(end);
							}
							else
							{
								double startFrom = GetLocation(_initialTimeInterval.Start);
								start = SnapTime(GetTime((int) (startFrom + dif)), _movedReservation,
									_movedReservationBarStyleInfo.Style, _activityInteractionMode);
								// A start drag keeps the end, except for a scheduling reservation,
								// whose model keeps its task's duration; a ghost's start is clamped to it.
								end = _activityInteractionMode == ActivityBarStyle.EditAction.FromProperty && !(_movedReservation is SchedulingReservation) ? ghostInterval.End : start.Add(ghostInterval.Duration);
								if (!InstantEditing && start > end) start = end;
							}
							break;
						case ActivityBarStyle.EditAction.ToProperty:
						{
							double endTo = GetLocation(_initialTimeInterval.End);
							end = SnapTime(GetTime((int) (endTo + dif)), _movedReservation,
								_movedReservationBarStyleInfo.Style, _activityInteractionMode);
							start = ghostInterval.Start;
							if (!InstantEditing)
							{
								// Without instant editing, the ghost's end is not allowed before
								// its start.
								if (end < start) end = start;
							}
							break;
						}
						default:
						{
							start = ghostInterval.Start;
							end = ghostInterval.End;
							break;
						}
					}

					DateTimeInterval newInterval = new DateTimeInterval(start, end);
					
					int switchedRow = -1;

					if (InstantEditing)
					{
						// Instant editing fires BeforeEditActivity on every move, with the current
						// model interval as the old one, and applies the handler's action and
						// interval to the model at once.
						BeforeEditActivityEventArgs ev = new BeforeEditActivityEventArgs(_movedReservation.Activity, ghostInterval, newInterval,
							_movedReservationBarStyleInfo.Style, _activityInteractionMode);
						OnBeforeEditActivity(ev);
						if (!ev.Cancel)
						{
							_activityInteractionMode = ev.Action;
							if (_activityInteractionMode == ActivityBarStyle.EditAction.FromAndToProperties)
							{
								_movedReservationBarStyleInfo.Style.SetFromAndToPropertyValue(_movedReservation, ev.NewTimeInterval);
							}
							else if (_activityInteractionMode == ActivityBarStyle.EditAction.FromProperty)
							{
								_movedReservationBarStyleInfo.Style.SetFromPropertyValue(_movedReservation, ev.NewTimeInterval.Start);
							}
							else if (_activityInteractionMode == ActivityBarStyle.EditAction.ToProperty)
							{
								_movedReservationBarStyleInfo.Style.SetToPropertyValue(_movedReservation, ev.NewTimeInterval.End);
							}								
						}

						// Re-read from the model so the ghost tracks what was actually stored,
						// including any change the handler made.
						newInterval = _movedReservationBarStyleInfo.Style.GetTimeInterval(_movedReservation);

						if (enableResourceSwitch && ev.Action == ActivityBarStyle.EditAction.FromAndToProperties)
						{
							int row = RowFromPosition(e.Y);
							if (row != -1)
							{
								EnsureRowVisible(row);
								IResource res = GetResourceAt(row);
								if (res != null && CanDropReservation(_movedReservation, res))
								{
									BeforeMoveReservationEventArgs beforeMove = new BeforeMoveReservationEventArgs(_movedReservation, res, false);
									OnBeforeMoveReservation(beforeMove);
									// With instant editing the resource is reassigned during the
									// drag, after the drop check and BeforeMoveReservation; the
									// row changes only when the handler does not cancel.
									if (!beforeMove.Cancel && _movedReservation.Resource != res)
									{
										switchedRow = row;
										_movedReservation.Resource = res;
									}
								}
							}
						}
					}
					else
					{
						InvalidateActivityGhost();
						_ghostTimeInterval = newInterval;
						if (enableResourceSwitch && _activityInteractionMode == ActivityBarStyle.EditAction.FromAndToProperties)
						{
							int row = RowFromPosition(e.Y);
							if (row != -1)
							{
								EnsureRowVisible(row);
								IResource res = GetResourceAt(row);
								if (res != null)
								{
									// Without instant editing only the target is recorded;
									// StopInteraction applies the move on release.
									if (res != _toResource)
									{
										switchedRow = row;
									}
									_toResource = res;
									_ghostY = GetRowPosition(row) + 2 + ActivityBarStyles.TopLinesCount() * GetFontHeight();
								}
							}
						}
						InvalidateActivityGhost();
					}

					if (switchedRow != -1)
					{
						EditingToolTip.UpdateToolTipPosition(GetRowPosition(switchedRow));
					}
					else
					{
						// apply toolTip changes
						EditingToolTip.Update(this, _activityInteractionMode, newInterval);
					}

					// Automatic mode decides on the first clear movement: a row switch or a
					// vertical move of at least 40 pixels allows resource changes, and a start
					// shifted more than 40 pixels horizontally rules them out for the rest of the
					// drag.
					if (!GetFlag(FlagMovingActivityStarted))
					{
						if (switchedRow != -1 || Math.Abs(_clickPoint.Y - e.Y) >= 40)
						{
							SetFlag(FlagMovingActivityStarted, true);
							SetFlag(FlagMovingReservationAllowed, true);
						}
						else
						{
							double starty = GetLocation(_initialTimeInterval.Start);
							double ghosty = GetLocation(newInterval.Start);
							if (Math.Abs(starty - ghosty) > 40)
							{
								SetFlag(FlagMovingActivityStarted, true);
								SetFlag(FlagMovingReservationAllowed, false);
							}
						}
					}

					InternalUpdate();
				}
				else if (GetFlag(FlagSelectingRows))
				{
					// Row index from the content coordinate; values above or below the rows are
					// clamped to the first or last row.
					int index = RowIndexFromPosition(e.Y + VerticalOffset - TimeRectangle.Y);
					if (index < 0)
					{
						index = 0;
					}
					else if (index >= RowCount)
					{
						index = RowCount - 1;
					}
					RowController.SetSelectionInterval(_selectionAnchor, index);
					bool old = RowController.FirstVisibleRowAdjusting;
					// FirstVisibleRowAdjusting is held true only while scrolling to the row and
					// then put back.
					RowController.FirstVisibleRowAdjusting = true;
					EnsureRowVisible(index);
					RowController.FirstVisibleRowAdjusting = old;
					InternalUpdate();
				}
				else
				{
					HitTestInfo hti = HitTest(new Point(e.X, e.Y));
					switch (hti.Type)
					{
						case HitTestType.Reservation:
							OnReservationMouseMove(e, hti);
							break;
						// Leaving all reservations clears the tooltip and cursor; other hit types
						// leave them as they are.
						case HitTestType.None:
							_tooltip.SetToolTip(this, null);
							_tooltipObject = null;
							RestoreCursor();
							break;
					}
				}
			}
			catch (Exception ex)
			{
				System.UnhandledExceptionEventArgs evargs = new UnhandledExceptionEventArgs(ex, false);
				OnInteractionException(evargs);
			}
		}
#endregion

		void InvalidateActivityGhost()
		{
			Invalidate(GetActivityGhostBounds());
		}

		Rectangle GetActivityGhostBounds()
		{
			// Ghost rectangle: horizontal extent from the ghost interval, vertical extent from the
			// stored ghost fields.
			RectangleF bounds = GetIntervalBounds(_ghostTimeInterval);
			bounds.Y = _ghostY;
			bounds.Height = _ghostHeight;

			Rectangle r = DrawUtil.CropRectangle(bounds);

			// Very narrow ghosts are widened to stay visible. For example, width 2 is inflated by
			// 2 on each side to 6, and width 5 by 1 on each side to 7.
			if (r.Width < 6)
			{
				r.Inflate(Math.Max(1, (6 - r.Width)/2),0);
			}

			return r;
		}

		protected override ITimeRange CreateDefaultTimeRange()
		{
			// The default time range is based on the reservations of the current model.
			return new ReservationsTimeRange(GanttModel);
		}
	}
}
