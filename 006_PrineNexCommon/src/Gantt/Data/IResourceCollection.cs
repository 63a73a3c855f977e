using System;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Collection of resources.
	/// </summary>
	public interface IResourceCollection : ICollection<IResource>
	{
		/// <summary>
		/// Gets the resource owning this collection.
		/// </summary>
		IResource Resource
		{
			// The owning resource, whose ChildResources is this collection.
			get;
		}

		/// <summary>
		/// Gets the Gantt model.
		/// </summary>
		IGanttModel GanttModel
		{
			get;
		}

		/// <summary>
		/// Gets the resource at the given index.
		/// </summary>
		/// <param name="index">Index.</param>
		IResource this[int index]
		{
			// The index is a position among direct children only.
			get;
		}

		/// <summary>
		/// Adds the given resources.
		/// </summary>
		/// <param name="resources">Resources.</param>
		void AddRange(IResource[] resources);

		/// <summary>
		/// Returns the index of the given resource.
		/// </summary>
		/// <param name="resource">Resource.</param>
		/// <returns>Index.</returns>
		int IndexOf(IResource resource);

		/// <summary>
		/// Inserts a resource at the given index.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="resource">Resource.</param>
		void Insert(int index, IResource resource);

		/// <summary>
		/// Inserts resources at the given index.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="resources">Resources.</param>
		void InsertRange(int index, IResource[] resources);

		/// <summary>
		/// Removes a range of resources.
		/// </summary>
		/// <param name="index">First index.</param>
		/// <param name="count">Number of resources.</param>
		void RemoveRange(int index, int count);
	}
}
