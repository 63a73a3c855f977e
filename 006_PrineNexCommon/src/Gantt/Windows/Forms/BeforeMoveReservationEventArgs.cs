using System;
using PrineNex.Common.Gantt.Data;


namespace PrineNex.Common.Gantt.Windows.Forms
{
    #region BeforeMoveReservationEventArgs

    /// <summary>
    /// This event allows you to query whether a ganttSheet reservation may be moved to another resource and
    /// to cancel the move. This event fired only when a reservation is moved using mouse pointer.
    /// </summary>
    public class BeforeMoveReservationEventArgs : EventArgs
    {
        /// <summary>
        /// Only Cancel can be changed by handlers; the other values are fixed when the event is
        /// raised.
        /// </summary>
        IReservation _reservation;
        IResource _toResource;
        bool _cancel;
        bool _copy;

        /// <summary>
        /// Created inside this assembly only; Cancel always begins as false.
        /// </summary>
        internal BeforeMoveReservationEventArgs(IReservation reservation, IResource resource, bool copy)
        {
            _reservation = reservation;
            _toResource = resource;
            _cancel = false;
            // True when the mouse gesture copies the reservation instead of moving it.
            _copy = copy;
        }

        /// <summary>
        /// The reservation that will be moved.
        /// </summary>
        public IReservation Reservation { get { return _reservation; } }
        /// <summary>
        /// The resource that you are trying to move the reservation to.
        /// </summary>
        public IResource ToResource { get { return _toResource; } }

        /// <summary>
        /// Indicates weither the Reservation will be copied instead of moved.
        /// </summary>
        public bool CopyReservation { get { return _copy; } }

        /// <summary>
        /// Whether to cancel the move operation. You can modify this property in your own event handler.
        /// </summary>
        public bool Cancel { get { return _cancel; } set { _cancel = value; } }
    }
    #endregion
}
