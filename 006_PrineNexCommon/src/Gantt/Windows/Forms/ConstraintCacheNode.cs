/*
 * An interval tree over time-tick indices that stores constraints with their tick ranges, so
 * painting and hit testing skip subtrees outside the requested range. Each node keeps its entries
 * in a growable array until it holds MaxObjects of them. Then it divides: entries wholly at or
 * before its center move to a _top child, entries wholly after it move to _bottom, and entries
 * that straddle the center stay. Paint and HitTestConstraint recurse into children whose range
 * reaches the query. Remove descends by range containment, and Clean prunes empty leaf nodes
 * upward through _parent, so Remove must receive the same from/to that Add received.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using PrineNex.Common.Gantt.Data;
 using PrineNex.Common.Internal.Drawing;

namespace PrineNex.Common.Gantt.Windows.Forms { 
    internal sealed class ConstraintCacheNode {
        private ConstraintCacheNode _parent;
        private int _fromIndex;     //index in time ticks
        private int _toIndex;       //index in time ticks
        private ConstraintDescr[] _objects;
        private int _count;
        private ConstraintCacheNode _top;   //intervals smaller than this._interval.from
        private ConstraintCacheNode _bottom;//intervals greater than this._interval.to
        private bool _divided;  //tells if the node was divided
        private ActivitySheet _sheet;
        private static readonly int MaxObjects = 100;//max number of objects per node

        public ConstraintCacheNode(ActivitySheet sheet, ConstraintCacheNode parent, int from, int to) {
            _parent = parent;
            _sheet = sheet;
            _fromIndex = from;
            _toIndex = to;
        }

        /// <summary>
        /// Returns the first constraint that overlaps [from,to] and that the sheet reports as hit
        /// at p, checking this node's entries first, then _top, then _bottom; returns null if none
        /// is found.
        /// </summary>
        public IConstraint HitTestConstraint(int from, int to, Graphics g, Point p) {
            for (int i=0; i<_count; i++) {
                ConstraintDescr cd = _objects[i];
                if (cd._to>=from && cd._from<=to && _sheet.HitTestConstraint(g, cd._constraint, p)) {//to Activity is always bigger than or equal to from Activity
                    return cd._constraint;
                }
            }
            if (_top!=null && from<=_top._toIndex) {
                IConstraint cst = _top.HitTestConstraint(from, to, g, p);
                if (cst!=null) return cst;
            }
            if (_bottom!=null && to>=_bottom._fromIndex) {
                IConstraint cst = _bottom.HitTestConstraint(from, to, g, p);
                if (cst!=null) return cst;
            }
            return null;
        }

        /// <summary>
        /// Children are painted before this node's own entries, so entries held higher in the tree
        /// are drawn over those in subnodes. Each overlapping entry gets the clip rectangle's top
        /// and bottom as its vertical bounds.
        /// </summary>
        public void Paint(int from, int to, Graphics g, Pen pen, Brush brush) {
            if (_top!=null && from<=_top._toIndex) {
                _top.Paint(from, to, g, pen, brush);
            }
            if (_bottom!=null && to>=_bottom._fromIndex) {
                _bottom.Paint(from, to, g, pen, brush);
            }
            Rectangle vr = DrawUtil.CropRectangle(g.ClipBounds);
            for (int i=0; i<_count; i++) {
                ConstraintDescr cd = _objects[i];
                if (cd._to>=from && cd._from<=to) {
                    _sheet.PaintConstraint(cd._constraint, g, vr.Top, vr.Bottom, pen, brush);
                }
            }
        }

        /// <summary>
        /// The array starts at MaxObjects/5 = 20 slots and grows by another 20 when the 21st, 41st
        /// and later entries arrive. _count is raised first, so _count&gt;len means the new entry
        /// has no slot yet.
        /// </summary>
        private void AddImpl(ConstraintDescr obj) {
            if (_objects==null) {
                _objects = new ConstraintDescr[MaxObjects/5];
                _count = 0;
            }
            _count++;
            int len = _objects.Length;
            if (_count>len) {
                //should be sufficient to increase cache size
                ConstraintDescr[] objs = new ConstraintDescr[len+MaxObjects/5];
                System.Array.Copy(_objects, 0, objs, 0, len);
                _objects = objs;
            }
            _objects[_count-1] = obj;
        }

        /// <summary>
        /// _divided is set before re-adding, so each old entry passed with dividing=true is routed
        /// to a child or kept here instead of being appended again.
        /// </summary>
        private void Divide() {
            int count = _count;
            _divided = true;
            if (count!=0) {
                ConstraintDescr[] objs = _objects;
                _objects = null;
                _count = 0;
                for (int i=0; i<count; i++) {
                    Add(objs[i], true);
                }
            }
        }

        public void Add(IConstraint obj, int from, int to) {
            Add(new ConstraintDescr(obj, from, to), false);
        }

        private void Add(ConstraintDescr obj, bool dividing) {
            // Example: with MaxObjects at 100, the 101st entry added to an undivided node triggers
            // Divide. A node whose span (_toIndex-_fromIndex) is under 5 never divides and keeps
            // growing its array.
            if (!dividing && _count<MaxObjects && !_divided) {
                AddImpl(obj);
            } else if (_toIndex-_fromIndex>=5) {
                if (!dividing && !_divided) {
                    Divide();
                }
                // Example: for a node covering 0..10 the center is 5. An entry 6..8 goes to bottom
                // 6..10, an entry 2..5 goes to top 0..5, and an entry 4..7 stays in this node.
                int center = (_fromIndex+_toIndex)/2;
                if (obj._from>center) {
                    if (_bottom==null) {
                        _bottom = new ConstraintCacheNode(_sheet, this, center+1, _toIndex);
                    }
                    _bottom.Add(obj, false);
                } else if (obj._to<=center) {
                    if (_top==null) {
                        _top = new ConstraintCacheNode(_sheet, this, _fromIndex, center);
                    }
                    _top.Add(obj, false);
                } else { // obj._from<=center<obj._to
                    AddImpl(obj);
                }
            } else {
                AddImpl(obj);
            }
        }

        /// <summary>
        /// The search matches by reference and removes only the first match. The last entry is
        /// swapped into the freed slot, so entry order is not kept.
        /// </summary>
        public void Remove(IConstraint obj, int from, int to) {
            if (_top!=null && from>=_top._fromIndex && to<=_top._toIndex) {
                _top.Remove(obj, from, to);
                return;
            }
            if (_bottom!=null && from>=_bottom._fromIndex && to<=_bottom._toIndex) {
                _bottom.Remove(obj, from, to);
                return;
            }
            for (int i=0; i<_count; i++) {
                if (_objects[i]._constraint == obj) {
                    if (_count>1) {
                        _objects[i] = _objects[_count-1];
                        _objects[_count-1] = null;
                    }
                    _count--;
                    Clean();
                    break;
                }
            }
        }

        /// <summary>
        /// An empty node with no children unlinks itself from its parent and asks the parent to
        /// clean too, which can prune a chain of empty ancestors.
        /// </summary>
        private void Clean() {
            if (_count==0) {
                _objects = null;
                if (_top==null && _bottom==null && _parent!=null) {
                    if (_parent._top==this) _parent._top = null;
                    else if (_parent._bottom==this) _parent._bottom = null;
                    _parent.Clean();
                }
            }
        }

        /// <summary>
        /// A mutable holder that pairs a constraint with the tick range it was added with.
        /// </summary>
        private class ConstraintDescr {
            public IConstraint _constraint;
            public int _from;
            public int _to;
            public ConstraintDescr(IConstraint constraint, int from, int to) {
                _constraint = constraint;
                _from = from;
                _to = to;
            }
        }
    }
}
