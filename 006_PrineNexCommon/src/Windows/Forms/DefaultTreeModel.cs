using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// A tree model holding its nodes: any objects, each at most once. The null node is the
	/// invisible root whose children are the top-level nodes. A new model is empty.
	/// </summary>
	public class DefaultTreeModel : ITreeModel
	{
		private readonly Dictionary<object, List<object>> _children = new Dictionary<object, List<object>>();
		private readonly Dictionary<object, object> _parents = new Dictionary<object, object>();
		private readonly List<object> _roots = new List<object>();

		/// <summary>
		/// Occurs when nodes are added or removed.
		/// </summary>
		public event TreeModelChangeEventHandler TreeModelChanged;

		/// <summary>
		/// Adds a node as the last child of a parent node (null for a top-level node).
		/// </summary>
		public void Add(object parent, object node)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			if (Contains(node))
				throw new ArgumentException("The node is already in the model.", "node");
			if (parent != null && !Contains(parent))
				throw new ArgumentException("The parent is not in the model.", "parent");
			List<object> siblings = GetList(parent, true);
			siblings.Add(node);
			_parents[node] = parent;
			OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, parent, siblings.Count - 1, new object[] { node }));
		}

		/// <summary>
		/// Removes a node with its descendants.
		/// </summary>
		public void Remove(object node)
		{
			if (!Contains(node))
				return;
			object parent = _parents[node];
			List<object> siblings = GetList(parent, false);
			int index = siblings.IndexOf(node);
			siblings.RemoveAt(index);
			Forget(node);
			OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, parent, index, new object[] { node }));
		}

		private void Forget(object node)
		{
			List<object> children;
			if (_children.TryGetValue(node, out children))
			{
				foreach (object child in children)
					Forget(child);
				_children.Remove(node);
			}
			_parents.Remove(node);
		}

		private List<object> GetList(object parent, bool create)
		{
			if (parent == null)
				return _roots;
			List<object> list;
			if (!_children.TryGetValue(parent, out list) && create)
			{
				list = new List<object>();
				_children[parent] = list;
			}
			return list;
		}

		/// <summary>
		/// Raises the TreeModelChanged event.
		/// </summary>
		protected virtual void OnTreeModelChanged(TreeModelChangeEventArgs e)
		{
			if (TreeModelChanged != null)
				TreeModelChanged(this, e);
		}

		public object GetChild(object node, int index)
		{
			List<object> list = GetList(node, false);
			if (list == null || index < 0 || index >= list.Count)
				throw new ArgumentOutOfRangeException("index");
			return list[index];
		}

		public int GetChildCount(object node)
		{
			List<object> list = GetList(node, false);
			return list == null ? 0 : list.Count;
		}

		public bool IsLeaf(object node)
		{
			return GetChildCount(node) == 0;
		}

		public object GetParent(object node)
		{
			object parent;
			return node != null && _parents.TryGetValue(node, out parent) ? parent : null;
		}

		public int GetIndexOfChild(object parent, object child)
		{
			List<object> list = GetList(parent, false);
			return list == null ? -1 : list.IndexOf(child);
		}

		public bool Contains(object node)
		{
			return node != null && _parents.ContainsKey(node);
		}
	}
}
