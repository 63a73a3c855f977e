using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// All the constraints of a model. Changes go through the model events (ConstraintsChanging
	/// then ConstraintsChanged), so the model validates and can cancel them.
	/// </summary>
	public class BaseConstraintCollection : IConstraintCollection
	{
		private readonly BaseGanttModel _model;
		private readonly List<IConstraint> _list = new List<IConstraint>();

		/// <summary>
		/// Creates the constraint collection of a model.
		/// </summary>
		public BaseConstraintCollection(BaseGanttModel model)
		{
			_model = model;
		}

		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(IConstraint constraint)
		{
			AddRange(new IConstraint[] { constraint });
		}

		public void AddRange(IConstraint[] constraints)
		{
			if (constraints == null)
				throw new ArgumentNullException("constraints");
			if (constraints.Length == 0)
				return;
			foreach (IConstraint constraint in constraints)
			{
				BaseConstraint c = constraint as BaseConstraint;
				if (c == null)
					throw new ArgumentException("Only constraints created by the model can be added.");
				if (c.GanttModel != _model)
					throw new ArgumentException("The constraint belongs to another model: import it first.");
			}
			ConstraintsChangeEventArgs e = new ConstraintsChangeEventArgs(constraints, ConstraintsAction.Add);
			_model.OnConstraintsChanging(e);
			if (e.Cancel)
				return;
			_list.AddRange(constraints);
			_model.OnConstraintsChanged(e);
		}

		public bool Remove(IConstraint constraint)
		{
			if (!_list.Contains(constraint))
				return false;
			return RemoveConstraints(new IConstraint[] { constraint }, true);
		}

		public void RemoveRange(IConstraint[] constraints)
		{
			if (constraints == null)
				throw new ArgumentNullException("constraints");
			List<IConstraint> present = new List<IConstraint>();
			foreach (IConstraint constraint in constraints)
			{
				if (_list.Contains(constraint) && !present.Contains(constraint))
					present.Add(constraint);
			}
			if (present.Count != 0)
				RemoveConstraints(present.ToArray(), true);
		}

		/// <summary>
		/// Removes constraints of the collection. When <paramref name="cancelable"/> is false no
		/// ConstraintsChanging event is raised: the removal follows another change (such as the
		/// deletion of their activities) and cannot be refused.
		/// </summary>
		/// <returns>Whether the constraints were removed.</returns>
		internal bool RemoveConstraints(IConstraint[] constraints, bool cancelable)
		{
			ConstraintsChangeEventArgs e = new ConstraintsChangeEventArgs(constraints, ConstraintsAction.Delete);
			if (cancelable)
			{
				_model.OnConstraintsChanging(e);
				if (e.Cancel)
					return false;
			}
			foreach (IConstraint constraint in constraints)
				_list.Remove(constraint);
			_model.OnConstraintsChanged(e);
			return true;
		}

		public void Clear()
		{
			if (_list.Count != 0)
				RemoveConstraints(_list.ToArray(), true);
		}

		public bool Contains(IConstraint constraint)
		{
			return _list.Contains(constraint);
		}

		public void CopyTo(IConstraint[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		public IEnumerator<IConstraint> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
