/*
 * Event data carrying a Name and an AllowAccess flag that starts true, so handlers act only to
 * refuse access.
 */
using System;

namespace PrineNex.Common.Data.BusinessObjects
{
    public class BusinessObjectNavigationPropertyBeforeAcessEventArgs : EventArgs
    {
        public BusinessObjectNavigationPropertyBeforeAcessEventArgs(string name)
        {
            AllowAccess = true;
            Name = name;
        }

        public Boolean AllowAccess { get; set; }

        public String Name { get; set; }
    }
}
