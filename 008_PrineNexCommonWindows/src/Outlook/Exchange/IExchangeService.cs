namespace PrineNex.Common.Windows.Outlook.Exchange
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides methods to get free busy informations for contacts
    /// </summary>
    public interface IExchangeService
    {
        /// <summary>
        /// Gets a list of free busy events from the given contact, start and enddate.
        /// </summary>
        /// <param name="contact">The contact</param>
        /// <param name="startDateTime">The start datetime</param>
        /// <param name="endDateTime">The enddate datetime</param>
        /// <returns></returns>
        List<FreeBusyEvent> GetFreeBusy(IOutlookContact contact, DateTime startDateTime, DateTime endDateTime);
    }
}
