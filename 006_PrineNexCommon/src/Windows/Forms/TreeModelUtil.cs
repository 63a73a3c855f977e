using System;
using System.Collections.Generic;
using PrineNex.Common.Internal.Collections;

namespace PrineNex.Common.Windows.Forms
{
  /// <summary>
  /// Utilities for ITreeModel implementations.
  /// </summary>
  public sealed class TreeModelUtil
  {
    private TreeModelUtil()
    {}

    /// <summary>
    /// Calculates the depth of a node in the tree.
    /// </summary>
    /// <param name="model">The tree model to examine.</param>
    /// <param name="node">The node whose depth must be calculated.</param>
    /// <returns>The node depth.</returns>
    public static int GetDepth(ITreeModel model, object node)
    {
      // The root has depth 0; each GetParent step up adds 1 until a node without a parent is
      // reached.
      int depth = 0;
      while (model.GetParent(node) != null)
      {
        node = model.GetParent(node);
        depth++;
      }
      return depth;
    }

    /// <summary>
    /// Returns the sibling node (the next child of the parent node) next to the
    /// specified node.
    /// </summary>
    /// <param name="model">The tree model to examine.</param>
    /// <param name="node">The node whose sibling is requested.</param>
    /// <returns>The sibling node or null if there is no such node.</returns>
    public static object GetSibling(ITreeModel model, object node)
    {
      object parent = model.GetParent(node);
      // Assumes the node has a parent; the root is passed to the model with a null parent.
      int index = model.GetIndexOfChild(parent, node);
      if (index + 1 < model.GetChildCount(parent))
      {
        return model.GetChild(parent, index + 1);
      }
      else
      {
        return null;
      }
    }


    // utility function
    public static object GetUpSibling(ITreeModel model, object node)
    {
      object parent = model.GetParent(node);
      int index = model.GetIndexOfChild(parent, node);

      // if you are not the first sibling
      if (index != 0)
        return model.GetChild(parent, index-1);
      else 
        return null;
    }

    /// <summary>
    /// Returns the last child of a node or null.
    /// </summary>
    /// <param name="model">The tree model to examine.</param>
    /// <param name="node">The node whose last child is requested.</param>
    /// <returns>The last child node or null.</returns>
    public static object GetLastChild(ITreeModel model, object node)
    {
      int childCount = model.GetChildCount(node);

      if (childCount != 0)
        return model.GetChild(node, childCount-1);
      else
        return null;
    }

    /// <summary>
    /// Returns the first child of a node or null.
    /// </summary>
    /// <param name="model">The tree model to examine.</param>
    /// <param name="node">The node whose first child is requested.</param>
    /// <returns>The first child node or null.</returns>
    public static object GetFirstChild(ITreeModel model, object node)
    {
      if (model.GetChildCount(node) != 0)
        return model.GetChild(node, 0);
      else
        return null;
    }



    /// <summary>
    /// tests if a node is an anscestors of another node
    /// </summary>
    /// <param name="model"></param>
    /// <param name="parent"></param>
    /// <param name="node"></param>
    /// <returns></returns>
    public static bool IsAnAncestor(ITreeModel model, object parent, object node)
    {
      if (parent == null || node == null)
        return false;

      // not yourself
      node = model.GetParent(node);

      while (node != null)
      {
        if (parent == node)
          return true;

        node = model.GetParent(node);
      }

      return false;
    }

    /// <summary>
    /// gets the total number of children if a model subtree
    /// </summary>
    /// <param name="model"></param>
    /// <param name="node"></param>
    /// <returns></returns>
    public static int GetTotalChildCount(ITreeModel model, object node)
    {
      int count = model.GetChildCount(node);
      // The loop bound is fixed at the direct child count, because count keeps growing as
      // descendants are added. For example, a root with two children that have 3 and 0 children
      // gives 2 + 3 = 5.
      for (int i = 0, c = count; i < c; ++i)  // NB: for faster performance count is already set here
        count += GetTotalChildCount(model, model.GetChild(node, i));

      return count;
    }

    /// <summary>
    /// gets the common ancestor of two elements in a tree. return null
    /// if there none (should not happen if both elements belong to the
    /// same tree).
    /// </summary>
    /// <param name="model"></param>
    /// <param name="node1"></param>
    /// <param name="node2"></param>
    /// <returns></returns>
    public static object GetCommonAncestor(ITreeModel model, 
                                           object node1, object node2)
    {
      // to avoid a difficult case
      if (node1 == node2)
        return node1;

      if (node1 == null || node2 == null)
        return null;

      PrineNex.Common.Internal.Collections.HashSet ancestors = new PrineNex.Common.Internal.Collections.HashSet();

      ancestors.Add(node1);

      // goes through the ancesstors of node1 and store them
      node1 = model.GetParent(node1);
      while (node1 != null)
      {
        // node2 being a proper ancestor of node1 is caught while walking up from node1.
        if (node1 == node2)
          return node1;

        ancestors.Add(node1);
        node1 = model.GetParent(node1);
      }

      // goes through the ancestors of node 2
      // and stop at the first common ancestors
      node2 = model.GetParent(node2);
      while (node2 != null)
      {
        // The first match walking up from node2 is the nearest common ancestor, because every
        // ancestor of node1 is already in the set. If node1 is an ancestor of node2, node1 itself
        // is found here.
        if (ancestors.Contains(node2))
          return node2;

        node2 = model.GetParent(node2);
      }

      // return null if pathologic case
      return null;
    }
  }
}
