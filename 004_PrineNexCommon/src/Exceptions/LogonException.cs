/*
 * Logon failure exception whose Message also carries the contact display name and SID, which are
 * set after construction.
 */
namespace PrineNex.Common.Exceptions
{
    #region Using directives

    using System;

    #endregion

    /// <summary>
    /// Represents a exception thrown when a logon fails.
    /// </summary>
    public class LogonException : Exception
    {
        #region Class Members

        public string CurrentContactDisplayName { get; set; }

        public string CurrentContactSid { get; set; }

        #endregion

        #region Construct

        public LogonException(string message)
            : base(message)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// With a base message of denied and neither property set, string.Format renders the nulls
        /// as empty, giving Message: denied Displayname:  Sid: .
        /// </summary>
        public override string Message
        {
            get { return string.Format("Message: {0} Displayname: {1} Sid: {2}", base.Message, this.CurrentContactDisplayName, this.CurrentContactSid); }
        }

        #endregion
    }
}
