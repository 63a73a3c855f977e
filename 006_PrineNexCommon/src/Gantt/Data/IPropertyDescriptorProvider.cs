using System;
using System.ComponentModel;

namespace PrineNex.Common.Gantt.Data
{
	/// <summary>
	/// Provides property descriptors.
	/// </summary>
	public interface IPropertyDescriptorProvider
	{
		/// <summary>
		/// Returns the property descriptors.
		/// </summary>
		/// <param name="baseType">Base type.</param>
		/// <param name="type">Type.</param>
		/// <param name="attrs">Attribute filter.</param>
		/// <returns>Property descriptors.</returns>
		PropertyDescriptorCollection GetProperties(Type baseType, Type type, Attribute[] attrs);
	}
}
