/*
 * COM interop declarations for the Windows certificate enrollment library: one interface that
 * encodes an X.500 distinguished name, and enums whose numeric values are passed to that library.
 * Each type carries a TypeIdentifier, so the runtime treats it as the same type as an identically
 * identified declaration in another assembly. The numeric values must stay exactly as declared,
 * because the native side reads them as raw integers.
 */
namespace CERTENROLLLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface is bound to its COM counterpart by this GUID. Encode is reached through its
    /// dispatch id, and it takes the name string plus flags that choose how the string is parsed.
    /// </summary>
    [ComImport, Guid("728AB303-217D-11DA-B2A4-000E7BBB2B09"), TypeIdentifier]
    public interface IX500DistinguishedName
    {
        /// <summary>
        /// InternalCall marks the method as having no managed body; the call goes to the COM
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        void Encode([In, MarshalAs(UnmanagedType.BStr)] string strName, [In] X500NameFlags NameFlags = X500NameFlags.XCN_CERT_NAME_STR_NONE);
    }

    /// <summary>
    /// Each enum names its type library GUID and full type name, so it matches the library's own
    /// enum.
    /// </summary>
    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.X509KeySpec")]
    public enum X509KeySpec
    {
        XCN_AT_KEYEXCHANGE = 1,
        XCN_AT_NONE = 0,
        XCN_AT_SIGNATURE = 2
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.InstallResponseRestrictionFlags")]
    public enum InstallResponseRestrictionFlags
    {
        AllowNone = 0,
        AllowNoOutstandingRequest = 1,
        AllowUntrustedCertificate = 2,
        /// <summary>
        /// These are bit flags and combine with OR; for example, AllowUntrustedCertificate |
        /// AllowUntrustedRoot gives 6.
        /// </summary>
        AllowUntrustedRoot = 4
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.X509PrivateKeyUsageFlags")]
    public enum X509PrivateKeyUsageFlags
    {
        /// <summary>
        /// 0xffffff sets all 24 low bits, which covers decrypt (1), signing (2) and key agreement
        /// (4) together.
        /// </summary>
        XCN_NCRYPT_ALLOW_ALL_USAGES = 0xffffff,
        XCN_NCRYPT_ALLOW_DECRYPT_FLAG = 1,
        XCN_NCRYPT_ALLOW_KEY_AGREEMENT_FLAG = 4,
        XCN_NCRYPT_ALLOW_SIGNING_FLAG = 2,
        XCN_NCRYPT_ALLOW_USAGES_NONE = 0
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.X509CertificateEnrollmentContext")]
    public enum X509CertificateEnrollmentContext
    {
        ContextAdministratorForceMachine = 3,
        ContextMachine = 2,
        ContextNone = 0,
        ContextUser = 1
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.PFXExportOptions")]
    public enum PFXExportOptions
    {
        PFXExportChainNoRoot = 1,
        PFXExportChainWithRoot = 2,
        PFXExportEEOnly = 0
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.AlgorithmFlags")]
    public enum AlgorithmFlags
    {
        AlgorithmFlagsNone,
        /// <summary>
        /// No values are written here, so AlgorithmFlagsNone is 0 and AlgorithmFlagsWrap is 1.
        /// </summary>
        AlgorithmFlagsWrap
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.ObjectIdPublicKeyFlags")]
    public enum ObjectIdPublicKeyFlags
    {
        XCN_CRYPT_OID_INFO_PUBKEY_ANY = 0,
        XCN_CRYPT_OID_INFO_PUBKEY_ENCRYPT_KEY_FLAG = 0x40000000,
        /// <summary>
        /// -2147483648 is 0x80000000, the top bit of a 32-bit int. It is written as a negative
        /// number because the enum's underlying type is int.
        /// </summary>
        XCN_CRYPT_OID_INFO_PUBKEY_SIGN_KEY_FLAG = -2147483648
    }

    [TypeIdentifier("728ab348-217d-11da-b2a4-000e7bbb2b09", "CERTENROLLLib.ObjectIdGroupId")]
    public enum ObjectIdGroupId
    {
        XCN_CRYPT_ANY_GROUP_ID = 0,
        XCN_CRYPT_ENCRYPT_ALG_OID_GROUP_ID = 2,
        XCN_CRYPT_ENHKEY_USAGE_OID_GROUP_ID = 7,
        XCN_CRYPT_EXT_OR_ATTR_OID_GROUP_ID = 6,
        XCN_CRYPT_FIRST_ALG_OID_GROUP_ID = 1,
        XCN_CRYPT_GROUP_ID_MASK = 0xffff,
        /// <summary>
        /// Some names share a value: HASH_ALG and FIRST_ALG are both 1, and SIGN_ALG and LAST_ALG
        /// are both 4. The algorithm groups therefore run from 1 to 4.
        /// </summary>
        XCN_CRYPT_HASH_ALG_OID_GROUP_ID = 1,
        /// <summary>
        /// The mask covers bits 16 to 27. A key length is shifted left by BIT_LEN_SHIFT (16) to sit
        /// in this field, so 2048 becomes 0x8000000. The largest length that fits is 4095.
        /// </summary>
        XCN_CRYPT_KEY_LENGTH_MASK = 0xfff0000,
        XCN_CRYPT_LAST_ALG_OID_GROUP_ID = 4,
        XCN_CRYPT_LAST_OID_GROUP_ID = 10,
        XCN_CRYPT_OID_DISABLE_SEARCH_DS_FLAG = -2147483648,
        XCN_CRYPT_OID_INFO_OID_GROUP_BIT_LEN_MASK = 0xfff0000,
        XCN_CRYPT_OID_INFO_OID_GROUP_BIT_LEN_SHIFT = 0x10,
        XCN_CRYPT_OID_PREFER_CNG_ALGID_FLAG = 0x40000000,
        XCN_CRYPT_PUBKEY_ALG_OID_GROUP_ID = 3,
        XCN_CRYPT_RDN_ATTR_OID_GROUP_ID = 5,
        XCN_CRYPT_SIGN_ALG_OID_GROUP_ID = 4,
        XCN_CRYPT_TEMPLATE_OID_GROUP_ID = 9,
        XCN_CRYPT_POLICY_OID_GROUP_ID = 8
    }
}
