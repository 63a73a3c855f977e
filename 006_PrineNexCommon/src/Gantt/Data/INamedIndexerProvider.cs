namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Provides access to values by name.
	/// </summary>
	public interface INamedIndexerProvider
	{
		/// <summary>
		/// Gets or sets the value with the given name.
		/// </summary>
		/// <param name="name">Name.</param>
		object this[string name]
		{
			// Values are keyed by name and typed as object, so callers must cast the result.
			get;
			set;
		}
	}
}
