namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// Specifies how the activities are laid out in the sheet.
	/// </summary>
	public enum ActivityLayoutStyle
	{
		/// <summary>
		/// Simple. Activities are placed linearly, limited by their assignments.
		/// </summary>
		Simple,

		/// <summary>
		/// Cascade. Standard mode.
		/// </summary>
		Cascade,

		/// <summary>
		/// Fancy. Avoids as much as possible to put a reservation above an 
		/// activity or another reservation whereas some space is available.
		/// </summary>
		Pretty
	}
}
