using System;
using System.Configuration;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;

namespace PrineNex.Common.Windows.Web.Notification
{
    /// <summary>
    /// The SMTP settings of the running program: the framework's own section
    /// system.net/mailSettings/smtp of its .config file (host, port, sender, optional account and
    /// SSL).
    /// </summary>
    public class SmtpClientConfiguration
    {
        private readonly SmtpSection _settings;

        public SmtpClientConfiguration()
        {
            _settings = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
        }

        /// <summary>
        /// A client on the configured server. Throws when the settings name no server.
        /// </summary>
        public SmtpClient GetSmtpClient()
        {
            if (_settings == null || _settings.Network == null || String.IsNullOrEmpty(_settings.Network.Host))
            {
                throw new ConfigurationErrorsException("No SMTP server is set in system.net/mailSettings/smtp of the program's .config file.");
            }

            var client = new SmtpClient(_settings.Network.Host, _settings.Network.Port);
            client.EnableSsl = _settings.Network.EnableSsl;
            if (!String.IsNullOrEmpty(_settings.Network.UserName))
            {
                client.Credentials = new NetworkCredential(_settings.Network.UserName, _settings.Network.Password);
            }

            return client;
        }
    }
}
