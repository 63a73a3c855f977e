/*
 * An outgoing mail message: subject, To, CC and BCC recipients, and an HTML body built with a list
 * of LinkedResource objects.
 */
namespace PrineNex.Common.Windows.Outlook
{
    using System.Net.Mail;

    public interface IMessage
    {
        string GetHtmlBody(System.Collections.Generic.List<LinkedResource> observerList);
        string Subject { get; }
        string Recipient { get; }
        string RecipientCC { get; }
        string RecipientBCC { get; }
    }
}
