/*
 * Logs a user on to Windows with a name, password and domain, and wraps the resulting
 * WindowsIdentity. A companion class asks the user for such credentials through the system
 * credential prompt. The NetworkCredential constructor calls CreateWindowsIdentity. That method
 * reverts any impersonation, then calls LogonUser either with the logon type and provider named in
 * application settings or with each LogonType in turn. Each token is duplicated and checked by a
 * brief impersonation. Callers reach the identity through the implicit conversion to
 * WindowsIdentity. WindowsCredentialsDialog.ShowDialog produces a NetworkCredential, or null,
 * carrying the fields that constructor reads.
 */
#region

using System;
using System.Configuration;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web.Security;
using PrineNex.Common.Threading;
using PrineNex.Common.Web;
using System.Management;

#endregion

namespace PrineNex.Common.Security
{
    public class IQWindowIdentity
    {
        /// <summary>
        /// These appSettings keys are read through
        /// PrineNex.Common.Web.ConfigurationManager.GetValueAsEnum into LogonType and
        /// LogonProvider; a null result counts as not set.
        /// </summary>
        public const string Setting_ImpersonationLogonType = "ImpersonationLogonType";
        public const string Setting_ImpersonationLogonProvider = "ImpersonationLogonProvider";
        /// <summary>
        /// When Marshal.GetLastWin32Error reports this value after an attempt,
        /// CreateWindowsIdentity stops trying further logon types.
        /// </summary>
        private const int ERROR_LOGON_FAILURE = 1326;
        
        /// <summary>
        /// Holds null when no attempt produced a verified identity. The field is excluded from
        /// serialization.
        /// </summary>
        [NonSerialized]
        private WindowsIdentity _innerWindowsIdentity;
        private bool _isAuthenticated;

        #region enums

        /// <summary>
        /// Values are passed unchanged as dwLogonType. Without settings, CreateWindowsIdentity
        /// tries them in ascending value order: 2, 3, 4, 5, 7, 8, 9.
        /// </summary>
        public enum LogonType : int
        {
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK = 3,
            LOGON32_LOGON_BATCH = 4,
            LOGON32_LOGON_SERVICE = 5,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
            LOGON32_LOGON_NEW_CREDENTIALS = 9
        }

        public enum LogonProvider : int
        {
            LOGON32_PROVIDER_DEFAULT = 0,
            LOGON32_PROVIDER_WINNT35 = 1,
            LOGON32_PROVIDER_WINNT40 = 2,
            LOGON32_PROVIDER_WINNT50 = 3
        }

        /// <summary>
        /// Only SecurityImpersonation is used, as the level requested from DuplicateToken.
        /// </summary>
        public enum SecurityImpersonationLevel : int
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3
        }

        #endregion

        #region dll imports

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = false)]
        public static extern int LogonUserA(
            String lpszUserName, 
            String lpszDomain, 
            String lpszPassword,
            int dwLogonType,
            int dwLogonProvider,
            ref IntPtr phToken);

        /// <summary>
        /// This is the overload CreateWindowsIdentity calls. SetLastError lets
        /// Marshal.GetLastWin32Error read its failure code afterwards.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(String lpszUsername, String lpszDomain, String lpszPassword,
            int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static int DuplicateToken(IntPtr hToken, int impersonationLevel, ref IntPtr hNewToken);

        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool RevertToSelf();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);

        #endregion 		


        private IQWindowIdentity()
        {
        }

        /// <summary>
        /// Performs the logon immediately. It throws when RevertToSelf fails, and a null
        /// credentials argument throws NullReferenceException before any logon.
        /// </summary>
        public IQWindowIdentity(NetworkCredential credentials)
        {
            _innerWindowsIdentity = CreateWindowsIdentity(credentials.UserName, credentials.Password, credentials.Domain);
            _isAuthenticated = true;
        }

        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
        }

        private WindowsIdentity InnerWindowsIdentity
        {
            get { return _innerWindowsIdentity; }
        }

        #region windows authentication

        /// <summary>
        /// Either setting alone is enough; CreateWindowsIdentity gives the missing one a default.
        /// </summary>
        private bool HasImpersonationAppSettings()
        {
            if (GetLogonProviderAppSettings() != null || GetLogonTypeAppSettings() != null)
            {
                return true;
            }

            return false;
        }

        private LogonType? GetLogonTypeAppSettings()
        {
            return PrineNex.Common.Web.ConfigurationManager.GetValueAsEnum<LogonType>(Setting_ImpersonationLogonType);
        }

        private LogonProvider? GetLogonProviderAppSettings()
        {
            return PrineNex.Common.Web.ConfigurationManager.GetValueAsEnum<LogonProvider>(Setting_ImpersonationLogonProvider);
        }

        /// <summary>
        /// RevertToSelf runs first, so LogonUser is called under the process's own token rather
        /// than an impersonated one. With settings there is exactly one attempt. For example,
        /// setting only ImpersonationLogonProvider gives an INTERACTIVE logon with that provider.
        /// Without settings, the first logon type that yields a verified identity wins, and null
        /// means none did.
        /// </summary>
        internal WindowsIdentity CreateWindowsIdentity(string userName, string password, string domain)
        {
            

            if (RevertToSelf())
            {
                if (HasImpersonationAppSettings())
                {
                    var logonType = GetLogonTypeAppSettings() ?? LogonType.LOGON32_LOGON_INTERACTIVE;
                    var logonProvider = GetLogonProviderAppSettings() ?? LogonProvider.LOGON32_PROVIDER_DEFAULT;

                    return CreateWindowsIdentity(userName, password, domain, logonType, logonProvider);
                }


                foreach (var logonType in Enum.GetValues(typeof(LogonType)))
                {
                    var i = CreateWindowsIdentity(userName, password, domain, (LogonType)logonType, LogonProvider.LOGON32_PROVIDER_DEFAULT);
                    if (i != null)
                        return i;
                    // A logon failure ends the loop instead of trying the remaining types; any
                    // other error moves on to the next type.
                    if (Marshal.GetLastWin32Error() == ERROR_LOGON_FAILURE)
                        break;
                }

                return null;
            }
            // Reached only when RevertToSelf returns false; the message carries the Win32 error
            // code from that call.
            throw new Exception("Domain logon failed with error code " + Marshal.GetLastWin32Error());
        }

        /// <summary>
        /// Returns null on every failure path: LogonUser fails, DuplicateToken returns 0, the name
        /// check fails, or Impersonate yields null. The name check is a lowercase substring test,
        /// so userName "bob" passes for "DOMAIN\Bob".
        /// </summary>
        private WindowsIdentity CreateWindowsIdentity(string userName, string password, string domain, LogonType logonType, LogonProvider logonProvider)
        {
            IntPtr token = IntPtr.Zero;
            IntPtr tokenDuplicate = IntPtr.Zero;
            try
            {
                if (LogonUser(userName, domain, password, (int)logonType, (int)logonProvider, ref token))
                {
                    if (DuplicateToken(token, (int)SecurityImpersonationLevel.SecurityImpersonation, ref tokenDuplicate) != 0)
                    {
                        var windowsIdentity = new WindowsIdentity(tokenDuplicate);
                        if (!string.IsNullOrEmpty(windowsIdentity.Name) && windowsIdentity.Name.ToLower().Contains(userName.ToLower()))
                        {
                            // Impersonating and then undoing at once confirms the duplicated token
                            // can be impersonated. The using block then disposes the context.
                            using (var wIdC = windowsIdentity.Impersonate())
                            {
                                if (wIdC != null)
                                {
                                    wIdC.Undo();
                                    return windowsIdentity;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Both native handles are closed on every path, success included. IntPtr.Zero
                // marks a handle that was never obtained.
                if (token != IntPtr.Zero)
                    CloseHandle(token);
                if (tokenDuplicate != IntPtr.Zero)
                    CloseHandle(tokenDuplicate);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Yields the wrapped identity, which is null when no attempt was verified. A null
        /// IQWindowIdentity throws NullReferenceException here.
        /// </summary>
        public static implicit operator WindowsIdentity(IQWindowIdentity identity)
        {
            return identity.InnerWindowsIdentity;
        }

    }

    /// <summary>
    /// Shows the Windows credential prompt and unpacks what the user entered into a
    /// NetworkCredential.
    /// </summary>
    public class WindowsCredentialsDialog
    {
        #region UI Invokation

        /// <summary>
        /// The sequential Unicode layout is handed to the prompt call by reference. cbSize must
        /// hold the marshalled size before that call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CREDUI_INFO
        {
            public Int32 cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [Flags]
        private enum CREDUI_FLAGS
        {
            INCORRECT_PASSWORD = 0x1,
            DO_NOT_PERSIST = 0x2,
            REQUEST_ADMINISTRATOR = 0x4,
            EXCLUDE_CERTIFICATES = 0x8,
            REQUIRE_CERTIFICATE = 0x10,
            SHOW_SAVE_CHECK_BOX = 0x40,
            ALWAYS_SHOW_UI = 0x80,
            REQUIRE_SMARTCARD = 0x100,
            PASSWORD_ONLY_OK = 0x200,
            VALIDATE_USERNAME = 0x400,
            COMPLETE_USERNAME = 0x800,
            PERSIST = 0x1000,
            SERVER_CREDENTIAL = 0x4000,
            EXPECT_CONFIRMATION = 0x20000,
            GENERIC_CREDENTIALS = 0x40000,
            USERNAME_TARGET_CREDENTIALS = 0x80000,
            KEEP_USERNAME = 0x100000
        }

        /// <summary>
        /// ShowDialog checks only for NO_ERROR; any other code, ERROR_CANCELLED for instance, makes
        /// it return null.
        /// </summary>
        public enum CredUIReturnCodes
        {
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_NOT_FOUND = 1168,
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_FLAGS = 1004,
            ERROR_BAD_ARGUMENTS = 160
        }

        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern bool CredUnPackAuthenticationBuffer(int dwFlags,
           IntPtr pAuthBuffer,
           uint cbAuthBuffer,
           StringBuilder pszUserName,
           ref int pcchMaxUserName,
           StringBuilder pszDomainName,
           ref int pcchMaxDomainame,
           StringBuilder pszPassword,
           ref int pcchMaxPassword);

        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern CredUIReturnCodes CredUIPromptForWindowsCredentials(
           ref CREDUI_INFO pUiInfo,
           int authError,
           ref uint authPackage,
           IntPtr InAuthBuffer,
           uint InAuthBufferSize,
           out IntPtr refOutAuthBuffer,
           out uint refOutAuthBufferSize,
           ref bool fSave,
           int flags);

        [DllImport("credui", CharSet = CharSet.Unicode)]
        private static extern CredUIReturnCodes CredUIPromptForCredentialsW(
           ref CREDUI_INFO creditUR,
           string targetName,
           IntPtr reserved1,
           int iError,
           StringBuilder userName,
           int maxUserName,
           StringBuilder password,
           int maxPassword,
           [MarshalAs(UnmanagedType.Bool)] ref bool pfSave,
           CREDUI_FLAGS flags);

        [DllImport("ole32.dll")]
        public static extern void CoTaskMemFree(IntPtr ptr);


        private const int MAX_USER_NAME = 100;
        private const int MAX_PASSWORD = 100;
        private const int MAX_DOMAIN = 100;
        #endregion

        /// <summary>
        /// Offers no save option and discards the save flag afterwards.
        /// </summary>
        public static ICredentials ShowDialog(string caption, string message, IntPtr parentWindowHandle)
        {
            bool notUsed = false;
            return ShowDialog(caption, message, parentWindowHandle, false, ref notUsed);
        }

        /// <summary>
        /// Returns null unless the prompt returns NO_ERROR and unpacking succeeds. storeCredentials
        /// is passed to the prompt by reference, so it carries the initial state in and the user's
        /// choice back out.
        /// </summary>
        public static ICredentials ShowDialog(string caption, string message, IntPtr parentWindowHandle, bool allowStoreCredentials, ref bool storeCredentials)
        {
            NetworkCredential credentials = null;

            CREDUI_INFO credui = new CREDUI_INFO();
            credui.pszCaptionText = caption;
            credui.pszMessageText = message;
            // Marshal.SizeOf measures the marshalled layout, where each string is a pointer, so
            // the value doesn't depend on the caption or message length.
            credui.cbSize = Marshal.SizeOf(credui);
            credui.hwndParent = parentWindowHandle;

            uint authPackage = 0;
            IntPtr outCredBuffer = new IntPtr();
            uint outCredSize;
            // The flags start at 1, and allowStoreCredentials adds the bit with value 2. No input
            // buffer is passed, so the prompt starts empty.
            int flags = 1;

            if (allowStoreCredentials)
                flags |= 2;

            var result = CredUIPromptForWindowsCredentials(ref credui,
                0,
                ref authPackage,
                IntPtr.Zero,
                0,
                out outCredBuffer,
                out outCredSize,
                ref storeCredentials,
                flags);

            // Each buffer holds 100 characters. The max counts start at those sizes and are passed
            // by reference to the unpack call.
            var usernameBuf = new StringBuilder(MAX_USER_NAME);
            var passwordBuf = new StringBuilder(MAX_PASSWORD);
            var domainBuf = new StringBuilder(MAX_DOMAIN);

            var maxUserName = MAX_USER_NAME;
            var maxDomain = MAX_DOMAIN;
            var maxPassword = MAX_PASSWORD;

            if (result == CredUIReturnCodes.NO_ERROR && CredUnPackAuthenticationBuffer(0,
                outCredBuffer,
                outCredSize,
                usernameBuf,
                ref maxUserName,
                domainBuf,
                ref maxDomain,
                passwordBuf,
                ref maxPassword))
            {
                // The output buffer is freed only after unpacking, because the unpack call reads
                // from it.
                CoTaskMemFree(outCredBuffer);
                credentials = new NetworkCredential()
                              {
                                  UserName = usernameBuf.ToString(),
                                  Password = passwordBuf.ToString(),
                                  Domain = domainBuf.ToString()
                              };

            }
            return credentials;
        }


    }
}
