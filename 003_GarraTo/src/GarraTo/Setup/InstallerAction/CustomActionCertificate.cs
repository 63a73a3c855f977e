/*
 * Makes sure the local machine's personal certificate store holds a certificate whose subject
 * contains CERTIFICATE_NAME, creating a self-signed one through the CertEnroll COM API when none
 * is found. AddGarraToWebAppCertificate handles the lookup and the store.
 * CreateSelfSignedCertificate builds a machine key, self-signs a request, exports the result as
 * PFX and loads it back as an X509Certificate2 for the store to add.
 */
namespace GarraTo.Setup.InstallerAction
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using CERTENROLLLib;

    public class CustomActionCertificate
    {
        public const string CERTIFICATE_NAME = "GarraTo WebApp Certificate";

        public static void AddGarraToWebAppCertificate()
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                // OpenExistingOnly makes Open throw, rather than create the store, if
                // LocalMachine\My is missing. The finally closes the store either way.
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                // The match is a substring test on the subject. Any certificate whose subject
                // includes the name, e.g. "CN=GarraTo WebApp Certificate", counts as present, and
                // no new one is made.
                if (!store.Certificates.OfType<X509Certificate2>().Any(x => x.Subject.Contains(CERTIFICATE_NAME)))
                {
                    store.Add(CreateSelfSignedCertificate(CERTIFICATE_NAME));
                }
            }
            finally
            {
                store.Close();
            }
        }

        private static X509Certificate2 CreateSelfSignedCertificate(string subjectName)
        {
            var dn = new CX500DistinguishedName();
            dn.Encode("CN=" + subjectName, X500NameFlags.XCN_CERT_NAME_STR_NONE);

            // A 2048-bit key is created in the machine context and marked exportable, which the
            // PFX export further down relies on.
            var key = new CX509PrivateKey
            {
                ProviderName = "Microsoft Strong Cryptographic Provider",
                Length = 2048,
                KeySpec = X509KeySpec.XCN_AT_KEYEXCHANGE,
                KeyUsage = X509PrivateKeyUsageFlags.XCN_NCRYPT_ALLOW_DECRYPT_FLAG | X509PrivateKeyUsageFlags.XCN_NCRYPT_ALLOW_KEY_AGREEMENT_FLAG,
                MachineContext = true,
                ExportPolicy = X509PrivateKeyExportFlags.XCN_NCRYPT_ALLOW_EXPORT_FLAG
            };
            key.Create();

            var hashobj = new CObjectId();
            hashobj.InitializeFromAlgorithmName(
                ObjectIdGroupId.XCN_CRYPT_HASH_ALG_OID_GROUP_ID,
                ObjectIdPublicKeyFlags.XCN_CRYPT_OID_INFO_PUBKEY_ANY,
                AlgorithmFlags.AlgorithmFlagsNone, "SHA1");

            var certificateRequest = new CX509CertificateRequestCertificate();
            // Subject and issuer are the same name, which makes the certificate self-signed.
            // NotAfter is NotBefore plus 10000 days, counted from midnight of the current day.
            certificateRequest.InitializeFromPrivateKey(X509CertificateEnrollmentContext.ContextMachine, key, "");
            certificateRequest.Subject = dn;
            certificateRequest.Issuer = dn;
            certificateRequest.NotBefore = DateTime.Now.Date;
            certificateRequest.NotAfter = certificateRequest.NotBefore + new TimeSpan(10000, 0, 0, 0);
            certificateRequest.HashAlgorithm = hashobj;
            certificateRequest.Encode();

            var enroll = new CX509Enrollment();
            enroll.InitializeFromRequest(certificateRequest);
            enroll.CertificateFriendlyName = subjectName;
            var certificateString = enroll.CreateRequest(EncodingType.XCN_CRYPT_STRING_BASE64);
            enroll.InstallResponse(InstallResponseRestrictionFlags.AllowUntrustedCertificate, certificateString, EncodingType.XCN_CRYPT_STRING_BASE64, "");


            // The PFX uses an empty password. It is loaded with MachineKeySet and PersistKeySet so
            // the private key is kept in the machine key store.
            var base64encoded = enroll.CreatePFX("", PFXExportOptions.PFXExportChainWithRoot, EncodingType.XCN_CRYPT_STRING_BASE64);
            return new X509Certificate2(Convert.FromBase64String(base64encoded), "", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
        }
    }
}
