/*
 * Turns exceptions into multi-line diagnostic text with tab-separated labels. Format puts the
 * application name and version first, then the recursive details from GetExceptionStackTrace, then
 * environment lines. ApplicationException uses the same internal helpers to fill its properties.
 * GetExceptionStackTrace walks inner and type-loader exceptions recursively and adds extra
 * sections for file, web, validation and update failures. Request path and browser details come
 * from HttpContext.Current and are left out when no web request is active.
 */
#region Using directives

using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Diagnostics;
using PrineNex.Common.Data.SQL;
using System.Security.Cryptography;
using PrineNex.Common.Security;
using System.Web;
using System.Data.Entity.Core;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Data.BusinessObjects.MetaData;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Data.Entity.Validation;
using System.Globalization;
using PrineNex.Common.Utils;
using PrineNex.Common.Web.Azure;

#endregion

namespace PrineNex.Common.Exceptions
{
    #region ExceptionFormatter

    public class ExceptionFormatter
    {
        #region Class Methods

        /// <summary>
        /// The exception must be non-null. Request path and browser lines are added only when
        /// non-empty, while the database, bitness, system, culture, memory and process lines appear
        /// in every report.
        /// </summary>
        public static String Format(Exception ex)
        {
            String applicationName = AppConfig.ApplicationName;
            String assemblyVersion = GetAssemblyVersion();

            String message = "Application:\t" + applicationName + " " + assemblyVersion;
            message += "\r\n\r\n" + GetExceptionStackTrace(ex);
            message += "\r\n";

            // The role instance line appears only when RoleEnvironment reports it is available.
            if (PrineNex.Common.Web.Azure.RoleEnvironment.IsAvailable)
                message += "\r\nAzure Role Instance:\t" + PrineNex.Common.Web.Azure.RoleEnvironment.CurrentRoleInstanceId();

            String requestPath = GetRequestPath();
            if (!String.IsNullOrEmpty(requestPath))
                message += "\r\nRequest Path:\t" + requestPath;

            String browserCapabilities = GetBrowserCapabilities();
            if (!String.IsNullOrEmpty(browserCapabilities))
                message += "\r\nBrowser Capabilities:\t" + browserCapabilities;

            message += "\r\nDatabase Provider:\t" + DatabaseProviderNames.GetProviderName(AppConfig.DbType);
            // Architecture is followed by the word Bit, so a value of 64 reads 64 Bit.
            message += "\r\nBitness:\t\t" + AppConfig.Architecture + " Bit";


            // get operating system version
            message += "\r\nOperating System:\t" + AppConfig.OperatingSystem.ToString();


            // get current culture
            message += "\r\nCurrent Culture:\t" +
                        System.Globalization.CultureInfo.CurrentCulture.DisplayName + " (" +
                        System.Globalization.CultureInfo.CurrentCulture.Name + ")";


            // get memory statistic
            message += "\r\nTotal Memory:\t" + GetMemoryInfo() + " MB";

            // get process information
            message += "\r\nProcess:\t\t" + System.Diagnostics.Process.GetCurrentProcess().ProcessName;

            return message;
        }

        /// <summary>
        /// Returns the id only for an AzureAccountException or a subclass of it; any other
        /// exception, and null, gives null.
        /// </summary>
        internal static Guid? GetAccountId(Exception exception)
        {
            if(exception is AzureAccountException)
                return (exception as AzureAccountException).AccountId;
            return null;
        }

        /// <summary>
        /// Writes labeled lines for this exception, then adds type-specific sections, then recurses
        /// into InnerException, separating each nested block with three line breaks. The recursion
        /// goes as deep as the InnerException chain.
        /// </summary>
        internal static String GetExceptionStackTrace(Exception ex)
        {
            // get common exception details
            String message = "Message:\t\t" + ex.Message;
            message += "\r\nSource:\t\t" + ex.Source;
            message += "\r\n\r\nTarget:\t\t" + ex.TargetSite;
            message += "\r\nType:\t\t" + ex.GetType().ToString();
            message += "\r\n\r\nStackTrace:\r\n" + ex.StackTrace;

            // get extended exception details
            if (ex is FileNotFoundException)
            {
                // Adds the name of the missing file, which the stack trace alone does not show.
                FileNotFoundException notFoundException = ex as FileNotFoundException;
                message += "\r\nMissing File:\t" + notFoundException.FileName;
            }

            // web exception details
            if (ex is WebException)
                message += "\r\nResponse:\t" + GetResponseText(ex as WebException);

            // net reflection type load exception details
            if (ex is ReflectionTypeLoadException)
            {
                // Each loader exception goes through the same recursion, so its own inner
                // exceptions appear as well.
                ReflectionTypeLoadException typeLoadException = ex as ReflectionTypeLoadException;
                foreach (Exception childException in typeLoadException.LoaderExceptions)
                {
                    String details = GetExceptionStackTrace(childException);
                    if (!String.IsNullOrEmpty(details))
                        message += "\r\n\r\n\r\n" + details;
                }
            }

            // entity framework validation exception details
            if (ex is DbEntityValidationException)
            {
                // process all errors
                foreach (DbEntityValidationResult valResult in (ex as DbEntityValidationException).EntityValidationErrors)
                {
                    // Only failed entries produce a section.
                    if (valResult.IsValid)
                        continue;

                    // Entries without an entity are skipped, because the table name is taken from
                    // the entity's type.
                    if (valResult.Entry == null || valResult.Entry.Entity == null)
                        continue;

                    // extract bo information
                    BusinessObjectMetaData metaInfo = new BusinessObjectMetaData(valResult.Entry.Entity.GetType());
                    // The entry state, such as Added or Modified, is shown next to the table name.
                    String state = valResult.Entry.State.ToString();

                    // build bo error message
                    message += "\r\n\r\nValidation Errors:\t" + metaInfo.TableName + " (State: " + state + ")";

                    // build error messages
                    foreach (DbValidationError error in valResult.ValidationErrors)
                        message += "\r\n\t" + error.ErrorMessage;

                    message += "\r\n";
                }
            }

            // entity framework update exception details
            if (ex is UpdateException)
            {
                // process all errors
                foreach (System.Data.Entity.Core.Objects.ObjectStateEntry stateEntry in (ex as UpdateException).StateEntries)
                {
                    // Entries with no entity, such as relationship entries, are skipped.
                    if (stateEntry.Entity == null)
                        continue;

                    // extract bo information
                    BusinessObjectMetaData metaInfo = new BusinessObjectMetaData(stateEntry.Entity.GetType());
                    String state = stateEntry.State.ToString();

                    // build bo error message
                    message += "\r\n\r\nValidation Errors:\t" + metaInfo.TableName + " (State: " + state + ")";

                    // add modified properties (sorry, no more messages available only states)
                    foreach (String modifiedProperty in stateEntry.GetModifiedProperties())
                        message += "\r\n\t" + modifiedProperty + " (State: modified)";

                    message += "\r\n";
                }
            }


            // process inner exception
            if (ex.InnerException != null)
            {
                // Appended after this exception's own sections, so the outermost exception reads
                // first.
                String innerExceptionMessage = GetExceptionStackTrace(ex.InnerException);
                if (!String.IsNullOrEmpty(innerExceptionMessage))
                    message += "\r\n\r\n\r\n" + innerExceptionMessage;
            }

            return message;
        }


        /// <summary>
        /// Reads the body of the failed response. Any failure, including a WebException with no
        /// Response, returns null, which concatenates as an empty Response line.
        /// </summary>
        private static String GetResponseText(WebException webException)
        {
            try
            {
                using (Stream responseStream = webException.Response.GetResponseStream())
                {
                    // read response from memory stream
                    if (!responseStream.CanRead)
                    {
                        // get buffer from memory stream
                        Byte[] bufferResponse = (Byte[])typeof(MemoryStream).GetField("_buffer", BusinessObjectBindingFlags.InstanceFields).GetValue(responseStream);
                        // When the stream cannot be read, its private _buffer field is read by
                        // reflection and decoded with the system default encoding. If the stream
                        // is not a MemoryStream, that call throws and the catch returns null.
                        return Encoding.Default.GetString(bufferResponse);
                    }

                    // read response from network stream
                    else
                    {
                        // A readable stream is read to its end as UTF-8.
                        using (StreamReader sr = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            try
                            {
                                return sr.ReadToEnd();
                            }
                            finally
                            {
                                sr.Close();
                            }
                        }
                    }
                }
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Returns managed heap and process virtual memory in whole megabytes, truncated by integer
        /// division. For example, 52,428,800 managed bytes and 209,715,200 virtual bytes give 50 /
        /// 200, which Format labels with MB.
        /// </summary>
        private static String GetMemoryInfo()
        {
            try
            {
                Process pid = Process.GetCurrentProcess();
                int megaByte = 1048576;

                // get managed memory (in megabyte)
                long mManagedBytes = System.GC.GetTotalMemory(false) / megaByte;

                // get total memory usage (in megabyte)
                long mTotalMemory = pid.VirtualMemorySize64 / megaByte;

                // return format string
                return String.Format("{0} / {1}", mManagedBytes, mTotalMemory);
            }
            catch (Exception)
            {
            }

            // Reached only when reading the figures throws, which leaves the memory line showing
            // only MB.
            return String.Empty;
        }

        /// <summary>
        /// Returns null outside a web request. Otherwise it returns a semicolon-separated list that
        /// starts with a line break.
        /// </summary>
        internal static String GetBrowserCapabilities()
        {
            if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Request != null && System.Web.HttpContext.Current.Request.Browser != null)
            {
                String capabilities = String.Empty;

                HttpBrowserCapabilities browserInfo = System.Web.HttpContext.Current.Request.Browser;
                capabilities += "\r\nType: " + browserInfo.Type;
                capabilities += "; Name: " + browserInfo.Browser;
                capabilities += "; Version: " + browserInfo.MajorVersion + "." + browserInfo.MinorVersion;
                capabilities += "; Platform: " + browserInfo.Platform;
                capabilities += "; Is Beta: " + browserInfo.Beta;
                capabilities += "; IS Win16: " + browserInfo.Win16;
                capabilities += "; Is Win32: " + browserInfo.Win32;
                capabilities += "; Cookies: " + browserInfo.Cookies;
                capabilities += "; JavaScript: " + browserInfo.EcmaScriptVersion;

                return capabilities;
            }

            return null;
        }

        /// <summary>
        /// Gives the full request URL, or an empty string when no request is active, in which case
        /// Format omits the line.
        /// </summary>
        private static String GetRequestPath()
        {
            if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Request != null && System.Web.HttpContext.Current.Request.Url != null)
            {
                return System.Web.HttpContext.Current.Request.Url.ToString();
            }

            return String.Empty;
        }


        /// <summary>
        /// Uses the major, minor and build numbers followed by AppConfig.Build after a space. For
        /// example, version 2.5.1234.7 with a Build of X yields 2.5.1234 X.
        /// </summary>
        public static String GetAssemblyVersion()
        {
            Version assemblyVersion = AppConfig.AssemblyVersion;
            return assemblyVersion.Major.ToString() + "." + assemblyVersion.Minor.ToString() + "." + assemblyVersion.Build.ToString() + " " + AppConfig.Build;
        }

        #endregion
    }

    #endregion
}
