using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// What the activities, resources, constraints and reservations of a
	/// <see cref="BaseGanttModel"/> share: the model they are created by, whether they have been
	/// added to it, property changes raised through the model (Changing, which may cancel the
	/// change or replace the value, then Changed) once they are in it, and property descriptors
	/// that include the custom properties of the model.
	/// </summary>
	/// <typeparam name="TItem">The interface of the item (<see cref="IActivity"/>, ...).</typeparam>
	/// <typeparam name="TArgs">The event data of its changes.</typeparam>
	public abstract class BaseGanttItem<TItem, TArgs> : ICustomTypeDescriptor
		where TItem : class
		where TArgs : EventArgs
	{
		private BaseGanttModel _model;
		private bool _inModel;
		private readonly GanttItemChanges<TItem, TArgs> _changes;

		internal BaseGanttItem(BaseGanttModel model, GanttItemChanges<TItem, TArgs> changes)
		{
			_model = model;
			_changes = changes;
		}

		internal BaseGanttModel Model
		{
			get { return _model; }
		}

		internal void SetModelInternal(BaseGanttModel model)
		{
			_model = model;
		}

		internal void SetInModel(bool inModel)
		{
			_inModel = inModel;
		}

		/// <summary>
		/// Gets the model of the item.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		/// <summary>
		/// Gets whether the item has been added to its model.
		/// </summary>
		[Browsable(false)]
		[GanttProperty(false)]
		public bool IsInModel
		{
			get { return _inModel; }
		}

		/// <summary>
		/// Sets a property, raising its change through the model.
		/// </summary>
		/// <returns>False when the value is unchanged or a handler has cancelled the change.</returns>
		protected bool SetProperty<T>(ref T field, T value, string property)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;
			TArgs e = _changes.PropertyChange(this as TItem, property, value, field);
			RaiseChanging(e);
			if (_changes.IsCancelled(e))
				return false;
			field = (T)_changes.NewValue(e);
			RaiseChanged(e);
			return true;
		}

		/// <summary>
		/// Raises the Changing event through the model when the item is in the model.
		/// </summary>
		protected void RaiseChanging(TArgs e)
		{
			if (_inModel)
				_changes.Changing(_model, e);
		}

		/// <summary>
		/// Raises the Changed event through the model when the item is in the model.
		/// </summary>
		protected void RaiseChanged(TArgs e)
		{
			if (_inModel)
				_changes.Changed(_model, e);
		}

		#region ICustomTypeDescriptor: the properties include the custom properties of the model

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return GanttDescriptor.GetProperties(this, typeof(TItem), _model, null);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			return GanttDescriptor.GetProperties(this, typeof(TItem), _model, attributes);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		#endregion
	}

	/// <summary>
	/// An item of a tree of the model (an activity or a resource): it has a parent item, or none
	/// at the top level.
	/// </summary>
	public abstract class BaseGanttTreeItem<TItem, TArgs> : BaseGanttItem<TItem, TArgs>
		where TItem : class
		where TArgs : EventArgs
	{
		private BaseGanttTreeItem<TItem, TArgs> _parent;

		internal BaseGanttTreeItem(BaseGanttModel model, GanttItemChanges<TItem, TArgs> changes) : base(model, changes)
		{
		}

		internal BaseGanttTreeItem<TItem, TArgs> ParentItem
		{
			get { return _parent; }
		}

		internal void SetParent(BaseGanttTreeItem<TItem, TArgs> parent)
		{
			_parent = parent;
		}

		/// <summary>
		/// Called when items have been added to or removed from the children.
		/// </summary>
		internal virtual void OnChildrenChanged()
		{
		}
	}
}
