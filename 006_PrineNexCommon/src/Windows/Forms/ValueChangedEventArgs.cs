namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Defines the event delegate for the ValueChanged event
	/// </summary>
	/// <param name="sender">The sender</param>
	/// <param name="e">Information about the event</param>
	public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

	/// <summary>
	/// Provides data for the ValueChanged event: why the value has changed.
	/// </summary>
	public class ValueChangedEventArgs : System.EventArgs
	{
		private ValueChangedReason _reason;

		/// <summary>
		/// Initializes a new instance of the ValueChangedEventArgs class.
		/// </summary>
		/// <param name="reason">Why the value has changed.</param>
		public ValueChangedEventArgs(ValueChangedReason reason)
		{
			_reason = reason;
		}

		/// <summary>
		/// Gets why the value has changed.
		/// </summary>
		public ValueChangedReason Reason
		{
			get { return _reason; }
		}
	}
}
