// Stand-in for the CertEnroll COM library (CERTENROLLLib): the enums that part 003's
// Interop.CERTENROLLLib.dll.cs does not declare. Values are the COM library's constants.
namespace CERTENROLLLib
{
    public enum X500NameFlags
    {
        XCN_CERT_NAME_STR_NONE = 0,
        XCN_CERT_SIMPLE_NAME_STR = 1,
        XCN_CERT_OID_NAME_STR = 2,
        XCN_CERT_X500_NAME_STR = 3,
        XCN_CERT_XML_NAME_STR = 4,
        XCN_CERT_NAME_STR_SEMICOLON_FLAG = 0x40000000,
        XCN_CERT_NAME_STR_COMMA_FLAG = 0x4000000
    }

    public enum X509PrivateKeyExportFlags
    {
        XCN_NCRYPT_ALLOW_EXPORT_NONE = 0,
        XCN_NCRYPT_ALLOW_EXPORT_FLAG = 1,
        XCN_NCRYPT_ALLOW_PLAINTEXT_EXPORT_FLAG = 2,
        XCN_NCRYPT_ALLOW_ARCHIVING_FLAG = 4,
        XCN_NCRYPT_ALLOW_PLAINTEXT_ARCHIVING_FLAG = 8
    }

    public enum EncodingType
    {
        XCN_CRYPT_STRING_BASE64HEADER = 0,
        XCN_CRYPT_STRING_BASE64 = 1,
        XCN_CRYPT_STRING_BINARY = 2,
        XCN_CRYPT_STRING_BASE64REQUESTHEADER = 3,
        XCN_CRYPT_STRING_HEX = 4,
        XCN_CRYPT_STRING_BASE64X509CRLHEADER = 9
    }
}
