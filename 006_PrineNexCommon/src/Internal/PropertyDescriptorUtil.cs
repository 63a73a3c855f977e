using System.ComponentModel;

namespace PrineNex.Common.Internal
{
	/// <summary>
	/// Helpers reading properties through their descriptors.
	/// </summary>
	internal static class PropertyDescriptorUtil
	{
		/// <summary>
		/// Returns whether the property cannot be set on the given object: the property itself is
		/// read-only, or the object is marked read-only.
		/// </summary>
		public static bool IsPropertyReadOnly(PropertyDescriptor descriptor, object component)
		{
			if (descriptor.IsReadOnly)
				return true;
			if (component == null)
				return false;
			ReadOnlyAttribute readOnly = (ReadOnlyAttribute)TypeDescriptor.GetAttributes(component)[typeof(ReadOnlyAttribute)];
			return readOnly != null && readOnly.IsReadOnly;
		}

		/// <summary>
		/// Returns the identifier of a row group: the text of its ID property, or null when it has
		/// none.
		/// </summary>
		public static string GetGroupID(object group)
		{
			if (group == null)
				return null;
			PropertyDescriptor id = TypeDescriptor.GetProperties(group)["ID"];
			if (id == null)
				return null;
			object value = id.GetValue(group);
			return value != null ? value.ToString() : null;
		}
	}
}
