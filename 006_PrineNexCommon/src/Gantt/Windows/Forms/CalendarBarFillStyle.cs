namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Represents the fill styles available for calendar bars.
	/// </summary>
	public enum CalendarBarFillStyle
	{
		/// <summary>
		/// Hatched background. Only available with GDI+.
		/// </summary>
		Hatch,

		/// <summary>
		/// Solid background with the default background color.
		/// </summary>
		Solid
	}
}
