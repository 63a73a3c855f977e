using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// The custom properties a model adds to one kind of Gantt object. Any change raises
	/// CollectionChanged.
	/// </summary>
	public class CustomPropertyDescriptorCollection : Collection<PropertyDescriptor>
	{
		private readonly Type _componentType;

		/// <summary>
		/// Occurs when a property is added, removed or replaced, or the collection is cleared.
		/// </summary>
		public event EventHandler CollectionChanged;

		/// <summary>
		/// Initializes a new instance for the properties of the given component type.
		/// </summary>
		/// <param name="componentType">The type the properties are added to.</param>
		public CustomPropertyDescriptorCollection(Type componentType)
		{
			_componentType = componentType;
		}

		/// <summary>
		/// Gets the type the properties are added to.
		/// </summary>
		public Type ComponentType
		{
			get { return _componentType; }
		}

		/// <summary>
		/// Gets the property with the given name, or null.
		/// </summary>
		public PropertyDescriptor this[string name]
		{
			get
			{
				foreach (PropertyDescriptor pd in this)
				{
					if (pd.Name == name)
						return pd;
				}
				return null;
			}
		}

		protected override void InsertItem(int index, PropertyDescriptor item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			if (this[item.Name] != null)
				throw new ArgumentException("A property with the same name already exists: " + item.Name);
			base.InsertItem(index, item);
			OnCollectionChanged(EventArgs.Empty);
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			OnCollectionChanged(EventArgs.Empty);
		}

		protected override void SetItem(int index, PropertyDescriptor item)
		{
			base.SetItem(index, item);
			OnCollectionChanged(EventArgs.Empty);
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			OnCollectionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Raises the CollectionChanged event.
		/// </summary>
		protected virtual void OnCollectionChanged(EventArgs e)
		{
			if (CollectionChanged != null)
				CollectionChanged(this, e);
		}
	}
}
