/*
 * Holds the outcome of a hierarchy change: a result code together with either the locked items or
 * the error that accompanies it.
 */
using PrineNex.Common;
using System;
using System.Collections.Generic;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    public class HierarchyChangeResult
    {
        /// <summary>
        /// The cast selects the exception overload, leaving Error and LockedItems null.
        /// </summary>
        public HierarchyChangeResult(HierarchyChangeResults result) : this(result, (Exception)null)
        {
        }                
        public HierarchyChangeResult(HierarchyChangeResults result, IEnumerable<IGanttActivity> lockedItems) { Result = result; LockedItems = lockedItems; }
        public HierarchyChangeResult(HierarchyChangeResults result, Exception exception) { Result = result; Error = exception; }
        public HierarchyChangeResults Result { get; private set; }
        public IEnumerable<IGanttActivity> LockedItems { get; internal set; }
        public Exception Error { get; internal set; }
    }
}
