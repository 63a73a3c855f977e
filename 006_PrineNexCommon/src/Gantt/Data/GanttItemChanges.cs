using System;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// One kind of model item (activities, resources, constraints or reservations): how the
	/// events of its changes are built and read, and raised through the model. The items and
	/// collections of the model share their change logic through it; <see cref="GanttItemKinds"/>
	/// holds one for each kind.
	/// </summary>
	internal sealed class GanttItemChanges<TItem, TArgs>
		where TItem : class
		where TArgs : EventArgs
	{
		private readonly Func<TItem, string, object, object, TArgs> _propertyChange;
		private readonly Func<bool, TItem, int, TItem[], TArgs> _itemsChange;
		private readonly Func<TItem, TItem, int, int, TArgs> _moveChange;
		private readonly Func<TArgs, bool> _isCancelled;
		private readonly Func<TArgs, object> _newValue;
		private readonly Action<BaseGanttModel, TArgs> _changing;
		private readonly Action<BaseGanttModel, TArgs> _changed;

		public GanttItemChanges(string singular, string plural,
			Func<TItem, string, object, object, TArgs> propertyChange,
			Func<bool, TItem, int, TItem[], TArgs> itemsChange,
			Func<TItem, TItem, int, int, TArgs> moveChange,
			Func<TArgs, bool> isCancelled, Func<TArgs, object> newValue,
			Action<BaseGanttModel, TArgs> changing, Action<BaseGanttModel, TArgs> changed)
		{
			Singular = singular;
			Plural = plural;
			_propertyChange = propertyChange;
			_itemsChange = itemsChange;
			_moveChange = moveChange;
			_isCancelled = isCancelled;
			_newValue = newValue;
			_changing = changing;
			_changed = changed;
		}

		/// <summary>
		/// Gets the name of one item, for messages ("activity").
		/// </summary>
		public string Singular { get; private set; }

		/// <summary>
		/// Gets the name of several items, for messages ("activities").
		/// </summary>
		public string Plural { get; private set; }

		/// <summary>
		/// Creates the event of a property change of an item.
		/// </summary>
		public TArgs PropertyChange(TItem item, string property, object value, object oldValue)
		{
			return _propertyChange(item, property, value, oldValue);
		}

		/// <summary>
		/// Creates the event of items added to (or removed from) a collection; the owner and index
		/// place them in a tree.
		/// </summary>
		public TArgs ItemsChange(bool added, TItem owner, int index, TItem[] items)
		{
			return _itemsChange(added, owner, index, items);
		}

		/// <summary>
		/// Creates the event of an item moved within the children of its owner (tree items only).
		/// </summary>
		public TArgs MoveChange(TItem item, TItem owner, int oldIndex, int newIndex)
		{
			if (_moveChange == null)
				throw new NotSupportedException("The " + Plural + " are not ordered.");
			return _moveChange(item, owner, oldIndex, newIndex);
		}

		/// <summary>
		/// Returns the item as one created by the given model; throws when another model, or none,
		/// created it.
		/// </summary>
		public BaseGanttItem<TItem, TArgs> CheckCreatedBy(TItem item, BaseGanttModel model)
		{
			BaseGanttItem<TItem, TArgs> created = item as BaseGanttItem<TItem, TArgs>;
			if (created == null)
				throw new ArgumentException("Only " + Plural + " created by the model can be added.");
			if (created.Model != model)
				throw new ArgumentException("The " + Singular + " belongs to another model: import it first.");
			return created;
		}

		public bool IsCancelled(TArgs e)
		{
			return _isCancelled(e);
		}

		/// <summary>
		/// Gets the value of a property change, which a Changing handler may have replaced.
		/// </summary>
		public object NewValue(TArgs e)
		{
			return _newValue(e);
		}

		/// <summary>
		/// Raises the Changing event of the model (its handlers may cancel the change).
		/// </summary>
		public void Changing(BaseGanttModel model, TArgs e)
		{
			_changing(model, e);
		}

		/// <summary>
		/// Raises the Changed event of the model.
		/// </summary>
		public void Changed(BaseGanttModel model, TArgs e)
		{
			_changed(model, e);
		}
	}

	/// <summary>
	/// The change events of each kind of model item.
	/// </summary>
	internal static class GanttItemKinds
	{
		public static readonly GanttItemChanges<IActivity, ActivitiesChangeEventArgs> Activities =
			new GanttItemChanges<IActivity, ActivitiesChangeEventArgs>("activity", "activities",
				(item, property, value, oldValue) => new ActivitiesChangeEventArgs(item, property, value, oldValue),
				(added, owner, index, items) => new ActivitiesChangeEventArgs(added ? ActivitiesAction.Add : ActivitiesAction.Delete, owner, index, items),
				(item, owner, oldIndex, newIndex) => new ActivitiesChangeEventArgs(item, owner, oldIndex, owner, newIndex),
				e => e.Cancel, e => e.Value, (model, e) => model.OnActivitiesChanging(e), (model, e) => model.OnActivitiesChanged(e));

		public static readonly GanttItemChanges<IResource, ResourcesChangeEventArgs> Resources =
			new GanttItemChanges<IResource, ResourcesChangeEventArgs>("resource", "resources",
				(item, property, value, oldValue) => new ResourcesChangeEventArgs(item, property, value, oldValue),
				(added, owner, index, items) => new ResourcesChangeEventArgs(added ? ResourcesAction.Add : ResourcesAction.Delete, owner, index, items),
				(item, owner, oldIndex, newIndex) => new ResourcesChangeEventArgs(item, owner, oldIndex, owner, newIndex),
				e => e.Cancel, e => e.Value, (model, e) => model.OnResourcesChanging(e), (model, e) => model.OnResourcesChanged(e));

		// Constraints and reservations are not in a tree: their changes have no owner, index or move.
		public static readonly GanttItemChanges<IConstraint, ConstraintsChangeEventArgs> Constraints =
			new GanttItemChanges<IConstraint, ConstraintsChangeEventArgs>("constraint", "constraints",
				(item, property, value, oldValue) => new ConstraintsChangeEventArgs(item, property, value, oldValue),
				(added, owner, index, items) => new ConstraintsChangeEventArgs(items, added ? ConstraintsAction.Add : ConstraintsAction.Delete),
				null,
				e => e.Cancel, e => e.Value, (model, e) => model.OnConstraintsChanging(e), (model, e) => model.OnConstraintsChanged(e));

		public static readonly GanttItemChanges<IReservation, ReservationsChangeEventArgs> Reservations =
			new GanttItemChanges<IReservation, ReservationsChangeEventArgs>("reservation", "reservations",
				(item, property, value, oldValue) => new ReservationsChangeEventArgs(item, property, value, oldValue),
				(added, owner, index, items) => new ReservationsChangeEventArgs(items, added ? ReservationsAction.Add : ReservationsAction.Delete),
				null,
				e => e.Cancel, e => e.Value, (model, e) => model.OnReservationsChanging(e), (model, e) => model.OnReservationsChanged(e));
	}
}
