/*
 * Gives an activity lists of points for its document, planning reservation and constraint icons.
 */
namespace PrineNex.Common.Windows.Controls.Gantt
{
    using System.Collections.Generic;
    using System.Drawing;

    public interface IIQSchedulerActivity
    {
        List<Point> PosDocumentIcon { get; }
        List<Point> PosPlanningReservationIcon { get; }
        List<Point> PosConstraintIcon { get; }
    }
}
