using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace PrineNex.Common.Security
{
    /// <summary>
    /// How a password is kept: reversibly encrypted with AES, or as a one-way SHA1 hash.
    /// </summary>
    public enum EncryptTypes
    {
        AES,
        SHA1
    }

    /// <summary>
    /// Encrypts and decrypts strings (connection strings, passwords) with AES. The text form is
    /// Base64 of the random IV followed by the cipher text.
    /// </summary>
    public class IQSecurity
    {
        private const string PassPhrase = "PrineNex.Common.Security.IQSecurity";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("PrineNex.Common");

        private static IQSecurity _instance;

        private readonly byte[] _key;

        private IQSecurity()
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(PassPhrase, Salt, 1000))
            {
                _key = derive.GetBytes(32);
            }
        }

        public static IQSecurity Instance
        {
            get { return _instance ?? (_instance = new IQSecurity()); }
        }

        public string Encrypt(string plainText)
        {
            if (plainText == null)
                return null;

            using (Aes aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws FormatException or CryptographicException when the text was not made by Encrypt.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            if (cipherText == null)
                return null;

            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length)
                    throw new CryptographicException("The text is not encrypted.");
                Array.Copy(data, iv, iv.Length);
                aes.Key = _key;
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// Returns the SHA1 hash of the secure text, or null for null.
        /// </summary>
        public static string ComputeSHA1Hash(SecureString text)
        {
            if (text == null)
                return null;

            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(text);
            try
            {
                return ComputeSHA1Hash(Marshal.PtrToStringUni(pointer));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        /// <summary>
        /// Returns the SHA1 hash of the UTF-8 text as upper-case hex, or null for null.
        /// </summary>
        public static string ComputeSHA1Hash(string text)
        {
            if (text == null)
                return null;

            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("X2"));
                }
                return builder.ToString();
            }
        }
    }

    public static class SecureStringExtension
    {
        /// <summary>
        /// Appends each character of the text; null appends nothing.
        /// </summary>
        public static void AppendString(this SecureString secureString, string text)
        {
            if (text == null)
                return;
            foreach (char c in text)
            {
                secureString.AppendChar(c);
            }
        }
    }
}
