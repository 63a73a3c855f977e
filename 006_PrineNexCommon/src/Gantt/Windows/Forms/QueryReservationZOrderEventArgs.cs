using System;
using PrineNex.Common.Gantt.Data;

namespace PrineNex.Common.Gantt.Windows.Forms
{
  /// <summary>
  /// Provides data for the <see cref="ScheduleSheet.QueryReservationZOrder"/> event.
  /// </summary>
  public class QueryReservationZOrderEventArgs : EventArgs
  {
    private int _zOrder;
    private IReservation _reservation;

    internal QueryReservationZOrderEventArgs(IReservation reservation)
    {
      // Zero is the documented default, so a handler that leaves ZOrder alone keeps the
      // reservation at the default stacking level.
      _zOrder = 0;
      _reservation = reservation;
    }

    /// <summary>
    /// Gets the <see cref="IReservation">reservation</see> whose z-order is to be determined.
    /// </summary>
    /// <value>A <see cref="IReservation">reservation</see>.</value>
    public IReservation Reservation
    {
      get { return _reservation; }
    }

    /// <summary>
    /// Only the reservation is replaced; a z-order set for the previous reservation is kept unless
    /// a handler assigns a new one.
    /// </summary>
    internal void SetReservation(IReservation reservation)
    {
      _reservation = reservation;
    }

    /// <summary>
    /// Gets and sets the z-order of the current <see cref="Reservation"/>.
    /// </summary>
    /// <value>A z-order. Controls with a smaller z-order are in front of controls with a larger z-order. The default z-order is zero.</value>
    public int ZOrder
    {
      get { return _zOrder; }
      set { _zOrder = value; }
    }
  }
}
