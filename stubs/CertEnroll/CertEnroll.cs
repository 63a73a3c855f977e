// Stand-in for the CertEnroll COM library (CERTENROLLLib), a Windows component that can't be had
// here: the classes that part 003's Interop.CERTENROLLLib.dll.cs does not declare. They really make
// a self-signed certificate: an RSA key, an X.509 v3 certificate signed with it, and a PKCS#12 file
// holding both (made with BouncyCastle, since Mono can neither build certificates nor attach a key
// to one). The enums of their members that the interop file declares (X509KeySpec,
// ObjectIdGroupId, X509CertificateEnrollmentContext, PFXExportOptions...) live in part 003, which
// this stand-in cannot reference without a cycle: those members take System.Enum and read the
// value, which equals the COM library's constant.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CERTENROLLLib
{
    /// <summary>
    /// An X.500 name, e.g. "CN=Name".
    /// </summary>
    public class CX500DistinguishedName
    {
        internal X509Name Value { get; private set; }

        public string Name
        {
            get { return Value == null ? null : Value.ToString(); }
        }

        public void Encode(string strName, X500NameFlags NameFlags = X500NameFlags.XCN_CERT_NAME_STR_NONE)
        {
            Value = new X509Name(strName);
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

        internal AsymmetricCipherKeyPair KeyPair { get; private set; }

        public void Create()
        {
            if (KeyPair != null)
            {
                throw new InvalidOperationException("The private key has already been created.");
            }

            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), Length));
            KeyPair = generator.GenerateKeyPair();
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
        /// The signed certificate, set by Encode.
        /// </summary>
        internal Org.BouncyCastle.X509.X509Certificate Certificate { get; private set; }

        /// <summary>
        /// context is an X509CertificateEnrollmentContext value. The key must have been created.
        /// </summary>
        public void InitializeFromPrivateKey(Enum context, CX509PrivateKey pPrivateKey, string strTemplateName)
        {
            if (pPrivateKey == null || pPrivateKey.KeyPair == null)
            {
                throw new InvalidOperationException("The private key has not been created.");
            }

            Context = Convert.ToInt32(context);
            PrivateKey = pPrivateKey;
        }

        /// <summary>
        /// Writes and signs the certificate: X.509 v3, a random serial number, the key's public
        /// half, signed with RSA and the hash algorithm (SHA1 when none is set).
        /// </summary>
        public void Encode()
        {
            if (PrivateKey == null || Subject == null || Subject.Value == null)
            {
                throw new InvalidOperationException("The request is not initialized.");
            }

            var random = new SecureRandom();
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(128, random));
            generator.SetIssuerDN((Issuer ?? Subject).Value);
            generator.SetSubjectDN(Subject.Value);
            generator.SetNotBefore(NotBefore.ToUniversalTime());
            generator.SetNotAfter(NotAfter.ToUniversalTime());
            generator.SetPublicKey(PrivateKey.KeyPair.Public);
            string hashName = HashAlgorithm == null ? "SHA1" : HashAlgorithm.FriendlyName;
            Certificate = generator.Generate(new Asn1SignatureFactory(hashName + "WITHRSA", PrivateKey.KeyPair.Private, random));
        }
    }

    /// <summary>
    /// Makes the request, installs the answer (with its private key) into the My store of the
    /// request's context, and exports it as PKCS#12.
    /// </summary>
    public class CX509Enrollment
    {
        private CX509CertificateRequestCertificate _request;
        private Org.BouncyCastle.X509.X509Certificate _certificate;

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

            if (_request.Certificate == null)
            {
                _request.Encode();
            }

            return ToText(_request.Certificate.GetEncoded(), Encoding);
        }

        /// <summary>
        /// restrictions is an InstallResponseRestrictionFlags value. A certificate no trusted root
        /// signed (as a self-signed one) is refused unless AllowUntrustedCertificate (2) or
        /// AllowUntrustedRoot (4) is given. The response must be the certificate of the request's
        /// key.
        /// </summary>
        public void InstallResponse(Enum Restrictions, string strResponse, EncodingType Encoding, string strPassword)
        {
            int restrictions = Convert.ToInt32(Restrictions);
            Org.BouncyCastle.X509.X509Certificate certificate = new X509CertificateParser().ReadCertificate(FromText(strResponse, Encoding));
            if (!certificate.GetPublicKey().Equals(_request.PrivateKey.KeyPair.Public))
            {
                throw new CryptographicException("The response is not for the request's key.");
            }

            if (certificate.IssuerDN.Equivalent(certificate.SubjectDN) && (restrictions & (2 | 4)) == 0)
            {
                throw new CryptographicException("A certificate chain processed, but terminated in a root certificate which is not trusted by the trust provider.");
            }

            _certificate = certificate;
            var installed = new X509Certificate2(ToPkcs12(strPassword ?? string.Empty), strPassword ?? string.Empty, X509KeyStorageFlags.Exportable);
            var store = new X509Store(StoreName.My, _request.Context == 1 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(installed);
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// The installed certificate and its private key as PKCS#12, under the friendly name.
        /// exportOptions is a PFXExportOptions value; a self-signed certificate is its own chain.
        /// The key must be exportable.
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

            return ToText(ToPkcs12(strPassword ?? string.Empty), Encoding);
        }

        private byte[] ToPkcs12(string password)
        {
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            string alias = string.IsNullOrEmpty(CertificateFriendlyName) ? "certificate" : CertificateFriendlyName;
            store.SetKeyEntry(alias, new AsymmetricKeyEntry(_request.PrivateKey.KeyPair.Private), new[] { new X509CertificateEntry(_certificate) });
            using (var stream = new MemoryStream())
            {
                store.Save(stream, password.ToCharArray(), new SecureRandom());
                return stream.ToArray();
            }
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
