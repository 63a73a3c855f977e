using System;
using System.ComponentModel;
using System.Drawing;

using PrineNex.Common.Internal.Expressions;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Used to draw an activity bar's text.
	/// </summary>
	/// <remarks>Use <see cref="Value"/> property to describe the text of this ActivityBarText.
	/// </remarks>
	public class ActivityBarText: ICloneable
	{
		private ActivityBarStyle _style;

		private System.Drawing.Color _textColor = Color.Empty;
		private System.Drawing.Color _selectedTextColor = Color.Empty;
		private StringAlignment _textAlignment;
		private StringAlignment _textPosition;

		private string _value;
		private GanttEvaluationContext _context;
		private System.IFormatProvider _formatInfo;
		private PrineNex.Common.Internal.Expressions.Expression _expression =
			new PrineNex.Common.Internal.Expressions.Expression();

		internal ActivityBarText(ActivityBarStyle style)
		{
			_style = style;
			_value = null;
			_formatInfo = null;
		}

		internal ActivityBarStyle Style
		{
			set { _style = value; }
		}
	
		/// <summary>
		/// Gets or sets the text for this ActivityBarText.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Localizable(false)]
		public string Value
		{
			get { return _value;}
			set 
			{
				if(value != _value)
				{
					// The new text is parsed before any state changes, so if Parse throws, the old
					// value and expression stay in place. A null value is parsed as an empty
					// expression.
					PrineNex.Common.Internal.Expressions.Expression e =
						new PrineNex.Common.Internal.Expressions.Expression(value != null ? value: "");
					e.Parse();
					_value = value;
					_expression = e;
	
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Gets or sets the foreground color to apply when drawing this ActivityBarText.
		/// </summary>
		[Description("The color used to draw the text.")]
		[AmbientValue(typeof(Color), "")]
		[Localizable(false)]
		public Color TextColor 
		{ 
			get 
			{ 
				if( !_textColor.IsEmpty )
				{
					return _textColor;
				}
				// An empty color means "inherit", so the owning style's color is used.
				return _style.TextColor;
			} 
			set 
			{ 
				if(value != _textColor)
				{
					_textColor = value; 
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeTextColor()
		{
			return (_textColor != System.Drawing.Color.Empty);
		}
		
		/// <summary>
		/// Gets or sets the color of selected text.
		/// </summary>
		[Description("The color used to draw the selected text.")]
		[AmbientValue(typeof(Color), "")]
		[Localizable(false)]
		public Color SelectionTextColor 
		{ 
			get 
			{ 
				if( !_selectedTextColor.IsEmpty )
				{
					return _selectedTextColor;
				}
				// Like TextColor, an empty color inherits the style's selection color.
				return _style.SelectionTextColor;
			}
			set 
			{ 
				if(value != _selectedTextColor) 
				{
					_selectedTextColor = value; 
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		private bool ShouldSerializeSelectionTextColor()
		{
			return (_selectedTextColor != System.Drawing.Color.Empty);
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of this ActivityBarText in inside a cell.
		/// </summary>
		
		[Description("The horizontal alignment used to draw the text.")]
		[DefaultValue(StringAlignment.Near)]
		[Localizable(false)]
		public StringAlignment TextAlign 
		{
			get { return _textAlignment; }
			set 
			{
				if(_textAlignment != value)
				{
					_textAlignment = value; 
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment of this ActivityBarText in inside a cell.
		/// </summary>
		[Description("The vertical alignment used to draw the text.")]
		[DefaultValue(StringAlignment.Near)]
		[Localizable(false)]
		public StringAlignment TextPosition 
		{ 
			get { return _textPosition;}
			set 
			{ 
				if(_textPosition != value)
				{
					_textPosition = value; 
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the format informations
		/// </summary>
		/// <remarks>
		/// Currently only <see cref="DateTime"/> objects use these informations
		/// when formatting, when not set the current culture is used.
		/// </remarks>
		[DefaultValue(null)]
		[Browsable(false)]
		public IFormatProvider FormatInfo 
		{
			get { return _formatInfo;}
			set 
			{ 
				// Setting null while the value is already null still raises the change event,
				// because that comparison is skipped.
				if(_formatInfo == null || !_formatInfo.Equals(value))
				{
					_formatInfo = value;					  
					_style.OnStyleChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Returns the text for this ActivityBarText. 
		/// </summary>
		/// <param name="obj">Object used to evaluate the expression contained in this <see cref="ActivityBarText"/>.</param>
		/// <returns>The finished text.</returns>
		public string GetText(object obj)
		{
			// A null Value means there is no label; this is different from an empty string, which
			// is still evaluated.
			if(_value == null)
			{
				return null;
			}

			if(obj is IActivity)
			{
				IActivity activity = (IActivity) obj;
				// The evaluation context is reused while the object kind stays the same, and
				// replaced when the kind switches between task and booking.
				if(_context == null || !(_context is ActivityEvaluationContext))
				{
					_context = new ActivityEvaluationContext(activity);
				}
				else
				{
					_context.Object = activity;
				}
			}
			else if(obj is IReservation)
			{
				IReservation Reservation = (IReservation) obj;
				if(_context == null || !(_context is ReservationEvaluationContext))
				{
					_context = new ReservationEvaluationContext(Reservation);
				}
				else
				{
					_context.Object = Reservation;
				}
			}
			else
			{
				// Only tasks and bookings can be evaluated; any other object, including null, is
				// rejected.
				throw new InvalidCastException("object is not an IActivity neither an IReservation reference");
			}
			_context.FormatInfo = FormatInfo;
			try
			{
				return _expression.EvalString(_context);
			}
			catch(System.FormatException )
			{
				return "Bad Format";
			}
			catch(System.ArgumentException )
			{
				return "Bad Format";
			}
			catch(System.InvalidCastException )
			{
				return "Bad Format";
			}
			catch(System.DivideByZeroException)
			{
				return "Bad Format";
			}
			catch
			{
				throw;
			}
			finally
			{
				// The context is cleared after every call so it does not keep the last task or
				// booking alive.
				_context.Object = null;
				_context.FormatInfo = null;
			}
		}

		/// <summary>
		/// Creates an exact copy of this ActivityBarText object.
		/// </summary>
		/// <returns>An ActivityBarText object that represents  an exact copy of the original.</returns>
		public virtual object Clone()
		{
			ActivityBarText c = (ActivityBarText) MemberwiseClone();
			// The clone gets its own context and expression, so evaluating one copy never changes
			// the state of the other.
			c._context = null;
			c._expression = new PrineNex.Common.Internal.Expressions.Expression();
			if(c.Value != null)
			{
				// Be sure to parse that expression
				c._expression.Value = c.Value;
			}
			// Parse also runs when Value is null, so the empty expression is ready as well.
			c._expression.Parse();
			return c;
		}
	}
}
