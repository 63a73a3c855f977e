namespace PrineNex.Common.Windows.Outlook.Mapi
{
    /// <summary>
    /// MAPI property tags read from address entries (string properties as PT_STRING8).
    /// </summary>
    public static class PropTag
    {
        public const int EmailAddress = 0x3003001E;
        public const int Comment = 0x3004001E;
        public const int SMTPAddress = 0x39FE001E;
        public const int BusinessTelephoneNumber = 0x3A08001E;
        public const int Initials = 0x3A0A001E;
        public const int Business2TelephoneNumber = 0x3A1B001E;
        public const int MobileTelephoneNumber = 0x3A1C001E;
        public const int PagerTelephoneNumber = 0x3A21001E;
        public const int BusinessFax = 0x3A24001E;
        public const int DisplayNamePrefix = 0x3A45001E;
        public const int Profession = 0x3A46001E;
        public const int PersonalHomepage = 0x3A50001E;
    }
}
