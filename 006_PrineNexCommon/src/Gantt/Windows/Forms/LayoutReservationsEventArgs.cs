using System;
using System.Collections.Generic;
using PrineNex.Common.Gantt.Data;
using System.Collections;

namespace PrineNex.Common.Gantt.Windows.Forms
{
  /// <summary>
  /// Provides data for the <see cref="ScheduleSheet.LayoutReservations"/> event.
  /// </summary>
  public class LayoutReservationsEventArgs : EventArgs
  {
    /// <summary>
    /// A sort of a collection for presenting the reservations of a <see cref="ScheduleSheet.ScheduleSheetRow">row</see>
    /// </summary>
    private sealed class ReservationCollection : ICollection
    {
      private ScheduleSheet.ScheduleSheetRow _row;

      public ReservationCollection(ScheduleSheet.ScheduleSheetRow row)
      {
        _row = row;
      }

      #region ICollection members
      public int Count
      {
        get { return _row.Graphics.Count; }
      }

      public bool IsSynchronized
      {
        get { return false; }
      }

      public object SyncRoot
      {
        // Locking this object locks the row's graphics list itself, which other code holding that
        // list can also lock.
        get { return _row.Graphics; }
      }

      /// <summary>
      /// Writes one reservation per graphic starting at index; the array must have room for Count
      /// elements past index.
      /// </summary>
      public void CopyTo(Array array, int index)
      {
        foreach (ScheduleSheet.ReservationGraphicInfo gInfo in _row.Graphics)
        {
          array.SetValue(gInfo.Reservation, index++);
        }
      }

      /// <summary>
      /// An enumerator for the reservations of a <see cref="ReservationCollection">collection</see>.
      /// </summary>
      private class ReservationEnumerator : IEnumerator
      {
        private IEnumerator<ScheduleSheet.ReservationGraphicInfo> _enumerator;

        public ReservationEnumerator(ICollection<ScheduleSheet.ReservationGraphicInfo> collection)
        {
          _enumerator = collection.GetEnumerator();
        }

        #region IEnumerator members
        public void Reset()
        {
          _enumerator.Reset();
        }

        public object Current
        {
          // Only valid after MoveNext has returned true; otherwise the underlying enumerator's
          // Current is undefined.
          get { return _enumerator.Current.Reservation; }
        }

        public bool MoveNext()
        {
          return _enumerator.MoveNext();
        }
        #endregion
      }

      public IEnumerator GetEnumerator()
      {
        return new ReservationEnumerator(_row.Graphics);
      }
      #endregion
    }

    private ScheduleSheet.ScheduleSheetRow _row;
    private ICollection _reservations;

    internal LayoutReservationsEventArgs(ScheduleSheet.ScheduleSheetRow row)
    {
      _row = row;
      // Created once per event args and shared, since the wrapper holds no state beyond the row.
      _reservations = new ReservationCollection(row);
    }

    /// <summary>
    /// The <see cref="IResource">resource</see> of which the <see cref="Reservations">reservations</see> get layouted.
    /// </summary>
    /// <value>A <see cref="IResource">resource</see>.</value>
    public IResource Resource
    {
      get { return _row.Resource; }
    }

    /// <summary>
    /// The <see cref="IReservation">reservations</see> of the <see cref="Resource"/>.
    /// </summary>
    /// <value>A <see cref="ICollection">collection</see> of <see cref="IReservation">reservations</see>.</value>
    public ICollection Reservations
    {
      get { return _reservations; }
    }

    /// <summary>
    /// Gets the y-position of the activity with the given <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The index of the reservation.</param>
    /// <returns>An offset from the top of the current row, <see cref="Resource"/>.</returns>
    public float GetYPosition(int index)
    {
      return _row.Graphics[index].Offset;
    }

    /// <summary>
    /// Sets the y-position of the activity with the given <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The index of the reservation.</param>
    /// <param name="position">An offset from the top of the current row, <see cref="Resource"/>.</param>
    public void SetYPosition(int index, float position)
    {
      // Changes the row's graphic directly, so the new offset is in effect as soon as the handler
      // returns.
      _row.Graphics[index].Offset = position;
    }

    /// <summary>
    /// Gets the z-order of the activity with the given <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The index of the reservation.</param>
    /// <returns>A z-order value. Controls with a smaller z-order are placed in front of controls with higher values.</returns>
    public int GetZOrder(int index)
    {
      return _row.Graphics[index].zOrder;
    }

    /// <summary>
    /// Sets the z-order of the activity with the given <paramref name="index"/>.
    /// </summary>
    /// <param name="index">The index of the reservation.</param>
    /// <param name="zOrder">A z-order value. Controls with a smaller z-order are placed in front of controls with higher values.</param>
    public void SetZOrder(int index, int zOrder)
    {
      _row.Graphics[index].zOrder = zOrder;
    }
  }
}
