using PrineNex.Common.Windows.Controls;

namespace PrineNex.Common.Windows.Controls.Gantt
{
    /// <summary>
    /// Shows a Gantt chart in the print preview window.
    /// </summary>
    public static class IQPrintDialogExtensions
    {
        /// <summary>
        /// Shows the chart, printed by an <see cref="IQGanttPrintDocument"/> (one band per page,
        /// landscape), with the header and footer of the print dialog.
        /// </summary>
        public static void Print(this IQPrintDialog dialog, IQGanttChart chart, string documentHeader, string projectName, string projectNumber, string userName)
        {
            dialog.Print(new IQGanttPrintDocument(chart), documentHeader, projectName, projectNumber, userName);
        }
    }
}
