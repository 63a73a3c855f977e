using System;
using System.Net.Mail;
using System.Text;

namespace PrineNex.Common.Windows.Web.Notification
{
    /// <summary>
    /// Sends notifications as plain-text mail through one SMTP client. The sender is the "from" of
    /// the program's mail settings (system.net/mailSettings/smtp).
    /// </summary>
    public class SmtpNotification
    {
        private readonly SmtpClient _client;

        public SmtpNotification(SmtpClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            _client = client;
        }

        /// <summary>
        /// Sends one mail to recipient (one address, or several separated by commas).
        /// </summary>
        public void Send(string recipient, string subject, string body)
        {
            using (var message = new MailMessage())
            {
                message.To.Add(recipient);
                message.Subject = subject;
                message.SubjectEncoding = Encoding.UTF8;
                message.Body = body;
                message.BodyEncoding = Encoding.UTF8;
                _client.Send(message);
            }
        }
    }
}
