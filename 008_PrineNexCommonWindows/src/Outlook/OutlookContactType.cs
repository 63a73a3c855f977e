using PrineNex.Common.Collections.Generics;

namespace PrineNex.Common.Windows.Outlook
{
    /// <summary>
    /// Compared against OutlookContact.Type. "EX" and "WINDOWS" match the strings IQOutlookIdentity
    /// assigns, and GARRATO switches skill lookup to the SID.
    /// </summary>
    public class OutlookContactType
    {
        public const string NONE = "";
        public const string EXCHANGE = "EX";
        public const string SMTP = "SMTP";
        public const string FAX = "FAX";
        public const string WINDOWS = "WINDOWS";
        public const string GARRATO = "GARRATO";
    }
}
