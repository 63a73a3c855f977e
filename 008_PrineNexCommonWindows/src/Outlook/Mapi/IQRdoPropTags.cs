namespace PrineNex.Common.Windows.Outlook.Mapi
{
    /// <summary>
    /// MAPI property tags read from messages through the Redemption Fields collection.
    /// </summary>
    public enum IQRdoPropTags
    {
        IQPR_INTERNET_MESSAGE_ID = 0x1035001E
    }
}
