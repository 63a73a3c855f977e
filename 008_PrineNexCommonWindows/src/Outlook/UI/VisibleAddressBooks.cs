/*
 * Bit flags for which address books are shown; All is its own bit, 1, not a union of the rest.
 */
namespace PrineNex.Common.Windows.Outlook.UI
{
    using System;

    [Flags()]
    public enum VisibleAddressBooks
    {
        All = 1,
        GarraToAddressBooks = 2,
        OutlookAddressBooks = 4,
        GlobalAddressList = 8,
        LDAPAddressList = 16
    }
}
