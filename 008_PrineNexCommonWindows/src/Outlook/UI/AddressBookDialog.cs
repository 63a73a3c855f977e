using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Windows.Outlook.Mapi;

namespace PrineNex.Common.Windows.Outlook.UI
{
    /// <summary>
    /// Address book window: pick an address book (GarraTo and MAPI ones, as VisibleAddressBooks
    /// allows), search it by name, and add entries to the selection, which starts from the
    /// settings' SelectedContacts. The dialog owns the session it is given.
    /// </summary>
    public class AddressBookDialog : Form
    {
        private readonly AddressBookSetting _settings;
        private readonly MapiSession _session;
        private readonly List<OutlookContact> _selected = new List<OutlookContact>();

        internal readonly ComboBox AddressBooks = new ComboBox { Name = "cboAddressBooks", Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        internal readonly TextBox SearchText = new TextBox { Name = "txtSearch", Dock = DockStyle.Top };
        internal readonly ListBox Entries = new ListBox { Name = "lstEntries", Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
        internal readonly ListBox Selection = new ListBox { Name = "lstSelection", Dock = DockStyle.Bottom };
        internal readonly Label Message = new Label { Name = "lblMessage", Dock = DockStyle.Bottom, AutoSize = true };

        public AddressBookDialog(AddressBookSetting settings, MapiSession session)
        {
            _settings = settings;
            _session = session;

            Text = settings.DialogTitleText;
            var add = new Button { Name = "btnAdd", Text = string.IsNullOrEmpty(settings.SelectorButtonText) ? "->" : settings.SelectorButtonText, Dock = DockStyle.Bottom };
            var search = new Button { Name = "btnSearch", Text = "...", Dock = DockStyle.Top };
            var ok = new Button { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            add.Click += (s, e) => AddSelectedEntries();
            search.Click += (s, e) => ShowEntries();
            AddressBooks.SelectedIndexChanged += (s, e) => ShowEntries();
            Entries.DisplayMember = Selection.DisplayMember = "DisplayName";
            Controls.AddRange(new Control[] { Entries, search, SearchText, AddressBooks, add, Selection, Message, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            foreach (var contact in settings.SelectedContacts.Select(c => c as OutlookContact ?? new OutlookContact(c)))
            {
                AddToSelection(contact);
            }

            AddressBooks.DisplayMember = "Name";
            AddressBooks.Items.AddRange(LoadAddressLists().Cast<object>().ToArray());
            if (AddressBooks.Items.Count > 0)
            {
                AddressBooks.SelectedItem = AddressBooks.Items.Cast<IQAddressList>().FirstOrDefault(l => l.IsDefault) ?? AddressBooks.Items[0];
            }
        }

        /// <summary>
        /// The contacts picked, with distribution lists and contact groups replaced by their members;
        /// each contact once.
        /// </summary>
        public List<OutlookContact> ResolveSelectedContacts()
        {
            var resolved = new List<OutlookContact>();
            foreach (var contact in _selected)
            {
                var group = contact as IOutlookContactGroup;
                IEnumerable<OutlookContact> members;
                if (group != null)
                {
                    members = group.Member.Select(m => m as OutlookContact ?? new OutlookContact(m));
                }
                else if (contact.Type != OutlookContactType.GARRATO && !string.IsNullOrEmpty(contact.EntryId))
                {
                    members = (IEnumerable<OutlookContact>)MapiSession.GetOutlookContacts(contact.EntryId) ?? new[] { contact };
                }
                else
                {
                    members = new[] { contact };
                }

                resolved.AddRange(members.Where(m => !resolved.Any(r => SameContact(r, m))));
            }
            return resolved;
        }

        internal IQAddressList CurrentAddressList
        {
            get { return AddressBooks.SelectedItem as IQAddressList; }
        }

        /// <summary>
        /// GarraTo address books (when a loader is registered) and the session's MAPI address lists,
        /// kept when VisibleAddressBooks shows their kind.
        /// </summary>
        internal List<IQAddressList> LoadAddressLists()
        {
            var lists = new List<IQAddressList>();
            if (Shows(VisibleAddressBooks.GarraToAddressBooks))
            {
                try
                {
                    lists.AddRange(ContactLoader.Instance.GetGarraToAddressBooks().Select(l => new IQAddressList(l)));
                }
                catch (ArgumentNullException)
                {
                    // No contact loader registered: there are no GarraTo address books.
                }
            }

            foreach (Redemption.RDOAddressList list in _session.GetAddressLists())
            {
                var addressList = new IQAddressList(list);
                switch (addressList.Type)
                {
                    case AddressListType.olExchangeGlobalAddressList:
                    case AddressListType.olExchangeContainer:
                        if (Shows(VisibleAddressBooks.GlobalAddressList)) lists.Add(addressList);
                        break;
                    case AddressListType.olOutlookLdapAddressList:
                        if (Shows(VisibleAddressBooks.LDAPAddressList)) lists.Add(addressList);
                        break;
                    case AddressListType.olOutlookAddressList:
                        if (Shows(VisibleAddressBooks.OutlookAddressBooks)) lists.Add(addressList);
                        break;
                    default:
                        if (Shows(VisibleAddressBooks.All)) lists.Add(addressList);
                        break;
                }
            }
            return lists;
        }

        /// <summary>
        /// Fills the entry list from the current address book: all entries, or the name search for
        /// the text typed in. A failing address book leaves the list empty and says why.
        /// </summary>
        internal void ShowEntries()
        {
            Entries.Items.Clear();
            Message.Text = string.Empty;
            var list = CurrentAddressList;
            if (list == null)
            {
                return;
            }

            try
            {
                var contacts = string.IsNullOrEmpty(SearchText.Text) ? list.AddressListEntries : list.SearchByName(SearchText.Text);
                // Reading the names first loads the entries, so a failure shows here and not while painting.
                var loaded = contacts.ToList();
                loaded.ForEach(c => GC.KeepAlive(c.DisplayName));
                Entries.Items.AddRange(loaded.Cast<object>().ToArray());
            }
            catch (Exception ex)
            {
                Message.Text = ex.Message;
            }
        }

        /// <summary>
        /// Adds the highlighted entries; a single-select dialog keeps only the last one.
        /// </summary>
        internal void AddSelectedEntries()
        {
            foreach (OutlookContact contact in Entries.SelectedItems.Cast<OutlookContact>().ToList())
            {
                if (!_settings.AllowMultiSelect)
                {
                    _selected.Clear();
                    Selection.Items.Clear();
                }
                AddToSelection(contact);
            }
        }

        private void AddToSelection(OutlookContact contact)
        {
            if (!_selected.Any(c => SameContact(c, contact)))
            {
                _selected.Add(contact);
                Selection.Items.Add(contact);
            }
        }

        private bool Shows(VisibleAddressBooks kind)
        {
            var visible = _settings.VisibleAddressBooks;
            return (visible & VisibleAddressBooks.All) != 0 || (visible & kind) != 0;
        }

        private static bool SameContact(IOutlookContact a, IOutlookContact b)
        {
            return (a.EntryId != null && a.EntryId == b.EntryId) || (a.Name != null && a.Name == b.Name && a.Address == b.Address);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _session.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
