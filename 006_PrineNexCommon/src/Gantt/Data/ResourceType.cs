namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Global resource type. 
	/// </summary>
	/// <remarks>
	/// Work resources are not consummable, material are.
	/// </remarks>
	public enum ResourceType
	{
		/// <summary>
		/// Human resource.
		/// </summary>
		Work,

		/// <summary>
		/// Material based resource (bricks, steel etc.).
		/// </summary>
		Material
	}
}
