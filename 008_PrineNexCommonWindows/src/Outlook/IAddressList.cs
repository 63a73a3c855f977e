using System;
using System.Collections.Generic;

namespace PrineNex.Common.Windows.Outlook
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides methods for common GroupWare systems such as Lotus, Novell or Sun
    /// </summary>
    public interface IAddressList
    {
        /// <summary>
        /// Gets the id of the addressBook
        /// </summary>
        Guid AddressBookId { get; }

        /// <summary>
        /// Gets a IEnumerable of contact for this address book
        /// </summary>
        IEnumerable<IOutlookContact> Contacts { get; }

        /// <summary>
        /// Reloads this addressBook.
        /// </summary>
        void Reload();
    }
}
