using System.Drawing;
using DevExpress.XtraCharts;

namespace PrineNex.Common.Windows.Controls
{
    public partial class IQChart
    {
        /// <summary>
        /// Gives a series added through Series the chart's label style: the Segoe UI family at the
        /// label's current size, drawn antialiased.
        /// </summary>
        private void SetSeriesStyle(Series series)
        {
            series.Label.Font = new Font("Segoe UI", series.Label.Font.Size);
            series.Label.Antialiasing = true;
        }
    }
}
