/*
 * Captures an exception and the environment it occurred in as a flat set of string properties, so
 * the details outlive the exception object. The constructor copies exception fields directly and
 * takes the stack text, browser details, assembly version and account id from ExceptionFormatter.
 * Configuration values come from AppConfig. ToString builds its report from the stored properties,
 * so it reflects any values changed later through the public setters.
 */
#region Using directives

using System;
using PrineNex.Common.Data.SQL;
using System.Security.Cryptography;
using PrineNex.Common.Security;
using System.Web;
using System.Data.Entity.Core;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using System.Net.Sockets;
using System.Data.Entity.Validation;
using System.Globalization;
using PrineNex.Common.Utils;
using PrineNex.Common.Web.Azure;

#endregion

namespace PrineNex.Common.Exceptions
{
    #region ApplicationException

    public class ApplicationException
    {
        /// <summary>
        /// Leaves every property at its default of null, for callers that fill the setters
        /// themselves.
        /// </summary>
        public ApplicationException()
        {
        }

        public ApplicationException(Exception exception)
            : this(exception, null, null)
        { }

        /// <summary>
        /// The exception must be non-null, since its Source is read first. The outlookVersion and
        /// outlookUser arguments may be null, which leaves OutlookVersion and UserHash null.
        /// </summary>
        public ApplicationException(Exception exception, string outlookVersion, string outlookUser)
        {
            this.Source = exception.Source;
            // TargetSite is null for an exception that was never thrown, so Target stays null in
            // that case.
            this.Target = exception.TargetSite != null ? exception.TargetSite.Name : null;
            this.Type = exception.GetType().Name;
            this.Message = exception.Message;

            this.ApplicationVersion = ExceptionFormatter.GetAssemblyVersion();
            this.Application = AppConfig.ApplicationName;
            this.DatabaseProvider = DatabaseProviderNames.GetProviderName(AppConfig.DbType);
            this.Bitness = AppConfig.Architecture.ToString();
            this.OperatingSystem = AppConfig.OperatingSystem.ToString();
            this.CurrentCulture = CultureInfo.CurrentCulture.Name;
            this.StackTrace = ExceptionFormatter.GetExceptionStackTrace(exception);
            this.OutlookVersion = outlookVersion;
            this.BrowserCapabilities = ExceptionFormatter.GetBrowserCapabilities();
            // Only an AzureAccountException yields an id here; any other type leaves AccountId
            // null.
            this.AccountId = ExceptionFormatter.GetAccountId(exception);


            // Set only when RoleEnvironment reports it is available; otherwise TargetEnvironment
            // stays null and ToString skips its line.
            if (RoleEnvironment.IsAvailable)
                TargetEnvironment = AppConfig.AzureTargetEnvironment.ToString();

            if (!String.IsNullOrEmpty(outlookUser))
            {
                // Stores a hash rather than the user value itself; a null or empty outlookUser
                // leaves UserHash null.
                this.UserHash = IQSecurity.ComputeSHA1Hash(outlookUser);

            }
        }

        public String Application
        {
            get;
            set;
        }

        public String ApplicationVersion
        {
            get;
            set;
        }

        public String OutlookVersion
        {
            get;
            set;
        }

        public String DatabaseProvider
        {
            get;
            set;
        }

        public String CurrentCulture
        {
            get;
            set;
        }

        public String Bitness
        {
            get;
            set;
        }

        public String OperatingSystem
        {
            get;
            set;
        }


        public String Message
        {
            get;
            set;
        }

        public String Source
        {
            get;
            set;
        }

        public String Target
        {
            get;
            set;
        }

        public String Type
        {
            get;
            set;
        }

        public String StackTrace
        {
            get;
            set;
        }


        public String UserHash
        {
            get;
            set;
        }

        public String TargetEnvironment
        {
            get;
            set;
        }


        public Guid? AccountId
        {
            get;
            set;
        }


        public String BrowserCapabilities
        {
            get;
            set;
        }


        /// <summary>
        /// Starts from StackTrace, which already carries message, source, target and type, then
        /// adds environment lines. Application, ApplicationVersion, UserHash and AccountId are not
        /// part of this text.
        /// </summary>
        public override String ToString()
        {
            // create exception message
            String message = StackTrace;
            message += "\r\n\r\n\r\nDatabase Provider:\t" + DatabaseProvider;
            // A stored Bitness of 64 prints as 64 Bit.
            message += "\r\nBitness:\t\t" + Bitness + " Bit";
            message += "\r\nOperating System:\t" + OperatingSystem;
            message += "\r\nCurrent Culture:\t" + CurrentCulture;

            // optional parameters
            if (OutlookVersion != null)
                message += "\r\nOutlook version:\t" + OutlookVersion;

            if (TargetEnvironment != null)
                message += "\r\nTarget environment:\t" + TargetEnvironment;

            // The capabilities text begins with its own line break, so the values appear on the
            // line below this label.
            if (BrowserCapabilities != null)
                message += "\r\nBrowser capabilities:\t" + BrowserCapabilities;


            return message;
        }
    }

    #endregion
}
