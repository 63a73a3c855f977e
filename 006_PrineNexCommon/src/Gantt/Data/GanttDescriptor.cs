using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Reads the properties of Gantt objects: their own properties plus the custom properties
	/// their model declares.
	/// </summary>
	public sealed class GanttDescriptor
	{
		private GanttDescriptor()
		{
		}

		/// <summary>
		/// Returns the properties of a Gantt object of the given base type (IActivity, IResource,
		/// IConstraint or IReservation), asking its model for the custom properties when the model
		/// provides them.
		/// </summary>
		internal static PropertyDescriptorCollection GetProperties(object component, Type baseType, IGanttModel model, Attribute[] attributes)
		{
			IPropertyDescriptorProvider provider = model as IPropertyDescriptorProvider;
			if (provider != null)
				return provider.GetProperties(baseType, component.GetType(), attributes);
			return TypeDescriptor.GetProperties(component.GetType(), attributes);
		}

		/// <summary>
		/// Returns the browsable Gantt properties of an object: those not marked
		/// <c>GanttProperty(false)</c>.
		/// </summary>
		/// <param name="component">An activity, resource, constraint, reservation or model.</param>
		/// <returns>The browsable Gantt properties.</returns>
		public static PropertyDescriptorCollection GetBrowsableProperties(object component)
		{
			PropertyDescriptorCollection all = TypeDescriptor.GetProperties(component, new Attribute[] { BrowsableAttribute.Yes });
			List<PropertyDescriptor> result = new List<PropertyDescriptor>(all.Count);
			foreach (PropertyDescriptor pd in all)
			{
				GanttPropertyAttribute attr = (GanttPropertyAttribute)pd.Attributes[typeof(GanttPropertyAttribute)];
				if (attr == null || attr.IsGanttProperty)
					result.Add(pd);
			}
			return new PropertyDescriptorCollection(result.ToArray());
		}
	}
}
