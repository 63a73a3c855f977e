using System;
using System.ComponentModel;
using System.Windows.Forms;
using PrineNex.Common.Util;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Represents a Windows <see cref="GenericValueEditor"/> control that 
	/// enables to edit time span values.
	/// </summary>
	[DefaultEvent("ValueChanged"),
		DefaultProperty("Value"),
		Description("Displays an up-down control that enables to edit TimeSpan values.")]
	public class TimeSpanUpDown : GenericValueEditor
	{
		/// <summary>
		/// Both the starting value and the step are one day.
		/// </summary>
		private static readonly TimeSpan _defaultValue = new TimeSpan(1, 0, 0, 0);

		private static readonly TimeSpan _defaultIncrement = new TimeSpan(1, 0, 0, 0);

		/// <summary>
		/// Set on any text change so a button click first commits typed text before stepping from
		/// it.
		/// </summary>
		private bool _userEdit;

		private TimeSpan _increment = _defaultIncrement;

		/// <summary>
		/// Creates a new instance of the TimeSpanUpDown.
		/// </summary>
		public TimeSpanUpDown()
			: base()
		{
			EditedType = typeof (TimeSpan);

			ShowUpDownButton = true;

			Converter = new PrettyTimeSpanConverter();

			Value = _defaultValue;

			// The handler is attached after the initial Value is assigned, so _userEdit starts
			// false unless setting Value raises no TextChanged.
			TextChanged +=new EventHandler(TextHasChanged);
		}

		private void TextHasChanged(object sender, EventArgs e)
		{
			_userEdit = true;
		}
	
		/// <summary>
		/// Gets or Sets the value to increment or decrement at each button click.
		/// <remarks>
		/// Defaulted to one day.
		/// </remarks>
		/// </summary>
		[Category("Data"),
			Browsable(true),
			Description("Indicates the value to increment or decrement at each button click.")]
		public TimeSpan Increment
		{
			get{return _increment;}
			set{_increment = value;}
		}

		private void ResetIncrement()
		{	
			Increment = _defaultIncrement;
		}

		/// <summary>
		/// Designer hook that writes Increment to generated code only when it differs from one day;
		/// ResetIncrement restores it.
		/// </summary>
		private bool ShouldSerializeIncrement()
		{
			return !_increment.Equals(_defaultIncrement);
		}

		protected override void OnUpButtonClick(EventArgs e)
		{
			base.OnUpButtonClick(e);
			if(_userEdit)
				CommitText(ValueChangedReason.UpDownButton);
			TimeSpan value = (TimeSpan)Value;
			Value = value.Add(_increment);
			// Cleared after assigning Value because that assignment may raise TextChanged and set
			// the flag again.
			_userEdit = false;
		}

		protected override	void OnDownButtonClick(EventArgs e)
		{
			base.OnDownButtonClick(e);
			if(_userEdit)
				CommitText(ValueChangedReason.UpDownButton);

			TimeSpan value = (TimeSpan)Value;
			value = value.Subtract(_increment);
			
			// Stepping down is floored at zero, so durations never become negative through the
			// buttons. For example, 12 hours minus 1 day gives 0.
			if(value.Ticks < 0)
				value = TimeSpan.Zero;

			Value = value;
			_userEdit = false;
		}
	}
}
