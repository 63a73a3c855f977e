/*
 * Saved chart view state: selected and expanded rows keyed by string, plus the first visible row.
 */
using System.Collections.Generic;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    public class IQGanttChartLayout
    {
        public Dictionary<string, bool> SelectedRows { get; internal set; }
        public Dictionary<string, bool> ExpandedRows { get; internal set; }
        public int FirstVisibleRow { get; set; }
    }
}
