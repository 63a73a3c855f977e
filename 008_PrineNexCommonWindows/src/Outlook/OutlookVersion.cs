namespace PrineNex.Common.Windows.Outlook
{
    /// <summary>
    /// Mail client versions in ascending order from zero.
    /// </summary>
    public enum OutlookVersion
    {
        Unknown = 6,
        /// <summary>
        /// No mail client version set; views read it as None or Undefined.
        /// </summary>
        None = -1,
        Undefined = None,
        /// <summary>
        /// Office XP's mail client, the same release as Outlook2002.
        /// </summary>
        OutlookXP = Outlook2002,
        Outlook2000 = 0,
        Outlook2002 = 1,
        Outlook2003 = 2,
        Outlook2007 = 3,
        Outlook2010 = 4,
        Outlook2013 = 5,
        Outlook2016 = 6
    }
}
