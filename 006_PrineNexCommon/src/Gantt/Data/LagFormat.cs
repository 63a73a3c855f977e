namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Specifies the way a lag is expressed.
	/// </summary>
	public enum LagFormat
	{
		/// <summary>
		/// days.
		/// </summary>
		Duration,

		/// <summary>
		/// Days, based on elapsed days rather than duration (calendar days).
		/// </summary>
		EllapsedDuration,

		/// <summary>
		/// %.
		/// </summary>
		Percentage,

		/// <summary>
		/// Percentage, based on the elapsed days 
		/// rather than duration (that accounts for non-working days).
		/// </summary>
		EllapsedPercentage
	}
}
