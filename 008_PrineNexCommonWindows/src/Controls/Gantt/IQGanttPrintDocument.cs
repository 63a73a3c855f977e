/*
 * Print document for an IQGanttChart that, right after the base constructor takes the chart,
 * prints one page per band and sets landscape as the default page orientation.
 */
using PrineNex.Common.Gantt.Windows.Forms.Printing;
using PrineNex.Common.Gantt.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    [ToolboxBitmap(typeof(PrineNex.Common.Gantt.Windows.Forms.Printing.GanttPrintDocument))]
    public class IQGanttPrintDocument : PrineNex.Common.Gantt.Windows.Forms.Printing.GanttPrintDocument
    {
        public IQGanttPrintDocument(IQGanttChart ganttChart) : base(ganttChart)
        {
            this.Init();
        }

        private void Init()
        {
            this.PagesPerBand = 1;
            this.DefaultPageSettings.Landscape = true;
        }
    }
}
