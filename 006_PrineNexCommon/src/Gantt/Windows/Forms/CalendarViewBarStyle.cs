using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Reflection;
using PrineNex.Common.Internal.Expressions; using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// This class represents a style for bars of the <see cref="ILGanttView"/> in ActivityByDay layout.
	/// </summary>
	[TypeConverter(typeof(CalendarViewBarStyleConverter))]
	public class CalendarViewBarStyle
	{
		/// <summary>
		/// Occurs when a property that modifies the appearance of the style has changed.
		/// </summary>
		public event EventHandler StyleChanged;
		
		/// <summary>
		/// Occurs when the property that indicates to which bars the style is applied changed.
		/// </summary>
		public event EventHandler StyleForChanged;

		/// <summary>
		/// Occurs when the property that indicates whether to round the visible extremities of bars has changed.
		/// </summary>
		public event EventHandler BarRoundingChanged;

		/// <summary>
		/// Parsed filter from StyleFor; Accept evaluates it for each activity.
		/// </summary>
		Expression _expression = new Expression();
		/// <summary>
		/// Parsed text expression from DisplayedText; GetText evaluates it for each activity.
		/// </summary>
		Expression _dexpression = new Expression();
		
		Color _color = Color.LightSkyBlue;
		Color _foreColor = Color.Black;
		Color _secondColor = Color.Empty;
		Color _borderColor = Color.Black;
		CalendarBarFillStyle _fillStyle = CalendarBarFillStyle.Solid;
		HatchStyle _hatchstyle = HatchStyle.Percent50;
		
		/// <summary>
		/// One context is reused for every evaluation, so GetText and Accept are not reentrant and
		/// must not run at the same time on one style.
		/// </summary>
		ActivityEvaluationContext _context;
		string _styleFor;
		string _text;
		bool _barRounding;
		IFormatProvider _formatInfo;

		/// <summary>
		/// Initializes a new instance of the CalendarViewBarStyle class.
		/// </summary>
		public CalendarViewBarStyle()
		{
			// Goes through the setter so that the text expression is parsed from the start; the
			// default text is the expression "Name", not a literal label.
			this.DisplayedText = "Name";
			this._barRounding = true;
		}
		
		/// <summary>
		/// Gets or sets a <see cref="IFormatProvider"/> interface that is used to format the text to be displayed.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(false)]
		public IFormatProvider FormatInfo
		{
			get
			{
				return this._formatInfo;
			}
			set
			{
				// When the current value is null the event is raised on every set, even when null
				// is set again.
				if(this._formatInfo == null || !this._formatInfo.Equals(value))
				{
					this._formatInfo = value;
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets a value that indicates whether to round the start and end of bars to the beginning and end of days.
		/// </summary>
		[DefaultValue(true)]
		[Category("Appearance")]
		[Description("Indicates whether the start and end time of the bars are rounded to the beginning and end of a day.")]
		[Localizable(true)]
		public bool BarRounding
		{
			get
			{
				return this._barRounding;
			}
			set
			{
				if(this.BarRounding != value)
				{
					this._barRounding = value;
					this.OnBarRoundingChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="Color"/> structure that represents the color of the border of the style.
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		[Category("Appearance")]
		[Localizable(true)]
		public Color BorderColor
		{
			get
			{
				return this._borderColor;
			}
			set
			{
				if(this._borderColor != value)
				{
					this._borderColor = value;
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="Color"/> structure that represents the color of the text of the style.
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		[Category("Appearance")]
		[Localizable(true)]
		public Color ForeColor
		{
			get
			{
				return this._foreColor;
			}
			set
			{
				if(this._foreColor != value)
				{
					this._foreColor = value;
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="Color"/> structure that represents a color of the style.
		/// </summary>
		[DefaultValue(typeof(Color), "LightSkyBlue")]
		[RefreshProperties(RefreshProperties.All)]
		[Category("Appearance")]
		[Localizable(true)]
		public Color Color
		{
			get
			{
				return this._color;
			}
			set
			{
				if(value != this._color)
				{
					this._color = value;
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the text to be displayed by the bar for a given activity.
		/// </summary>
		/// <param name="activity">
		/// <see cref="IActivity"/> object for which to get the text to be displayed.
		/// </param>
		public string GetText(IActivity activity)
		{
			// A null text displays nothing, but an empty string is still evaluated.
			if(this._text == null)
				return null;

			if(this._context == null)
			{
				this._context = new ActivityEvaluationContext(activity);
			}
			else
			{
				this._context.Object = activity;
			}

			// The provider is set on each call and cleared in finally, so a later Accept call
			// never uses it.
			this._context.FormatInfo = this._formatInfo;
			try
			{
				return this._dexpression.EvalString(this._context);
			}
			catch(FormatException)
			{
				// Format, argument and cast errors in the expression become a placeholder so one
				// bad activity cannot stop drawing; other exceptions propagate.
				return "Bad Format";
			}
			catch(ArgumentException)
			{
				return "Bad Format";
			}
			catch(InvalidCastException)
			{
				return "Bad Format";
			}
			catch
			{
				throw;
			}
			finally
			{
				// Clearing the activity stops the shared context from keeping a reference to it
				// after the call.
				this._context.Object = null;
				this._context.FormatInfo = null;
			}
		}

		/// <summary>
		/// Gets or sets the string displayed by the style.
		/// </summary>
		[DefaultValue("Name")]
		[Browsable(true)]
		[Category("Appearance")]
		[Localizable(true)]
		public string DisplayedText
		{
			get
			{
				return this._text;
			}
			set
			{
				if(value != this._text)
				{
					this._text = value;
					// Null is parsed as an empty expression, but _text stays null so GetText still
					// returns null.
					this._dexpression.Value = (value != null)? value : string.Empty;
					this._dexpression.Parse();
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="Color"/> structure that represents a second color of the style.
		/// </summary>
		[Category("Appearance")]
		[Localizable(true)]
		public Color SecondColor
		{
			get
			{
				// Color.Empty means unset, so the second colour follows Color; for example, it
				// tracks a later change of Color from LightSkyBlue to Red.
				if(this._secondColor == Color.Empty)
					return this.Color;
				return this._secondColor;
			}
			set
			{
				if(value != this._secondColor)
				{
					this._secondColor = value;
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Checks the field rather than the property, because the getter never returns Empty and
		/// the designer would otherwise always write a value.
		/// </summary>
		private bool ShouldSerializeSecondColor()
		{
			return this._secondColor != Color.Empty;
		}
		
		private void ResetSecondColor()
		{
			// Setting Empty restores the fallback to Color.
			this.SecondColor = Color.Empty;
		}
		
		/// <summary>
		/// Gets or sets a <see cref="Color"/> structure that represents the hatch background color of the style.
		/// </summary>
		[Browsable(false)]
		public Color HatchBackColor
		{
			get
			{
				// With no explicit second colour, the hatch draws over a transparent background
				// instead of the main colour.
				if(this._secondColor == Color.Empty)
					return Color.Transparent;
				return this._secondColor;
			}
		}

		/// <summary>
		/// Gets or sets a value that represents the hatch pattern of the style if the <see cref="CalendarBarFillStyle"/> property is set to <code>CalendarBarFillStyle.Hatch</code>.
		/// </summary>
		[DefaultValue(HatchStyle.Percent50)]
		[Category("Appearance")]
		[Localizable(true)]
		public HatchStyle HatchStyle
		{
			get
			{
				return this._hatchstyle;
			}
			set
			{
				if(value != this._hatchstyle)
				{
					this._hatchstyle = value;
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates how the bars that have the current style are filled.
		/// </summary>
		[DefaultValue(CalendarBarFillStyle.Solid)]
		[Category("Appearance")]
		[Localizable(true)]
		public CalendarBarFillStyle FillStyle
		{
			get
			{
				return this._fillStyle;
			}
			set
			{
				if(value != this._fillStyle)
				{
					this._fillStyle = value;
					this.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Call this function to raise the <see cref="StyleChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnStyleChanged(EventArgs e)
		{
			if(StyleChanged != null)
				StyleChanged(this, e);
		}
		
		/// <summary>
		/// Call this function to raise the <see cref="StyleForChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnStyleForChanged(EventArgs e)
		{
			if(StyleForChanged != null)
				StyleForChanged(this, e);
		}

		/// <summary>
		/// Call this function to raise the <see cref="BarRoundingChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnBarRoundingChanged(EventArgs e)
		{
			if(BarRoundingChanged != null)
				BarRoundingChanged(this, e);
		}
		
		/// <summary>
		/// Returns a value that indicates whether an activity has the current style or not.
		/// </summary>
		/// <param name="activity"><see cref="IActivity"/> object to evaluate.</param>
		public virtual bool Accept(IActivity activity)
		{
			// An empty or null filter accepts every activity without evaluating anything.
			if(this._styleFor == null || this._styleFor.Length == 0)
				return true;

			try
			{
				if(this._context == null)
				{
					this._context = new ActivityEvaluationContext(activity);
				}
				else
				{
					this._context.Object = activity;
				}
				return this._expression.EvalBoolean(this._context);
			}
			catch(FormatException)
			{
				// An expression that cannot be evaluated rejects the activity instead of throwing.
				return false;
			}
			catch(ArgumentException)
			{
				return false;
			}
			catch(InvalidCastException)
			{
				return false;
			}
			catch
			{
				throw;
			}
			finally
			{
				// If the context constructor throws on the first call, _context is still null here
				// and this line throws NullReferenceException.
				this._context.Object = null;
			}
		}

		/// <summary>
		/// Gets or sets an expression string that indicates to which bars the style is applied.
		/// </summary>
		[DefaultValue("")]
		[Category("Style For")]
		[Localizable(true)]
		public string StyleFor
		{
			get
			{
				if(this._styleFor == null)
					return string.Empty;
				return this._styleFor;
			}
			set
			{
				if(this._styleFor != value)
				{
					this._styleFor = value;
					// Null is stored as is, but the getter reports it as an empty string.
					this._expression.Value = (value != null)? value : "";
					this._expression.Parse();
					// A filter change raises StyleForChanged, not StyleChanged, because it changes
					// which bars the style covers.
					this.OnStyleForChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Returns the <see cref="StyleFor"/> value if exists, returns "All" otherwise.
		/// </summary>
		public override string ToString()
		{
			if(this.StyleFor.Length == 0)
				return "All";
			return this.StyleFor;
		}
	}
	
	/// <summary>
	/// Designer code serializes a style as a call to its parameterless constructor; property values
	/// are written separately.
	/// </summary>
	internal class CalendarViewBarStyleConverter : TypeConverter
	{
		public CalendarViewBarStyleConverter() { }

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
		{
			if (destType == typeof(InstanceDescriptor)) {
				return true;
			}
			return base.CanConvertTo (context, destType);
		}


		public override object ConvertTo (ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (destType == typeof(InstanceDescriptor)) {
				// Requires value to be non-null and its runtime type to have a public
				// parameterless constructor, or GetConstructor returns null.
				return new InstanceDescriptor (value.GetType ().GetConstructor (new Type[0]), null, false);
			}
			return base.ConvertTo (context, culture, value, destType);
		}
	}
}
