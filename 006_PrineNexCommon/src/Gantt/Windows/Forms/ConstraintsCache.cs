using PrineNex.Common.Gantt.Data;
using System.Drawing;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// This cache contains for each row which constraints start/end on this row
    /// so we can quickly access all constraints between two rows.
    /// This must be done as a tree for performance reasons.
    /// </summary>
    internal sealed class ConstraintsCache
    {
        public ConstraintsCache(ActivitySheet sheet)
        {
            this._sheet = sheet;
        }

        public void Remove(IConstraint c)
        {
            // While the cache is invalid there is no tree; the change will be picked up by the
            // next Validate, which rereads all constraints from the model.
            if (!this._valid)
            {
                return;
            }

            int from = this._sheet.GetRowIndex(c.FromActivity);
            if (from == -1)
            {
                return;
            }

            int to = this._sheet.GetRowIndex(c.ToActivity);
            if (to == -1)
            {
                return;
            }
            // The tree always stores a constraint with the lower row index first, so Remove must
            // order the pair the same way Add did or the node would not be found.
            if (from < to)
            {
                this._root.Remove(c, from, to);
            }
            else
            {
                this._root.Remove(c, to, from);
            }
        }

        public void Add(IConstraint c)
        {
            if (!this._valid)
            {
                return;
            }

            int from = this._sheet.GetRowIndex(c.FromActivity);
            if (from == -1)
            {
                return;
            }

            int to = this._sheet.GetRowIndex(c.ToActivity);
            if (to == -1)
            {
                return;
            }

            // Rows are normalised so the tree always sees from <= to, whichever direction the
            // constraint points.
            if (from < to)
            {
                this._root.Add(c, from, to);
            }
            else
            {
                this._root.Add(c, to, from);
            }
        }

        /// <summary>
        /// Invalidate cache. Will revalidate next time it is used.
        /// </summary>
        public void Invalidate()
        {
            // Dropping the root frees the old tree; Add and Remove become no-ops until the next
            // Validate.
            this._valid = false;
            this._root = null;
        }

        /// <summary>
        /// Hittest.
        /// </summary>
        /// <param name="from">from row</param>
        /// <param name="to">to row</param>
        /// <param name="g">The graphics object used for drawing, used to determine the geometry along the path.</param>
        /// <param name="p">The point in window coordinates</param>
        /// <returns>the constraint or null</returns>
        public IConstraint HitTestConstraint(int from, int to, Graphics g, Point p)
        {
            // Validate runs first because the root is null after Invalidate.
            this.Validate();
            return this._root.HitTestConstraint(from, to, g, p);
        }

        /// <summary>
        /// Paints all constraints that affect rows from..to inclusive.
        /// </summary>
        public void Paint(int from, int to, Graphics g, Pen pen, Brush brush)
        {
            this.Validate();

            this._root.Paint(from, to, g, pen, brush);
        }

        private ActivitySheet _sheet;
        private bool _valid;

        private ConstraintCacheNode _root;

        /// <summary>
        /// (Re)compute the cache.
        /// </summary>
        public void Validate()
        {
            if (this._valid)
            {
                return;
            }

            // Rebuilds the whole tree over rows 0 to RowCount and inserts every constraint whose
            // two activities both have a row; constraints with an activity not shown in the sheet
            // are skipped.
            this._root = new ConstraintCacheNode(this._sheet, null, 0, this._sheet.RowCount);
            foreach (IConstraint c in this._sheet.GanttModel.Constraints)
            {
                int from = this._sheet.GetRowIndex(c.FromActivity);
                if (from == -1)
                {
                    continue;
                }

                int to = this._sheet.GetRowIndex(c.ToActivity);
                if (to == -1)
                {
                    continue;
                }

                if (from < to)
                {
                    this._root.Add(c, from, to);
                }
                else
                {
                    this._root.Add(c, to, from);
                }
            }

            this._valid = true;
        }
    }
}
