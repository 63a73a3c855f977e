/*
 * Holds LDAP attribute names as string constants for code that needs plain names rather than
 * ADProperty instances. Most match the names in ADProperty, but NAME_FIELDNAME is "cn", which
 * ADProperty calls CNAME, while ADProperty.NAME is "name".
 */
namespace PrineNex.Common.Windows.Domain
{
    public class ActiveDirectoryQueryProperties
    {
        public const string COMPANY_FIELDNAME = "company";
        public const string COUNTRY_FIELDNAME = "co";
        public const string DEPARTMENT_FIELDNAME = "department";
        public const string DISPLAYNAME_FIELDNAME = "displayName";
        public const string EMAIL_FIELDNAME = "mail";
        public const string FAX_FIELDNAME = "facsimileTelephoneNumber";
        public const string FIRSTNAME = "givenName";
        public const string INITIALS_FIELDNAME = "initials";
        public const string LASTNAME_FIELDNAME = "sn";
        public const string LOCATION_FIELDNAME = "l";
        public const string MOBILE_FIELDNAME = "mobile";
        public const string NAME_FIELDNAME = "cn";
        public const string NOTES_FIELDNAME = "info";
        public const string PAGER_FIELDNAME = "pager";
        public const string PHONE_FIELDNAME = "telephoneNumber";
        public const string SID_FIELDNAME = "objectSid";
        public const string STREET_FIELDNAME = "streetAddress";
        public const string TITLE_FIELDNAME = "title";
        public const string ZIP_FIELDNAME = "postalCode";
        public const string X400ADDRESS_FIELDNAME = "legacyExchangeDN";
        public const string SAMACCOUNT_FIELDNAME = "sAMAccountName";
        /// <summary>
        /// Unlike the others this is a static field, not a const, so it is read at run time and can
        /// be reassigned.
        /// </summary>
        public static string THUMBNAILPHOTO_FIELDNAME = "thumbnailPhoto";
    }
}
