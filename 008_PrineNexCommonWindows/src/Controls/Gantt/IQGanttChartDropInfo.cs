/*
 * Turns a screen point during a drag over an IQGanttChart into a drop target. It reads the table
 * when the point is left of the splitter and the sheet when it is right of it. Within a hit row, a
 * 4-pixel band at the top or bottom edge means inserting before or after that row, and the middle
 * means dropping onto the row's activity. SelectDropArea shows the result as an insert line or a
 * selection, and GetDropArea returns it as an activity with an optional position number, using the
 * same band tests.
 */
using System;
using System.Linq;
using PrineNex.Common.Gantt.Windows.Forms;
using System.Drawing;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Forms;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    public class IQGanttChartDropInfo
    {
        IQGanttChart _ganttChart;

        public ActivityTable GanttTable
        {
            get { return _ganttChart.GanttTable; }
        }

        public ActivitySheet GanttSheet
        {
            get { return _ganttChart.GanttSheet; }
        }

        public IQGanttChart GanttChart
        {
            get { return _ganttChart; }
        }

        /// <summary>
        /// Height in pixels of the edge bands. A row at Y=40 with Height=20 gives a top band of
        /// 40..44, a bottom band of 56..60 and a middle of 45..55. Rows shorter than 8 px have
        /// overlapping bands, and there the top test wins because it is checked first.
        /// </summary>
        int _innerRowOffset = 4;

        public IQGanttChartDropInfo(IQGanttChart ganttChart)
        {
            _ganttChart = ganttChart;
        }

        public void SelectDropArea(Point screenPoint)
        {
            // The chart's own client coordinates decide only whether the point is inside it and
            // which side of the splitter it lies on. Row bounds are compared in the child
            // control's own coordinates (p2).
            Point p = GanttChart.PointToClient(screenPoint);
            if (GanttChart.ClientRectangle.Contains(p))
            {
                if (p.X > GanttChart.SplitterPosition)
                {
                    Point p2 = GanttSheet.PointToClient(screenPoint);
                    PrineNex.Common.Gantt.Windows.Forms.GanttSheet.HitTestInfo info = GanttSheet.HitTest(p2);
                    switch (info.Type)
                    {
                        case PrineNex.Common.Gantt.Windows.Forms.GanttSheet.HitTestType.Position:
                            Rectangle r = GanttSheet.GetRowBounds(info.Row);
                            // Cleared before an insert line is shown or a new activity is
                            // selected, so an earlier selection does not remain beside the new
                            // target.
                            GanttChart.ClearSelection();
                            if (r.Y <= p2.Y && r.Y + _innerRowOffset >= p2.Y)
                            {
                                // The line is placed one pixel above the row's top edge; the next
                                // branch does the same for the bottom edge.
                                GanttChart.GanttSheetInsertLine.Location = new Point(0, r.Y - 1);
                                GanttChart.GanttSheetInsertLine.Visible = true;
                            }
                            else if (r.Y + r.Height >= p2.Y && r.Y + r.Height - _innerRowOffset <= p2.Y)
                            {
                                GanttChart.GanttSheetInsertLine.Location = new Point(0, r.Y + r.Height - 1);
                                GanttChart.GanttSheetInsertLine.Visible = true;
                            }
                            else
                            {
                                IGanttActivity incident = info.Activity as IGanttActivity;
                                GanttChart.SetSelected(incident, true);
                            }
                            break;
                    }
                }
                else
                {
                    Point p2 = GanttTable.PointToClient(screenPoint);
                    var info = GanttTable.HitTest(p2);
                    switch (info.Type)
                    {
                        case TreeTable.HitTestType.ItemText:
                            // The bounds of the hit cell give the row's vertical extent for the
                            // same band tests used on the sheet side.
                            Rectangle r = GanttTable.GetCellBounds(info.Row, info.Column);
                            GanttChart.ClearSelection();
                            if (r.Y <= p2.Y && r.Y + _innerRowOffset >= p2.Y)
                            {
                                GanttChart.GanttTableInsertLine.Location = new Point(0, r.Y - 1);
                                GanttChart.GanttTableInsertLine.Visible = true;
                            }
                            else if (r.Y + r.Height >= p2.Y && r.Y + r.Height - _innerRowOffset <= p2.Y)
                            {
                                GanttChart.GanttTableInsertLine.Location = new Point(0, r.Y + r.Height - 1);
                                GanttChart.GanttTableInsertLine.Visible = true;
                            }
                            else
                            {
                                IGanttActivity act = GanttTable.GetActivityAt(info.Row) as IGanttActivity;
                                GanttChart.SetSelected(act, true);
                            }
                            break;
                    }
                }

                // These repaints run whenever the point is inside the chart, even when the hit
                // type matched no case and nothing changed.
                GanttChart.GanttSheetInsertLine.Refresh();
                GanttChart.GanttTableInsertLine.Refresh();
                GanttChart.Refresh();
            }
        }

        public Tuple<IGanttActivity, int?> GetDropArea(Point screenPoint)
        {
            // Both stay null when the point lies outside the chart or the hit type is not Position
            // or ItemText, which gives the result (null, null).
            int? position = null;
            IGanttActivity contextActivity = null;
            Point p = GanttChart.PointToClient(screenPoint);
            if (GanttChart.ClientRectangle.Contains(p))
            {
                if (p.X > GanttChart.SplitterPosition)
                {
                    Point p2 = GanttSheet.PointToClient(screenPoint);
                    PrineNex.Common.Gantt.Windows.Forms.GanttSheet.HitTestInfo info = GanttSheet.HitTest(p2);
                    switch (info.Type)
                    {
                        case PrineNex.Common.Gantt.Windows.Forms.GanttSheet.HitTestType.Position:
                            Rectangle r = GanttSheet.GetRowBounds(info.Row);
                            contextActivity = info.Activity as IGanttActivity;
                            if (r.Y <= p2.Y && r.Y + _innerRowOffset >= p2.Y)
                            {
                                // In the top band the drop takes the row's own position number,
                                // meaning before it; the bottom band below uses +1, so a row with
                                // PositionNumber 5 gives 5 or 6.
                                position = contextActivity.PositionNumber;
                            }
                            else if (r.Y + r.Height >= p2.Y && r.Y + r.Height - _innerRowOffset <= p2.Y)
                            {
                                position = contextActivity.PositionNumber + 1;
                            }
                            break;
                    }
                }
                else
                {
                    Point p2 = GanttTable.PointToClient(screenPoint);
                    var info = GanttTable.HitTest(p2);
                    switch (info.Type)
                    {
                        case TreeTable.HitTestType.ItemText:
                            Rectangle r = GanttTable.GetCellBounds(info.Row, info.Column);
                            contextActivity = GanttTable.GetActivityAt(info.Row) as IGanttActivity;
                            if (r.Y <= p2.Y && r.Y + _innerRowOffset >= p2.Y)
                            {
                                position = contextActivity.PositionNumber;
                            }
                            else if (r.Y + r.Height >= p2.Y && r.Y + r.Height - _innerRowOffset <= p2.Y)
                            {
                                position = contextActivity.PositionNumber + 1;
                            }
                            break;
                    }
                }
            }
            // A non-null activity with a null position means the point was in a row's middle band,
            // so the drop goes onto that activity rather than between rows.
            return new Tuple<IGanttActivity, int?>(contextActivity, position);
        }
    }
}
