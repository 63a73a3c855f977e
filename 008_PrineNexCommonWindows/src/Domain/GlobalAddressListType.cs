/*
 * Wraps the relative names of the Exchange address list containers as typed constants. ToString
 * returns the stored name, which is in the CN= form of a relative distinguished name.
 */
namespace PrineNex.Common.Windows.Domain
{
    public sealed class GlobalAddressListType
    {
        readonly string _name;
        public GlobalAddressListType(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }

        public static readonly GlobalAddressListType GLOBALADDRESSLIST_ALLGLOBAL = new GlobalAddressListType("CN=All Global Address Lists");
        public static readonly GlobalAddressListType GLOBALADDRESSLIST_ALL = new GlobalAddressListType("CN=All Address Lists");
        public static readonly GlobalAddressListType GLOBALADDRESSLIST_ALLSYSTEMS = new GlobalAddressListType("CN=All System Address Lists");
    }
}
