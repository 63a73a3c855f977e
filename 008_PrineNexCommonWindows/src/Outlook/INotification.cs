namespace PrineNex.Common.Windows.Outlook
{
    /// <summary>
    /// Provides methods to send email notifications about changed outlook contacts.
    /// </summary>
    public interface INotification
    {
        /// <summary>
        /// Sends <paramref name="message"/> to recepient(s) in sync mode.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <returns>Returns status message telling about success, failure or recepients email configuration.</returns>
        string Send(IMessage message);

        /// <summary>
        /// Sends <paramref name="message"/> to recepient(s) in async mode.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        void SendAsync(IMessage message);
    }
}
