using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Forms;
using PrineNex.Common.Gantt.Data;
using System.Security.Permissions;

namespace PrineNex.Common.Gantt.Windows.Forms
{
	/// <summary>
	/// This component extends the <see cref="TreeTable"/> class with a <see cref="IGanttModel"/>
	/// data model. It is also an abstract class providing helper methods to move nodes in the tree.
	/// </summary>
    /// <seealso cref="PrineNex.Common.Gantt.Windows.Forms.ActivityTable"/>
    /// <seealso cref="PrineNex.Common.Gantt.Windows.Forms.ResourceTable"/>
    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    [Designer("PrineNex.Common.Gantt.Windows.Forms.Design.GanttTableDesigner, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340", typeof(IDesigner))]
    [DefaultProperty("GanttModel")]
	public abstract class GanttTable : TreeTable, IGanttRowController 
	{
		// Flag to track creation of a default Gantt model.
		private bool _defaultGanttModel = true;
		/// <summary>
		/// Never null once construction finishes: the GanttModel setter swaps a null value for a
		/// new SimpleGanttModel.
		/// </summary>
		private IGanttModel _ganttModel;

		/// <summary>
		/// Creates and initializes the <b>GanttTable</b> with a default <see cref="IGanttModel"/> 
		/// data model.
		/// </summary>
		protected GanttTable() : this( null ) {}
		/// <summary>
		/// Creates and initializes the <b>GanttTable</b>.
		/// <seealso cref="PrineNex.Common.Gantt.Data.IGanttModel"/>
		/// </summary>
		/// <param name="model">A <see cref="IGanttModel"/>.</param>
		protected GanttTable( IGanttModel model ) 
		{
			// Passing null sets the default-model flag, so the designer does not serialize the
			// model.
			GanttModel = model;
		}

		/// <summary>
		/// Releases the resources used by this control.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both native and managed resources; 
		///	 <c>false</c> to release only native resources.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing ) 
			{
				// Detach first so that disposing a shared model component later does not call back
				// into this disposed table.
				if ( _ganttModel is IComponent ) 
				{
					((IComponent)_ganttModel).Disposed -= new EventHandler( DetachGanttModel );
				}
                // Listeners see the changing event before the model is replaced, just as they do
                // in the setter; no changed event follows here.
                OnGanttModelChanging( EventArgs.Empty );
				// The replacement keeps GanttModel non-null for any code that runs during or after
				// disposal.
				_ganttModel = new SimpleGanttModel();
			}
			base.Dispose( disposing );
		}

		#region Node move
		/// <summary>
		/// Indents the node in the table. If node is a child node, it is then indented below its left sibling.
		/// </summary>
		/// <param name="node">The node to indent.</param>
		public void IndentNode( object node )
		{
			object parent = GetParent( node );
			// For a root node the parent is null, so the index is taken among the root nodes.
			int		index = GetIndexOfChild( parent, node );
			// The first child has no left sibling to go under, so the call does nothing.
			if (index != 0 )
			{
                object leftSibling = GetChild( parent, index - 1 );
				// save node state
				int nodeIndex = IndexOfRow( node );
				// A node that is hidden, for example under a collapsed parent, has no row and
				// counts as not selected.
				bool selected = (nodeIndex != -1) ? IsSelected( nodeIndex ) : false;
				bool current  = (CurrentRow == nodeIndex);
                // The node is appended as the last child of its left sibling, after any children
                // that sibling already has.
                MoveNode( node, leftSibling, GetChildCount( leftSibling ) );
				parent = node;
				// Walk up from the moved node and expand each ancestor until its row shows; this
				// covers a left sibling that was collapsed. Row indexes are only valid after this.
				while ( ! IsRowVisible( parent ) )
				{
					parent = GetParent( parent );
					ExpandRow( parent );
				}
				// restore node state
				nodeIndex = IndexOfRow( node );
				if ( nodeIndex != -1 )
				{
					if ( current ) CurrentRow = nodeIndex;
					if ( selected ) SetSelected( nodeIndex, true );
					EnsureRowVisible( nodeIndex );
				}
			}
		}

		/// <summary>
		/// Outdents the node in the table. The parent node is removed from the visible nodes.
		/// </summary>
		/// <param name="node">The node to outdent.</param>
		public void OutdentNode( object node )
		{
			object parent = GetParent( node );
			// Root nodes cannot be outdented any further.
			if ( parent == null ) return;
			int		index = GetIndexOfChild( parent, node );
            object grandparent = GetParent(parent);
			// A grandparent of null means the parent is a root, and the node becomes a root placed
			// just after it.
			int		parentIndex = GetIndexOfChild( grandparent, parent);
			// The node goes in directly after its former parent under the grandparent.
			MoveNode( node, grandparent, parentIndex + 1);
			// Once the node is removed, the siblings that followed it shift down to start at
			// index; each is moved in turn under the node, so the loop stops when the parent has
			// no children after that point.
			while ( index < GetChildCount( parent ) ) 
			{
                MoveNode( GetChild( parent, index ), node, GetChildCount( node ) );
			}

			// ensure visible in any case.
            int rowIndex = IndexOfRow(node);
			if ( rowIndex != -1 )
			{
				EnsureRowVisible( rowIndex );
			}

		}

        /// <summary>
		/// Displaces up the node in the table. It then precedes its left sibling.
		/// </summary>
		/// <param name="node">The node to move up.</param>
		public void MoveUp( object node )
		{
			object parent = GetParent( node );
			int		index = GetIndexOfChild( parent, node );
			// A first child cannot move up, so nothing happens.
			if ( index != 0 )
			{
				MoveNode( node, parent, index - 1 );
				// index is reused here as a row number; -1 means the node has no visible row.
				index = IndexOfRow( node );
				if ( index != -1 )
				{
					EnsureRowVisible( index );
				}
			}
		}
		/// <summary>
		/// Displaces down the node in the table. It then follows its right sibling.
		/// </summary>
		/// <param name="node">The node to move down.</param>
		public void MoveDown( object node )
		{
			object parent = GetParent( node );
			int		index = GetIndexOfChild( parent, node );
			// A last child cannot move down, so nothing happens.
			if ( index < GetChildCount( parent ) - 1 )
			{
				MoveNode( node, parent, index + 1 );
				index = IndexOfRow( node );
				if ( index != -1 )
				{
					EnsureRowVisible( index );
				}
			}
		}
		/// <summary>
		/// Moves the node under another tree node in the table. 
		/// The node is inserted in the new list of children at the specified location.
		/// </summary>
		/// <param name="node">The node to move.</param>
		/// <param name="newParent">The target parent in the table.</param>
		/// <param name="index">The new index for the node.</param>
		protected abstract void MoveNode( object node, object newParent, int index );
		#endregion

		#region TreeModel
		/// <summary>
		/// Creates a tree model for the table using the underlying IGanttModel.
		/// </summary>
		/// <param name="ganttModel">The model to use for creation.</param>
		/// <returns>The created model is returned.</returns>
		protected abstract ITreeModel CreateTreeModel ( IGanttModel ganttModel );
		#endregion

		#region model operations
		/// <summary>
		/// Removes the selected rows of the table and their parent's children in the model.
		/// </summary>
		public abstract void RemoveSelectedRows();
		#endregion

		#region clipboard operations
		/// <summary>
		/// Cuts the selection of the table to the user clipboard, removing the selected nodes.
		/// </summary>
		public abstract void CutToClipboard();

		/// <summary>
		/// Copies the selection of the table to the user clipboard, the selected nodes are duplicated.
		/// </summary>
		public abstract void CopyToClipboard();

		/// <summary>
		/// Pastes the user clipboard to the table, at the current row location.
		/// </summary>
		public abstract void PasteFromClipboard();
		#endregion

        #region PrineNex.Common.Windows.Forms.TreeTable implementation
        /// <summary>
        /// Occurs when the <b>GanttModel</b> property is changing on the control.
        /// </summary>
        [Category("Property Changed"), Description("Occurs when the GanttModel property is changing on the control.")]
        public event EventHandler GanttModelChanging;

        /// <summary>
        /// Occurs when the <b>GanttModel</b> property has changed on the control.
        /// </summary>
        [Category("Property Changed"),Description("Occurs when the GanttModel property has changed on the control.")]
        public event EventHandler GanttModelChanged;

        /// <summary>
        /// Gets an object that contains the current <see cref="PrineNex.Common.Windows.Forms.ITreeModel">ITreeModel</see> that manages data for the control.
        /// </summary>
        [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public ITreeModel TreeModel
        {
            get
            {
                return base.TreeModel;
            }
        }
        #endregion

		/// <summary>
		/// Gets or sets the current <see cref="GanttTable"/>'s <see cref="IGanttModel">IGanttModel</see>.
		/// </summary>
		[Category("Data"),Description("The Gantt data model that contains the data to display in the table.")]
		public IGanttModel GanttModel
		{
			get
			{
				return _ganttModel;
			}
			set
			{
				// Null is let through even when value is also null so that the first assignment
				// from the constructor still installs the default model.
				if ( _ganttModel == null || ( _ganttModel != value ) ) 
				{
				    if ( _ganttModel is IComponent ) 
				    {
					    ((IComponent)_ganttModel).Disposed -= new EventHandler( DetachGanttModel );
				    }
				    // Record before value is replaced, because this flag controls designer
				    // serialization and reset.
				    _defaultGanttModel = ( value == null );
				    if ( _defaultGanttModel )
				    {
					    value = new SimpleGanttModel();
				    }
                    // The changing event fires before the field changes, so handlers can still
                    // read the old model.
                    OnGanttModelChanging( EventArgs.Empty );
				    _ganttModel = value;
				    if ( _ganttModel is IComponent ) 
				    {
					    ((IComponent)_ganttModel).Disposed += new EventHandler( DetachGanttModel );
				    }
                    // The tree model is rebuilt from the new Gantt model before GanttModelChanged
                    // fires, so handlers see a consistent table.
                    base.TreeModel = CreateTreeModel( _ganttModel );
                    OnGanttModelChanged( EventArgs.Empty );
				}
			}
		}

		private void DetachGanttModel( object sender, EventArgs e ) 
		{
			// Setting null installs a fresh default model instead of leaving the table without
			// one.
			GanttModel = null;
		}

		internal bool ShouldSerializeGanttModel()
		{
			// Only a model supplied by the caller is written out by the designer.
			return ! _defaultGanttModel;
		}

		internal void ResetGanttModel()
		{
			GanttModel = null;
		}
		/// <summary>
		/// Gets or sets the currently set filter expression that determines which rows are shown, 
		/// depending on their column values.
		/// </summary>
		/// <value>A filter expression evaluated by the <see cref="PrineNex.Common.Windows.Forms.DefaultRowFilter"/>.</value>
		[
		Category("Data"),
		DefaultValue(""),
		Localizable(true),
		Description("A filter expression to show subsets of rows depending on their column values.")
		]
		public string RowFilter 
		{
			get 
			{
				// A custom filter set through SetRowFilter has no expression, so it reads back as
				// empty.
				if ( TreeModelView.RowFilter is DefaultRowFilter ) 
				{
					return ((DefaultRowFilter)TreeModelView.RowFilter).Filter;
				}
				return string.Empty;
			} 
			set 
			{
				// Use an empty string to clear the filter; null is rejected.
				if ( value == null )
				{
					throw new ArgumentNullException( "RowFilter" );
				}
				if ( value != RowFilter ) 
				{
					if ( value.Length == 0 ) 
					{
						// An empty expression resets the view instead of installing a filter.
						TreeModelView.ResetView();
						return;
					}
					if ( TreeModelView.RowFilter is DefaultRowFilter ) 
					{
						((DefaultRowFilter)TreeModelView.RowFilter).Filter = value;
						return;
					}
					TreeModelView.RowFilter = new DefaultRowFilter ( value );
				}
			}
		}
		/// <summary> 
        /// Sets the <see cref="IRowFilter">IRowFilter</see> that determines which rows are visible depending on their column values.
		/// </summary>
		public void SetRowFilter( IRowFilter filter )
		{
			TreeModelView.RowFilter = filter;
		}

        /// <summary> 
        /// Sets the <see cref="IRowGroup">IRowGroup</see> that determines groups of rows based on field values.
		/// </summary>
		public void SetRowGroup ( IRowGroup group )
		{
            TreeModelView.RowGroup = group;
		}
		///<summary>
		/// Gets a value indicating whether there are pending changes that haven't been applied.
		///</summary>
		[Browsable( false)]
		public bool NeedsMapping
		{
			get
			{
				return TreeModelView.NeedsMapping;
			}
		}
		/// <summary>
		/// Recomputes filter expression and group expression.
		/// This method is called when the sorting, filtering or grouping methods of the view are called.
		/// </summary>
		public void ResetView()
		{
			TreeModelView.ResetView();
		}

		/// <summary>
		/// Sorts the rows of the table according to the mapping name and direction.
		/// A sorting method using the <see cref="PrineNex.Common.Windows.Forms.IRowComparer">IRowComparer</see> interface is applied to the view.
		/// The node sorting depth is not limited.
		/// </summary>
		/// <param name="mappingName">The name of the mapping a row should be sorted by.</param>
		/// <param name="ascending">Indicates if the rows are sorted ascending or descending.</param>
		public void SortRows( string mappingName, bool ascending ) 
		{
			// A null node means the sort starts at the roots, and -1 means unlimited depth.
			SortRows( null, mappingName, ascending, -1 );
		}
		/// <summary>
		/// Sorts the rows of the table according to the mapping name and direction.
		/// A sorting method using the <see cref="PrineNex.Common.Windows.Forms.IRowComparer">IRowComparer</see> interface is applied to the view.
		/// </summary>
		/// <param name="node">The node to be considered as the sorting context.</param>
		/// <param name="mappingName">The name of the mapping a row should be sorted by.</param>
		/// <param name="ascending">Indicates if the rows are sorted ascending or descending.</param>
		/// <param name="depth">The depth of the tree starting at start node, that will be sorted.
		///	-1 value means unlimited depth.
		///	0 value means sorting direct children of node.</param>
		public void SortRows( object node, string mappingName, bool ascending, int depth ) 
		{
			TreeModelView.SortRows( node, mappingName, ascending, depth );
		}
		/// <summary>
		/// Sorts the rows of the table according to the specific comparer.
		/// </summary>
		/// <param name="node">The node to be considered as the sorting context.</param>
		/// <param name="comparer">The comparer used to order the rows.</param>
		/// <param name="depth">The depth of the tree starting at start node, that will be sorted.
		///	-1 value means unlimited depth.
		///	0 value means sorting direct children of node.</param>
		public void SortRows( object node, IComparer comparer, int depth ) 
		{
			TreeModelView.SortRows( node, comparer, depth );
		}
		/// <summary>
		/// Sorts the rows of the table according to the specific comparer.
		/// </summary>
		/// <param name="comparer">The comparer used to order the rows.</param>
		public void SortRows( IComparer comparer ) 
		{
			// Same as the node overload with a null root and unlimited depth.
			TreeModelView.SortRows( null, comparer, -1 );
		}

        /// <summary>
        /// Raises the <see cref="GanttModelChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
        protected virtual void OnGanttModelChanged(EventArgs e)
        {
            if (GanttModelChanged != null)
            {
                GanttModelChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="GanttModelChanging"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
        protected virtual void OnGanttModelChanging(EventArgs e)
        {
            if (GanttModelChanging != null)
            {
                GanttModelChanging(this, e);
            }
        }

        /// <summary>
        /// Only forwards to the base class; it adds no behavior.
        /// </summary>
        protected override void OnRowControllerChanged(RowControllerChangeEventArgs e)
        {
            base.OnRowControllerChanged(e);
        }

    }
}
