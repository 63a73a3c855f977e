using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Views;
using PrineNex.Common.Windows.Outlook;
using System.Linq;

namespace PrineNex.Common.Windows.Controls
{
    [ToolboxBitmap(typeof(TreeView))]
    [Obsolete("Use IQTreeList")]
    public class IQTreeView : TreeView, IIQControl
    {
        private IQView _currentView = null;
        private List<TreeNode> _fullTree = null;
        private IContainer components;

        public event EventHandler SelectionChanged;

        public IQTreeView()
        {
            InitializeComponent();
            this.AfterSelect += IQTreeView_AfterSelect;
        }

        void IQTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, null);
            }
        }

        [Bindable(false)]
        public IQView CurrentView
        {
            get
            {
                if (_currentView == null)
                {
                    IQView parent = this.FindForm() as IQView;
                    if (parent != null)
                    {
                        _currentView = parent.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        public void Lock()
        {
            this.Enabled = false;
        }

        public void Unlock()
        {
            this.Enabled = true;
        }

        public TreeNode GetNodeByGuid(Guid nodeId)
        {
            return GetNodeByGuid(nodeId,Nodes);
        }

        private TreeNode GetNodeByGuid(Guid nodeId, TreeNodeCollection childes)
        {
            TreeNode nodeFromChild = null;
            foreach (TreeNode child in childes)
            {
                if (child.Tag is BusinessObject && ((BusinessObject)child.Tag).PrimaryKeyValue == nodeId)
                {
                    return child;
                }
                else
                {
                    nodeFromChild = GetNodeByGuid(nodeId, child.Nodes);
                    if (nodeFromChild != null)
                    {
                        return nodeFromChild;
                    }
                }
            }
            return null;
        }

        
        public List<TreeNode> GetAllNodes()
        {
            return ToFlatList(ToList(this.Nodes));
        }

        public bool InSearch { get; set; }

        public void FilerItems(string searchstring)
        {
            List<TreeNode> list = FindItems(searchstring, ToList(Nodes));
            Nodes.Clear();
            Nodes.AddRange(list.ToArray());
            InSearch = true;
        }

        public void ResetFilter()
        {
            Nodes.Clear();
            if (_fullTree != null)
            {
                Nodes.AddRange(CopyNodes(_fullTree).ToArray());
            }
            InSearch = false;
        }

        public void GenerateSearchTree()
        {
            this._fullTree = CopyNodes(Nodes);
        }

        private List<TreeNode> FindItems(string searchstring, List<TreeNode> nodes)
        {
            List<TreeNode> flatNodes = ToFlatList(nodes);
            ClearParents(flatNodes);
            return flatNodes.Where(k => k.Text.ToLower().Contains(searchstring.ToLower()) && k.Tag != null).ToList();
        }

        private List<TreeNode> FindNodesToRoot(TreeNode start)
        {
            List<TreeNode> liste = new List<TreeNode>();
            for (TreeNode n = start; n != null; n = n.Parent)
            {
                liste.Add(n);
            }
            return liste;
        }

        private List<TreeNode> ToFlatList(List<TreeNode> nodesIn)
        {
            List<TreeNode> flatNodes = new List<TreeNode>();
            foreach (TreeNode node in nodesIn)
            {
                flatNodes.Add(node);
                flatNodes = flatNodes.Concat(ToFlatList(ToList(node.Nodes))).ToList();
            }
            return flatNodes;
        }

        private List<TreeNode> ToList(TreeNodeCollection nodes)
        {
            List<TreeNode> liste = new List<TreeNode>();
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    liste.Add(node);
                }
            }
            return liste;
        }

        private void ClearParents(List<TreeNode> nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Parent != null)
                {
                    node.Parent.Nodes.Remove(node);
                }
            }
        }

        public static List<TreeNode> CopyNodes(TreeNodeCollection nodes)
        {
            List<TreeNode> copy = new List<TreeNode>();
            foreach (TreeNode node in nodes)
            {
                copy.Add(node);
            }
            return CopyNodes(copy);
        }

        public static List<TreeNode> CopyNodes(List<TreeNode> nodes)
        {
            List<TreeNode> copy = new List<TreeNode>();
            foreach (TreeNode node in nodes)
            {
                copy.Add(node.Clone() as TreeNode);
            }
            return copy;
        }

        /// <summary>
        /// This is a custom method to be used when a custom BusinessObject manager is in use
        /// (the node tags are set to such managers' objects). Pass this method the GUID representing the id
        /// and another method which, given the node tag, computes its GUID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="tagToGuid"></param>
        public void SelectByPrimaryId(Guid id, Func<object,Guid?> tagToGuid)
        {
            var matchingNode = ToFlatList(ToList(this.Nodes))
                .Where(k => tagToGuid(k.Tag) == id).FirstOrDefault();
            this.SelectNode(matchingNode);
        }

        /// <summary>
        /// Select specified Node
        /// </summary>
        /// <param name="node">Node to select</param>
        public void SelectNode(TreeNode node)
        {
            this.SelectedNode = node;
            if (SelectionChanged != null)
            {
                this.SelectionChanged(this, null);
            }
        }

        /// <summary>
        /// Select specified Node
        /// </summary>
        /// <param name="tag">tag value of node to select</param>
        public void SelectNodeByTag(object tag)
        {
            TreeNode node =
                ToFlatList(ToList(Nodes)).FirstOrDefault(k => k.Tag != null && k.Tag.Equals(tag));
            SelectNode(node);
        }

        /// <summary> 
        /// Select specified Node by name
        /// </summary>
        /// <param name="name">Node to select name</param>
        public void SelectNodeByName(string name)
        {
            TreeNode node =
                ToFlatList(ToList(Nodes)).FirstOrDefault(k => k.Name == name);
            SelectNode(node);
        }

        /// <summary>
        /// keep call a method until we have select a new Node 
        /// then run the action and uncall the methode
        /// </summary>
        /// <param name="afterSelectionChangesEvent"></param>
        public void RunAfterTreeSelectedEvents(Action afterSelectionChangesEvent)
        {
            TreeViewEventHandler ac = null;
            ac = (sender, e) =>
            {
                afterSelectionChangesEvent();
                // unregister event
                if (ac != null)
                {
                    AfterSelect -= ac;
                }
            };
            AfterSelect += ac;
        }

        /// <summary>
        /// Select specified Node by text
        /// </summary>
        /// <param name="text">Node to select text</param>
        public void SelectNodeByText(string text)
        {
            TreeNode node = ToFlatList(ToList(Nodes)).Where(k => k.Text == text).FirstOrDefault();
            SelectNode(node);
        }

        /// <summary>
        /// Creates a new Node in the TreeView and go into edit mode 
        /// </summary>
        /// <param name="Name">Name of the new Node</param>
        public bool NewTreeNode(string Name)
        {
            TreeNode parentNode;

            if (this.SelectedNode == null)
            {
                parentNode = this.Nodes[0];
            }
            else
            {
                parentNode = this.SelectedNode;
            }

            parentNode.Nodes.Add(Name);
            TreeNode new_node = parentNode.Nodes[parentNode.Nodes.Count - 1];
            this.SelectedNode = new_node;
            LabelEdit = true;
            parentNode.Expand();

            if (!new_node.IsEditing)
            {
                new_node.BeginEdit();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes the selected Node of the $Treeview
        /// </summary>
        public void DeleteTreeNode()
        {
            this.Nodes.Remove(this.SelectedNode);
        }

        public void DeleteTreeNode(TreeNode node)
        {
            this.Nodes.Remove(node);
        }

        /// <summary>
        /// Selects the node and start the editmode
        /// </summary>
        /// <param name="node">Node to be edited</param>
        public void EditTreeView(TreeNode node)
        {
            this.SelectedNode = node;
            LabelEdit = true;
            if (!node.IsEditing)
            {
                node.BeginEdit();
            }
        }

        /// <summary>
        /// Edit the Node.Text property of the selected node in the $Treeview
        /// </summary>
        /// <param name="e">type LabelEditEventArgs </param>
        public void EditNode(NodeLabelEditEventArgs e)
        {
            // look if the e.label doesn't contain any invalid character
            // If it does, it displays an error message and places the Node
            // back in edit mode
            if (e.Label != null)
            {
                if (e.Label.Length > 0)
                {
                    if (e.Label.IndexOfAny(new char[] { '\'', '"', '\\' }) == -1)
                    {
                        // Stop editing without canceling the label change.
                        e.Node.EndEdit(false);
                    }
                    else
                    {
                        // Cancel the label edit action, inform the user, and
                        // place the node in edit mode again.
                        e.CancelEdit = true;
                        string message = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_InvalidNodeLabelEdit");

                        string caption = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_LabelEdit");
                        MessageBox.Show(message, caption);
                        e.Node.BeginEdit();
                    }
                }
                else
                {
                    // Cancel the label edit action, inform the user, and
                    // place the node in edit mode again.
                    e.CancelEdit = true;
                    string message = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_InvalidNodeLabel");

                    string caption = IQResourceManager.StringResources.GetString("PrineNex.Common.Windows.Controls.IQTreeView_LabelEdit");
                    MessageBox.Show(message, caption);
                    e.Node.BeginEdit();
                }
                // stop Editmode
                LabelEdit = false;
            }
        }

        /// <summary>
        /// Adds the childs (using the supplied methods) to the parent TreeNode.
        /// </summary>
        /// <typeparam name="T">The type of the child root elements</typeparam>
        /// <param name="parent">The parent tree node.</param>
        /// <param name="activities">Elements of the root level, i.e. the direct children of the parent. </param>
        /// <param name="getChildren">The function to query the child elements. If null, only the first level is loaded into the tree</param>
        public void AddNodes<T>(TreeNode parent, IEnumerable<T> activities, Func<T, IEnumerable<T>> getChildren, Func<T,bool> Filter)
        {
            foreach (T activity in activities)
            {
                TreeNode node = CreateTreeNode(activity);
                TreeNode nextNode = node;
                if (Filter != null)
                {
                    if (Filter(activity))
                    {
                        parent.Nodes.Add(node);
                    }
                    else
                    {
                        nextNode = parent;
                    }
                }
                else
                {
                    parent.Nodes.Add(node);
                }
                if (getChildren != null)
                {
                    AddNodes(nextNode, getChildren(activity), getChildren, Filter);
                }
            }
        }

        public TreeNode CreateTreeNode(object source)
        {
            return new TreeNode(source.ToString()) { Tag = source };
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            if (ContextMenuStrip != null)
                ContextMenuStrip.Dispose();

            _currentView = null;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
