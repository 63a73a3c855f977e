/*
 * Finds a contact in an observer list. It returns the first entry whose EntryId equals the given
 * item's, or whose Name and Address both equal the item's, and null when nothing matches.
 */
using System;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Common.Windows.Outlook
{
    public static class ObserverListExtension
    {
        public static IOutlookContact GetItemByIOutlookContact(this ObserverList<IOutlookContact> list, IOutlookContact item)
        {
            foreach (var listItem in list)
            {
                if (listItem is IOutlookContact)
                {
                    var outlookContact = listItem as IOutlookContact;

                    // String.Equals here is ordinal and case-sensitive. An entry with a null
                    // EntryId can still match on Name plus Address, and reading EntryId on an
                    // OutlookContact may raise its DataRequest.
                    if ((outlookContact.EntryId != null && outlookContact.EntryId.Equals(item.EntryId)) ||
                        ((outlookContact.Name != null && outlookContact.Name.Equals(item.Name)) &&
                        ((outlookContact.Address != null && outlookContact.Address.Equals(item.Address)))))
                        return outlookContact;
                }
            }
            return null;
        }
    }
}
