/*
 * Keeps an ordered list of activity bar styles and turns every change to it into a single
 * CollectionChanged event. Single-item edits made through List pass through CollectionBase's
 * hooks. Range and Set operations write to InnerList directly and use their own
 * OnInsertRange/OnRemoveRange pairs. When ListenToStylesModifications is true, StyleHasChanged is
 * hooked to each member's StyleChanged, so editing a member also raises the event. The flag is
 * read when items are added or removed, so it should be set before members are added. The layout
 * helpers stack the styles in one row, pushing each one down so that all bars line up under the
 * style with the most top-text lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.ComponentModel.Design.Serialization;

using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
    /// <summary>
    /// A collection of ActivityBarStyle.
    /// </summary>
    [DesignerSerializer(
        "PrineNex.Common.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionSerializer, ILOG.Gantt.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=7906592bc7cc7340",
        typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer))]
    public class ActivityBarStyleCollection : System.Collections.CollectionBase, System.Collections.Generic.IList<ActivityBarStyle>
    {
        /// <summary>
        /// Raised with EventArgs.Empty after each insert, remove, replace, clear or range
        /// operation, and after a member's StyleChanged while styles are being listened to.
        /// </summary>
        public event EventHandler CollectionChanged;

        public ActivityBarStyleCollection()
            : base()
        {
        }

        /// <summary>
        /// Only changes the hooking done by later inserts, replacements and removals; members
        /// already in the list keep whatever subscription they were given when added.
        /// </summary>
        private bool _listenToStyleModif = false;

        #region internal

        internal Boolean ListenToStylesModifications
        {
            get
            {
                return this._listenToStyleModif;
            }
            set
            {
                this._listenToStyleModif = value;
            }
        }
        #endregion

        /// <summary>
        /// Goes through List, so a set runs CollectionBase's OnSet/OnSetComplete, which moves the
        /// StyleChanged subscription and raises CollectionChanged; an index outside 0..Count-1
        /// throws.
        /// </summary>
        public ActivityBarStyle this[Int32 index]
        {
            get
            {
                return (ActivityBarStyle)this.List[index];
            }
            set
            {
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Linear scan in list order using ordinal, case-sensitive string equality; with duplicate
        /// names the first match wins, and null is returned when nothing matches.
        /// </summary>
        public ActivityBarStyle this[String name]
        {
            get
            {
                foreach (ActivityBarStyle abs in this)
                {
                    if (abs.Name == name)
                    {
                        return abs;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Forwards a member's StyleChanged as a collection change; the sender and arguments are
        /// dropped.
        /// </summary>
        private void StyleHasChanged(object sender, EventArgs e)
        {
            this.OnCollectionChanged(EventArgs.Empty);
        }

        protected virtual void OnCollectionChanged(EventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        #region Gestion du binding

        #region Set

        /// <summary>
        /// OnClear unhooks the old members, then InnerList is cleared directly, so OnClearComplete
        /// does not run and CollectionChanged is raised only by the AddRange that follows.
        /// </summary>
        public void Set(ActivityBarStyle[] collection)
        {
            this.OnClear();
            this.InnerList.Clear();
            this.AddRange(collection);
        }

        public void Set(ActivityBarStyleCollection collection)
        {
            this.OnClear();
            this.InnerList.Clear();
            this.AddRange(collection);
        }

        #endregion

        #region Insertion

        /// <summary>
        /// List.Add runs OnInsert/OnInsertComplete, so the style is hooked and CollectionChanged
        /// fires; the returned index equals the Count before the call.
        /// </summary>
        public Int32 Add(ActivityBarStyle value)
        {
            return this.List.Add(value);
        }


        /// <summary>
        /// Appends at Count through InsertRange, so CollectionChanged fires once for the whole
        /// batch rather than once per item.
        /// </summary>
        public void AddRange(ActivityBarStyle[] value)
        {
            InsertRange(this.Count, value);
        }

        public void AddRange(ActivityBarStyleCollection value)
        {
            // Takes a snapshot into an array before inserting, so the source is not enumerated
            // while this list grows.
            ActivityBarStyle[] array = new ActivityBarStyle[value.Count];
            value.CopyTo(array, 0);
            InsertRange(this.Count, array);
        }
        #endregion

        #region Recherche
        public Boolean Contains(ActivityBarStyle value)
        {
            return this.List.Contains(value);
        }

        public void CopyTo(ActivityBarStyle[] array, Int32 index)
        {
            this.List.CopyTo(array, index);
        }

        public Int32 IndexOf(ActivityBarStyle value)
        {
            return this.List.IndexOf(value);
        }
        #endregion

        #region Insertion

        public void Insert(Int32 index, ActivityBarStyle value)
        {
            this.List.Insert(index, value);
        }

        #endregion

        #region Suppression

        public void Remove(ActivityBarStyle value)
        {
            this.List.Remove(value);
        }

        /// <summary>
        /// The removed items are copied out first so that OnRemoveRangeComplete can still unhook
        /// them after InnerList no longer holds them. For example, with Count 5, RemoveRange(1, 2)
        /// drops items 1 and 2, and the old items 3 and 4 move to indexes 1 and 2. An out-of-range
        /// index or count throws at the copy, before anything is removed.
        /// </summary>
        public void RemoveRange(Int32 index, Int32 count)
        {
            ActivityBarStyle[] modifiedObject = new ActivityBarStyle[count];
            this.InnerList.CopyTo(index, modifiedObject, 0, count);
            this.OnRemoveRange(index, modifiedObject);
            this.InnerList.RemoveRange(index, count);
            this.OnRemoveRangeComplete(index, modifiedObject);
        }

        #endregion

        #region Modification

        /// <summary>
        /// Order matters: the pre-hook sees the list unchanged, InnerList takes the items without
        /// per-item CollectionBase callbacks, and the completion hook then subscribes the whole
        /// batch and raises one event.
        /// </summary>
        public void InsertRange(Int32 index, ActivityBarStyle[] value)
        {
            this.OnInsertRange(index, value);
            this.InnerList.InsertRange(index, value);
            this.OnInsertRangeComplete(index, value);
        }
        #endregion

        #endregion

        #region Surcharge des événements

        #region Sur la collection
        /// <summary>
        /// Unhooks before base clearing, because the members can no longer be enumerated once the
        /// list is emptied.
        /// </summary>
        protected override void OnClear()
        {
            if (ListenToStylesModifications)
            {
                foreach (ActivityBarStyle abs in this)
                {
                    abs.StyleChanged -= new EventHandler(StyleHasChanged);
                }
            }

            base.OnClear();
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            // Runs only for a clear through CollectionBase.Clear; Set clears InnerList directly
            // and skips this.
            this.OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The subscription is added only after the item is in the list, so a style that fails
        /// insertion is never hooked.
        /// </summary>
        protected override void OnInsertComplete(Int32 index, object value)
        {
            base.OnInsertComplete(index, value);
            if (ListenToStylesModifications)
            {
                ((ActivityBarStyle)value).StyleChanged += new EventHandler(StyleHasChanged);
            }
            this.OnCollectionChanged(EventArgs.Empty);
        }

        protected override void OnRemoveComplete(Int32 index, object value)
        {
            if (_listenToStyleModif)
            {
                ((ActivityBarStyle)value).StyleChanged -= new EventHandler(StyleHasChanged);
            }

            base.OnRemoveComplete(index, value);
            this.OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The outgoing style is unhooked and the incoming one hooked, so the replaced style stops
        /// raising CollectionChanged.
        /// </summary>
        protected override void OnSetComplete(Int32 index, object oldvalue, object newvalue)
        {
            if (_listenToStyleModif)
            {
                ((ActivityBarStyle)oldvalue).StyleChanged -= new EventHandler(StyleHasChanged);
                ((ActivityBarStyle)newvalue).StyleChanged += new EventHandler(StyleHasChanged);
            }
            base.OnSetComplete(index, oldvalue, newvalue);
            this.OnCollectionChanged(EventArgs.Empty);
        }

        protected virtual void OnInsertRangeComplete(Int32 index, ActivityBarStyle[] objects)
        {
            if (_listenToStyleModif)
            {
                foreach (ActivityBarStyle abs in objects)
                {
                    abs.StyleChanged += new EventHandler(StyleHasChanged);
                }
            }
            this.OnCollectionChanged(EventArgs.Empty);
        }

        protected virtual void OnRemoveRangeComplete(Int32 index, ActivityBarStyle[] objects)
        {
            if (_listenToStyleModif)
            {
                foreach (ActivityBarStyle abs in objects)
                {
                    abs.StyleChanged -= new EventHandler(StyleHasChanged);
                }
            }
            this.OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Empty extension points that derived classes can override; they run before InnerList
        /// changes.
        /// </summary>
        protected virtual void OnInsertRange(Int32 index, ICollection objects) { }
        protected virtual void OnRemoveRange(Int32 index, ICollection objects) { }

        #endregion

        #endregion

        #region Méthode interne utile

        /// <summary>
        /// One line for the bar itself plus the largest top count and the largest bottom count,
        /// taken independently. For example, styles (top 2, bottom 0) and (top 1, bottom 3) give 1
        /// + 2 + 3 = 6, and an empty collection gives 1.
        /// </summary>
        internal Int32 NumberOfLines()
        {
            Int32 maxTopLinesCount = 0, maxBottomLinesCount = 0;
            foreach (ActivityBarStyle abs in this)
            {
                maxTopLinesCount = Math.Max(abs.TopLinesCount, maxTopLinesCount);
                maxBottomLinesCount = Math.Max(abs.BottomLinesCount, maxBottomLinesCount);
            }
            return 1 + maxTopLinesCount + maxBottomLinesCount;
        }

        /// <summary>
        /// True as soon as any style yields non-null, non-empty text for the activity on the
        /// requested side (top when top is true, otherwise bottom); an empty collection gives
        /// false.
        /// </summary>
        internal Boolean HasTopOrBottomText(IActivity activity, Boolean top)
        {
            foreach (ActivityBarStyle abs in this)
            {
                String t = top ? abs.TopText.GetText(activity) : abs.BottomText.GetText(activity);
                if (t != null && t.Length != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns 0 for an empty collection; callers subtract each style's own count from this to
        /// get its downward shift.
        /// </summary>
        internal Int32 TopLinesCount()
        {
            Int32 maxTopLinesCount = 0;
            foreach (ActivityBarStyle abs in this)
            {
                maxTopLinesCount = Math.Max(abs.TopLinesCount, maxTopLinesCount);
            }
            return maxTopLinesCount;
        }

        internal Int32 BottomLinesCount()
        {
            Int32 maxBottomLinesCount = 0;
            foreach (ActivityBarStyle abs in this)
            {
                maxBottomLinesCount = Math.Max(abs.BottomLinesCount, maxBottomLinesCount);
            }
            return maxBottomLinesCount;
        }

        /// <summary>
        /// Styles paint in list order, so later styles draw over earlier ones. The starting
        /// verticalPos is saved so that each shift is measured from the row origin instead of
        /// adding up. For example, with a max top count of 2, a style with 0 top lines and a font
        /// height of 12, that style is drawn 24 pixels lower. The context is left holding the last
        /// style's position and bounds.
        /// </summary>
        internal void Paint(Graphics g, ActivityBarStyle.ActivityBarStylePaintContext context)
        {
            Int32 maxTopLinesCount = TopLinesCount();
            Int32 verticalPos = context.verticalPos;
            // Right-to-left sheets pass inverse to the bar-bounds calculation so the bar geometry
            // is mirrored.
            Boolean inverse = context.sheet.IsRightToLeft();

            foreach (ActivityBarStyle abs in this)
            {
                context.verticalPos = verticalPos + ((maxTopLinesCount - abs.TopLinesCount) * context.sheet.GetFontHeight());
                context.barBounds = abs.GetNormalBarBounds(g, context.Object, context.sheet, context.verticalPos, inverse);
                if (abs.OwnerDraw)
                {
                    abs.OwnerDrawPaint(g, context);
                }
                else
                {
                    abs.Paint(g, context);
                }
            }
        }

        /// <summary>
        /// Returns the bounds of the first style, in list order, that allows link connection and
        /// has a nonzero width; if there is none, Rectangle.Empty is converted to an empty
        /// RectangleF.
        /// </summary>
        internal RectangleF GetBoundsForLinks(Graphics g, IActivity activity, GanttSheet sheet, Int32 yPos)
        {
            Int32 maxTopLinesCount = TopLinesCount();

            foreach (ActivityBarStyle abs in this)
            {
                if (abs.AllowConstraintLinkConnection)
                {
                    Int32 offset = yPos + ((maxTopLinesCount - abs.TopLinesCount) * sheet.GetFontHeight());
                    RectangleF r = abs.GetBarAndSymbolBounds(g, activity, sheet, offset);
                    if (r.Width != 0)
                    {
                        return r;
                    }
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Walks from the last style to the first, the reverse of paint order, so the style drawn
        /// on top is tested first. Non-interactive styles are skipped, and the first result whose
        /// Type is not None is returned.
        /// </summary>
        internal ActivityBarStyle.HitTestInfo HitTest(Graphics g, Object obj, GanttSheet sheet, Int32 row, Int32 offset, Point point)
        {
            Int32 maxTopLinesCount = TopLinesCount();
            // The row's top plus the caller's offset; each style's top-line shift is then added on
            // top of this.
            Int32 pos = sheet.GetRowPosition(row) + offset;

            ActivityBarStyle.HitTestInfo hitInfo;
            for (Int32 i = Count - 1; i >= 0; i--)
            {
                ActivityBarStyle barStyle = this[i];
                if (barStyle.Interactive)
                {
                    Int32 yPos = pos + ((maxTopLinesCount - barStyle.TopLinesCount) * sheet.GetFontHeight());
                    hitInfo = (barStyle.OwnerDraw)
                        ? barStyle.OwnerDrawHitTest(g, obj, sheet, row, yPos, point)
                        : barStyle.HitTest(g, obj, sheet, row, yPos, point);

                    if (hitInfo.Type != ActivityBarStyle.HitTestType.None)
                    {
                        return hitInfo;
                    }
                }
            }

            return new ActivityBarStyle.HitTestInfo(ActivityBarStyle.HitTestType.None);
        }

        /// <summary>
        /// Unions the non-empty bar and symbol rectangles of all styles. The first flag keeps
        /// RectangleF.Empty, which sits at the origin, out of the union; otherwise the result would
        /// stretch to include (0,0). Zero-size rectangles are ignored, and an empty collection
        /// returns Empty.
        /// </summary>
        internal RectangleF GetBarAndSymbolBounds(Graphics g, Object obj, GanttSheet sheet, Int32 yPos)
        {
            RectangleF result = RectangleF.Empty;
            RectangleF current;
            Int32 maxTopLinesCount = TopLinesCount();
            Boolean first = true;
            foreach (ActivityBarStyle abs in this)
            {
                Int32 offset = yPos + ((maxTopLinesCount - abs.TopLinesCount) * sheet.GetFontHeight());
                current = abs.GetBarAndSymbolBounds(g, obj, sheet, offset);
                if (current.Width != 0 && current.Height != 0)
                {
                    if (first)
                    {
                        first = false;
                        result = current;
                    }
                    else
                    {
                        result = RectangleF.Union(result, current);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same union rule as GetBarAndSymbolBounds, but over each style's full bounds as measured
        /// with the given font.
        /// </summary>
        internal RectangleF GetBounds(Graphics g, Object obj, GanttSheet sheet, Font font, Int32 yPos)
        {
            RectangleF result = RectangleF.Empty;
            RectangleF current;
            Int32 maxTopLinesCount = TopLinesCount();
            Boolean first = true;
            foreach (ActivityBarStyle abs in this)
            {
                Int32 offset = yPos + ((maxTopLinesCount - abs.TopLinesCount) * sheet.GetFontHeight());
                current = abs.GetBounds(g, obj, sheet, font, offset);
                if (current.Width != 0 && current.Height != 0)
                {
                    if (first)
                    {
                        first = false;
                        result = current;
                    }
                    else
                    {
                        result = RectangleF.Union(result, current);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only styles whose text on the chosen side is non-empty for obj contribute; their
        /// text-only bounds are unioned under the same first-rectangle rule.
        /// </summary>
        internal RectangleF GetTextBounds(Graphics g, Object obj, GanttSheet sheet, Font font, Int32 yPos, Boolean top)
        {
            RectangleF result = RectangleF.Empty;
            RectangleF current;
            Int32 maxTopLinesCount = TopLinesCount();
            Boolean first = true;
            foreach (ActivityBarStyle abs in this)
            {
                ActivityBarText text = top ? abs.TopText : abs.BottomText;
                String t = text.GetText(obj);
                if (t != null && t.Length != 0)
                {
                    Int32 offset = yPos + ((maxTopLinesCount - abs.TopLinesCount) * sheet.GetFontHeight());

                    current = abs.GetBounds(g, obj, sheet, font, offset, false, text);
                    if (current.Width != 0 && current.Height != 0)
                    {
                        if (first)
                        {
                            first = false;
                            result = current;
                        }
                        else
                        {
                            result = RectangleF.Union(result, current);
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region Libération

        /// <summary>
        /// Unhooks every member whatever the listening flag says; removing a handler that was never
        /// added has no effect. The list itself is left intact.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < Count; i++)
            {
                ActivityBarStyle abs = this[i];
                if (abs != null)
                {
                    abs.StyleChanged -= new EventHandler(StyleHasChanged);
                }
            }
        }

        #endregion

        #region IList<ActivityBarStyle> Membres

        void ICollection<ActivityBarStyle>.Add(ActivityBarStyle item)
        {
            this.Add(item);
        }

        bool ICollection<ActivityBarStyle>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Contains is checked first because the non-generic Remove returns nothing, and
        /// ICollection&lt;T&gt;.Remove must report whether anything was removed.
        /// </summary>
        bool ICollection<ActivityBarStyle>.Remove(ActivityBarStyle item)
        {
            Boolean res = this.Contains(item);
            if (res)
                this.Remove(item);
            return res;
        }
        #endregion

        #region IEnumerable<ActivityBarStyle> Membres

        /// <summary>
        /// Yields straight from InnerList and casts each element; changing the collection during
        /// iteration makes the underlying ArrayList enumerator throw InvalidOperationException.
        /// </summary>
        IEnumerator<ActivityBarStyle> IEnumerable<ActivityBarStyle>.GetEnumerator()
        {
            foreach (ActivityBarStyle abs in this.InnerList)
            {
                yield return abs;
            }
        }
        #endregion
    }
}
