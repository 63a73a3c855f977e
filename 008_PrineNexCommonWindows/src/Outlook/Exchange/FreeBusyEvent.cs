/*
 * Holds one busy-time block from an availability query: its start, its end, a derived duration and
 * a status mirroring the EWS free/busy values. Two events are equal when their start and end
 * match, whatever their status. The hash code combines the same two fields, so equal events hash
 * alike.
 */
using System;

namespace PrineNex.Common.Windows.Outlook.Exchange
{
    [Serializable]
    public class FreeBusyEvent
    {
        private DateTime _startDateTime;
        private DateTime _endDateTime;
        private IQLegacyFreeBusyStatus _freeBusyState;
        public FreeBusyEvent(DateTime startDateTime, DateTime endDateTime, IQLegacyFreeBusyStatus freeBusyState)
        {
            _startDateTime = startDateTime;
            _endDateTime = endDateTime;
            _freeBusyState = freeBusyState;
        }

        public DateTime StartDateTime { get { return _startDateTime; } }
        public DateTime EndDateTime { get { return _endDateTime; } }
        public TimeSpan Duration { get { return EndDateTime - StartDateTime; } }

        public IQLegacyFreeBusyStatus FreeBusyState { get { return _freeBusyState; } }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by the prime 397 before the XOR makes swapped start and end times
                // unlikely to give the same hash.
                return (StartDateTime.GetHashCode() * 397) ^ EndDateTime.GetHashCode();
            }
        }
        public override bool Equals(object obj)
        {
            var item = obj as FreeBusyEvent;

            if (item != null)
            {
                return EndDateTime == item.EndDateTime && StartDateTime == item.StartDateTime;
            }
            // Null or an object of another type therefore compares unequal.
            return base.Equals(obj);
        }

        public enum IQLegacyFreeBusyStatus
        {
            Free = 0,
            Tentative = 1,
            Busy = 2,
            OOF = 3,
            NoData = 4,

        }
    }
}
