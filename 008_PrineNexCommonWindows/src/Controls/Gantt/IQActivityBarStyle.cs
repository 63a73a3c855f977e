/*
 * Describes one kind of Gantt activity bar whose behaviour follows the flag combination stored in
 * Type. The Is… properties each test one flag, the constructor builds a fixed tooltip from them,
 * and HitTest can hand clicks on the bar's inner area to a parent style.
 */
using PrineNex.Common.Gantt.Windows.Forms;
using System;
using System.Drawing;
using System.Linq;
using System.Text;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    public class IQActivityBarStyle : ActivityBarStyle
    {
        #region Constructor
        public IQActivityBarStyle() : this(ActivityBarStyleType.Normal)
        {

        }

        /// <summary>
        /// Type must be assigned before GetToolTipText runs, because the text is chosen from the
        /// Is… flags; swapping these two lines would build the text from the unset Type.
        /// </summary>
        public IQActivityBarStyle(ActivityBarStyleType type)
        {
            Type = type;
            this.ToolTip = GetToolTipText();
        }
        #endregion


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public IQActivityBarStyle ParentActivityBarStyle { get; set; }
        /// <summary>
        /// Set only by the constructor, so the flags cannot change after the tooltip was built from
        /// them.
        /// </summary>
        public ActivityBarStyleType Type { get; private set; }

        public bool IsMileStone
        {
            get
            {
                return Type.HasFlag(ActivityBarStyleType.Milestone);
            }
        }

        public bool IsBaseLine
        {
            get
            {
                return Type.HasFlag(ActivityBarStyleType.BaseLine);
            }
        }

        public bool IsReservation
        {
            get
            {
                return Type.HasFlag(ActivityBarStyleType.Reservation);
            }
        }

        public bool IsCompletedThrough
        {
            get
            {
                return Type.HasFlag(ActivityBarStyleType.CompletedThrough);
            }
        }

        /// <summary>
        /// Get tooltip text depending on bar style type (normal, baseline, milestone, etc…)
        /// </summary>
        internal string GetToolTipText()
        {
            Resources.IQResourceManager resSrv = Resources.IQResourceManager.StringResources;
            String toolTipText = String.Empty;

            // Baseline is tested first, so four texts cover every combination of the two flags
            // that matter here. Reservation and CompletedThrough never affect the choice: for
            // example, Reservation alone gets the plain activity text.
            if (IsBaseLine)
            {
                if (IsMileStone)
                    toolTipText = resSrv.GetString("PLANNING_GANTTCHART_TOOLTIP_BASELINE_MILESTONE");
                else
                    toolTipText = resSrv.GetString("PLANNING_GANTTCHART_TOOLTIP_BASELINE_ACTIVITY");
            }
            else
            {
                if (IsMileStone)
                    toolTipText = resSrv.GetString("PLANNING_GANTTCHART_TOOLTIP_MILESTONE");
                else
                    toolTipText = resSrv.GetString("PLANNING_GANTTCHART_TOOLTIP_ACTIVITY");
            }
            return toolTipText;
        }

        public override HitTestInfo HitTest(Graphics g, object obj, GanttSheet sheet, int rowIndex, int pos, Point point)
        {
            if (ParentActivityBarStyle != null)
            {
                // Inflate with -3 pulls both side edges in by 3 px, so bounds with X=10 and
                // Width=100 become X=13 and Width=94. Only points in that inner strip go to the
                // parent; clicks near the ends, or any click when there is no parent, fall through
                // to the base test.
                if (RectangleF.Inflate(GetBarAndSymbolBounds(g, obj, sheet, pos), -3f, 0f).Contains(point))
                    return ParentActivityBarStyle.HitTest(g, obj, sheet, rowIndex, pos, point);
            }

            return base.HitTest(g, obj, sheet, rowIndex, pos, point);
        }
    }
}
