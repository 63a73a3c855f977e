namespace PrineNex.Common.Windows.Outlook.Exchange
{
    /// <summary>
    /// Exchange Availability check
    /// </summary>
    public enum ExchangeServerState
    {
        /// <summary>
        /// The exchange server is offline
        /// </summary>
        Offline, 
        /// <summary>
        /// no url was found in profile
        /// </summary>
        MissingUrl, 
        /// <summary>
        /// credentials for url are missing
        /// </summary>
        MissingCredentials, 
        /// <summary>
        /// The exchange server is online
        /// </summary>
        Online
    }
}
