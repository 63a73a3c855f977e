namespace PrineNex.Common.Windows.Outlook
{
    /// <summary>
    /// Mail client versions in ascending order from zero.
    /// </summary>
    public enum OutlookVersion
    {
        Unknown = 6,
        Outlook2000 = 0,
        Outlook2002 = 1,
        Outlook2003 = 2,
        Outlook2007 = 3,
        Outlook2010 = 4,
        Outlook2013 = 5,
        Outlook2016 = 6
    }
}
