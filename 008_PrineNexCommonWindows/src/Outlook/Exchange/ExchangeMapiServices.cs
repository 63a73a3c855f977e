using System;
using System.Collections.Generic;
using PrineNex.Common.Windows.Outlook.Mapi;

namespace PrineNex.Common.Windows.Outlook.Exchange
{
    /// <summary>
    /// Reads free/busy data through the desktop client when an application instance is given,
    /// otherwise through a MAPI session.
    /// </summary>
    public class ExchangeMapiServices : IExchangeService
    {
        private readonly global::Outlook._Application _instance;

        public ExchangeMapiServices(global::Outlook._Application instance)
        {
            _instance = instance;
        }

        public List<FreeBusyEvent> GetFreeBusy(IOutlookContact contact, DateTime start, DateTime end)
        {
            // Default slot length is 30 minutes.
            return GetFreeBusy(contact, start, end, TimeSpan.FromMinutes(30));
        }

        public List<FreeBusyEvent> GetFreeBusy(IOutlookContact contact, DateTime start, DateTime end, TimeSpan precision)
        {
            global::Outlook.Recipient recipient = null;
            try
            {
                // Security prompts are re-enabled in the finally block even if a read fails.
                MapiSecurity.DisableSecurtiyWarnings();
                if (_instance != null)
                    recipient = _instance.Session.GetRecipientFromID(contact.EntryId);
                using (var session = new MapiSession())
                {
                    string freeBusy = string.Empty;
                    DateTime dt = start;
                    // Each call returns one character per slot; dt advances by the slots received,
                    // e.g. 48 characters of 30 minutes move it 24 hours. An empty reply ends the
                    // loop so a source that returns nothing cannot spin forever.
                    while (dt < end)
                    {
                        int min = (int)precision.TotalMinutes;
                        var freeBusyInterval = recipient != null
                            ? recipient.FreeBusy(dt, min, true)
                            : session.GetFreeBusy(contact.EntryId, dt, min);
                        if (string.IsNullOrEmpty(freeBusyInterval))
                            break;
                        freeBusy += freeBusyInterval;
                        dt = dt.AddMinutes(freeBusyInterval.Length * min);
                    }
                    return ParseFreeBusy(freeBusy, start, precision);
                }
            }
            finally
            {
                if (recipient != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(recipient);
                MapiSecurity.EnableSecurtiyWarnings();
            }
           
        }

        /// <summary>
        /// Turns the slot string into events: each run of equal non-zero characters becomes one
        /// event with that character's status.
        /// </summary>
        private List<FreeBusyEvent> ParseFreeBusy(string freeBusy, DateTime startdate, TimeSpan intervall)
        {

            var freeBusyEvents = new List<FreeBusyEvent>();
            long i2 = 0;
            long j2 = 0;
            var a = '0';
            var found = false;
            var count = (long)freeBusy.Length;
            for (int i = 1; i < count; i++)
            {
                //EXISTING OLD BUSY EVENT
                if (a != '0' && freeBusy[i] != a)
                {
                    j2 = i - 1;
                    found = true;
                }
                if (found)
                {
                    // Times are offset by one slot from the run's index; with 30-minute slots, a
                    // run at index 2 to 3 gives start +90 and end +120 minutes.
                    var start = startdate.AddMinutes((i2 + 1) * intervall.TotalMinutes);
                    var end = startdate.AddMinutes((j2 + 1) * intervall.TotalMinutes);
                    freeBusyEvents.Add(new FreeBusyEvent(start, end, GetFreeBusyStatus(a)));
                    found = false;
                }

                //NEW BUSY EVENT
                if (freeBusy[i] != '0' && a != freeBusy[i])
                    i2 = i - 1;
                // Character 0 is never compared, because the loop begins at 1.
                a = freeBusy[i];
            }

            //LATEST BUSY EVENT
            if (a != '0')
            {
                var start = startdate.AddMinutes((i2 + 1) * intervall.TotalMinutes);
                // A run still open at the end extends to count + 1 slots past startdate.
                var end = startdate.AddMinutes((count + 1) * intervall.TotalMinutes);
                freeBusyEvents.Add(new FreeBusyEvent(start, end, GetFreeBusyStatus(a)));
            }

            return freeBusyEvents;
        }

        /// <summary>
        /// '0' is free and never reaches here; any unknown character maps to NoData.
        /// </summary>
        private FreeBusyEvent.IQLegacyFreeBusyStatus GetFreeBusyStatus(char strOld)
        {
            switch (strOld)
            {
                case '1': return FreeBusyEvent.IQLegacyFreeBusyStatus.Tentative;
                case '2': return FreeBusyEvent.IQLegacyFreeBusyStatus.Busy;
                case '3': return FreeBusyEvent.IQLegacyFreeBusyStatus.OOF;
                default: return FreeBusyEvent.IQLegacyFreeBusyStatus.NoData;
            }
        }
    }
}
