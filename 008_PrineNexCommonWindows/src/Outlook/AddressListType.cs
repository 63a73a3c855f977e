namespace PrineNex.Common.Windows.Outlook
{
    /// <summary>
    /// Address list kinds, including the GarraTo lists.
    /// </summary>
    public enum AddressListType
    {
        olExchangeContainer, olExchangeGlobalAddressList, olOutlookAddressList, olOutlookLdapAddressList, olOtherList, olGarraToAddressList
    }
}
