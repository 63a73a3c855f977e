namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The child resources of a resource, or the top-level resources of a model. Changes go
	/// through the model events (ResourcesChanging then ResourcesChanged), so the model
	/// validates, indexes and can cancel them; the children of a resource that is not in a model
	/// change silently.
	/// </summary>
	public class BaseResourceCollection : BaseGanttTreeCollection<IResource, ResourcesChangeEventArgs>, IResourceCollection
	{
		/// <summary>
		/// Creates the top-level resource collection of a model.
		/// </summary>
		public BaseResourceCollection(BaseGanttModel model) : base(model, null, GanttItemKinds.Resources)
		{
		}

		/// <summary>
		/// Creates the child resource collection of a resource.
		/// </summary>
		public BaseResourceCollection(BaseResource owner) : base(null, owner, GanttItemKinds.Resources)
		{
		}

		/// <summary>
		/// Gets the resource owning this collection, or null for the top-level resources.
		/// </summary>
		public IResource Resource
		{
			get { return Owner; }
		}
	}
}
