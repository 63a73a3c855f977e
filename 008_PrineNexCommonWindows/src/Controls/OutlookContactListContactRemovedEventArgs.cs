/*
 * Event data that carries the contact removed from an Outlook contact list; the constructor
 * rejects null, so Contact is never null.
 */
using System;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Controls
{
    public class OutlookContactListContactRemovedEventArgs : EventArgs
    {
        private IOutlookContact _contact;

        public IOutlookContact Contact
        {
            get { return _contact; }
        }

        public OutlookContactListContactRemovedEventArgs(IOutlookContact contact)
        {
            if(contact == null)
            {
                throw new ArgumentNullException("contact");
            }
            _contact = contact;
        }
    }
}
