/*
 * Describes Active Directory attributes as objects that pair an LDAP attribute name with the CLR
 * type its values are expected to have. It also reads the first value of such an attribute from a
 * DirectoryEntry. ToString returns the attribute name, and the other domain classes use that
 * string as their lookup key, so the name is what matters when entries are matched. The static
 * fields are the shared instances. Equality is not overridden, so code that compares ADProperty
 * values with == only matches these same instances.
 */
namespace PrineNex.Common.Windows.Domain
{
    using System;
    using System.DirectoryServices;
    public sealed class ADProperty
    {
        readonly string _name;
        readonly Type _type;

        public ADProperty(string name, Type type)
        {
            _name = name;
            // The type is only stored and handed back by GetPropertyType; no conversion in this
            // class uses it.
            _type = type;
        }

        public override string ToString()
        {
            return _name;
        }

        public Type GetPropertyType()
        {
            return _type;
        }

        public T GetFirstValue<T>(DirectoryEntry entry)
        {
            // When the collection is null or empty the method returns default(T), for example null
            // for string. A stored value of another type makes the cast throw
            // InvalidCastException.
            PropertyValueCollection col = entry.Properties[_name];
            if (col != null && col.Count > 0)
            {
                return (T)col[0];
            }
            return default(T);
        }

        public static readonly ADProperty DISTINGUISHEDNAME = new ADProperty("distinguishedname", typeof(string));
        public static readonly ADProperty CONFIGURTIONNAMINGCONTEXT = new ADProperty("configurationNamingContext", typeof(string));
        public static readonly ADProperty NAME = new ADProperty("name", typeof(string));
        public static readonly ADProperty DISPLAYNAME = new ADProperty("displayName", typeof (string));
        public static readonly ADProperty CNAME = new ADProperty("cn", typeof(string));
        public static readonly ADProperty COMPANY = new ADProperty("company", typeof(string));
        public static readonly ADProperty DEPARTMENT = new ADProperty("department", typeof(string));
        public static readonly ADProperty COUNTRY = new ADProperty("co", typeof(string));
        public static readonly ADProperty EMAIL = new ADProperty("mail", typeof(string));
        public static readonly ADProperty FAX = new ADProperty("facsimileTelephoneNumber", typeof(string));
        public static readonly ADProperty FIRSTNAME = new ADProperty("givenName", typeof(string));
        public static readonly ADProperty INITIALS = new ADProperty("initials", typeof(string));
        public static readonly ADProperty LASTNAME = new ADProperty("sn", typeof(string));
        public static readonly ADProperty LOCATION = new ADProperty("l", typeof(string));
        public static readonly ADProperty MOBILE = new ADProperty("mobile", typeof(string));
        public static readonly ADProperty NOTES = new ADProperty("info", typeof(string));
        public static readonly ADProperty PAGER = new ADProperty("pager", typeof(string));
        public static readonly ADProperty PHONE = new ADProperty("telephoneNumber", typeof(string));
        /// <summary>
        /// Both identifiers are raw byte arrays; AdObjectMapping.MapEntry turns them into a SID
        /// string or a Guid.
        /// </summary>
        public static readonly ADProperty SID = new ADProperty("objectSid", typeof(byte[]));
        public static readonly ADProperty GUID = new ADProperty("objectGuid", typeof(byte[]));
        public static readonly ADProperty STREET = new ADProperty("streetAddress", typeof(string));
        public static readonly ADProperty TITLE = new ADProperty("title", typeof(string));
        public static readonly ADProperty ZIP = new ADProperty("postalCode", typeof(string));
        public static readonly ADProperty X400ADDRESS = new ADProperty("legacyExchangeDN", typeof(string));
        public static readonly ADProperty SAMACCOUNT = new ADProperty("sAMAccountName", typeof(string));
    }
}
