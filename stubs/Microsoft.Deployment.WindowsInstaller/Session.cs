// Stand-in for the Windows Installer managed API (DTF, Microsoft.Deployment.WindowsInstaller): the
// installer session a custom action runs in. Windows Installer does not run here, so the session
// holds its properties in memory and keeps the log and the messages it is given.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// The properties of one installation and its log. A property never set reads as an empty
    /// string, and setting one to null or empty removes it, as in the installer.
    /// </summary>
    public class Session
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();
        private readonly List<string> _log = new List<string>();
        private readonly List<KeyValuePair<InstallMessage, Record>> _messages = new List<KeyValuePair<InstallMessage, Record>>();

        /// <summary>
        /// Written to each time the log is, when set (e.g. Console.Out).
        /// </summary>
        public System.IO.TextWriter LogWriter { get; set; }

        public string this[string property]
        {
            get
            {
                string value;
                return _properties.TryGetValue(property, out value) ? value : string.Empty;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _properties.Remove(property);
                }
                else
                {
                    _properties[property] = value;
                }
            }
        }

        /// <summary>
        /// The data of a deferred action, read from its CustomActionData property.
        /// </summary>
        public CustomActionData CustomActionData
        {
            get { return new CustomActionData(this["CustomActionData"]); }
        }

        /// <summary>
        /// Every property set, by name (read only).
        /// </summary>
        public IDictionary<string, string> Properties
        {
            get { return new System.Collections.ObjectModel.ReadOnlyDictionary<string, string>(_properties); }
        }

        /// <summary>
        /// The lines logged so far.
        /// </summary>
        public IList<string> LogLines
        {
            get { return _log.AsReadOnly(); }
        }

        /// <summary>
        /// The messages sent so far, in order.
        /// </summary>
        public IList<KeyValuePair<InstallMessage, Record>> Messages
        {
            get { return _messages.AsReadOnly(); }
        }

        public void Log(string msg)
        {
            _log.Add(msg);
            if (LogWriter != null)
            {
                LogWriter.WriteLine(msg);
            }
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Sends a message to the installer. There is no user interface here: the message is kept
        /// and logged, and None is the answer.
        /// </summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            _messages.Add(new KeyValuePair<InstallMessage, Record>(messageType, record));
            Log("Message " + messageType + ": " + record);
            return MessageResult.None;
        }
    }
}
