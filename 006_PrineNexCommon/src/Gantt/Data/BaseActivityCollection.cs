using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The child activities of an activity, or the top-level activities of a model. Changes go
	/// through the model events (ActivitiesChanging then ActivitiesChanged), so the model
	/// validates, indexes and can cancel them; the children of an activity that is not in a model
	/// change silently.
	/// </summary>
	public class BaseActivityCollection : IActivityCollection
	{
		private readonly BaseGanttModel _model;
		private readonly BaseActivity _owner;
		private readonly List<IActivity> _list = new List<IActivity>();

		/// <summary>
		/// Creates the top-level activity collection of a model.
		/// </summary>
		public BaseActivityCollection(BaseGanttModel model)
		{
			_model = model;
		}

		/// <summary>
		/// Creates the child activity collection of an activity.
		/// </summary>
		public BaseActivityCollection(BaseActivity owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// Gets the list behind the collection; changing it raises no event.
		/// </summary>
		internal List<IActivity> InnerList
		{
			get { return _list; }
		}

		/// <summary>
		/// Gets the activity owning this collection, or null for the top-level activities.
		/// </summary>
		public IActivity Activity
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

		public IActivity this[int index]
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

		public void Add(IActivity activity)
		{
			InsertRange(_list.Count, new IActivity[] { activity });
		}

		public void AddRange(IActivity[] activities)
		{
			InsertRange(_list.Count, activities);
		}

		public void Insert(int index, IActivity activity)
		{
			InsertRange(index, new IActivity[] { activity });
		}

		public void InsertRange(int index, IActivity[] activities)
		{
			if (activities == null)
				throw new ArgumentNullException("activities");
			if (index < 0 || index > _list.Count)
				throw new ArgumentOutOfRangeException("index");
			if (activities.Length == 0)
				return;
			foreach (IActivity activity in activities)
			{
				BaseActivity a = activity as BaseActivity;
				if (a == null)
					throw new ArgumentException("Only activities created by the model can be added.");
				if (a.Model != Model)
					throw new ArgumentException("The activity belongs to another model: import it first.");
				if (a.Parent != null || _list.Contains(a) || (a.IsInModel && Notifies))
					throw new InvalidOperationException("The activity already belongs to a collection.");
			}
			ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(ActivitiesAction.Add, _owner, index, activities);
			if (Notifies)
			{
				Model.OnActivitiesChanging(e);
				if (e.Cancel)
					return;
			}
			_list.InsertRange(index, activities);
			foreach (BaseActivity a in activities)
				a.SetParent(_owner);
			if (Notifies)
				Model.OnActivitiesChanged(e);
			if (_owner != null)
				_owner.OnActivityCollectionChanged();
		}

		public bool Remove(IActivity activity)
		{
			int index = _list.IndexOf(activity);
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
			IActivity[] removed = _list.GetRange(index, count).ToArray();
			ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(ActivitiesAction.Delete, _owner, index, removed);
			if (Notifies)
			{
				Model.OnActivitiesChanging(e);
				if (e.Cancel)
					return;
			}
			_list.RemoveRange(index, count);
			foreach (BaseActivity a in removed)
				a.SetParent(null);
			if (Notifies)
				Model.OnActivitiesChanged(e);
			if (_owner != null)
				_owner.OnActivityCollectionChanged();
		}

		public void Clear()
		{
			RemoveRange(0, _list.Count);
		}

		/// <summary>
		/// Moves an activity to another position within this collection.
		/// </summary>
		public void Move(int oldIndex, int newIndex)
		{
			if (oldIndex < 0 || oldIndex >= _list.Count)
				throw new ArgumentOutOfRangeException("oldIndex");
			if (newIndex < 0 || newIndex >= _list.Count)
				throw new ArgumentOutOfRangeException("newIndex");
			if (oldIndex == newIndex)
				return;
			IActivity activity = _list[oldIndex];
			ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(activity, _owner, oldIndex, _owner, newIndex);
			if (Notifies)
			{
				Model.OnActivitiesChanging(e);
				if (e.Cancel)
					return;
			}
			_list.RemoveAt(oldIndex);
			_list.Insert(newIndex, activity);
			if (Notifies)
				Model.OnActivitiesChanged(e);
		}

		public int IndexOf(IActivity activity)
		{
			return _list.IndexOf(activity);
		}

		public bool Contains(IActivity activity)
		{
			return _list.Contains(activity);
		}

		public void CopyTo(IActivity[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		public IEnumerator<IActivity> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
