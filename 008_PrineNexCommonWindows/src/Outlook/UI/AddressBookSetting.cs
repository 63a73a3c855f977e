/*
 * Bundles the settings for a contact-picking dialog: its title and button text, parent form,
 * business object, multi-select and invite flags, the visible address books, and a list that
 * collects the chosen contacts.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Resources;

namespace PrineNex.Common.Windows.Outlook.UI
{
    public class AddressBookSetting
    {
        private ObserverList<IOutlookContact> _selectedContacts;

        /// <summary>
        /// Defaults are single selection, invitations allowed and all address books shown; both
        /// captions are looked up in the string resources once, at construction.
        /// </summary>
        public AddressBookSetting()
        {
            DialogTitleText = IQResourceManager.StringResources.GetString("RECIPIENT_SELECTOR_TITLE");
            SelectorButtonText = IQResourceManager.StringResources.GetString("RECIPIENT_SELECTOR_BUTTONTEXT");
            AllowMultiSelect = false;
            AllowInvite = true;
            VisibleAddressBooks = VisibleAddressBooks.All;
        }

        public string DialogTitleText { get; set; }

        public string SelectorButtonText { get; set; }

        public BusinessObject CurrentBusinessObject { get; set; }

        public Form ParentForm { get; set; }

        public bool AllowMultiSelect { get; set; }

        public bool AllowInvite { get; set; }

        public VisibleAddressBooks VisibleAddressBooks { get; set; }

        /// <summary>
        /// The list is created on first read and then kept, so callers always get the same instance
        /// and never null.
        /// </summary>
        public ObserverList<IOutlookContact> SelectedContacts { get { return _selectedContacts ?? (_selectedContacts = new ObserverList<IOutlookContact>()); } }
    }
}
