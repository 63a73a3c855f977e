using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Specifies the reason for a value changed event.
	/// </summary>
	[Serializable()]
	public enum ValueChangedReason
	{
		/// <summary>
		/// The change is due to some external editing (external form).
		/// </summary>
		UITypeEditor,

		/// <summary>
		/// The change is due to using up or down button.
		/// </summary>
		UpDownButton,

		/// <summary>
		/// The change is due to the mouse wheel scrolling.
		/// </summary>
		MouseWheel,

		/// <summary>
		/// The change is due to the arrow keys.
		/// </summary>
		ArrowKeys,

		/// <summary>
		/// The change is due to the validation of new value.
		/// </summary>
		Validation,

		/// <summary>
		/// The change is due to the return key.
		/// </summary>
		Return,

		/// <summary>
		/// No specific reason for the change.
		/// </summary>
		Unknown
	}
}
