/*
 * Holds a user name, an optional account and a password kept either as the result of
 * IQSecurity.Instance.Encrypt (for AES) or as an SHA1 hash (for any other type). It also stores a
 * token hashed from the current Windows user's SID. GetPasswordHash and GetDecryptedPassword
 * recompute that token and return null on a mismatch, so they work only under the Windows user
 * that built the object. ToNetworkCredentials splits a domain off the user name and wraps the
 * decrypted password in a NetworkCredential.
 */
using System.Diagnostics.CodeAnalysis;
#region

using System;
using System.Net;
using System.Security;
using System.Security.Principal;

#endregion

namespace PrineNex.Common.Security
{
    [Serializable]
    public class SecureCredential
    {
        public SecureCredential(NetworkCredential credentials, EncryptTypes encryptType)
            : this(credentials.UserName, credentials.Password, null, encryptType)
        {
        }

        public SecureCredential(string userName, string password, EncryptTypes encryptType)
            : this(userName, password, null, encryptType)
        {
        }

        public SecureCredential(string userName, string password, string account, EncryptTypes encryptType)
        {
            // The token is taken at construction, which ties later reads to this Windows user.
            SecurityToken = GetSecurityToken();
            EncryptType = encryptType;
            UserName = userName;
            Account = account;
            // Non-AES types keep only the hash, so GetDecryptedPassword later returns that hash
            // text, not the original password.
            Password = encryptType == EncryptTypes.AES
                ? IQSecurity.Instance.Encrypt(password)
                : IQSecurity.ComputeSHA1Hash(password);
        }


        public string Account { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; set; }

        public EncryptTypes EncryptType { get; private set; }

        public string SecurityToken { get; private set; }

        public string GetPasswordHash()
        {
            // A different Windows user yields a different token, so the result is null.
            if (SecurityToken != GetSecurityToken())
                return null;

            var hash = Password;
            if (EncryptType == EncryptTypes.AES)
                hash = IQSecurity.ComputeSHA1Hash(GetDecryptedPassword());

            return hash;
        }

        public SecureString GetDecryptedPassword()
        {
            if (SecurityToken != GetSecurityToken())
                return null;

            var password = new SecureString();
            if (EncryptType == EncryptTypes.AES)
            {
                password.AppendString(IQSecurity.Instance.Decrypt(Password));
            }
            else
            {
                password.AppendString(Password);
            }
            return password;
        }

        public NetworkCredential ToNetworkCredentials()
        {
            string domain = null;
            string userName = null;


            string[] domainSeparators =  {
                   "\\", // "LOCAL Domain\UserName"
                   "@"  // "UserName@LOCAL Domain"
               };

            foreach (string domainSeparator in domainSeparators)
            {
                if (UserName.Contains(domainSeparator))
                {
                    var parts = UserName.Split(new string[] { domainSeparator }, StringSplitOptions.None);
                    // For "CORP\alice" the domain comes before the separator; for "alice@CORP" it
                    // comes after. Either gives domain CORP and user alice. The backslash is
                    // checked first.
                    domain = domainSeparator == "\\" ? parts[0] : parts[1];
                    userName = domainSeparator == "\\" ? parts[1] : parts[0];
                    break;
                }
            }

            if (string.IsNullOrEmpty(userName))
            {
                userName = UserName;
            }

            if (string.IsNullOrEmpty(domain))
            {
                // With no separator, the current process's domain is used.
                domain = Environment.UserDomainName;
            }

            // On a token mismatch, the password passed here is null.
            return new NetworkCredential(userName, GetDecryptedPassword(), domain);
        }

        private string GetSecurityToken()
        {
            var windowsIdentity = WindowsIdentity.GetCurrent();
            if (windowsIdentity != null && windowsIdentity.User != null)
            {
                var userToken = windowsIdentity.User.Value;

                return IQSecurity.ComputeSHA1Hash(userToken);
            }

            // With no readable SID, every instance gets the same empty token.
            return string.Empty;
        }
    }
}
