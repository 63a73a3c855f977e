using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The child resources of a resource, or the top-level resources of a model. Changes go
	/// through the model events (ResourcesChanging then ResourcesChanged), so the model
	/// validates, indexes and can cancel them; the children of a resource that is not in a model
	/// change silently.
	/// </summary>
	public class BaseResourceCollection : IResourceCollection
	{
		private readonly BaseGanttModel _model;
		private readonly BaseResource _owner;
		private readonly List<IResource> _list = new List<IResource>();

		/// <summary>
		/// Creates the top-level resource collection of a model.
		/// </summary>
		public BaseResourceCollection(BaseGanttModel model)
		{
			_model = model;
		}

		/// <summary>
		/// Creates the child resource collection of a resource.
		/// </summary>
		public BaseResourceCollection(BaseResource owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Gets the list behind the collection; changing it raises no event.
		/// </summary>
		internal List<IResource> InnerList
		{
			get { return _list; }
		}

		/// <summary>
		/// Gets the resource owning this collection, or null for the top-level resources.
		/// </summary>
		public IResource Resource
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets the model of the collection.
		/// </summary>
		public IGanttModel GanttModel
		{
			get { return _owner != null ? _owner.GanttModel : _model; }
		}

		private BaseGanttModel Model
		{
			get { return _owner != null ? _owner.Model : _model; }
		}

		// The top-level collection always notifies; a child collection only when its owner is in the model.
		private bool Notifies
		{
			get { return _owner == null || _owner.IsInModel; }
		}

		public IResource this[int index]
		{
			get { return _list[index]; }
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(IResource resource)
		{
			InsertRange(_list.Count, new IResource[] { resource });
		}

		public void AddRange(IResource[] resources)
		{
			InsertRange(_list.Count, resources);
		}

		public void Insert(int index, IResource resource)
		{
			InsertRange(index, new IResource[] { resource });
		}

		public void InsertRange(int index, IResource[] resources)
		{
			if (resources == null)
				throw new ArgumentNullException("resources");
			if (index < 0 || index > _list.Count)
				throw new ArgumentOutOfRangeException("index");
			if (resources.Length == 0)
				return;
			foreach (IResource resource in resources)
			{
				BaseResource a = resource as BaseResource;
				if (a == null)
					throw new ArgumentException("Only resources created by the model can be added.");
				if (a.Model != Model)
					throw new ArgumentException("The resource belongs to another model: import it first.");
				if (a.Parent != null || _list.Contains(a) || (a.IsInModel && Notifies))
					throw new InvalidOperationException("The resource already belongs to a collection.");
			}
			ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(ResourcesAction.Add, _owner, index, resources);
			if (Notifies)
			{
				Model.OnResourcesChanging(e);
				if (e.Cancel)
					return;
			}
			_list.InsertRange(index, resources);
			foreach (BaseResource a in resources)
				a.SetParent(_owner);
			if (Notifies)
				Model.OnResourcesChanged(e);
		}

		public bool Remove(IResource resource)
		{
			int index = _list.IndexOf(resource);
			if (index == -1)
				return false;
			int count = _list.Count;
			RemoveRange(index, 1);
			return _list.Count < count;
		}

		public void RemoveRange(int index, int count)
		{
			if (index < 0 || count < 0 || index + count > _list.Count)
				throw new ArgumentOutOfRangeException("index");
			if (count == 0)
				return;
			IResource[] removed = _list.GetRange(index, count).ToArray();
			ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(ResourcesAction.Delete, _owner, index, removed);
			if (Notifies)
			{
				Model.OnResourcesChanging(e);
				if (e.Cancel)
					return;
			}
			_list.RemoveRange(index, count);
			foreach (BaseResource a in removed)
				a.SetParent(null);
			if (Notifies)
				Model.OnResourcesChanged(e);
		}

		public void Clear()
		{
			RemoveRange(0, _list.Count);
		}

		/// <summary>
		/// Moves a resource to another position within this collection.
		/// </summary>
		public void Move(int oldIndex, int newIndex)
		{
			if (oldIndex < 0 || oldIndex >= _list.Count)
				throw new ArgumentOutOfRangeException("oldIndex");
			if (newIndex < 0 || newIndex >= _list.Count)
				throw new ArgumentOutOfRangeException("newIndex");
			if (oldIndex == newIndex)
				return;
			IResource resource = _list[oldIndex];
			ResourcesChangeEventArgs e = new ResourcesChangeEventArgs(resource, _owner, oldIndex, _owner, newIndex);
			if (Notifies)
			{
				Model.OnResourcesChanging(e);
				if (e.Cancel)
					return;
			}
			_list.RemoveAt(oldIndex);
			_list.Insert(newIndex, resource);
			if (Notifies)
				Model.OnResourcesChanged(e);
		}

		public int IndexOf(IResource resource)
		{
			return _list.IndexOf(resource);
		}

		public bool Contains(IResource resource)
		{
			return _list.Contains(resource);
		}

		public void CopyTo(IResource[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		public IEnumerator<IResource> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
