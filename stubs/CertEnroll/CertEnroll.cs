// Stand-in for the CertEnroll COM library (CERTENROLLLib), a Windows component that can't be had
// here: the classes that part 003's Interop.CERTENROLLLib.dll.cs does not declare. They really make
// a self-signed certificate with System.Security.Cryptography (RSA key, DER-encoded X.509 v3,
// PKCS#12 export). The enums of their members that the interop file declares (X509KeySpec,
// ObjectIdGroupId, X509CertificateEnrollmentContext, PFXExportOptions...) live in part 003, which
// this stand-in cannot reference without a cycle: those members take System.Enum and read the
// value, which equals the COM library's constant.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace CERTENROLLLib
{
    /// <summary>
    /// An X.500 name, e.g. "CN=Name".
    /// </summary>
    public class CX500DistinguishedName
    {
        /// <summary>
        /// The DER-encoded name.
        /// </summary>
        public byte[] RawData { get; private set; }

        public string Name { get; private set; }

        public void Encode(string strName, X500NameFlags NameFlags = X500NameFlags.XCN_CERT_NAME_STR_NONE)
        {
            var name = new X500DistinguishedName(strName);
            RawData = name.RawData;
            Name = name.Name;
        }
    }

    /// <summary>
    /// An RSA key pair, made by Create.
    /// </summary>
    public class CX509PrivateKey
    {
        public CX509PrivateKey()
        {
            Length = 2048;
        }

        public string ProviderName { get; set; }

        /// <summary>
        /// Key size in bits.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// An X509KeySpec value.
        /// </summary>
        public Enum KeySpec { get; set; }

        /// <summary>
        /// An X509PrivateKeyUsageFlags value.
        /// </summary>
        public Enum KeyUsage { get; set; }

        /// <summary>
        /// The key is kept for the machine rather than the user running the action.
        /// </summary>
        public bool MachineContext { get; set; }

        public X509PrivateKeyExportFlags ExportPolicy { get; set; }

        internal RSACryptoServiceProvider Key { get; private set; }

        public void Create()
        {
            if (Key != null)
            {
                throw new InvalidOperationException("The private key has already been created.");
            }

            Key = new RSACryptoServiceProvider(Length) { PersistKeyInCsp = false };
        }
    }

    /// <summary>
    /// An algorithm's object identifier.
    /// </summary>
    public class CObjectId
    {
        public string Value { get; private set; }

        public string FriendlyName { get; private set; }

        /// <summary>
        /// Looks the algorithm up by name (e.g. "SHA1", "SHA256"); an unknown name throws, as in
        /// CertEnroll. groupId is an ObjectIdGroupId, keyFlags an ObjectIdPublicKeyFlags, flags an
        /// AlgorithmFlags value.
        /// </summary>
        public void InitializeFromAlgorithmName(Enum groupId, Enum keyFlags, Enum flags, string strAlgorithmName)
        {
            string oid = CryptoConfig.MapNameToOID(strAlgorithmName);
            if (string.IsNullOrEmpty(oid))
            {
                throw new CryptographicException("Cannot find object or property: " + strAlgorithmName);
            }

            Value = oid;
            FriendlyName = strAlgorithmName.ToUpperInvariant();
        }
    }

    /// <summary>
    /// A request whose answer is the certificate itself: Encode signs it with its own key.
    /// </summary>
    public class CX509CertificateRequestCertificate
    {
        public CX500DistinguishedName Subject { get; set; }

        public CX500DistinguishedName Issuer { get; set; }

        public DateTime NotBefore { get; set; }

        public DateTime NotAfter { get; set; }

        public CObjectId HashAlgorithm { get; set; }

        internal CX509PrivateKey PrivateKey { get; private set; }

        /// <summary>
        /// An X509CertificateEnrollmentContext value: 1 user, 2 machine.
        /// </summary>
        internal int Context { get; private set; }

        /// <summary>
        /// The DER-encoded, signed certificate, set by Encode.
        /// </summary>
        internal byte[] RawData { get; private set; }

        /// <summary>
        /// context is an X509CertificateEnrollmentContext value. The key must have been created.
        /// </summary>
        public void InitializeFromPrivateKey(Enum context, CX509PrivateKey pPrivateKey, string strTemplateName)
        {
            if (pPrivateKey == null || pPrivateKey.Key == null)
            {
                throw new InvalidOperationException("The private key has not been created.");
            }

            Context = Convert.ToInt32(context);
            PrivateKey = pPrivateKey;
        }

        /// <summary>
        /// Writes and signs the certificate: X.509 v3, a random serial number, RSA public key,
        /// signed with RSA and the hash algorithm (SHA1 when none is set).
        /// </summary>
        public void Encode()
        {
            if (PrivateKey == null || Subject == null || Subject.RawData == null)
            {
                throw new InvalidOperationException("The request is not initialized.");
            }

            string hashName = HashAlgorithm == null ? "SHA1" : HashAlgorithm.FriendlyName;
            string signatureOid = GetSignatureOid(hashName);
            byte[] signatureAlgorithm = Der.Sequence(Der.ObjectIdentifier(signatureOid), Der.Null());

            RSAParameters key = PrivateKey.Key.ExportParameters(false);
            byte[] publicKeyInfo = Der.Sequence(
                Der.Sequence(Der.ObjectIdentifier("1.2.840.113549.1.1.1"), Der.Null()),
                Der.BitString(Der.Sequence(Der.Integer(key.Modulus), Der.Integer(key.Exponent))));

            var serial = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(serial);
            }

            serial[0] &= 0x7F;

            byte[] toBeSigned = Der.Sequence(
                Der.ContextExplicit(0, Der.Integer(2)),
                Der.Integer(serial),
                signatureAlgorithm,
                (Issuer ?? Subject).RawData,
                Der.Sequence(Der.Time(NotBefore), Der.Time(NotAfter)),
                Subject.RawData,
                publicKeyInfo);

            byte[] signature = PrivateKey.Key.SignData(toBeSigned, hashName);
            RawData = Der.Sequence(toBeSigned, signatureAlgorithm, Der.BitString(signature));
        }

        private static string GetSignatureOid(string hashName)
        {
            switch (hashName)
            {
                case "SHA1":
                    return "1.2.840.113549.1.1.5";
                case "SHA256":
                    return "1.2.840.113549.1.1.11";
                case "SHA384":
                    return "1.2.840.113549.1.1.12";
                case "SHA512":
                    return "1.2.840.113549.1.1.13";
                case "MD5":
                    return "1.2.840.113549.1.1.4";
                default:
                    throw new CryptographicException("No RSA signature algorithm for " + hashName);
            }
        }
    }

    /// <summary>
    /// Makes the request, installs the answer (with its private key) into the My store of the
    /// request's context, and exports it as PKCS#12.
    /// </summary>
    public class CX509Enrollment
    {
        private CX509CertificateRequestCertificate _request;
        private X509Certificate2 _certificate;

        public string CertificateFriendlyName { get; set; }

        public void InitializeFromRequest(CX509CertificateRequestCertificate pRequest)
        {
            _request = pRequest;
        }

        /// <summary>
        /// The request; for a self-signed request that is the signed certificate.
        /// </summary>
        public string CreateRequest(EncodingType Encoding = EncodingType.XCN_CRYPT_STRING_BASE64)
        {
            if (_request == null)
            {
                throw new InvalidOperationException("The enrollment is not initialized.");
            }

            if (_request.RawData == null)
            {
                _request.Encode();
            }

            return ToText(_request.RawData, Encoding);
        }

        /// <summary>
        /// restrictions is an InstallResponseRestrictionFlags value. A certificate not signed by a
        /// trusted root (as a self-signed one) is refused unless AllowUntrustedCertificate (2) or
        /// AllowUntrustedRoot (4) is given.
        /// </summary>
        public void InstallResponse(Enum Restrictions, string strResponse, EncodingType Encoding, string strPassword)
        {
            int restrictions = Convert.ToInt32(Restrictions);
            var certificate = new X509Certificate2(FromText(strResponse, Encoding));
            bool selfSigned = certificate.Subject == certificate.Issuer;
            if (selfSigned && (restrictions & (2 | 4)) == 0)
            {
                throw new CryptographicException("A certificate chain processed, but terminated in a root certificate which is not trusted by the trust provider.");
            }

            certificate.PrivateKey = _request.PrivateKey.Key;
            certificate.FriendlyName = CertificateFriendlyName ?? string.Empty;

            var store = new X509Store(StoreName.My, _request.Context == 1 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }

            _certificate = certificate;
        }

        /// <summary>
        /// The installed certificate and its private key as PKCS#12. exportOptions is a
        /// PFXExportOptions value; a self-signed certificate is its own chain. The key must be
        /// exportable.
        /// </summary>
        public string CreatePFX(string strPassword, Enum exportOptions, EncodingType Encoding = EncodingType.XCN_CRYPT_STRING_BASE64)
        {
            if (_certificate == null)
            {
                throw new InvalidOperationException("No response has been installed.");
            }

            if ((_request.PrivateKey.ExportPolicy & X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_EXPORT_FLAG) == 0)
            {
                throw new CryptographicException("Key not valid for use in specified state.");
            }

            return ToText(_certificate.Export(X509ContentType.Pfx, strPassword), Encoding);
        }

        private static string ToText(byte[] data, EncodingType encoding)
        {
            switch (encoding)
            {
                case EncodingType.XCN_CRYPT_STRING_BASE64:
                    return Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks) + "\r\n";
                case EncodingType.XCN_CRYPT_STRING_BASE64HEADER:
                    return "-----BEGIN CERTIFICATE-----\r\n" + Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END CERTIFICATE-----\r\n";
                case EncodingType.XCN_CRYPT_STRING_BINARY:
                    return new string(Array.ConvertAll(data, b => (char)b));
                default:
                    throw new NotSupportedException("Encoding " + encoding);
            }
        }

        private static byte[] FromText(string text, EncodingType encoding)
        {
            switch (encoding)
            {
                case EncodingType.XCN_CRYPT_STRING_BASE64:
                    return Convert.FromBase64String(text);
                case EncodingType.XCN_CRYPT_STRING_BASE64HEADER:
                    return Convert.FromBase64String(text.Replace("-----BEGIN CERTIFICATE-----", string.Empty).Replace("-----END CERTIFICATE-----", string.Empty));
                case EncodingType.XCN_CRYPT_STRING_BINARY:
                    return Array.ConvertAll(text.ToCharArray(), c => (byte)c);
                default:
                    throw new NotSupportedException("Encoding " + encoding);
            }
        }
    }
}
