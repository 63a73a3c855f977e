using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Drawing;
using PrineNex.Common.Internal.Expressions;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Define how activity bars are drawn in the gantt sheet part of the gantt.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An ActivityBarStyle is composed of two symbols (see BarSymbol) and one
	/// bar (see ActivityBar) for the bar area. Normally the StartSymbol and EndSymbol
	/// are used to draw the activity's limit but any other shapes can be used.
	/// </para>
	/// <para>
	/// The level of customization for gantt activity bars can be divided in two
	/// parts. The first is made by attributes that configure the style with precanned
	/// features like adjustable texts, cursors, etc. The second is done with user-coded
	/// handlers. Next are a few ways to customize the attributes of an activity bar style:
	/// </para>
	/// <list type="bullet">
	/// <item>
	/// <term>Text Label</term>
	/// <description>
	/// <para>
	/// The LeftText, RightText, TopText, BottomText and InsideText attributes set texts
	/// around the activity bar and inside the bar. Each of these texts is defined by an
	/// expression using properties of the bars. For example to set the LeftText to
	/// the name of the resource, one would set it to ${name}. This assumes that the
	/// bars are associated with objects that can return their name in the "name"
	/// property. The text of the bar's expression can use multiple items, for instance:
	/// {start:d} + ', ' + {end:d} + ' (' + {duration} + ')'. This asserts that the bars
	/// are associated to something that displays properties named "start", "end" and
	/// "duration" (like IActivity). Note that the formatting of the object's values is
	/// defined in the text itself using the notation {value:format} where format is a
	/// format known by the .NET format classes.
	/// </para>
	/// </description>
	/// </item>    
	/// <item>    
	/// <term>Properties</term>    
	/// <description>
	/// <para>Styles are associated to two object's properties (FromProperty and ToProperty).
	/// The style draws the activity bar using the time interval between the two properties.
	/// For instance, one can create a style to draw an activity's completion using the
	/// StartTime and WorkComplete properties, then create a new one to display the
	/// activity's estimated time using the StartTime and EndTime properties. Using this
	/// technique one can display many styles of time intervals on a given activity.
	/// </para>
	/// <para>
	/// Styles can edit the time associated with an activity bar. When FromProperty and
	/// ToProperty are bound to editable properties, the user can move the whole bar or
	/// resize each side independently, and the properties bound to the style change.
	/// </para>
	/// </description>
	/// </item>
	/// <item>
	/// <term>Style association</term>
	/// <description>
	/// <para>
	/// Styles can be associated with an expression so they are used to display bars
	/// only for objects who return "true" when evaluating the expression. This allows
	/// to customize the appareance of activity bars depending on their actual state.
	/// </para>
	/// </description>
	/// </item>    
	/// </list>
	/// <para>
	/// Let's review how to use the StyleFor property to control how bars are drawn.
	/// If a property named "priority" exists in the object, this style will only be
	/// used if the property returns a non zero value and will use the specified tooltip.
	/// Note that not setting StyleFor activates this style for all the objects.
	/// </para>
	/// <pre>
	/// style2.StyleFor  = "priority != 0";
	/// style2.ToolTip   = "'This activity has priority!'";
	/// </pre>
	/// <para>
	/// Styles give you the ability to use events to draw the style in a fully customizable
	/// manner. For that, hook up event handlers to DrawBarStyle and HitTestBarStyle.
	/// </para>
	/// </remarks>
	/// <seealso cref="ActivityBarRenderer"/>
	[TypeConverter("PrineNex.Common.Gantt.Windows.Forms.Design.ActivityBarStyleConverter, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340")]
	public class ActivityBarStyle : IDisposable, ICloneable
	{
		private const string DefaultFromProperty = "StartTime";
		private const string DefaultToProperty = "EndTime";
		internal const int hitTestDelta = 3;
		private const int minTextSize = 10;

		private BarSymbol _startSymbol;
		private ActivityBar _bar;
		private BarSymbol _endSymbol;
		private string _styleFor;
		private GanttEvaluationContext _context;
		private string _fromProperty;
		private string _toProperty;
		private ActivityBarText _leftText;
		private ActivityBarText _rightText;
		private ActivityBarText _topText;
		private ActivityBarText _bottomText;
		private ActivityBarText _middleText;
		private PropertyDescriptor _fromPropertyDescriptor;
		private PropertyDescriptor _toPropertyDescriptor;
		private bool _ownerDraw;
		private ITimeIterator _snapController;
		private string _tooltip;
		private Expression _tooltipExpression;
		private GanttEvaluationContext _tooltipContext;
		private Cursor _moveCursor;
		private Cursor _fromPropertyCursor;
		private Cursor _toPropertyCursor;
		private string _name = string.Empty;
		private Expression _expression = new Expression();
		private int _bottomLinesCount = -1;
		private int _topLinesCount = -1;
		private Color _textColor = Color.Empty;
		private Color _selectedTextColor = Color.Empty;
		private bool _allowConstraintLinkConnection = true;
		private bool _interactive = true;
		private bool _showToolTip = true;
		private bool _showEditingToolTip = true;
		private bool _canEditFrom = true;
		private bool _canEditTo = true;
		private DrawBarStyleEventArgs _ownerDrawArgs = new DrawBarStyleEventArgs();
		private HitTestBarStyleEventArgs _ownerHitTestArgs = new HitTestBarStyleEventArgs();

		/// <summary>
		/// Event fired when property of the style changes.
		/// </summary>
		public event EventHandler StyleChanged;

		/// <summary>
		/// Event fired to allow user code to draw the activity bar style.
		/// </summary>
		[Category("Behavior")]
		[Description("Occurs when the bar style is drawn using user code.")]
		public event DrawBarStyleEventHandler DrawBarStyle;

		/// <summary>
		/// Event fired to do hit testing when the bar style is drawn using user code.
		/// </summary>
		[Category("Behavior")]
		[Description("Event fired to do hit testing when the bar style is drawn using user code.")]
		public event HitTestBarStyleEventHandler HitTestBarStyle;

		/// <summary>
		/// Type of the object hit by a coordinate.
		/// </summary>
		public enum HitTestType
		{
			/// <summary>
			/// The mouse is on a bar
			/// </summary>
			Bar,
			/// <summary>
			/// The mouse is on a start symbol
			/// </summary>
			StartSymbol,
			/// <summary>
			/// The mouse is on an end symbol
			/// </summary>
			EndSymbol,
			/// <summary>
			/// The position is outside the bounds of the gantt
			/// </summary>
			None,
			/// <summary>
			/// The bar is moved as a whole: the <see cref="Bar"/> value
			/// </summary>
			BarMove = Bar,
			/// <summary>
			/// The end of the bar is dragged: the <see cref="EndSymbol"/> value
			/// </summary>
			BarEndDrag = EndSymbol
		}

		/// <summary>
		/// Defines what to do to modify the properties bound to an activity bar.
		/// </summary>
		public enum EditAction
		{
			/// <summary> The FromProperty and ToProperty properties can be edited </summary>
			FromAndToProperties,
			/// <summary> Only the FromProperty property can be edited </summary>
			FromProperty,
			/// <summary> Only the ToProperty property can be edited </summary>
			ToProperty,
			/// <summary> The FromProperty and ToProperty properties cannot be edited </summary>
			None
		}

		[Flags]
		private enum PaintParts
		{
			Bar = 1,
			StartSymbol = 2,
			EndSymbol = 4,
			TopText = 8,
			BottomText = 16,
			LeftText = 32,
			RightText = 64,
			InsideText = 128,
			Texts = 248,
			Symbols = 6,
			All = 255
		}

		/// <summary>
		/// A structure containing the context used when a style is drawn.
		/// </summary>
		/// <remarks>
		/// This structure is passed to the Paint method of BarStyles and BarRenderers in order to provide
		/// constant context information for that draw operation. It hold properties such as which object is
		/// painted, which sheet will the bar be drawn on, which rows, clipping areas, etc.
		/// </remarks>
		/// <seealso cref="ActivityBarStyle.Paint"/>
		/// <seealso cref="ActivityBarRenderer.Paint"/>
		public sealed class ActivityBarStylePaintContext
		{
			internal GanttSheet sheet;
			internal int rowIndex;
			internal IActivity activity;
			internal IReservation reservation;
			internal Font font;
			internal Brush foreground;
			internal Brush background;
			internal int verticalPos;
			internal object topTextClip;
			internal object bottomTextClip;
			internal bool paintTopText;
			internal bool paintBottomText;
			internal RectangleF barBounds;

			internal ActivityBarStylePaintContext(GanttSheet sheet, int rowIndex, IReservation reservation,
												  Font font, Brush fore, Brush back, int yPos)
                : this(sheet, rowIndex, reservation.Activity, font, fore, back, yPos)
			{
                this.reservation = reservation;
			}

			internal ActivityBarStylePaintContext(GanttSheet sheet, int rowIndex, IActivity activity,
												  Font font, Brush fore, Brush back, int yPos)
			{
				this.sheet = sheet;
				this.rowIndex = rowIndex;
				this.activity = activity;
				this.font = font;
				foreground = fore;
				background = back;
				verticalPos = yPos;
				paintTopText = true;
				paintBottomText = true;
				topTextClip = null;
				bottomTextClip = null;
				barBounds = RectangleF.Empty;
			}

			/// <summary>
			/// Creates a new ActivityBarStylePaintContext from an opaque object.
			/// </summary>
			/// <param name="sheet">The modified gantt sheet</param>
			/// <param name="rowIndex">The row's index to paint</param>
			/// <param name="obj">The object on the row to paint</param>
			/// <param name="font">The font used</param>
			/// <param name="fore">The fore brush used</param>
			/// <param name="back">The back brush used</param>
			/// <param name="yPos">The Y position in pixels</param>
			public ActivityBarStylePaintContext(GanttSheet sheet, int rowIndex, object obj, Font font, Brush fore, Brush back, int yPos)
			{
				this.sheet = sheet;
				this.rowIndex = rowIndex;
				this.font = font;
				foreground = fore;
				background = back;
				verticalPos = yPos;
				paintTopText = true;
				paintBottomText = true;
				topTextClip = null;
				bottomTextClip = null;
				barBounds = RectangleF.Empty;
				if (obj is IReservation)
				{
					reservation = obj as IReservation;
					activity = reservation.Activity;
				}
				else
				{
					activity = obj as IActivity;
				}
			}

			/// <summary>
			/// Returns the result value (IActivity or IReservation).
			/// </summary>
			public object Object
			{
				get { return reservation == null ? (object)activity : reservation; }
			}

			/// <summary>
			/// Returns the Activity associated to the code being evaluated.
			/// </summary>
			public IActivity Activity
			{
				get { return activity; }
			}

			/// <summary>
			/// Returns the Reservation associated to the code being evaluated.
			/// </summary>
			public IReservation Reservation
			{
				get { return reservation; }
			}

			/// <summary>
			/// Get the class that handle all the properties that affect the rendering of the sheet.
			/// </summary>
			/// <seealso cref="GanttSheet"/>
			[Obsolete("Use the GanttSheet property instead.")]
			public GanttSheet Sheet
			{
				get { return sheet; }
			}

			/// <summary>
			/// Get the class that handle all the properties that affect the rendering of the sheet.
			/// </summary>
			public GanttSheet GanttSheet
			{
				get { return sheet; }
			}

			/// <summary>
			/// Get the index of the row being drawn.
			/// </summary>
			public int RowIndex
			{
				get { return rowIndex; }
			}

			/// <summary>
			/// Get the clipping rectangle to use to draw the top text.
			/// </summary>
			/// <returns>
			/// The clipping rectangle or null to use the current clip region.
			/// </returns>
			public object TopTextClip
			{
				get { return topTextClip; }
			}

			/// <summary>
			/// Get the clipping rectangle to use to draw the bottom text.
			/// </summary>
			/// <returns>
			/// The clipping rectangle or null to use the current clip region.
			/// </returns>
			public object BottomTextClip
			{
				get { return bottomTextClip; }
			}

			/// <summary>
			/// Returns the Y position on the Gantt where the bar is bound to.
			/// </summary>
			/// <seealso cref="ActivityBarStyle.PaintInsideText"/>
			/// <seealso cref="ActivityBarStyle.PaintLeftOrRightText"/>
			/// <seealso cref="ActivityBarStyle.PaintTopOrBottomText"/>
			/// <seealso cref="ActivityBarStyle.HitTest"/>
			[Obsolete("Use the VerticalPosition property instead.")]
			public int Position
			{
				get { return verticalPos; }
			}

			/// <summary>
			/// Returns the Y position on the Gantt where the bar is bound to.
			/// </summary>
			/// <seealso cref="ActivityBarStyle.PaintInsideText"/>
			/// <seealso cref="ActivityBarStyle.PaintLeftOrRightText"/>
			/// <seealso cref="ActivityBarStyle.PaintTopOrBottomText"/>
			/// <seealso cref="ActivityBarStyle.HitTest"/>
			public int VerticalPosition
			{
				get { return verticalPos; }
			}

			/// <summary>
			/// Get or set the bar bounds.
			/// </summary>
			public RectangleF BarBounds
			{
				get { return barBounds; }
				set { barBounds = value; }
			}

			/// <summary>
			/// Get the background brush to paint with.
			/// </summary>
			public Brush BackgroundBrush
			{
				get { return background; }
			}

			/// <summary>
			/// Get the brush painting texts.
			/// </summary>
			public Brush ForegroundBrush
			{
				get { return foreground; }
			}

			/// <summary>
			/// Get the font to paint with.
			/// </summary>
			public Font Font
			{
				get { return font; }
			}

			/// <summary>
			/// Indicates whether the "TopText" is rendered.
			/// </summary>
			public bool PaintTopText
			{
				get { return paintTopText; }
			}

			/// <summary>
			/// Indicates whether the "BottomText" is rendered.
			/// </summary>
			public bool PaintBottomText
			{
				get { return paintBottomText; }
			}
		}

		/// <summary>
		/// Defines the result of a gantt hit test.
		/// </summary>
		public struct HitTestInfo
		{
			internal HitTestType type;
			internal ActivityBarStyle style;

			/// <summary>
			/// Creates a new HitTestInfo object.
			/// </summary>
			/// <param name="type">Type of the object</param>
			/// <param name="style">Returned style</param>
			public HitTestInfo(HitTestType type, ActivityBarStyle style)
			{
				this.type = type;
				this.style = style;
			}

			internal HitTestInfo(HitTestType type) : this(type, null) {}

			internal HitTestInfo(ActivityBarStyle style) : this(HitTestType.None, style) {}

			/// <summary>
			/// Get the reference object that was returned with the hit test.
			/// </summary>
			public HitTestType Type
			{
				get { return type; }
			}

			/// <summary>
			/// Get the returned style from the hit test.
			/// </summary>
			public ActivityBarStyle Style
			{
				get { return style; }
			}

			internal void Reset()
			{
				style = null;
				type = HitTestType.None;
			}
		}

		/// <summary>Initialize a new instance of the ActivityBarStyle class with default settings.</summary>
		public ActivityBarStyle()
			: this(new BarSymbol(), new ActivityBar(), new BarSymbol())
		{
		}

		/// <summary>
		/// Initializes a new instance of the ActivityBarStyle class.
		/// </summary>
		/// <param name="startSymbol">Shape draw at the activity's start</param>
		/// <param name="bar">Shape draw at the bar's area</param>
		/// <param name="endSymbol">Shape draw at the activity's end</param>
		public ActivityBarStyle(BarSymbol startSymbol, ActivityBar bar, BarSymbol endSymbol)
		{
			if (startSymbol == null)
			{
				throw new ArgumentNullException("start");
			}
			if (bar == null)
			{
				throw new ArgumentNullException("bar");
			}
			if (endSymbol == null)
			{
				throw new ArgumentNullException("end");
			}

			// The symbols and bar are assigned through their setters so each gets its Style
			// back-reference. An object already owned by another style is rejected.
			StartSymbol = startSymbol;
			EndSymbol = endSymbol;
			Bar = bar;
			_rightText = new ActivityBarText(this);
			_leftText = new ActivityBarText(this);
			_middleText = new ActivityBarText(this);
			_topText = new ActivityBarText(this);
			_bottomText = new ActivityBarText(this);

			_fromProperty = DefaultFromProperty;
			_toProperty = DefaultToProperty;
			// Goes through the setter, so the default tooltip expression is built from the From/To
			// names assigned just above.
			ToolTip = "";
		}

		/// <summary>
		/// Releases all resources used by this ActivityBarStyle.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources used by the ActivityBarStyle and optionally releases
		/// the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; 
		/// false to releases only unmanaged resources.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Only the bar is disposed. The symbols and texts are not disposed here.
			if (disposing)
			{
				if (Bar != null)
				{
					Bar.Dispose();
				}
			}
		}

		/// <summary>
		/// Destroy the ActivityBarStyle (called by the GC).
		/// </summary>
		~ActivityBarStyle()
		{
			Dispose(false);
		}

		/// <summary>
		/// Set to true to have a customizable appearance of the bar. Listen to events DrawBarStyle and HitTestBarStyle for more details.
		/// </summary>
		/// <seealso cref="ActivityBarStyle.DrawBarStyle"/>
		/// <seealso cref="ActivityBarStyle.HitTestBarStyle"/>
		[DefaultValue(false)]
		public bool OwnerDraw
		{
			get { return _ownerDraw; }
			set
			{
				if (_ownerDraw != value)
				{
					_ownerDraw = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Get a duplicate of the object.
		/// </summary>
		/// <returns>
		/// A new instance of ActivityBarStyle that is equal
		/// but distinct to the current instance.
		/// </returns>
		/// <remarks>
		/// This method will make a copy of the bar shape, the bar texts and the symbols.
		/// </remarks>
		public virtual object Clone()
		{
			// MemberwiseClone shares every reference, so the owned texts, symbols and bar are
			// deep-copied below and re-pointed at the copy. Cached descriptors and contexts are
			// cleared so they re-resolve.
			ActivityBarStyle copy = (ActivityBarStyle)MemberwiseClone();

			//Cleanup event handlers
			copy.StyleChanged = null;
			copy.DrawBarStyle = null;
			copy.HitTestBarStyle = null;
			// The field is already false at this point after the handlers were cleared.
			// OwnerDraw's setter raises StyleChanged only on change, and no listeners remain.
			copy.OwnerDraw = false;

			copy._leftText = (ActivityBarText)_leftText.Clone();
			copy._leftText.Style = copy;
			copy._middleText = (ActivityBarText)_middleText.Clone();
			copy._middleText.Style = copy;
			copy._rightText = (ActivityBarText)_rightText.Clone();
			copy._rightText.Style = copy;
			copy._topText = (ActivityBarText)_topText.Clone();
			copy._topText.Style = copy;
			copy._bottomText = (ActivityBarText)_bottomText.Clone();
			copy._bottomText.Style = copy;
			copy._fromPropertyDescriptor = null;
			copy._toPropertyDescriptor = null;
			copy._startSymbol = (BarSymbol)_startSymbol.Clone();
			copy._startSymbol.Style = copy;
			copy._bar = (ActivityBar)_bar.Clone();
			copy._bar.Style = copy;
			copy._endSymbol = (BarSymbol)_endSymbol.Clone();
			copy._endSymbol.Style = copy;
			copy._context = null;
			// The parsed expression is rebuilt, so the copy does not share an instance with the
			// original.
			copy._expression = new Expression(copy.StyleFor);
			copy._expression.Parse();

			return copy;
		}
		
		/// <summary>
		/// Fires the StyleChanged event.
		/// </summary>
		/// <param name="e">Empty</param>
		protected internal virtual void OnStyleChanged(EventArgs e)
		{
			if (StyleChanged != null)
			{
				StyleChanged(this, e);
			}
		}

		/// <summary>
		/// Make this style usable or not for a given object.
		/// </summary>
		/// <param name="obj">
		/// The object to test against the style's expression.
		/// </param>
		/// <returns>
		/// True when the object matches the style's expression,
		/// false otherwise.
		/// </returns>
		/// <remarks>
		/// This method evaluates the expression saved in StyleFor against the object.
		/// If StyleFor is not defined this method always returns true.
		/// </remarks>
		public virtual bool Accept(object obj)
		{
			// An empty StyleFor matches every object without evaluating anything.
			if (_styleFor == null || _styleFor.Length == 0)
			{
				return true;
			}

			try
			{
				if (obj is IActivity)
				{
					IActivity activity = (IActivity)obj;
					// The evaluation context is reused across calls and rebuilt only when the
					// object kind changes between activity and reservation.
					if (_context == null || !(_context is ActivityEvaluationContext))
					{
						_context = new ActivityEvaluationContext(activity);
					}
					else
					{
						_context.Object = activity;
					}
				}
				else if (obj is IReservation)
				{
					IReservation reservation = (IReservation)obj;
					if (_context == null || !(_context is ReservationEvaluationContext))
					{
						_context = new ReservationEvaluationContext(reservation);
					}
					else
					{
						_context.Object = reservation;
					}
				}

				// Format, argument and cast failures make the style not match instead of
				// propagating. Any other exception is rethrown.
				return _expression.EvalBoolean(_context);
			}
			catch (FormatException) { return false; }
			catch (ArgumentException) { return false; }
			catch (InvalidCastException) { return false; }
			catch { throw; }
			finally { _context.Object = null;}
		}

		/// <summary>
		/// Get the cursor to use when an action is taken by the user.
		/// </summary>
		/// <param name="obj">Item associated with the button</param>
		/// <param name="action">Indicates which properties to move</param>
		/// <returns>The cursor to use</returns>
		public virtual Cursor GetCursor(object obj, EditAction action)
		{
			switch (action)
			{
				case EditAction.FromAndToProperties:
					return MoveCursor;
				case EditAction.FromProperty:
					return FromPropertyCursor;
				case EditAction.ToProperty:
					return ToPropertyCursor;
				default:
					return null;
			}
		}

		/// <summary>
		/// Return the action that can be taken by the user for a given object.
		/// </summary>
		/// <param name="obj">Item associated with the button</param>
		/// <param name="type">The type of the hit test to get the edit action from</param>
		/// <returns>An EditAction enumeration value</returns>
		public virtual EditAction GetEditAction(object obj, HitTestType type)
		{
            // When both bounds use the same property, the symbols cannot be resized independently,
            // so every hit is treated as a whole-bar move.
            if (_fromProperty == _toProperty)
            {
                type = HitTestType.Bar;
            }
			switch (type)
			{
				case HitTestType.StartSymbol:
					// A non-DateTime To value is relative to From, so dragging the start symbol
					// also moves the end.
					bool toAndFrom = GetToPropertyDescriptor(obj).PropertyType != typeof(DateTime);
					if (IsFromPropertyEditable(obj))
					{
						return (toAndFrom ? EditAction.FromAndToProperties : EditAction.FromProperty);
					}
					return EditAction.None;

				case HitTestType.Bar:
					toAndFrom = GetToPropertyDescriptor(obj).PropertyType != typeof(DateTime);
					// A whole-bar move needs From editable. To must also be editable, unless it is
					// relative and therefore follows From automatically.
					if (IsFromPropertyEditable(obj) && (toAndFrom || IsToPropertyEditable(obj)))
					{
						return EditAction.FromAndToProperties;
					}
					return EditAction.None;

				case HitTestType.EndSymbol:
					if (IsToPropertyEditable(obj))
					{
						return EditAction.ToProperty;
					}
					return EditAction.None;
			}
			return EditAction.None;
		}

		/// <summary>
		/// Build the tooltips for an object.
		/// </summary>
		/// <param name="obj">Item to inspect</param>
		/// <returns>The text displayed in the tooltips</returns>
		public virtual string GetToolTip(object obj)
		{
			// If the string is empty we don't evaluate anything
			if (_tooltipExpression.Value.Length == 0)
			{
				return String.Empty;
			}

			// Check the object's nature and change the context if needed.
			if (obj is IActivity)
			{
				IActivity activity = (IActivity) obj;
				if (_tooltipContext == null || !(_tooltipContext is ActivityEvaluationContext))
				{
					_tooltipContext = new ActivityEvaluationContext(activity);
				}
				else
				{
					_tooltipContext.Object = activity;
				}
			}
			else if (obj is IReservation)
			{
				IReservation reservation = (IReservation) obj;
				if (_tooltipContext == null || !(_tooltipContext is ReservationEvaluationContext))
				{
					_tooltipContext = new ReservationEvaluationContext(reservation);
				}
				else
				{
					_tooltipContext.Object = reservation;
				}
			}
			else
			{
				// Only activities and reservations have an evaluation context. Any other object is
				// rejected before evaluation.
				throw new InvalidCastException("object is not an IActivity neither an IReservation reference");
			}

            try
            {
                return _tooltipExpression.EvalString(_tooltipContext);
            }
            catch (FormatException) { return "Bad Format"; }
            catch (ArgumentException) { return "Bad Format"; }
            catch (InvalidCastException) { return "Bad Format"; }
            finally { _tooltipContext.Object = null; }
        }

		/// <summary>
		/// Restrict modifications to a specified time scale when moving activity bars.
		/// </summary>
		/// <param name="obj">Object bound to the activity bar being modified</param>
		/// <param name="action">Defines which properties are being modified (if From,Two or both)</param>
		/// <param name="time">The time newly set to the object</param>
		/// <returns>
		/// True when the time was rounded, false otherwise
		/// </returns>
		public virtual bool SnapTime(object obj, EditAction action, ref DateTime time)
		{
			// Snaps to whichever grid time is nearer. On an exact tie the later time wins, because
			// the comparison is strict.
			if (_snapController != null)
			{
				DateTime before = _snapController.GetPreviousTime(time);
				DateTime after = _snapController.GetNextTime(time);
				TimeSpan diffBefore = time - before;
				TimeSpan diffAfter = after - time;
				time = (diffBefore < diffAfter) ? before : after;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Indicates whether this style can be used to connect constraint links.
		/// </summary>
		/// <remarks>
		/// Connecting constraint links allow to make a link with a gantt activity.
		/// Normally, you don't want to link reservations so normally, you set this value to false.
		/// </remarks>
		[DefaultValue(true)]
		[Localizable(false)]
		[Description("Indicates whether this style can be used to connect constraint links.")]
		[Category("Behavior")]
		public bool AllowConstraintLinkConnection
		{
			get { return _allowConstraintLinkConnection; }
			set
			{
				if (_allowConstraintLinkConnection != value)
				{
					_allowConstraintLinkConnection = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates whether the property defined in FromProperty is editable.
		/// </summary>
		/// <param name="obj">The object containing the property value</param>
		/// <returns>True when editable, false otherwise</returns>
		public virtual bool IsFromPropertyEditable(object obj)
		{
			if (!CanEditFromProperty)
			{
				return false;
			}
			PropertyDescriptor descriptor = GetFromPropertyDescriptor(obj);
			if (descriptor == null)
			{
				return false;
			}

			if (typeof(IActivity).IsAssignableFrom(descriptor.ComponentType) &&
				obj is IReservation)
			{
				obj = ((IReservation)obj).Activity;
			}

			return !PropertyDescriptorUtil.IsPropertyReadOnly(descriptor, obj);
		}

		/// <summary>
		/// Indicates whether the property defined in ToProperty is editable.
		/// </summary>
		/// <param name="obj">The object containing the property value</param>
		/// <returns>True when editable, false otherwise</returns>
		public virtual bool IsToPropertyEditable(object obj)
		{
			if (!CanEditToProperty)
			{
				return false;
			}
			PropertyDescriptor descriptor = GetToPropertyDescriptor(obj);
			if (descriptor == null)
			{
				return false;
			}
			if (typeof(IActivity).IsAssignableFrom(descriptor.ComponentType) &&
				obj is IReservation)
			{
				obj = ((IReservation) obj).Activity;
			}
			return !PropertyDescriptorUtil.IsPropertyReadOnly(descriptor, obj);
		}

		/// <summary>
		/// Indicates whether the from property of this style is editable.
		/// </summary>
		[DefaultValue(true)]
		[Localizable(false)]
		[Description("Indicates whether the from property of this style is editable.")]
		[Category("Behavior")]
		public bool CanEditFromProperty
		{
			get { return _canEditFrom; }
			set
			{
				if (_canEditFrom != value)
				{
					_canEditFrom = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates whether the to property of this style is editable.
		/// </summary>
		[DefaultValue(true)]
		[Localizable(false)]
		[Description("Indicates whether the to property of this style is editable.")]
		[Category("Behavior")]
		public bool CanEditToProperty
		{
			get { return _canEditTo; }
			set
			{
				if (_canEditTo != value)
				{
					_canEditTo = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Get or set which time scale to use when moving activity bars.
		/// </summary>
		/// <remarks>
		/// This property is used to limit the rounding of dates on a day basis or even to 
		/// another timescale.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITimeIterator SnapController
		{
			get
			{
				return _snapController;
			}
			set
			{
				if (!ReferenceEquals(_snapController, value))
				{
					_snapController = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates whether this style is interactive.
		/// </summary>
		[DefaultValue(true)]
		[Localizable(false)]
		[Description("Indicates whether this style is interactive.")]
		[Category("Behavior")]
		public bool Interactive
		{
			get { return _interactive; }
			set
			{
				if (_interactive != value)
				{
					_interactive = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates whether this style should show tooltips.
		/// </summary>
		[DefaultValue(true)]
		[Localizable(false)]
		[Description("Indicates whether this style should show tooltips.")]
		[Category("Behavior")]
		public bool ShowToolTip
		{
			get { return _showToolTip; }
			set
			{
				if (_showToolTip != value)
				{
					_showToolTip = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates whether this style should show editing tooltips.
		/// </summary>
		[DefaultValue(true)]
		[Localizable(false)]
		[Description("Indicates whether this style should show editing tooltips.")]
		[Category("Behavior")]
		public bool ShowEditingToolTip
		{
			get { return _showEditingToolTip; }
			set
			{
				if (_showEditingToolTip != value)
				{
					_showEditingToolTip = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The expression for tooltips.
		/// </summary>
		[DefaultValue("")]
		[Localizable(false)]
		[Description("The expression for tooltips.")]
		[Category("Behavior")]
		public string ToolTip
		{
			get { return _tooltip; }
			set
			{
				if(value == null)
				{
					value = string.Empty;
				}
				// An empty ToolTip is replaced by an expression generated from Name and the
				// From/To properties. _tooltip keeps the empty value, so UpdateToolTipExpression
				// can tell that the default is in use and regenerate it.
				Expression exp = new Expression(value.Length == 0 ? GetDefaultToolTipExpression() : value);
				// Parsed before any field is assigned, so a parse error leaves the previous
				// tooltip in place.
				exp.Parse();
				_tooltip = value;
				_tooltipExpression = exp;
				OnStyleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Get or set the cursor used to edit both properties.
		/// </summary>
		[DefaultValue(null)]
		[Localizable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Behavior")]
		public Cursor MoveCursor
		{
			get { return _moveCursor; }
			set
			{
				if (_moveCursor != value)
				{
					_moveCursor = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Get or set the cursor used to edit the from property.
		/// </summary>
		[DefaultValue(null)]
		[Localizable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Behavior")]
		public Cursor FromPropertyCursor
		{
			get { return _fromPropertyCursor; }
			set
			{
				if (_fromPropertyCursor != value)
				{
					_fromPropertyCursor = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Get or set the cursor used to edit the to property.
		/// </summary>
		[DefaultValue(null)]
		[Localizable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Behavior")]
		public Cursor ToPropertyCursor
		{
			get { return _toPropertyCursor; }
			set
			{
				if (_toPropertyCursor != value)
				{
					_toPropertyCursor = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Get or set the style's name.
		/// </summary>
		[DefaultValue("")]
		[Localizable(false)]
		public string Name
		{
			get { return _name; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (_name != value)
				{
					_name = value;
					UpdateToolTipExpression();
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Get or set the color used to draw the text with.
		/// </summary>
		[Localizable(false)]
		[Description("The color used to draw the text of this style.")]
		[AmbientValue(typeof(Color), "")]
		public Color TextColor
		{
			get { return _textColor; }
			set
			{
				if (_textColor != value)
				{
					_textColor = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeTextColor()
		{
			return _textColor != Color.Empty;
		}

		/// <summary>
		/// Get or set the color used to draw the text with when the activity bar is selected within the gantt.
		/// </summary>
		[Localizable(false)]
		[Description("The color used to draw the selected text.")]
		[AmbientValue(typeof(Color), "")]
		public Color SelectionTextColor
		{
			get { return _selectedTextColor; }
			set
			{
				if (value != _selectedTextColor)
				{
					_selectedTextColor = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeSelectionTextColor()
		{
			return _selectedTextColor != Color.Empty;
		}

		/// <summary>
		/// Get or set the bar symbol drawn at the start.
		/// </summary>
		/// <value>
		/// A BarSymbol object.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		public BarSymbol StartSymbol
		{
			get { return _startSymbol; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// A symbol belongs to exactly one style, and its Style back-reference is the
				// marker of ownership.
				if (value.Style != null)
				{
					throw new ArgumentException("This bar symbol is already used by another bar style");
				}
				_startSymbol = value;
				_startSymbol.Style = this;
				OnStyleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Get or set the bar shape drawn in the bar's area.
		/// </summary>
		/// <value>
		/// An ActivityBar object.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		public ActivityBar Bar
		{
			get { return _bar; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// A bar shape belongs to exactly one style, and its Style back-reference marks the
				// owner.
				if (value.Style != null)
				{
					throw new ArgumentException("This bar shape is already used by another bar style");
				}
				_bar = value;
				_bar.Style = this;
				OnStyleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Get or set the bar symbol drawn at the end.
		/// </summary>
		/// <value>
		/// A BarSymbol object.
		/// </value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Appearance")]
		public BarSymbol EndSymbol
		{
			get { return _endSymbol; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// A symbol belongs to exactly one style, and its Style back-reference marks the
				// owner.
				if (value.Style != null)
				{
					throw new ArgumentException("This bar symbol is already used by another bar style");
				}
				_endSymbol = value;
				_endSymbol.Style = this;
				OnStyleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Get the definition of the string displayed at the left of the bar.
		/// </summary>
		/// <remarks>
		/// LeftText is an expression evaluated against the IActivity or IReservation object. For instance, one can display
		/// ${name} at the left of the activity's bar to show the name of this activity/reservation's object.
		/// When the style is applied to a reservation, one can use ${activity.name} to get the activity to which it is booked.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Properties")]
		public ActivityBarText LeftText
		{
			get { return _leftText; }
		}

		/// <summary>
		/// Defines the string displayed at the middle of the bar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Properties")]
		public ActivityBarText InsideText
		{
			get { return _middleText; }
		}

		/// <summary>
		/// Defines the string displayed at the top of the bar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Properties")]
		public ActivityBarText TopText
		{
			get { return _topText; }
		}

		/// <summary>
		/// Defines the string displayed at the bottom of the bar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Properties")]
		public ActivityBarText BottomText
		{
			get { return _bottomText; }
		}

		/// <summary>
		/// Defines the string displayed at the right of the bar.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Properties")]
		public ActivityBarText RightText
		{
			get { return _rightText; }
		}

		/// <summary>
		/// Defines which gantt activity and reservations properties are used as starting boundary for the bar.
		/// </summary>
		/// <value>
		/// A string that contains a valid activity or reservation property name.
		/// </value>
		[DefaultValue(DefaultFromProperty)]
		[Category("Appearance")]
		[Localizable(false)]
		public string FromProperty
		{
			get { return _fromProperty; }
			set
			{
				_fromProperty = string.Intern(value);
				_fromPropertyDescriptor = null;
				UpdateToolTipExpression();
				OnStyleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Defines which gantt activity and reservations properties are used as ending boundary for the bar.
		/// </summary>
		/// <value>
		/// A string that contains a valid activity or reservation property name.
		/// </value>
		[DefaultValue(DefaultToProperty)]
		[Category("Appearance")]
		[Localizable(false)]
		public string ToProperty
		{
			get { return _toProperty; }
			set
			{
				_toProperty = string.Intern(value);
				_toPropertyDescriptor = null;
				UpdateToolTipExpression();
				OnStyleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Defines the expression used to assess whether an activity deserves to have this style applied or not.
		/// </summary>
		/// <remarks>
		/// Each style is asked whether its StyleFor expression matches the activity or not. This is useful to
		/// provide a style for a certain type of activity. An empty expression matches every object.
		/// </remarks>
		[DefaultValue("")]
		[Category("Appearance")]
		[Localizable(false)]
		public string StyleFor
		{
			get { return _styleFor != null ? _styleFor : string.Empty; }
			set
			{
				if (_styleFor != value)
				{
					// Parsed before assignment, so an invalid expression throws and leaves the
					// previous StyleFor in effect.
					Expression exp = new Expression(value != null ? value : "");
					exp.Parse();
					_styleFor = value;
					_expression = exp;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private string GetLeftText(object obj, bool rightToLeft)
		{
			return rightToLeft ? _rightText.GetText(obj) : _leftText.GetText(obj);
		}

		private string GetRightText(object obj, bool rightToLeft)
		{
			return rightToLeft ? _leftText.GetText(obj) : _rightText.GetText(obj);
		}

		/// <summary>
		/// Defines the number of lines from the top preserved for the gantt activity bar's baseline. 
		/// </summary>
		/// <remarks>
		/// When TopLinesCount is set, the activity bars are moved downwards to have this space
		/// from the top. When it is not set, one line is reserved if a top text is defined.
		/// TopLinesCount can be used to keep a common baseline for all the bars.
		/// </remarks>
		[Localizable(false)]
		[Description("Number of lines of text reserved above of the bar.")]
		[Category("Appearance")]
		public int TopLinesCount
		{
			get
			{
				// -1 means "not set". The count then defaults to one line when a top text exists,
				// and zero otherwise.
				if (_topLinesCount != -1)
					return _topLinesCount;

				if (_topText.Value == null || _topText.Value.Length == 0)
				{
					return 0;
				}

				return 1;
			}
			set
			{
				// Any negative value resets to the automatic -1 state.
				if (value < 0)
				{
					value = -1;
				}
				if (value != _topLinesCount)
				{
					_topLinesCount = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeTopLinesCount()
		{
			return (_topLinesCount != -1);
		}

		private void ResetTopLinesCount()
		{
			TopLinesCount = -1;
		}

		/// <summary>
		/// Defines the number of lines from the bottom preserved for the gantt activity bar's baseline.
		/// </summary>
		/// <remarks>
		/// When BottomLinesCount is not set, one line is reserved if a bottom text is defined.
		/// </remarks>
		[Localizable(false)]
		[Description("Number of lines of text reserved below the bar.")]
		[Category("Appearance")]
		public int BottomLinesCount
		{
			get
			{
				if (_bottomLinesCount != -1)
					return _bottomLinesCount;

				if (_bottomText.Value == null || _bottomText.Value.Length == 0)
				{
					return 0;
				}

				return 1;
			}
			set
			{
				// Any negative value resets to the automatic -1 state.
				if (value < 0)
				{
					value = -1;
				}
				if (value != _bottomLinesCount)
				{
					_bottomLinesCount = value;
					OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeBottomLinesCount()
		{
			return _bottomLinesCount != -1;
		}

		private void ResetBottomLinesCount()
		{
			BottomLinesCount = -1;
		}

		/// <summary>
		/// Clears both cached descriptors so the next lookup re-resolves them against whatever
		/// object is passed next.
		/// </summary>
		internal void ResetPropertyDescriptors()
		{
			_fromPropertyDescriptor = _toPropertyDescriptor = null;
		}

		/// <summary>
		/// Resolves a property name to a descriptor. For a reservation, a dotted prefix
		/// (case-insensitive RESERVATION, ACTIVITY or RESOURCE) picks the target object. Any other
		/// prefix, an empty prefix or an empty name after the dot returns null. An unqualified name
		/// is looked up on the reservation first and then on its activity.
		/// </summary>
		PropertyDescriptor GetPropertyDescriptor(object obj, string property)
		{
			// IReservation are not returning IActivity's PropertyDescriptors and
			// this causes problems so we modify the return value if the object is a reservation.
			if (obj is IReservation)
			{
				IReservation reservation = (IReservation)obj;
				int index = property.IndexOf(".");
				if (index != -1)
				{
					// We have a "reservation", "activity", "resource" property. 

					string explicitProp = property.Substring(0, index).ToUpper();
					if (explicitProp.Length == 0)
					{
						return null;
					}
					property = property.Substring(index + 1);
					if (property.Length == 0)
					{
						return null;
					}
					switch (explicitProp)
					{
						case "RESERVATION":
							// make sure we don't call Activity afterwards
							break;
						case "ACTIVITY":
							obj = reservation.Activity;
							break;
						case "RESOURCE":
							obj = reservation.Resource;
							break;
						default:
							return null;
					}
				}
				else
				{
					// The "property" is just a plain, unqualified, attribute name.

					// The idea is to allow writing expressions such as "name" to display
					// the value of an activity's or reservation's "name" without any prefix.
					// If it fails, we have to search in reservation's activity.

					PropertyDescriptor reservationPropertyDescriptor = TypeDescriptor.GetProperties(obj)[property];
					if (reservationPropertyDescriptor != null)
					{
						return reservationPropertyDescriptor;
					}
					// Doesn't exist at reservation's level so try activity's level.
					obj = reservation.Activity;
				}

			}
			return TypeDescriptor.GetProperties(obj)[property];
		}

		/// <summary>
		/// The descriptor is resolved once against the first object passed and cached. Callers that
		/// mix activities and reservations with different shapes must call ResetPropertyDescriptors
		/// between them.
		/// </summary>
		PropertyDescriptor GetFromPropertyDescriptor(object obj)
		{
			if (_fromPropertyDescriptor == null && _fromProperty != null)
			{
				_fromPropertyDescriptor = GetPropertyDescriptor(obj, _fromProperty);
			}
			return _fromPropertyDescriptor;
		}

		PropertyDescriptor GetToPropertyDescriptor(object obj)
		{
			if (_toPropertyDescriptor == null && _toProperty != null)
			{
				_toPropertyDescriptor = GetPropertyDescriptor(obj, _toProperty);
			}
			return _toPropertyDescriptor;
		}

		/// <summary>
		/// Known property names map to their "$" terms. Any other name is shown literally, quoted.
		/// </summary>
		string GetPropertyNameForExpression(string propertyName)
		{
			switch (propertyName)
			{
				case DefaultFromProperty:
					return "$startTime";
				case DefaultToProperty:
					return "$endTime";
				case "Duration":
					return "$duration";
				default:
					return "'" + propertyName + "'";
			}
		}

		/// <summary>
		/// Builds the default tooltip expression. The first line is the style name, the second is
		/// the activity label and name (or ID), and the third is the From value, with Duration
		/// added unless one bound already is Duration. The To value follows on a fourth line when
		/// the bounds differ. A WorkComplete To is formatted with :p0 to show a percentage.
		/// </summary>
		private string GetDefaultToolTipExpression()
		{
			string startTimeExpression = GetPropertyNameForExpression(_fromProperty);
			string endTimeExpression = GetPropertyNameForExpression(_toProperty);

			bool samebool = _fromProperty == _toProperty;

			string toText = _toProperty == "WorkComplete" ? "{" + _toProperty + ":p0}" : _toProperty;
			string text = "'" + Name + "' + '\\n'";
			text += "+ $activity + ' : ' + ((Name != '')? Name : ID) + '\\n' ";
			text += "+" + startTimeExpression + " + ' : ' + " + _fromProperty;
			if (!samebool)
			{
				if (_fromProperty != "Duration" && _toProperty != "Duration")
				{
					text += " + '     ' + $duration + ' : ' + Duration";
				}

				text += "+ '\\n'";
				if (!samebool)
				{
					text += "+" + endTimeExpression + " + ' : ' + " + toText;
				}
			}
			return text;
		}

		/// <summary>
		/// Regenerates the default tooltip after Name or From/To change, but only when no custom
		/// tooltip was set.
		/// </summary>
		private void UpdateToolTipExpression()
		{
			if (_tooltip.Length == 0)
			{
				ToolTip = "";
			}
		}

		private float ComputeTextPosition(float size, RectangleF barBounds, bool rightToLeft, StringAlignment alignment)
		{
			switch (alignment)
			{
				case StringAlignment.Near:
                    return rightToLeft ? barBounds.Right - size : barBounds.X;
				case StringAlignment.Far:
                    return rightToLeft ? barBounds.X : barBounds.Right - size;
				default:
					return barBounds.X + (barBounds.Width - size) / 2.0f;
			}
		}

		internal void PaintInsideText(Graphics g, ActivityBarStylePaintContext context, Font font,
									  Brush foreBrush, RectangleF clip, bool isRightToLeft, bool selected)
		{
			RectangleF barBounds = context.barBounds;

			// Bars narrower than 10 pixels or at most 2 pixels tall have no room for inside text.
			if (barBounds.Width < 10.0f || barBounds.Height <= 2.0f)
			{
				// Activity too small!
				return;
			}

			ActivityBarText text = _middleText;
			string txt = text.GetText(context.Object); 
			if (txt == null || txt.Length == 0)
			{
				return;
			}

			if (font == null)
			{
				font = context.font;
			}

			//In order to get a consistent render behavior, we need to use the font
			//height as described in the sheet instead of the font height as reported
			//by our Font object because it may return different values for Height
			//depending on the graphic device context (screen or printer)
			int fontHeight = font.Equals(context.sheet.Font) ? context.sheet.GetFontHeight() : font.Height;
			
			float top = context.VerticalPosition + fontHeight * TopLinesCount + 2;

			RectangleF insideRect = new RectangleF(barBounds.X, top, barBounds.Width,
												   barBounds.Height - 1);
			// Half the bar height is trimmed from each end that has a symbol, so text does not
			// overlap the symbols. In right-to-left layout the start symbol is on the right, so
			// only the width shrinks.
			if (StartSymbol.Shape != BarSymbolShape.None)
			{
				if (!isRightToLeft)
				{
					insideRect.X += barBounds.Height / 2.0f;
				}
				insideRect.Width -= barBounds.Height / 2.0f;
			}
			if (EndSymbol.Shape != BarSymbolShape.None)
			{
				if (isRightToLeft)
				{
					insideRect.X += barBounds.Height / 2.0f;
				}
				insideRect.Width -= barBounds.Height / 2.0f;
			}

			if (insideRect.X > clip.Right || insideRect.Right < clip.X)
			{
				//text does not intersect the clipping rect
				return;
			}

			if (context.GanttSheet.UseCompatibleTextRendering)
			{
				using (var sf = new StringFormat())
				{
					if (insideRect.Height >= fontHeight)
					{
						// LineLimit is set only when at least one full line fits. Otherwise a
						// partial line is allowed, so some text still shows.
						sf.FormatFlags |= StringFormatFlags.LineLimit;
					}
					sf.Trimming = StringTrimming.EllipsisCharacter;
					if (isRightToLeft)
					{
						sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
					}
					sf.Alignment = _middleText.TextAlign;
					sf.LineAlignment = _middleText.TextPosition;

					if (foreBrush != null)
					{
						g.DrawString(txt, font, foreBrush, insideRect, sf);
					}
					else
					{
						// An empty text colour falls back to the sheet's fore colour for GDI+
						// drawing.
						Color color = selected ? text.SelectionTextColor : text.TextColor;
						using (Brush fore = new SolidBrush(color.IsEmpty ? context.sheet.ForeColor : color))
						{
							g.DrawString(txt, font, fore, insideRect, sf);
						}
					}
				}
			}
			else
			{
				TextFormatFlags textFormatFlags = TextFormatFlags.EndEllipsis |
												  TextFormatFlags.NoPrefix |
												  TextFormatFlags.TextBoxControl |
												  TextFormatFlags.WordBreak |
												  TextFormatFlags.PreserveGraphicsClipping |
												  TextFormatFlags.PreserveGraphicsTranslateTransform;

				if (isRightToLeft)
				{
					textFormatFlags = textFormatFlags | TextFormatFlags.RightToLeft;
				}

				textFormatFlags |= DrawUtil.ConvertTextAlignForGDI(_middleText.TextAlign, isRightToLeft);
				textFormatFlags |= DrawUtil.ConvertTextPositionForGDI(_middleText.TextPosition);

				if (foreBrush != null && foreBrush is SolidBrush)
				{
					TextRenderer.DrawText(g, txt, font, Rectangle.Ceiling(insideRect), ((SolidBrush)foreBrush).Color, textFormatFlags);
				}
				else
				{
					Color color = selected ? text.SelectionTextColor : text.TextColor;
					TextRenderer.DrawText(g, txt, font, Rectangle.Ceiling(insideRect), color, textFormatFlags);
				}
			}
		}

		internal void PaintLeftOrRightText(Graphics g, ActivityBarStylePaintContext context, bool left,
										   Font font, Brush foreBrush, RectangleF clip, bool isRightToLeft, bool selected)
		{

			ActivityBarText text = left ? _leftText : _rightText;
            string txt = text.GetText(context.Object);
			if (txt == null || txt.Length == 0)
			{
				return;
			}

			bool newTextRendering = context.GanttSheet.UseCompatibleTextRendering;

			if (font == null)
			{
				font = context.font;
			}

			RectangleF barBounds = context.barBounds;

			// The gap between the bar (or its symbol) and the side text, in pixels.
			float margin = 14.0f;

			//In order to get a consistent render behavior, we need to use the font
			//height as described in the sheet instead of the font height as reported
			//by our Font object because it may return different values for Height
			//depending on the graphic device context (screen or printer)
			int fontHeight = font.Equals(context.sheet.Font) ? context.sheet.GetFontHeight() : font.Height;

			float top = context.VerticalPosition + fontHeight * TopLinesCount + 2;

			SizeF textSize;
			if (newTextRendering)
			{
				textSize = g.MeasureString(txt, font);
			}
			else
			{
				textSize = TextRenderer.MeasureText(g, txt, font);
			}


			float left1;
			if (left)
			{
				// Left text is placed to the left of the bar, which becomes the right side in
				// right-to-left layout. It is pushed further out by half a bar height when a start
				// symbol sticks out.
				left1 = isRightToLeft ? barBounds.Right + margin : barBounds.X - margin - textSize.Width;
				if (StartSymbol.Shape != BarSymbolShape.None)
				{
					left1 += isRightToLeft ? barBounds.Height / 2.0f : -barBounds.Height / 2.0f;
				}
			}
			else
			{
				left1 = isRightToLeft ? barBounds.X - margin - textSize.Width : barBounds.Right + margin;

				if (EndSymbol.Shape != BarSymbolShape.None)
				{
					if (isRightToLeft)
					{
						left1 -= barBounds.Height / 2.0f;
					}
					else
					{
						left1 += barBounds.Height / 2.0f;
					}
				}
			}

			if (left1 > clip.Right || left1 + textSize.Width < clip.X)
			{
				// This text does not intersect the clipping rect
			}
			else
			{
				if (newTextRendering)
				{
					StringFormat format = new StringFormat();
					if (isRightToLeft)
					{
						format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
						// With DirectionRightToLeft, DrawString anchors at the point's right edge,
						// so the origin is moved to the text's far side.
						left1 = left1 + textSize.Width;
					}

					Brush fore = foreBrush;
					// Only a brush created here is disposed. Brushes passed in or taken from the
					// context belong to the caller.
					bool disposeBrush = false;
					try
					{
						if (fore == null)
						{
							Color color = selected ? text.SelectionTextColor : text.TextColor;
							if (color.IsEmpty)
							{
								fore = context.ForegroundBrush;
							}
							else
							{
								fore = new SolidBrush(color);
								disposeBrush = true;
							}
						}
						g.DrawString(txt, font, fore, new PointF(left1, top), format);
					}
					finally
					{
						format.Dispose();
						if (disposeBrush)
						{
							fore.Dispose();
						}
					}
				}
				else
				{
					TextFormatFlags textFormatFlags = TextFormatFlags.NoPrefix |
													  TextFormatFlags.PreserveGraphicsClipping |
													  TextFormatFlags.PreserveGraphicsTranslateTransform;

					if (isRightToLeft)
					{
						textFormatFlags = textFormatFlags | TextFormatFlags.RightToLeft;
					}

					Color color = Color.Empty;
					if (foreBrush == null)
					{
						color = selected ? text.SelectionTextColor : text.TextColor;
						if (color.IsEmpty && context.ForegroundBrush is SolidBrush)
						{
							color = ((SolidBrush)context.ForegroundBrush).Color;
						}
					}
					else if (foreBrush is SolidBrush)
					{
						color = ((SolidBrush)foreBrush).Color;						
					}

					TextRenderer.DrawText(g, txt, font, new Point((int)left1, (int)top), color, textFormatFlags);
				}
			}
		}

		internal void PaintTopOrBottomText(Graphics g, ActivityBarStylePaintContext context, bool top, Font font,
										   Brush foreBrush, RectangleF clip, bool isRightToLeft, bool selected)
		{
			ActivityBarText text = top ? _topText : _bottomText;
			
			string txt = text.GetText(context.Object);
			if (txt == null || txt.Length == 0)
			{
				return;
			}

			if (font == null)
			{
				font = context.font;
			}

			SizeF sz;
			if (context.sheet.UseCompatibleTextRendering)
			{
				sz = g.MeasureString(txt, font);
			}
			else
			{
				sz = TextRenderer.MeasureText(g, txt, font);
			}
			
			RectangleF barBounds = context.barBounds;
			
			//In order to get a consistent render behavior, we need to use the font
			//height as described in the sheet instead of the font height as reported
			//by our Font object because it may return different values for Height
			//depending on the graphic device context (screen or printer)
			int fontHeight = font.Equals(context.sheet.Font)? context.sheet.GetFontHeight() : font.Height;
			
			// The baseline is the bar's top edge. Top text is lifted by its own height, and bottom
			// text goes below the bar.
			float top1 = context.VerticalPosition + fontHeight * TopLinesCount + 2;
			object textClip;
			if (top)
			{
				top1 -= sz.Height;
				textClip = context.TopTextClip;
			}
			else
			{
				top1 += barBounds.Height;
				textClip = context.BottomTextClip;
			}
			float left = ComputeTextPosition(sz.Width, barBounds, isRightToLeft, text.TextAlign);
			float clipWidth;
			if (textClip != null)
			{
				RectangleF rect = (RectangleF)textClip;
				// A clip rectangle keeps only the part of the text outside it. The kept width is
				// measured from the text's near edge up to the clip edge, and capped at the text
				// width. For example, text at X 50, 80 wide, with a clip starting at 100, keeps 50
				// pixels.
				clipWidth = isRightToLeft ? Math.Max(0, left + sz.Width - rect.Right) : Math.Max(0, rect.X - left);
				clipWidth = Math.Min(clipWidth, sz.Width);
			}
			else
			{
				clipWidth = sz.Width;
			}

			// Text that would be 10 pixels wide or less after clipping is skipped entirely.
			if (clipWidth > minTextSize)
			{
				RectangleF rect;
				rect = isRightToLeft ? new RectangleF(left + sz.Width - clipWidth, top1, clipWidth, sz.Height) : new RectangleF(left, top1, clipWidth, sz.Height);
				if (context.sheet.UseCompatibleTextRendering)
				{
					StringFormat format = new StringFormat();
					format.FormatFlags = format.FormatFlags | StringFormatFlags.NoWrap;
					format.Trimming = StringTrimming.EllipsisCharacter;
					format.Alignment = text.TextAlign;
					if (isRightToLeft)
					{
						format.FormatFlags = format.FormatFlags | StringFormatFlags.DirectionRightToLeft;
					}

					Brush fore = foreBrush;
					bool disposeBrush = false;
					try
					{
						if (fore == null)
						{
							Color color = selected ? text.SelectionTextColor : text.TextColor;
							if (color.IsEmpty)
							{
								fore = context.ForegroundBrush;
							}
							else
							{
								fore = new SolidBrush(color);
								disposeBrush = true;
							}
						}

						g.DrawString(txt, font, fore, rect, format);
					}
					finally
					{
						format.Dispose();
						if (disposeBrush)
						{
							fore.Dispose();
						}
					}
				}
				else
				{
					// SingleLine flattens newlines, so each line is drawn separately and advanced
					// by the font height.
					foreach(string t in txt.Split('\n'))
					{
						TextFormatFlags textFormatFlags = TextFormatFlags.EndEllipsis |
											 TextFormatFlags.NoPrefix |
											 TextFormatFlags.SingleLine |
											 TextFormatFlags.PreserveGraphicsClipping |
											 TextFormatFlags.PreserveGraphicsTranslateTransform;

						textFormatFlags |= DrawUtil.ConvertTextAlignForGDI(text.TextAlign, isRightToLeft);

						if (isRightToLeft)
						{
							textFormatFlags = textFormatFlags | TextFormatFlags.RightToLeft;
						}

						Color color = Color.Empty;
						if (foreBrush == null)
						{
							color = selected ? text.SelectionTextColor : text.TextColor;
							if (color.IsEmpty && context.ForegroundBrush is SolidBrush)
							{
								color = ((SolidBrush)context.ForegroundBrush).Color;
							}
						}
						else if (foreBrush is SolidBrush)
						{
							color = ((SolidBrush)foreBrush).Color;
						}

						TextRenderer.DrawText(g, t, font, Rectangle.Ceiling(rect), color, textFormatFlags);
						rect.Y += font.Height;
					}
				}
			}
		}

		#region owner drawn

		/// <summary>
		/// Fire the event handlers for DrawBarStyle.
		/// </summary>
		/// <param name="e">Event data</param>
		/// <seealso cref="ActivityBarStyle.OwnerDraw"/>
		protected virtual void OnDrawBarStyle(DrawBarStyleEventArgs e)
		{
			if (DrawBarStyle != null)
			{
				DrawBarStyle(this, e);
			}
		}

		internal void OwnerDrawPaint(Graphics g, ActivityBarStylePaintContext context)
		{
			_ownerDrawArgs.Initialize(g, this, context);
			try
			{
				OnDrawBarStyle(_ownerDrawArgs);
			}
			finally
			{
				_ownerDrawArgs.Clean();
			}
		}

		#endregion owner drawn

		/// <summary>
		/// Draw the gantt activity bar on a graphic surface.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		public virtual void Paint(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.All);
		}

		private void PaintImpl(Graphics g, ActivityBarStylePaintContext context, PaintParts parts)
		{
			GanttSheet sheet = context.GanttSheet;
			Brush background = context.BackgroundBrush;

			bool rightToLeft = sheet.IsRightToLeft();

			RectangleF b = context.BarBounds;
			RectangleF rect = b;
			// An even height is reduced by one pixel, so the bar shape has a centre row.
			if (rect.Height % 2 == 0)
			{
				rect.Height -= 1;
			}

			// An empty rectangle means no valid interval, so nothing is drawn.
			if (b == RectangleF.Empty)
			{
				return;
			}

			RectangleF clip = g.ClipBounds;
			// Inflated by one pixel, so shapes touching the clip edge are not culled.
			clip.Inflate(1, 1);

			if ((parts & PaintParts.Bar) != 0 && b.X <= clip.Right && b.Right >= clip.X)
			{
				_bar.Paint(g, context.Object, rect);
			}
			
			var leftRectangle = new RectangleF(b.X - rect.Height / 2f, b.Y, rect.Height, rect.Height);
			var rightRectangle = new RectangleF(b.Right - rect.Height / 2f, b.Y, rect.Height, rect.Height);
			if ((parts & PaintParts.StartSymbol) != 0)
			{
				if (!rightToLeft && leftRectangle.X <= clip.Right && leftRectangle.Right >= clip.X)
				{
					_startSymbol.Paint(g, DrawUtil.CropRectangle(leftRectangle), background);
				}
				else if (rightToLeft && rightRectangle.X <= clip.Right && rightRectangle.Right >= clip.X)
				{
					_startSymbol.Paint(g, DrawUtil.CropRectangle(rightRectangle), background);
				}
			}
			if ((parts & PaintParts.EndSymbol) != 0)
			{
				if (rightToLeft && leftRectangle.X <= clip.Right && leftRectangle.Right >= clip.X)
				{
					_endSymbol.Paint(g, DrawUtil.CropRectangle(leftRectangle), background);
				}
				else if (!rightToLeft && rightRectangle.X <= clip.Right && rightRectangle.Right >= clip.X)
				{
					_endSymbol.Paint(g, DrawUtil.CropRectangle(rightRectangle), background);
				}
			}

			// This holds the row's selection state, which decides between selected and normal text
			// colours.
			var rowIndex = sheet.RowController.IsSelected(context.RowIndex);
			if ((parts & PaintParts.LeftText) != 0)
			{
				PaintLeftOrRightText(g, context, true, null, null, clip, rightToLeft, rowIndex);
			}
			if ((parts & PaintParts.RightText) != 0)
			{
				PaintLeftOrRightText(g, context, false, null, null, clip, rightToLeft, rowIndex);
			}
			if ((parts & PaintParts.TopText) != 0 && context.PaintTopText)
			{
				PaintTopOrBottomText(g, context, true, null, null, clip, rightToLeft, rowIndex);
			}
			if ((parts & PaintParts.BottomText) != 0 && context.PaintBottomText)
			{
				PaintTopOrBottomText(g, context, false, null, null, clip, rightToLeft, rowIndex);
			}
			if ((parts & PaintParts.InsideText) != 0)
			{
				PaintInsideText(g, context, null, null, clip, rightToLeft, rowIndex);
			}
		}

		/// <summary>
		/// Paints all the texts of the activity bar around the bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintTexts(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.Texts);
		}

		/// <summary>
		/// Paints all the symbols of the activity bar around the bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintSymbols(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.Symbols);
		}

		/// <summary>
		/// Paints the left text of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintLeftText(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.LeftText);
		}

		/// <summary>
		/// Paints the right text of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintRightText(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.RightText);
		}

		/// <summary>
		/// Paints the top text of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintTopText(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.TopText);
		}

		/// <summary>
		/// Paints the bottom text of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>		
		protected void PaintBottomText(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.BottomText);
		}

		/// <summary>
		/// Paints the inside text of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>		
		protected void PaintInsideText(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.InsideText);
		}

		/// <summary>
		/// Paints the start symbol of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintStartSymbol(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.StartSymbol);
		}

		/// <summary>
		/// Paints the end symbol of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintEndSymbol(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.EndSymbol);
		}

		/// <summary>
		/// Paints the bar shape of the activity bar.
		/// </summary>
		/// <param name="g">Where to draw</param>
		/// <param name="context">Information about the drawn object</param>
		protected void PaintBar(Graphics g, ActivityBarStylePaintContext context)
		{
			PaintImpl(g, context, PaintParts.Bar);
		}

		private static Rectangle AddRect(Rectangle rect, Rectangle add)
		{
			if (rect == Rectangle.Empty)
			{
				return add;
			}
			return Rectangle.Union(rect, add);
		}

		private static RectangleF AddRect(RectangleF rect, RectangleF add)
		{
			if (rect == RectangleF.Empty)
			{
				return add;
			}
			return RectangleF.Union(rect, add);
		}

		internal object GetFromPropertyValue(object obj)
		{
			return GetPropertyValue(obj, true);
		}

		internal object GetToPropertyValue(object obj)
		{
			return GetPropertyValue(obj, false);
		}

		internal void SetFromPropertyValue(object obj, DateTime value)
		{
			SetPropertyValue(obj, value, true);
		}

		/// <summary>
		/// Converts a dragged end date into the To property's type. A DateTime passes through, a
		/// TimeSpan becomes date minus From, and numeric types become a completion ratio of the
		/// activity's Duration, clamped to 0..1. For example, From 1 Jan, date 4 Jan and Duration 6
		/// days gives 0.5, which is stored as 50 for an int.
		/// </summary>
		internal object GetToPropertyValue(object obj, DateTime date)
		{
			PropertyDescriptor toDescriptor = GetToPropertyDescriptor(obj);
			if (toDescriptor.PropertyType == typeof(DateTime))
			{
				return date;
			}
			object fromValue = GetFromPropertyValue(obj);
			if (!(fromValue is DateTime))
			{
				return null;
			}

			DateTime from = (DateTime) fromValue;
			if (from == DateTime.MinValue || from == DateTime.MaxValue)
			{
				return null;
			}

			TimeSpan span = date.Subtract(from);

			if (toDescriptor.PropertyType == typeof(TimeSpan))
			{
				return span;
			}
			IActivity activity = obj is IActivity ? (IActivity) obj : ((IReservation) obj).Activity;

			// A zero Duration gives an infinite or NaN ratio. Infinity clamps to 1, while NaN
			// passes through Math.Max and Math.Min unchanged.
			double percent = (double) span.Ticks/(double) activity.Duration.Ticks;
			percent = Math.Min(1.0, Math.Max(0.0, percent));
			if (toDescriptor.PropertyType == typeof(double))
			{
				return percent;
			}
			if (toDescriptor.PropertyType == typeof(float))
			{
				return (float) percent;
			}
			if (toDescriptor.PropertyType == typeof(decimal))
			{
				// Integral and decimal targets store percent points, scaled by 100.
				return (decimal) (percent*100.0f);
			}
			if (toDescriptor.PropertyType == typeof(short))
			{
				return (short) (percent*100.0f);
			}
			if (toDescriptor.PropertyType == typeof(int))
			{
				return (int) (percent*100.0f);
			}
			if (toDescriptor.PropertyType == typeof(long))
			{
				return (long) (percent*100.0f);
			}

			// Unsupported To types yield null. SetPropertyValue then skips the write, because
			// IsInstanceOfType(null) is false.
			return null;
		}

		/// <summary>
		/// For the default StartTime/EndTime pair on scheduling objects, the drag sets Duration as
		/// calendar work time between start and date, not the raw elapsed span. This way
		/// non-working time is excluded. The calendar is the activity's own calendar, or the
		/// model's when none is set.
		/// </summary>
		internal void SetToPropertyValue(object obj, DateTime date)
		{
			if (FromProperty == DefaultFromProperty && ToProperty == DefaultToProperty)
			{
				if (obj is SchedulingActivity || obj is SchedulingReservation)
				{
					SchedulingActivity activity = obj is SchedulingActivity ? (SchedulingActivity)obj : (SchedulingActivity)((SchedulingReservation)obj).Activity;
					WorkCalendar cal = activity.Calendar;
					if (cal == null)
					{
						cal = activity.GanttModel.Calendar;
					}
					TimeSpan span = cal.WorkBetween(activity.StartTime, date);
					activity.Duration = span;
					return;
				}
			}
			SetPropertyValue(obj, GetToPropertyValue(obj, date), false);
		}

		private void SetPropertyValue(object obj, object value, bool from)
		{
			bool activityNature = obj is IActivity;
			IActivity act = activityNature ? (IActivity) obj : ((IReservation) obj).Activity;
			string prop = from ? _fromProperty : _toProperty;

			//Very fast setters for the basic styles.
			if (ReferenceEquals(prop, DefaultFromProperty))
			{
				act.StartTime = (DateTime)value;
				return;
			}
			if (ReferenceEquals(prop, DefaultToProperty))
			{
				act.EndTime = (DateTime)value;
				return;
			}
			if (ReferenceEquals(prop, "WorkComplete"))
			{
				act.WorkComplete = (float)value;
				return;
			}
			if (ReferenceEquals(prop, "Duration"))
			{
				act.Duration = (TimeSpan)value;
				return;
			}

			//Generic code
			PropertyDescriptor descriptor = from ? GetFromPropertyDescriptor(obj) : GetToPropertyDescriptor(obj);

			if (descriptor != null)
			{
				// Descriptors declared on the activity type are applied to the reservation's
				// activity rather than to the reservation itself.
				if (activityNature || descriptor.ComponentType.IsInstanceOfType(act))
				{
					obj = act;
				}
				// The value is written only when its runtime type matches. Mismatched or null
				// values are silently ignored.
				if (descriptor.PropertyType.IsInstanceOfType(value))
				{
					descriptor.SetValue(obj, value);
				}
			}
		}

		private object GetPropertyValue(object obj, bool from)
		{
			bool activityNature = obj is IActivity;
			IActivity activity = activityNature ? (IActivity)obj : ((IReservation)obj).Activity;
			
			string prop = from ? _fromProperty : _toProperty;

			//Very fast getters for the basic styles.
			if (ReferenceEquals(prop, DefaultFromProperty))
			{
				return activity.StartTime;
			}

			if (ReferenceEquals(prop, DefaultToProperty))
			{
				return activity.EndTime;
			}
            
			if (ReferenceEquals(prop, "WorkComplete"))
			{
				return activity.WorkComplete;
			}

			if (ReferenceEquals(prop, "Duration"))
			{
				return activity.Duration;
			}

			//Generic code
			PropertyDescriptor descriptor = from ? GetFromPropertyDescriptor(obj) : GetToPropertyDescriptor(obj);

			if (descriptor == null)
			{
				// A missing descriptor returns RectangleF.Empty as a non-date sentinel.
				// GetTimeInterval rejects it because it is not a DateTime.
				return RectangleF.Empty;
			}

			if (!activityNature && !descriptor.ComponentType.IsInstanceOfType(activity))
			{
				return descriptor.GetValue(obj);
			}
			else
			{
                return descriptor.GetValue(activity);
			}
		}

		/// <summary>
		/// Moving the whole bar. For default scheduling objects, only StartTime is set, and the
		/// duration is kept by the model. Otherwise From is written first. The start is then read
		/// back, because the setter may adjust it, and To is set to that start plus the original
		/// duration, so the bar keeps its length.
		/// </summary>
		internal void SetFromAndToPropertyValue(object obj, DateTimeInterval interval)
		{
			if (FromProperty == DefaultFromProperty && ToProperty == DefaultToProperty)
			{
				if (obj is SchedulingActivity || obj is SchedulingReservation)
				{
					SchedulingActivity activity = obj is SchedulingActivity ? (SchedulingActivity)obj : (SchedulingActivity)((SchedulingReservation)obj).Activity;
					activity.StartTime = interval.Start;
					return;
				}
			}

            SetFromPropertyValue(obj, interval.Start);
            DateTime oldFrom = GetTimeInterval(obj).Start;
            // A non-DateTime To (a span or percentage) is relative to the start, so it already
            // follows the move and is left unchanged.
            if (GetToPropertyDescriptor(obj).PropertyType == typeof(DateTime))
            {
                SetToPropertyValue(obj, oldFrom.Add(interval.Duration));
            }
		}

		/// <summary>
		/// Converts the From/To values into a date interval. The To value may be a DateTime
		/// (absolute end), a TimeSpan (offset from start) or a number read as a completion fraction
		/// of the activity. For example, an int 50 becomes 0.5, and with a 10-day activity the end
		/// lands 5 days after the activity's StartTime. Any unreadable value yields
		/// DateTimeInterval.Empty.
		/// </summary>
		internal DateTimeInterval GetTimeInterval(object obj)
		{
			IActivity activity = obj is IActivity ? (IActivity) obj : ((IReservation) obj).Activity;

			object from = GetFromPropertyValue(obj);
			if (from == null || !(from is DateTime))
			{
				return DateTimeInterval.Empty;
			}
			DateTime start = (DateTime) from;
			// MinValue and MaxValue are treated as unset dates, so no bar is produced.
			if (start == DateTime.MinValue || start == DateTime.MaxValue)
			{
				return DateTimeInterval.Empty;
			}

			object to = GetToPropertyValue(obj);
			if (to == null)
			{
				return DateTimeInterval.Empty;
			}
			DateTime end;
			if (to is DateTime)
			{
				end = (DateTime) to;
			}
			else if (to is TimeSpan)
			{
				end = start.Add((TimeSpan)to);
			}
			else
			{
				double percent;
				if (to is double)
				{
					percent = (double) to;
				}
				else if (to is float)
				{
					percent = (float) to;
				}
				else if (to is decimal)
				{
					// Integral and decimal types hold percent points (0 to 100), while double and
					// float already hold a 0 to 1 fraction. This mirrors the scaling in
					// GetToPropertyValue(obj, date).
					percent = (double)(decimal) to/100.0f;
				}
				else if (to is long)
				{
					percent = (long) to/100.0f;
				}
				else if (to is int)
				{
					percent = (int) to/100.0f;
				}
				else if (to is short)
				{
					percent = (short) to/100.0f;
				}
				else
				{
					return DateTimeInterval.Empty;
				}
				// Clamped to the activity's own start and end. The percentage interval is measured
				// against the activity even when the From property is something else.
				if (percent <= 0)
				{
					end = activity.StartTime;
				}
				else if (percent >= 1)
				{
					end = activity.EndTime;
				}
				else
				{

					TimeSpan span = activity.Duration;

					long ticks = (long)(span.Ticks * percent);
					end = activity.StartTime.AddTicks(ticks);
				}
			}

			return new DateTimeInterval(start, end);
		}

		/// <summary>
		/// Fires the HitTestBarStyle event.
		/// </summary>
		/// <param name="e">A HitTestBarStyleEventArgs</param>
		/// <seealso cref="ActivityBarStyle.OwnerDraw"/>
		protected virtual void OnHitTestBarStyle(HitTestBarStyleEventArgs e)
		{
			if (HitTestBarStyle != null)
			{
				HitTestBarStyle(this, e);
			}
		}

		internal HitTestInfo OwnerDrawHitTest(Graphics g, object obj, GanttSheet sheet, int rowIndex, int pos, Point p)
		{
			_ownerHitTestArgs.Initialize(g, this, obj, sheet, rowIndex, pos, p);
			try
			{
				OnHitTestBarStyle(_ownerHitTestArgs);
				return _ownerHitTestArgs.HitTestInfo;
			}
			finally
			{
				_ownerHitTestArgs.Clean();
			}
		}

		/// <summary>
		/// Performs a hit test on the style defined.
		/// </summary>
		/// <param name="g">Graphic context</param>
		/// <param name="obj">Activity bound object</param>
		/// <param name="sheet">GanttSheet object</param>
		/// <param name="rowIndex">Row number on the gantt sheet</param>
		/// <param name="pos">Row's position on the gantt sheet</param>
		/// <param name="point">Position of the mouse</param>
		/// <returns>HitTestInfo object containing the result of the test</returns>
		public virtual HitTestInfo HitTest(Graphics g, object obj, GanttSheet sheet, int rowIndex, int pos, Point point)
		{
			HitTestInfo res = new HitTestInfo(this);
			RectangleF bounds, startBounds, endBounds;
			// Only the height is checked: a zero-height union means no interval was found. A
			// zero-width bar can still be hit through its grips.
			if (GetBarAndSymbolBounds(g, obj, sheet, pos, out bounds, out startBounds, out endBounds).Height == 0.0f)
			{
				// Normal height is 0 => bounds invisible (error)
				res.type = HitTestType.None;
			}
			else if (startBounds.Contains(point))
			{
				res.type = HitTestType.StartSymbol;
			}
			else if (endBounds.Contains(point))
			{
				res.type = HitTestType.EndSymbol;
			}
			else if (point.Y >= bounds.Top && point.Y <= bounds.Bottom)
			{
				bool rightToLeft = sheet.IsRightToLeft();
				bool rightGrip = Math.Abs(point.X - bounds.Right) < hitTestDelta;
				bool leftGrip = Math.Abs(point.X - bounds.X) < hitTestDelta;

				// In right-to-left layout the end of the time interval is on the left edge, so the
				// grips swap.
				if ((rightToLeft && leftGrip) || (!rightToLeft && rightGrip))
				{
					res.type = HitTestType.EndSymbol;
				}
				else if ((rightToLeft && rightGrip) || (!rightToLeft && leftGrip))
				{
					res.type = HitTestType.StartSymbol;
				}
				else if (point.X >= bounds.Left && point.X <= bounds.Right)
				{
					res.type = HitTestType.Bar;
				}
				else
				{
					res.type = HitTestType.None;
				}
			}
			return res;
		}

		/// <summary>
		/// Computes the raw bar rectangle from the time interval. In right-to-left layout the bar
		/// starts at the end location, and the sign is flipped so the width stays non-negative. Top
		/// is the row position plus 2 pixels plus the reserved top text lines.
		/// </summary>
		internal RectangleF GetNormalBarBounds(Graphics g, object obj, GanttSheet sheet, int yPos, bool isRightToLeft)
		{
			DateTimeInterval itv = GetTimeInterval(obj);
			if (itv.IsEmpty())
			{
				return RectangleF.Empty;
			}

			double beginLoc = sheet.GetLocation(itv.Start);
			double endLoc = sheet.GetLocation(itv.End);
			float barSize = (float)(endLoc - beginLoc);

			// A non-zero interval that rounds to zero pixels still gets half a pixel, so it
			// remains visible and hittable.
			if (barSize == 0 && itv.Duration.Ticks != 0)
			{
				barSize = 0.5f;
			}

			float left;
			if (isRightToLeft)
			{
				barSize = -barSize;

				left = (float) endLoc;
			}
			else
			{
				left = (float) beginLoc;
			}

			// An interval whose end precedes its start collapses to zero width instead of a
			// negative one.
			if (barSize < 0)
			{
				barSize = 0;
			}

			float top = yPos + 2 + sheet.GetFontHeight()*TopLinesCount;
			
			return new RectangleF(left, top, barSize, sheet.ActivityBarHeight);
		}

		/// <summary>
		/// Get the bounds of the bar part of an activity bar.
		/// </summary>
		/// <param name="g">Graphic context</param>
		/// <param name="obj">Gantt data bound</param>
		/// <param name="sheet">Gantt sheet to use</param>
		/// <param name="yPos">Bar's row's Y position</param>
		/// <returns>
		/// The bounds of the area representing the bar itself, not taking account strings.
		/// </returns>
		public RectangleF GetBarBounds(Graphics g, object obj, GanttSheet sheet, int yPos)
		{
			RectangleF bounds = GetNormalBarBounds(g, obj, sheet, yPos, sheet.IsRightToLeft());
			if (bounds == RectangleF.Empty)
			{
				return bounds;
			}

			return Bar.GetBounds(g, obj, bounds);
		}

		/// <summary>
		/// Gets the bounds of the time interval between the start and end of the activity bar.
		/// </summary>
		/// <returns>
		/// A rectangle defining the interval between the from and to properties.
		/// </returns>
		public RectangleF GetNormalBarBounds(Graphics g, object obj, GanttSheet sheet, int yPos)
		{
			return GetNormalBarBounds(g, obj, sheet, yPos, sheet.IsRightToLeft());
		}

		/// <summary>
		/// Get bounds for the bar and the symbols of the activity bar.
		/// </summary>
		/// <param name="g">Graphic context</param>
		/// <param name="obj">Gantt data bound</param>
		/// <param name="sheet">Gantt sheet to use</param>
		/// <param name="yPos">Bar's row's Y position</param>
		/// <returns>The activity's bounds</returns>
		public virtual RectangleF GetBarAndSymbolBounds(Graphics g, object obj, GanttSheet sheet, int yPos)
		{
			RectangleF bar, start, end;
			return GetBarAndSymbolBounds(g, obj, sheet, yPos, out bar, out start, out end);
		}


		/// <summary>
		/// Each symbol is a square as tall as the bar, centred on a bar end. For example, a bar
		/// from X 100 to 160 with height 12 gives symbol squares at X 94 and 154. In right-to-left
		/// layout the squares are swapped, so the start symbol sits on the right.
		/// </summary>
		internal RectangleF GetBarAndSymbolBounds(Graphics g, object obj, RectangleF normalBounds,
												  out RectangleF barBounds, out RectangleF startSymbolBounds,
												  out RectangleF endSymbolBounds, bool rightToLeft)
		{
			if (normalBounds == RectangleF.Empty)
			{
				barBounds = startSymbolBounds = endSymbolBounds = RectangleF.Empty;
				return RectangleF.Empty;
			}

			barBounds = Bar.GetBounds(g, obj, normalBounds);

			RectangleF leftRect = new RectangleF(normalBounds.X - normalBounds.Height/2f, normalBounds.Y,
												 normalBounds.Height, normalBounds.Height);
			RectangleF rightRect = new RectangleF(normalBounds.Right - normalBounds.Height/2f, normalBounds.Y,
												  normalBounds.Height, normalBounds.Height);
			if (rightToLeft)
			{
				RectangleF tmp = leftRect;
				leftRect = rightRect;
				rightRect = tmp;
			}

			RectangleF bounds = barBounds;
            if (StartSymbol.Shape != BarSymbolShape.None)
            {
                startSymbolBounds = StartSymbol.GetBounds(leftRect);
                bounds = AddRect(bounds, startSymbolBounds);
            }
            else
            {
                startSymbolBounds = RectangleF.Empty;
            }

            if (EndSymbol.Shape != BarSymbolShape.None)
            {
                endSymbolBounds = EndSymbol.GetBounds(rightRect);
                bounds = AddRect(bounds, endSymbolBounds);
            }
            else
            {
                endSymbolBounds = RectangleF.Empty;
            }

            return bounds;
		}

		internal RectangleF GetBarAndSymbolBounds(Graphics g, object obj, GanttSheet sheet, int yPos,
												  out RectangleF barBounds, out RectangleF startSymbolBounds,
												  out RectangleF endSymbolBounds)
		{
			bool rightToLeft = sheet.IsRightToLeft();
			RectangleF normalBounds = GetNormalBarBounds(g, obj, sheet, yPos, rightToLeft);
			return GetBarAndSymbolBounds(g, obj, normalBounds, out barBounds, out startSymbolBounds, out endSymbolBounds,
										 rightToLeft);
		}

		/// <summary>
		/// Get the bounds for gantt activity bars.
		/// </summary>
		/// <param name="g">Graphic context</param>
		/// <param name="obj">Gantt data bound</param>
		/// <param name="sheet">Gantt sheet to use</param>
		/// <param name="font">Gantt's font</param>
		/// <param name="yPos">Bar's row's Y position</param>
		/// <returns>The activity's bounds</returns>
		public virtual RectangleF GetBounds(Graphics g, object obj, GanttSheet sheet, Font font, int yPos)
		{
			return GetBounds(g, obj, sheet, font, yPos, true, null);
		}

		internal RectangleF GetBounds(Graphics g, object obj, GanttSheet sheet, Font font, int yPos, 
									  bool includeBarAndSymbols, ActivityBarText includeText)
		{
			bool rightToLeft = sheet.IsRightToLeft();
			RectangleF normalBarRect = GetNormalBarBounds(g, obj, sheet, yPos, rightToLeft);

			RectangleF barRect, startRect, endRect;
			RectangleF activityRect =
				GetBarAndSymbolBounds(g, obj, normalBarRect, out barRect, out startRect, out endRect, rightToLeft);
			RectangleF bounds = includeBarAndSymbols ? activityRect : RectangleF.Empty;

			float top = yPos + 2;

			int fontHeight = font.Equals(sheet.Font)? sheet.GetFontHeight() : font.Height;

			top += fontHeight * TopLinesCount;

			int margin = 4;
			// In right-to-left layout the screen-left text is RightText. The filter compares the
			// requested text with the one that ends up on each side.
			if (includeText == null || (rightToLeft && ReferenceEquals(includeText, _rightText) || !rightToLeft && ReferenceEquals(includeText, _leftText)))
			{
				string left = GetLeftText(obj, rightToLeft);
				if (left != null && left.Length != 0)
				{
					SizeF leftSize;
					if (sheet.UseCompatibleTextRendering)
					{
						leftSize = g.MeasureString(left, font);
					}
					else
					{
						leftSize = TextRenderer.MeasureText(g, left, font);
					}
					// These margins (10 + 4) differ from the 14-pixel margin used when painting,
					// so the bounds slightly over-reserve space.
					float x = normalBarRect.X - 10.0f - leftSize.Width - margin;
                    if (StartSymbol.Shape != BarSymbolShape.None)
                    {
                        x -= normalBarRect.Height / 2.0f;
                    }

                    RectangleF leftRect = new RectangleF(x, top, leftSize.Width, leftSize.Height);

					bounds = AddRect(bounds, leftRect);
				}
			}

			if (includeText == null || ReferenceEquals(includeText, _middleText))
			{
				string ins = _middleText.GetText(obj);
				// Inside text is counted only when the bar is wider than tall, which leaves room
				// once the two half-symbol insets are removed.
				if (ins != null && ins.Length != 0 && normalBarRect.Width > normalBarRect.Height)
				{
					RectangleF insideRect = new RectangleF(normalBarRect.X + normalBarRect.Height/2f, top,
														   normalBarRect.Width - normalBarRect.Height, font.Height);
					bounds = AddRect(bounds, insideRect);
				}
			}
			
			if (includeText == null || (rightToLeft && ReferenceEquals(includeText, _leftText) || !rightToLeft && ReferenceEquals(includeText, _rightText)))
			{
				string right = GetRightText(obj, rightToLeft);
				if (right != null && right.Length != 0)
				{
					SizeF rightSize;
					if (sheet.UseCompatibleTextRendering)
					{
						rightSize = g.MeasureString(right, font);
					}
					else
					{
						rightSize = TextRenderer.MeasureText(g, right, font);
					}
					float x = normalBarRect.Right + 10.0f + margin;
                    if (StartSymbol.Shape != BarSymbolShape.None)
                    {
                        x += normalBarRect.Height / 2.0f;
                    }

					RectangleF rightRect = new RectangleF(x, top, rightSize.Width, rightSize.Height);

					bounds = AddRect(bounds, rightRect);
				}
			}

			if (includeText == null || ReferenceEquals(includeText, _topText))
			{
				string text = TopText.GetText(obj);
				if (text != null && text.Length != 0)
				{
					SizeF topSize;
					if (sheet.UseCompatibleTextRendering)
					{
						topSize = g.MeasureString(text, font);
					}
					else
					{
						topSize = TextRenderer.MeasureText(g, text, font);
					}
					float left = ComputeTextPosition(topSize.Width, normalBarRect, rightToLeft, _topText.TextAlign);
					RectangleF topRect = new RectangleF(left, top - topSize.Height, topSize.Width, topSize.Height);

					bounds = AddRect(bounds, topRect);
				}
			}

            if (includeText == null || ReferenceEquals(includeText, _bottomText))
            {
                string text = BottomText.GetText(obj);
                if (!String.IsNullOrEmpty(text))
                {
                    SizeF bottomSize;
                    if (sheet.UseCompatibleTextRendering)
                    {
                        bottomSize = g.MeasureString(text, font);
                    }
                    else
                    {
                        bottomSize = TextRenderer.MeasureText(g, text, font);
                    }

                    float left = ComputeTextPosition(bottomSize.Width, normalBarRect, rightToLeft,
                                                     _bottomText.TextAlign);

                    RectangleF bottomRect = new RectangleF(left, top + normalBarRect.Height, bottomSize.Width,
                                                           bottomSize.Height);
                    bounds = AddRect(bounds, bottomRect);
                }
            }

			return bounds;
		}
	}
}
