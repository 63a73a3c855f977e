/*
 * Exception for a version mismatch, pairing the required version passed in with the running
 * assembly version.
 */
#region Using directives

using System;

#endregion

namespace PrineNex.Common.Exceptions
{
    #region InvalidVersionException

    /// <summary>
    /// Represents a exception thrown if the client version does not match the required version.
    /// </summary>
    public class InvalidVersionException : Exception
    {
        #region Members

        private Version _requiredVersion;

        #endregion

        #region Construct

        public InvalidVersionException(String message, Version requiredVersion)
            : base(message)
        {
            _requiredVersion = requiredVersion;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read from AppConfig.AssemblyVersion on each access rather than stored at construction,
        /// so it reflects the configuration at the time it is read.
        /// </summary>
        public Version ClientVersion
        {
            get
            {
                return AppConfig.AssemblyVersion;
            }
        }

        public Version RequiredVersion
        {
            get
            {
                return _requiredVersion;
            }
        }

        #endregion
    }

    #endregion
}
