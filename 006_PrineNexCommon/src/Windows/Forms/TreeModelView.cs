/*
 * Presents a filtered, grouped and reorderable view of an ITreeModel while itself implementing
 * ITreeModel. When no filter, group or pending rebuild is active, every query and change event
 * passes straight through to the wrapped model. Once mapping is needed, a private Tree of Node
 * objects is built from the model by PopulateNode and ordered by previously stored indices, and
 * all queries read from it. Setting a filter or group, or a change event from either, only sets
 * _forceMapping, so the rebuild happens lazily through ValidateView on the next query or model
 * event. Model events are translated by the Nodes* handlers into add, delete, move,
 * property-change or reset events that describe the view, falling back to a full invalidation
 * where grouping makes incremental updates hard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using PrineNex.Common.Internal;
using PrineNex.Common.Internal.Collections;

namespace PrineNex.Common.Windows.Forms
{
	/// <summary>
	/// A view on an ITreeModel object.
	/// </summary>
	public class TreeModelView: ITreeModel
	{
		#region Private data

		private ITreeModel _model;
		private IRowFilter _filter;
		private IRowGroup _group;

		/// <summary>
		/// Becomes true in RefreshView and stays true until ResetView, so once the view has been
		/// mapped it keeps answering from _tree.
		/// </summary>
		private bool _needsMapping;
		/// <summary>
		/// Marks a pending rebuild; ValidateView clears it and rebuilds _tree on the next query or
		/// model event.
		/// </summary>
		private bool _forceMapping;

		#endregion

		#region Constructors

		public TreeModelView(ITreeModel model): this(model, null, null)
		{
			
		}

		public TreeModelView(ITreeModel model, IRowFilter filter): this(model, null, filter)
		{

		}

		public TreeModelView(ITreeModel model, IRowGroup group): this(model, group, null)
		{
			
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the tree data provider.
		/// </summary>
		public ITreeModel TreeModel
		{
			get 
			{ 
				return _model; 
			}
			set
			{
				if (_model == null || _model != value)
				{
					// The Disposed handler moves from the old model to the new one, so disposing a
					// component model swaps in an empty model through DetachTreeModel.
					if (_model is IComponent)
						((IComponent)_model).Disposed -= DetachTreeModel;

					if (_model != null)
						_model.TreeModelChanged -= TreeModelHasChanged;

					// A null model is replaced by an empty DefaultTreeModel, so after the first
					// assignment _model is never null and the ITreeModel methods call it
					// unguarded.
					if (value == null)
						value = new DefaultTreeModel();

					_model = value;

					if (_model is IComponent)
						((IComponent)_model).Disposed += DetachTreeModel;

					_model.TreeModelChanged += TreeModelHasChanged;

					// notify objects of the view change (a new root)
					InvalidateView();
				}
			}
		}

		#endregion

		#region Tree Model

		/// <summary>
		/// Reference to the tree structure of the current view. It represents the mapping
		/// of the original tree data
		/// </summary>
		private Tree _tree = new Tree();

		/// <summary>
		/// Keeps track of the preferred index for the rows during drag and drop
		/// </summary>
		private Hashtable _preferredIndex = new Hashtable();

		/// <summary>
		/// Maps the string ID of each group seen by GetGroup to the group object, for FindGroup.
		/// </summary>
		private Hashtable _groupIDs = new Hashtable();
		/// <summary>
		/// Groups already registered by GetGroup, so each group's ID is computed only once until
		/// InvalidateView(true) or ResetView clears both sets.
		/// </summary>
		private HashSet _groups = new HashSet();

		/// <summary>
		/// One instance is reused for every QueryNodeIndex raise; InternalAddNode initializes it
		/// before the event and cleans it afterwards.
		/// </summary>
		private QueryNodeIndexEventArgs _queryNodeIndexArgs = new QueryNodeIndexEventArgs();

		/// <summary>
		/// Store the tree information to detect higher level changes (grouping changes)
		/// </summary>
		private class Node
		{
			public Node(object value)
			{
				_value = value;
			}

			public object Value
			{
				get { return _value; }
			}

			/// <summary>
			/// Null rather than an empty list when the node has no children; the removal methods
			/// restore null once the last child goes.
			/// </summary>
			public List<Node> Subnodes
			{
				get { return _subnodes; }
			}

			/// <summary>
			/// Returns null when there are no children, otherwise a snapshot of the child values,
			/// which survives later removals.
			/// </summary>
			public object[] SubnodeValues
			{
				get 
				{ 
					if (_subnodes == null)
						return null;

					object[] values = new object[_subnodes.Count];
					for(int i = 0; i < _subnodes.Count; i++)
					{
						values[i] = ((Node)_subnodes[i]).Value;
					}
					return values; 
				}
			}

			public Node Parent
			{
				get { return _parent; }
			}

			public void AddChild(int index, Node node)
			{
				if (_subnodes == null)
					_subnodes = new List<Node>();

				// Any index past the end appends, so a caller's index larger than Count does not
				// throw.
				if (index >= _subnodes.Count)
					_subnodes.Add(node);
				else
					_subnodes.Insert(index, node);

				node._parent = this;
			}

			public void RemoveChildAt(int index)
			{
				if (_subnodes != null)
				{
					_subnodes.RemoveAt(index);
					if (_subnodes.Count == 0)
						_subnodes = null;
				}
			}

			public void RemoveChild(Node node)
			{
				if (_subnodes != null)
				{
					_subnodes.Remove(node);
					if (_subnodes.Count == 0)
						_subnodes = null;
				}
			}

			public void RemoveChildren()
			{
				_subnodes = null;
			}

			private List<Node> _subnodes;
			private Node _parent;
			private object _value;
		}

		/// <summary>
		/// Stores the view structure
		/// </summary>
		private class Tree
		{
			public Node Root
			{
				get { return _root; }
			}

			public bool Contains(object o)
			{
				// Keys are the row values, so a row value can appear only once in the view; the
				// root is never a key.
				return _hash.ContainsKey(o);
			}
			
			/// <summary>
			/// A null value denotes the root; an unknown value yields null because the Hashtable
			/// indexer returns null for missing keys.
			/// </summary>
			public Node GetNode(object o)
			{
				if (o == null)
					return _root;

				return _hash[o] as Node;
			}

			public Node GetParentNode(object o)
			{
				Node node = GetNode(o);
				if (node == null)
					return null;
				return node.Parent;
			}

			public List<Node> GetChildNodes(object o)
			{
				Node node = GetNode(o);
				if (node == null)
					return null;
				return node.Subnodes;
			}

			/// <summary>
			/// A null parent means the root; the child is also registered in the lookup hash so
			/// GetNode can find it.
			/// </summary>
			public void AddNode(Node parent, int index, Node child)
			{
				if (parent == null)
					parent = _root;

				parent.AddChild(index, child);
				_hash[child.Value] = child;
			}

			public void Clear()
			{
				// Replaces the root with a fresh node instead of clearing it, dropping every old
				// subtree at once.
				_root = new Node(null);
				_hash.Clear();
			}

			/// <summary>
			/// Removes the node and all its descendants from the lookup hash without touching the
			/// child lists.
			/// </summary>
			private void ClearNode(Node node)
			{
				_hash.Remove(node.Value);
				List<Node> subnodes = node.Subnodes;
				if (subnodes != null)
				{
					foreach(Node subnode in subnodes)
					{
						ClearNode(subnode);
					}
				}
			}

			public void RemoveNode(Node node)
			{
				if (node == null)
					throw new ArgumentNullException("node");

				// Hash entries are removed first and then the node is unlinked from its parent,
				// whose child list becomes null if it was the last child.
				ClearNode(node);
				node.Parent.RemoveChild(node);
			}

			/// <summary>
			/// Climbs from node until reaching the ancestor whose parent is the given parent, or
			/// null if that parent is never reached. Example: with root &gt; A &gt; B &gt; C,
			/// passing root and C returns A, the top of the branch under root.
			/// </summary>
			public Node GetNodeInParentHierarchy(Node parent, Node node)
			{
				while(node != null && node.Parent != parent)
					node = node.Parent;

				return node;
			}

			/// <summary>
			/// Position within parent of the branch that contains node, or -1 when node is not
			/// below parent or parent has no children.
			/// </summary>
			public int GetIndexInParentHierarchy(Node parent, Node node)
			{
				Node n = GetNodeInParentHierarchy(parent, node);
				if (n == null)
					return -1;

				List<Node> nodes = parent.Subnodes;
				if (nodes == null)
					return -1;

				return nodes.IndexOf(n);
			}

			private Node _root = new Node(null);
			private Hashtable _hash = new Hashtable();
		}

		/// <summary>
		/// Adapts an untyped IComparer to Node values for List.Sort.
		/// </summary>
		private class NodeComparer: IComparer<Node>
		{
			public NodeComparer(IComparer comparer)
			{
				_comparer = comparer;
			}

			#region IComparer Members

			public int Compare(Node x, Node y)
			{
				int result = _comparer.Compare(x.Value, y.Value);
				// On a tie the hash codes of the values decide, so distinct rows with equal keys
				// still get an order.
				if (result == 0)
					result = x.Value.GetHashCode().CompareTo(y.Value.GetHashCode());

				return result;
			}

			#endregion

			private IComparer _comparer;
		}

		/// <summary>
		/// Compares rows by the property named mappingName, read through TypeDescriptor; if no such
		/// property exists the rows themselves are compared.
		/// </summary>
		private class MappingNameComparer: IComparer
		{
			public MappingNameComparer(string mappingName, bool ascending)
			{
				_mappingName = mappingName;
				_ascending = ascending;
			}

			#region IComparer Members

			public int Compare(object x, object y)
			{
				if (x.GetType() != y.GetType())
					throw new InvalidCastException("Cannot compare objects of different types !");

				// The property descriptor is cached per type and looked up again when a row of
				// another type arrives.
				if (_type != null && _type != x.GetType())
					_type = null;

				if (_type == null)
				{
					_pd = TypeDescriptor.GetProperties(x)[_mappingName];
					_type = x.GetType();
				}

				object x1 = _pd != null ? _pd.GetValue(x) : x;
				object y1 = _pd != null ? _pd.GetValue(y) : y;

				int cmp;
				// Nulls sort before any value, so in ascending order they come first and in
				// descending order last.
				if (x1 == null)
				{
					if (y1 == null)
						cmp = 0;
					else
						cmp = -1;
				}
				else if (y1 == null)
					cmp = 1;
				else if (x1 is IComparable && x1.GetType() == y1.GetType())
					cmp = ((IComparable)x1).CompareTo(y1);
				else
				{
					// Values that are not mutually IComparable of the same type are compared by
					// their ToString text.
					string s1 = x1.ToString();
					string s2 = y1.ToString();
					cmp = s1.CompareTo(s2);
				}

				if (_ascending)
					return cmp;
				else
					return -cmp;
			}

			#endregion

			private string _mappingName;
			private PropertyDescriptor _pd;
			private bool _ascending;
			private Type _type;
		}

		/// <summary>
		/// Orders rows by a previously recorded index; rows without a recorded index get
		/// Int32.MaxValue and sort after all known ones. Example: with A at 0 and B at 1, a new row
		/// C compares greater than both, so the order becomes A, B, C.
		/// </summary>
		private class IndicesComparer : IComparer
		{
			private Dictionary<object, int> _indices;

			public IndicesComparer(Dictionary<object, int> indices)
			{
				_indices = indices;
			}

			#region IComparer Members

			public int Compare(object x, object y)
			{
				int ix, iy;
				if (!_indices.TryGetValue(x, out ix))
					ix = Int32.MaxValue;

				if (!_indices.TryGetValue(y, out iy))
					iy = Int32.MaxValue;

				return ix.CompareTo(iy);
			}

			#endregion

			/// <summary>
			/// Empties the shared dictionary once sorting is done.
			/// </summary>
			public void Clean()
			{
				_indices.Clear();
			}
		}

		/// <summary>
		/// Group and filter are assigned before the model, so the model assignment's InvalidateView
		/// already sees NeedsMapping set and clears the group caches.
		/// </summary>
		public TreeModelView(ITreeModel model, IRowGroup group, IRowFilter filter)
		{
			if (group != null)
				this.RowGroup = group;

			if (filter != null)
				this.RowFilter = filter;

			this.TreeModel = model;
		}

		/// <summary>
		/// Disconnect the tree model from the tree model view (intercept disposal of the tree model)
		/// </summary>
		private void DetachTreeModel(object sender, EventArgs e)
		{
			// Assigning null makes the setter detach the disposed model and substitute an empty
			// DefaultTreeModel.
			this.TreeModel = null;
		}

		protected virtual void OnTreeModelChanged(TreeModelChangeEventArgs e)
		{
			if (TreeModelChanged != null)
				TreeModelChanged(this, e);
		}

		public IRowFilter RowFilter
		{
			get { return _filter; }
			set
			{
				// Reassigning the same filter is a no-op and does not invalidate the view.
				if (_filter == value)
					return;

				if (_filter != null)
					_filter.RowFilterChanged -= RowFilterChanged;

				_filter = value;
				if (_filter != null)
					_filter.RowFilterChanged += RowFilterChanged;

				// Passing true forces a rebuild even when no mapping was active yet, which
				// switches the view from pass-through to mapped mode.
				InvalidateView(true);
			}
		}

		public IRowGroup RowGroup
		{
			get { return _group; }
			set
			{
				if (_group == value)
					return;

				if (_group != null)
					_group.RowGroupChanged -= RowGroupChanged;

				_group = value;
				if (_group != null)
					_group.RowGroupChanged += RowGroupChanged;

				InvalidateView(true);
			}
		}

		/// <summary>
		/// True when the view answers from _tree instead of passing calls straight to the model.
		/// </summary>
		public bool NeedsMapping
		{
			get { return _forceMapping || _needsMapping; }
		}

		private void RowFilterChanged(object sender, EventArgs e)
		{
			// Only flags the rebuild; the reset event prompts listeners to query again, and that
			// query performs the rebuild through ValidateView.
			_forceMapping = true;

			OnTreeModelChanged(new TreeModelChangeEventArgs());
		}

		private void RowGroupChanged(object sender, EventArgs e)
		{
			_forceMapping = true;

			OnTreeModelChanged(new TreeModelChangeEventArgs());
		}


		/// <summary>
		/// Reset the complete view
		/// </summary>
		public void ResetView()
		{
			// Dropping the filter, group, flags, tree and group caches returns the view to
			// pass-through mode; a reset event is raised either way.
			if (this.NeedsMapping)
			{
				if (_filter != null)
				{
					_filter.RowFilterChanged -= RowFilterChanged;
					_filter = null;
				}

				if (_group != null)
				{
					_group.RowGroupChanged -= RowGroupChanged;
					_group = null;
				}

				_forceMapping = false;
				_needsMapping = false;

				ClearNodes();
				_groupIDs.Clear();
				_groups.Clear();
			}

			OnTreeModelChanged(new TreeModelChangeEventArgs());
		}

		/// <summary>
		/// Invalidate the current view (only if there is a sort/filter on the Tree set)
		/// </summary>
		public void InvalidateView()
		{
			// Without active mapping this only raises a reset event and leaves the view in
			// pass-through mode.
			InvalidateView(this.NeedsMapping);
		}

		public void InvalidateView(bool forceMapping)
		{
			// Clearing the group caches makes GetGroup re-register groups during the coming
			// rebuild.
			if (forceMapping)
			{
				_forceMapping = true;
				_groupIDs.Clear();
				_groups.Clear();
			}

			OnTreeModelChanged(new TreeModelChangeEventArgs());
		}

		/// <summary>
		/// Move a node in the current view (does not affect the original tree).
		/// </summary>
		/// <param name="node">The node to be moved</param>
		/// <param name="newIndex">The index of the node in it's parent new collection</param>
		/// <remarks>This method is useful for implementing Drag and Drop operations.</remarks>
		public void MoveNode(object node, int newIndex)
		{
			// Moving requires a mapped tree, so a pass-through view is built first; RefreshView
			// sets _needsMapping and the view stays mapped.
			if (!NeedsMapping)
				// make sure the nodes are populated
				RefreshView();

			// A node in the view is moved within its current view parent and a Move event with the
			// same old and new parent is raised. A node not in the view has its index remembered,
			// and InternalAddNode uses it once on the next insertion.
			Node n = _tree.GetNode(node);
			if (n != null)
			{
				List<Node> subnodes = n.Parent.Subnodes;
				if (subnodes == null)
					throw new ArgumentException("No child to move under the specified node !");

				int oldIndex = subnodes.IndexOf(n);
				if (oldIndex != newIndex)
				{
					subnodes.RemoveAt(oldIndex);
					subnodes.Insert(newIndex, n);

					OnTreeModelChanged(new TreeModelChangeEventArgs(node, n.Parent.Value, oldIndex, n.Parent.Value, newIndex));
				}
			}
			else
			{
				// record preferred move to optimize sorting
				// (not really needed since it is recalculated during the NodesAdded event)
				_preferredIndex[node] = newIndex;
			}
		}

		/// <summary>
		/// Sorts view children of node by the named property; nothing happens when node has no
		/// children.
		/// </summary>
		public void SortRows(object node, string mappingName, bool ascending, int depth)
		{
			if (GetChildCount(node) == 0)
				return;

			IComparer comparer = new MappingNameComparer(mappingName, ascending);
			SortRows(node, comparer, depth);
		}

		/// <summary>
		/// depth 0 sorts only the direct children, a positive depth sorts that many further levels,
		/// and a negative depth sorts every level. Example: depth 1 sorts the children and the
		/// grandchildren.
		/// </summary>
		public void SortRows(object node, IComparer comparer, int depth)
		{
			SortRows(node, new NodeComparer(comparer), depth, true);
		}

		/// <summary>
		/// With notify false, as used by the rebuild methods, no refresh is attempted and no event
		/// is raised.
		/// </summary>
		private void SortRows(object node, IComparer<Node> comparer, int depth, bool notify)
		{
			if (GetChildCount(node) == 0)
				return;

			// We need to make sure that the needed nodes are present
			if (notify && !NeedsMapping)
				RefreshView();

			List<Node> nodes = _tree.GetChildNodes(node);
			if (nodes != null)
			{
				nodes.Sort(comparer);

				// A negative depth is passed on unchanged, so it never reaches 0 and the recursion
				// covers the whole subtree.
				if (depth != 0)
				{
					foreach(Node subnode in nodes)
					{
						SortRows(subnode.Value, comparer, depth < 0 ? depth : depth - 1, false);
					}
				}
			}

			// One reset event on node covers the whole reordered subtree.
			if (notify)
				OnTreeModelChanged(new TreeModelChangeEventArgs(node));
		}

		/// <summary>
		/// If the parent is not yet in the view it is added first under its own group, recursively,
		/// so the whole ancestor chain exists before the child is attached.
		/// </summary>
		private int AddNode(object parent, object child)
		{
			if (parent != null && !_tree.Contains(parent))
				AddNode(GetGroup(parent), parent);

			return InternalAddNode(parent, child);
		}

		/// <summary>
		/// Returns the index at which the child was inserted under its parent node.
		/// </summary>
		private int InternalAddNode(object parent, object child)
		{
			Node p = _tree.GetNode(parent);
			ICollection col = p.Subnodes;

			// A preferred index recorded by MoveNode is used once and then forgotten; otherwise
			// the default is the end of the list.
			object prefIndex = _preferredIndex[child];
			int index = (prefIndex != null) ? (int)prefIndex : -1;
			if (index < 0)
				index = col != null ? col.Count : 0;

			if (prefIndex != null)
				_preferredIndex.Remove(child);

			// QueryNodeIndex handlers may replace the index; a negative result means append.
			// Example: with 3 existing children and no preference the index is 3, and a handler
			// setting 1 inserts at position 1.
			_queryNodeIndexArgs.Initialize(parent, child, index);
			OnQueryNodeIndex(_queryNodeIndexArgs);

			index = _queryNodeIndexArgs.Index;
			if (index < 0)
				index = col != null ? col.Count : 0;

			_queryNodeIndexArgs.Clean();

			_tree.AddNode(p, index, new Node(child));

			return index;
		}

		/// <summary>
		/// Event for querying the index of a node.
		/// </summary>
		public event QueryNodeIndexEventHandler QueryNodeIndex;

		protected virtual void OnQueryNodeIndex(QueryNodeIndexEventArgs e)
		{
			if (QueryNodeIndex != null)
				QueryNodeIndex(this, e);
		}

		/// <summary>
		/// Clear all the nodes from the current structure.
		/// </summary>
		private void ClearNodes()
		{
			// Removes every node from the view tree.
			_tree.Clear();
		}
		
		/// <summary>
		/// Clears this node from the current view and all its ancestors.
		/// </summary>
		/// <param name="o">The node root to be cleared.</param>
		private void ClearNode(object o)
		{
			// A null node denotes the root, so the entire view is emptied.
			if (o == null)
			{
				_tree.Clear();
				return;
			}

			Node n = _tree.GetNode(o);
			// RemoveNode also takes the node itself out of its parent, not only its descendants.
			if (n != null)
				_tree.RemoveNode(n);
		}

		private void PopulateNode(object node)
		{
			// A null node is the root, which is never added; a row that passes the filter is
			// attached under its group, which is the model parent when no RowGroup is set.
			if (node != null && FilterRow(node))
				AddNode(GetGroup(node), node);

			// recurse only on children that were not filtered out
			for(int i = _model.GetChildCount(node), j = 0; j < i; j++)
			{
				// Every model child is visited whether or not this row passed; when a descendant
				// passes, AddNode adds the failing ancestors as well so the branch stays
				// connected.
				PopulateNode(_model.GetChild(node, j));
			}
		}

		/// <summary>
		/// Refresh the complete view based on the current RowFilter and RowGroup.
		/// </summary>
		private void RefreshNodes()
		{
			RefreshNode(null);
		}

		/// <summary>
		/// Records the current position of every node below node, so a rebuild can restore the
		/// existing order.
		/// </summary>
		private IndicesComparer StoreIndices(object node)
		{
			// See where "move" nodes should be inserted
			Dictionary<object, int> indices = new Dictionary<object, int>();
			StoreIndices(node, indices);
			return new IndicesComparer(indices);
		}

		/// <summary>
		/// Reads through the view's own GetChildCount and GetChild, so in pass-through mode the
		/// model's order is recorded and in mapped mode the current view order, including any user
		/// sort or move.
		/// </summary>
		private void StoreIndices(object node, Dictionary<object, int> indices)
		{
			for (int i = 0; i < GetChildCount(node); i++)
			{
				object child = GetChild(node, i);
				indices.Add(child, i);
				StoreIndices(child, indices);
			}
		}

		/// <summary>
		/// Refresh a node based on the current RowFilter and RowGroup.
		/// </summary>
		/// <param name="node">The node to refresh</param>
		private void RefreshNode(object node)
		{
			// Captures the order, removes the subtree including node, rebuilds it from the model
			// and sorts everything below node back into the captured order, with new rows at the
			// end.
			IndicesComparer comparer = StoreIndices(node);
			ClearNode(node);
			PopulateNode(node);
			SortRows(node, new NodeComparer(comparer), -1, false);
			comparer.Clean();
		}

		/// <summary>
		/// Rebuild the complete view structure.
		/// </summary>
		private void RefreshView()
		{
			// Indices are stored before _needsMapping is set, so when the view was in pass-through
			// mode they come from the model's own order.
			IndicesComparer comparer = StoreIndices(null);
			_needsMapping = true;
			// A null node clears the whole tree, and PopulateNode(null) then walks the model from
			// its top level.
			ClearNode(null);
			PopulateNode(null);
			SortRows(null, new NodeComparer(comparer), -1, false);
			comparer.Clean();
		}

		/// <summary>
		/// Validate view structure based on the current RowFilter and RowGroup.
		/// </summary>
		private void ValidateView()
		{
			if (_forceMapping)
			{
				// The flag is cleared before rebuilding because RefreshView queries the view
				// through StoreIndices; leaving it set would re-enter ValidateView endlessly.
				_forceMapping = false;
				RefreshView();
			}
		}

		/// <summary>
		/// Walks up the group chain from o and returns the first ancestor already in the view tree,
		/// or the root. Handlers call it before inserting to learn where a newly created branch
		/// will hang.
		/// </summary>
		private Node GetFirstVisibleParent(object o)
		{
			object parent = GetGroup(o);
			while(parent != null)
			{
				Node n = _tree.GetNode(parent);
				if (n != null)
					return n;
	
				parent = GetGroup(parent);
			}

			return _tree.Root;
		}

		/// <summary>
		/// Climbs from o's view parent past ancestors that have a single child and are no longer in
		/// the model or fail the filter, since those exist only to hold this branch. The returned
		/// node is where the branch's removal is reported.
		/// </summary>
		private Node GetFirstFilteredParent(object o)
		{
			Node parent = _tree.GetParentNode(o);
			while(parent != _tree.Root &&
				  parent.Subnodes != null &&
				  parent.Subnodes.Count == 1 &&
				  (!_model.Contains(parent.Value) || !FilterRow(parent.Value)))
			{
				parent = parent.Parent;
			}

			return parent;
		}

		private void NodesReset(TreeModelChangeEventArgs e)
		{
			// A reset of the whole model, or any reset while grouping is active, invalidates the
			// view instead of updating it node by node.
			if (e.Node == null || _group != null)
			{
				// notify objects of the view change (a new root)
				// don't call ResetView() to avoid rehashing the filters/groups
				InvalidateView();
				return;
			}

			// pass the reset event through the tree, if possible
			bool oldContains = _tree.Contains(e.Node);
			// The visible ancestor is looked up before the refresh, while the tree still shows
			// where a previously hidden node would attach.
			Node oldParent = oldContains ? null : GetFirstVisibleParent(e.Node);

			// update our view model
			RefreshNode(e.Node);

			// pass the reset event down the tree, if possible
			bool newContains = _tree.Contains(e.Node);
			// Visible before and after forwards the event; visible to hidden resets the nearest
			// visible ancestor; hidden to visible resets the ancestor found earlier; hidden to
			// hidden raises nothing.
			if (oldContains)
			{
				// pass event down the tree if visible
				if (newContains)
				{
					OnTreeModelChanged(e);
				}
				else
				{
					// this node is no longer visible in this view
					oldParent = GetFirstVisibleParent(e.Node);
					OnTreeModelChanged(new TreeModelChangeEventArgs(oldParent.Value));
				}
			}
			else
			{
				// this node is now visible in this view
				if (newContains)
				{
					OnTreeModelChanged(new TreeModelChangeEventArgs(oldParent.Value));
				}
			}
		}

		/// <summary>
		/// A change without a node list invalidates the whole view.
		/// </summary>
		private void NodesChanged(TreeModelChangeEventArgs e)
		{
			if (e.Nodes == null)
			{
				InvalidateView();
				return;
			}

			ArrayList changedNodes = new ArrayList();
			foreach(object node in e.Nodes)
			{
				// Rows whose visibility under the filter changed are added or removed; rows that
				// stay hidden are ignored.
				bool contains = _tree.Contains(node);
				bool visible = FilterRow(node);
				if (contains != visible)
				{
					if (visible)
					{
						// We have to add new nodes
						Node p = GetFirstVisibleParent(node);
						// Adding may create missing group or parent nodes, so the Add event is
						// reported at p for the topmost new node. Example: if node's group G was
						// absent under the root, G is created and the event reports G under the
						// root.
						int index = AddNode(GetGroup(node), node);

						Node n = _tree.GetNode(node);
						Node np = n.Parent;

						Node nn;
						if (p != np)
						{
							nn = _tree.GetNodeInParentHierarchy(p, np);
							index = p.Subnodes.IndexOf(nn);
						}
						else
							nn = n;

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, p.Value, index, new object[] { nn.Value }));
					}
					else
					{
						// We have to remove the nodes that are no longer visible
						Node n = _tree.GetNode(node);
						List<Node> children = n.Subnodes;
						// A row that fails the filter but still has visible children stays in the
						// view as a holder for them.
						if (children == null || children.Count == 0)
						{
							// Single-child holder ancestors are removed together with the row, and
							// one Delete event reports the topmost removed node under p.
							Node p = GetFirstFilteredParent(node);
							Node nn = _tree.GetNodeInParentHierarchy(p, n);
							int index = p.Subnodes.IndexOf(nn);

							_tree.RemoveNode(nn);

							OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, p.Value, index, new object[] { nn.Value }));
						}
					}
				}
				else if (contains)
				{
					// if the node is grouped, we have to check to see if we need
					// to call a regrouping algorithm
					if (_group != null)
					{
						Node n = _tree.GetNode(node);
						Node np = n.Parent;

						object objectGroup = GetGroup(node);
						Node nodeGroup = _tree.GetNode(objectGroup);
						// The node's group changed, so it is removed from the old group and
						// inserted under the new one, raising a Delete and then an Add event.
						if (np != nodeGroup)
						{
							// 1. must remove node from this node
							Node p = GetFirstFilteredParent(node);
							Node nn = _tree.GetNodeInParentHierarchy(p, n);
							int index = p.Subnodes.IndexOf(nn);

							_tree.RemoveNode(nn);

							OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, p.Value, index, new object[] { nn.Value }));

							// 2. must add node to other group node
							Node q = GetFirstVisibleParent(node);
							index = AddNode(objectGroup, node);

							n = _tree.GetNode(node);
							nodeGroup = n.Parent;

							if (q != nodeGroup)
							{
								nn = _tree.GetNodeInParentHierarchy(q, nodeGroup);
								index = q.Subnodes.IndexOf(nn);
							}
							else
								nn = n;

							OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, q.Value, index, new object[] { nn.Value }));
						}
						else
						{
							// Rows that stay in place are collected and reported together in one
							// PropertyChange event.
							changedNodes.Add(node);
						}
					}
					else
					{
						changedNodes.Add(node);
					}
				}
			}

			if (changedNodes.Count > 0)
			{
				OnTreeModelChanged(new TreeModelChangeEventArgs(changedNodes.ToArray(), e.Property));
			}
		}

		private void NodesAdded(TreeModelChangeEventArgs e)
		{
			// An add event with no children raises nothing.
			if (e.Children.Length == 0)
				return;

			if (_group != null)
			{
				foreach(object child in e.Children)
				{
					// An added row with its own model children could restructure existing groups,
					// so the whole view is invalidated instead.
					if (_model.GetChildCount(child) != 0)
					{
						// must regroup as new node may be a subnode of an already existing hierarchy
						InvalidateView();
						return;
					}
				}

				foreach(object child in e.Children)
				{
					Node p = GetFirstVisibleParent(child);

					// Each added row is populated and reported under the visible ancestor it had
					// before insertion, as the topmost new node of its branch.
					PopulateNode(child);

					Node n = _tree.GetNode(child);
					if (n != null)
					{
						Node nn = p != n.Parent ? _tree.GetNodeInParentHierarchy(p, n.Parent) : n;

						int index = nn.Parent.Subnodes.IndexOf(nn);

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, p.Value, index, new object[] { nn.Value }));
					}
				}

				return;
			}

			// Without grouping, the model parent e.Node is also the view parent if it is present.
			Node pn = _tree.GetNode(e.Node);
			if (pn == null)
			{
				// The parent is not in the view yet; populating the children adds it only if some
				// child passes the filter, and one Add event reports the new branch under the
				// first visible ancestor.
				Node p = GetFirstVisibleParent(e.Children[0]);

				foreach(object child in e.Children)
				{
					PopulateNode(child);
				}

				pn = _tree.GetNode(e.Node);
				// No child passed the filter, so the view did not change and nothing is raised.
				if (pn == null)
					return;

				Node n = _tree.GetNodeInParentHierarchy(p, pn);
				int index = p.Subnodes.IndexOf(n);

				OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, p.Value, index, new object[] { n.Value }));

				return;
			}

			// minor optimization: assume we won't need to do a mass node change event
			// in that case, we can avoid looking at all the children for a node that only affects the
			// current level in the subtree
			if (e.Children.Length <= 5)
			{
				// With 5 or fewer children each one gets its own Add event at its actual index;
				// larger batches get a single reset event on the parent.
				foreach(object child in e.Children)
				{
					PopulateNode(child);

					Node n = _tree.GetNode(child);
					if (n != null)
					{
						int index = pn.Subnodes.IndexOf(n);

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, e.Node, index, new object[] { child }));
					}
				}
			}
			else
			{
				foreach(object child in e.Children)
				{
					PopulateNode(child);
				}

				// we have to reset all these inserted nodes
				OnTreeModelChanged(new TreeModelChangeEventArgs(e.Node));
			}
		}

		private void NodesDeleted(TreeModelChangeEventArgs e)
		{
			if (e.Children.Length == 0)
				return;

			// Any delete while grouping is active invalidates the whole view.
			if (_group != null)
			{
				InvalidateView();
				return;
			}

			// Deletes under a parent absent from the view, or with no view children, change
			// nothing.
			Node p = _tree.GetNode(e.Node);
			if (p != null)
			{
				if (p.Subnodes == null)
					return;

				// Only deleted rows that are direct view children of the parent are handled;
				// others are not in the view there.
				ArrayList children = new ArrayList(e.Children.Length);
				for(int i = 0; i < e.Children.Length; i++)
				{
					Node n = _tree.GetNode(e.Children[i]);
					if (n != null && n.Parent == p)
						children.Add(n);
				}

				if (children.Count == 0)
					return;

				// When every view child goes, a visible parent gets one Delete event listing all
				// former children from index 0; a parent that fails the filter existed only as a
				// holder and is removed with its holder ancestors.
				if (p.Subnodes.Count == children.Count)
				{
					object[] subnodes;
					if (e.Node == null || FilterRow(e.Node))
					{
						// Values are captured before removal because RemoveNode nulls the child
						// list once it is empty.
						subnodes = p.SubnodeValues;
						foreach(Node n in children)
							_tree.RemoveNode(n);

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, e.Node, 0, subnodes));
					}
					else
					{
						Node fp = GetFirstFilteredParent(e.Node);
						Node np = _tree.GetNodeInParentHierarchy(fp, p);
						int index = fp.Subnodes.IndexOf(np);

						_tree.RemoveNode(np);

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, fp.Value, index, new object[] { np.Value }));
					}
				}
				else if (children.Count <= 5)
				{
					foreach(Node n in children)
					{
						// Each index is read just before its removal, so every event reports the
						// current position after the earlier removals.
						int index = p.Subnodes.IndexOf(n);

						_tree.RemoveNode(n);

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, e.Node, index, new object[] { n.Value }));
					}
				}
				else
				{
					// More than 5 deletions are reported as one reset event on the parent.
					foreach(Node n in children)
					{
						_tree.RemoveNode(n);
					}

					OnTreeModelChanged(new TreeModelChangeEventArgs(e.Node));
				}
			}
		}

		private void NodesMoved(TreeModelChangeEventArgs e)
		{
			// Only a change of parent is handled; a move that keeps the same parent raises no
			// event from this method.
			if (e.OldParent != e.NewParent)
			{
				if (_group != null)
				{
					InvalidateView();
					return;
				}

				Node n = _tree.GetNode(e.Node);
				if (n != null)
				{
					// The old index is read before removal so the Move or Delete event can report
					// it.
					Node oldp = _tree.GetNode(e.OldParent);
					int oldIndex = oldp.Subnodes.IndexOf(n);

					// Remove node from the tree structure
					_tree.RemoveNode(n);

					bool needsFilterRemoval = false;
					// If the old parent is left with no view children and fails the filter, it was
					// only a holder, so it and its holder ancestors are removed and reported.
					if (e.OldParent != null && GetChildCount(e.OldParent) == 0 && !FilterRow(e.OldParent))
					{
						Node p = GetFirstFilteredParent(e.OldParent);
						Node np = _tree.GetNodeInParentHierarchy(p, oldp);
						int index = p.Subnodes.IndexOf(np);

						_tree.RemoveNode(np);

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, p.Value, index, new object[] { np.Value }));

						needsFilterRemoval = true;
					}

					// The visible ancestor is found before repopulating, so the event can name the
					// branch that the repopulation creates.
					Node firstVisible = GetFirstVisibleParent(e.Node);
					PopulateNode(e.Node);

					n = _tree.GetNode(e.Node);
					if (n != null)
					{
						Node newp = _tree.GetNode(e.NewParent);
						
						// Once the old holder branch has been reported deleted, the node's
						// reappearance is reported as a plain Add.
						if (needsFilterRemoval)
						{
							Node nn = _tree.GetNodeInParentHierarchy(firstVisible, n);
							int index = firstVisible.Subnodes.IndexOf(nn);

							OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, firstVisible.Value, index, new object[] { nn.Value }));
						}
						else
						{
							// New intermediate nodes were created above the node, which a single
							// Move event cannot describe, so a full reset is raised instead.
							if (firstVisible != newp)
							{
								OnTreeModelChanged(new TreeModelChangeEventArgs());
							}
							else
							{
								int newIndex = newp.Subnodes.IndexOf(n);
								OnTreeModelChanged(new TreeModelChangeEventArgs(e.Node, e.OldParent, oldIndex, e.NewParent, newIndex));
							}
						}
					}
					else
					{
						// The node is hidden at its new location; if the holder removal already
						// covered it, no second Delete is raised.
						if (!needsFilterRemoval)
							OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Delete, e.OldParent, oldIndex, new object[] { e.Node }));
					}
				}
				else
				{
					// Try a node insertion
					Node firstVisible = GetFirstVisibleParent(e.Node);
					// The node was not visible before the move; if it now passes the filter its
					// new branch is reported as an Add.
					PopulateNode(e.Node);

					n = _tree.GetNode(e.Node);
					if (n != null)
					{
						Node newp = _tree.GetNode(e.NewParent);
						Node nn = firstVisible != newp ? _tree.GetNodeInParentHierarchy(firstVisible, n) : n;

						int index = firstVisible.Subnodes.IndexOf(nn);

						OnTreeModelChanged(new TreeModelChangeEventArgs(TreeModelAction.Add, firstVisible.Value, index, new object[] { nn.Value }));
					}
				}
			}
		}

		private void TreeModelHasChanged(object sender, TreeModelChangeEventArgs e)
		{
			// In pass-through mode the model's event is forwarded unchanged.
			if (!this.NeedsMapping)
			{
				OnTreeModelChanged(e);
				return;
			}

			// A pending rebuild is done first, so the handlers work on a tree built from the
			// model.
			ValidateView();

			// Got an event, find out what we should send
			switch(e.Action)
			{
				// Actions not listed in the switch raise no event.
				case TreeModelAction.Reset:
					NodesReset(e);
					break;
				case TreeModelAction.PropertyChange:
					NodesChanged(e);
					break;
				case TreeModelAction.Add:
					NodesAdded(e);
					break;
				case TreeModelAction.Delete:
					NodesDeleted(e);
					break;
				case TreeModelAction.Move:
					NodesMoved(e);
					break;
			}
		}

		protected virtual bool FilterRow(object row)
		{
			// The root (null) always passes, and so does every row when no filter is set.
			return _filter == null || row == null || _filter.FilterRow(this, row);
		}

		protected virtual object GetGroup(object row)
		{
			// Without a RowGroup the group of a row is its model parent, so the view mirrors the
			// model's hierarchy.
			if (_group == null)
				// default goes to rowmapping.rootparent
				return _model.GetParent(row);

			object group = _group.GetGroup(this, row);
			if (group != null && !_groups.Contains(group))
			{
				// keep track of the groups openly
				string id = PropertyDescriptorUtil.GetGroupID(group);
				// Groups without an ID are still registered in _groups but cannot be found through
				// FindGroup.
				if (id != null)
					_groupIDs[id] = group;

				_groups.Add(group);
			}

			return group;
		}

		public object FindGroup(string id)
		{
			// Returns null for an ID not yet seen, because the Hashtable indexer returns null for
			// missing keys.
			return _groupIDs[id];
		}

		#endregion

		#region ITreeModel Implementation

		public event TreeModelChangeEventHandler TreeModelChanged;

		public object GetChild(object node, int index)
		{
			if(!NeedsMapping)
				return _model.GetChild(node, index);

			ValidateView();
			List<Node> nodes = _tree.GetChildNodes(node);
			// An index at or beyond the view child count, including any index on a childless node,
			// throws IndexOutOfRangeException.
			if (nodes == null || index >= nodes.Count)
				throw new IndexOutOfRangeException("No child at this index !");

			return nodes[index].Value;
		}

		public int GetChildCount(object node)
		{
			// A node absent from the view or without view children counts 0.
			if (!NeedsMapping)
				return _model.GetChildCount(node);

			ValidateView();
			List<Node> nodes = _tree.GetChildNodes(node);
			if (nodes != null)
				return nodes.Count;

			return 0;
		}

		public bool IsLeaf(object node)
		{
			if (!NeedsMapping)
				return _model.IsLeaf(node);

			ValidateView();
			List<Node> nodes = _tree.GetChildNodes(node);
			// A node absent from the view also counts as a leaf.
			return nodes == null || nodes.Count == 0;
		}

		public int GetIndexOfChild(object parent, object child)
		{
			if (!NeedsMapping)
				return _model.GetIndexOfChild(parent, child);

			ValidateView();
			// Returns -1 when the parent has no view children or the child is not among them.
			List<Node> nodes = _tree.GetChildNodes(parent);
			if (nodes == null)
				return -1;

			Node childNode = _tree.GetNode(child);
			return nodes.IndexOf(childNode);
		}

		public object GetParent(object node)
		{
			if (!NeedsMapping)
				return _model.GetParent(node);

			ValidateView();
			Node parentNode = _tree.GetNode(node);
			if (parentNode == null)
				return null;

			// Top-level rows have the root as parent, whose value is null, so they also return
			// null.
			if (parentNode.Parent == null)
				return null;

			return parentNode.Parent.Value;
		}

		public bool Contains(object node)
		{
			if (!NeedsMapping)
				return _model.Contains(node);

			ValidateView();
			// In mapped mode only rows present in the view count, not every row in the model.
			return _tree.Contains(node);
		}

		#endregion
	}
}
