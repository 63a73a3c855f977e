namespace PrineNex.Common.Windows.Outlook.Mapi
{
    /// <summary>
    /// Creates the Redemption objects the MAPI layer works with.
    /// </summary>
    public static class MapiLoader
    {
        /// <summary>
        /// A new session that is not logged on yet.
        /// </summary>
        public static Redemption.RDOSession CreateRDOSession()
        {
            return new Redemption.RDOSession();
        }
    }
}
