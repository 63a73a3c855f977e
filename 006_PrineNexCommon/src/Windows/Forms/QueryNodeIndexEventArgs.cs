using System;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// This class holds informations about index of a child. It's passed by QueryNodeIndexEvent.		
	/// </summary>
	/// <remarks>
	/// For more information look at the QueryNodeIndexEvent.
	/// </remarks>
	public class QueryNodeIndexEventArgs : EventArgs
	{
		private object _parent;		
		private object _child;	
		private int _index;
		/// <summary>
		/// Internal so one instance can be filled with Initialize and reused for each query.
		/// </summary>
		internal QueryNodeIndexEventArgs()
		{
		}

		internal void Initialize(object parent, object child, int index)
		{
			_parent = parent;
			_child = child;
			_index = index;
		}

		/// <summary>
		/// Drops the parent and child references after a query; Index keeps its last value.
		/// </summary>
		internal void Clean()
		{
			_parent = _child = null;
		}

		/// <summary>
		/// Return the parent for the child.
		/// </summary>
		/// <remarks>
		/// If parent is null, child is hook to tree root. In this case get or set index will not have any effect.
		/// </remarks>
		public object Parent
		{
			get
			{
				return _parent;
			}
		}
		
		/// <summary>
		/// Return child.
		/// </summary>
		public object Child
		{
			get
			{
				return _child;
			}
		}
		
		/// <summary>
		/// Get or set the index for child.
		/// </summary>
		/// <example>
		/// <code>
		///		private void model_QueryNodeIndex(object sender, QueryNodeIndexEventArgs e)
		///		{
		///			if (e.Child is CategoryData)
		///				e.Index = 0;
		///			else
		///				e.Index = 1;
		///		}
		/// </code>
		/// </example>
		public int Index
		{
			get
			{
				return _index;
			}
			// A handler sets this to choose the child's position under Parent; it has no effect
			// when Parent is null.
			set
			{
				_index = value;
			}
		}
	}
}
