using System.ComponentModel;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// Minimal type-descriptor context that carries only an instance and a property descriptor; it
	/// has no container, no services, and it never vetoes or records component changes.
	/// </summary>
	internal class InternalDescriptorContext : ITypeDescriptorContext
	{
		private object _instance;
		private PropertyDescriptor _pd;

		public InternalDescriptorContext() {}

		public InternalDescriptorContext(object instance, PropertyDescriptor pd)
		{
			_instance = instance;
			_pd = pd;
		}

		/// <summary>
		/// Clears both references so a reused context does not keep the last instance alive.
		/// </summary>
		public void ResetValues()
		{
			_instance = null;
			_pd = null;
		}

		public void SetValues(object instance, PropertyDescriptor pd)
		{
			_instance = instance;
			_pd = pd;
		}

		public void OnComponentChanged() {}

		public IContainer Container
		{
			get{return null;}
		}

		/// <summary>
		/// Returning true tells callers that the change may proceed, because no change service
		/// is available here to veto it.
		/// </summary>
		public bool OnComponentChanging()
		{
			return true;
		}

		public object Instance
		{
			get{return _instance;}
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get{return _pd;}
		}

		public object GetService(System.Type serviceType)
		{
			return null;
		}
	}
}
