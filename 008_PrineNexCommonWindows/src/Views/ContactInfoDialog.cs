/*
 * Shows one Outlook contact read-only in a dialog. The constructor stores the contact, which may
 * be null. Init puts the notes box into the notes layout. OnLoad sets the window title from the
 * contact's display name. TransferBusinessObjectDataOnView copies the contact's fields into the
 * text boxes. Both OnLoad and TransferBusinessObjectDataOnView skip their contact work when no
 * contact was given.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Utils;

namespace PrineNex.Common.Windows.Views
{
    [PrineNex.Common.Data.BusinessObjects.DoNotObfuscateAttribute]
    public partial class ContactInfoDialog : IQBusinessObjectDialog
    {
        /// <summary>
        /// Set only in the constructor and never replaced, so every method reads the same contact.
        /// </summary>
        private IOutlookContact _currentContact;
        private IQBusinessObjectRichTextBox _txtNotes;

        /// <summary>
        /// gibt ein <see cref="IQBusinessObjectRichTextBox"/> für die Notes zurück.
        /// </summary>
        public IQBusinessObjectRichTextBox TxtNotes
        {
            get
            {
                // The box is taken from the shared control cache on first access and set up once;
                // later reads return the same instance, so Init and
                // TransferBusinessObjectDataOnView work on one control.
                if (_txtNotes == null)
                {
                    _txtNotes = IQControlsCache.Instance.GetControlFromCache<IQBusinessObjectRichTextBox>();
                    _txtNotes.BackColor = Color.Transparent;
                    _txtNotes.Dock = DockStyle.Fill;
                    _txtNotes.TabIndex = 19;
                    _txtNotes.Name = "txtNote";
                    _txtNotes.TextMember = "Notes";
                    _txtNotes.TextMemberRtf = "NotesRTF";
                    _txtNotes.ToolBarVisible = false;
                    // The toolbar is hidden and the box is read-only, so notes can be viewed but
                    // not edited.
                    _txtNotes.ReadOnly = true;
                }
                return _txtNotes;
            }
        }

        /// <summary>
        /// Gibt den Aktuellen Kontakt zurück
        /// </summary>
        public IOutlookContact CurrentContact { get { return _currentContact; } }

        public ContactInfoDialog(IOutlookContact contact)
        {
            _currentContact = contact;
        }

        protected override void Init()
        {
            base.Init();
            // Places the notes box in column 0, row 0 of the notes layout.
            tlpNotes.Controls.Add(TxtNotes, 0, 0);

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The display name fills the placeholder of the title text from the resources.
            if (CurrentContact != null)
                Text = String.Format(ResourceManager.GetString("OPTION_FROM_CONTACT_TITLE"),
                    CurrentContact.DisplayName);
        }

        public override void TransferBusinessObjectDataOnView()
        {
            base.TransferBusinessObjectDataOnView();

            if (CurrentContact == null)
                return;

            // The title is joined to the first name with no space, so "Dr.", "X" and "Y" give
            // "Dr.X Y".
            string title = !string.IsNullOrEmpty(CurrentContact.Title) ? CurrentContact.Title : string.Empty;
            txtName.Text = title + CurrentContact.FirstName + " " + CurrentContact.LastName;
            txtCompany.Text = (CurrentContact.CompanyName != null ? CurrentContact.CompanyName : string.Empty);
            txtMail.Text = (CurrentContact.Email != null ? CurrentContact.Email : string.Empty);
            // Gives street, then zip and location, a blank line, then country; a null part becomes
            // empty text in the join.
            txtAddress.Text = CurrentContact.Street + "\r\n" + CurrentContact.Zip + " " + CurrentContact.Location +
                              "\r\n\r\n" + CurrentContact.Country;
            txtDisplay.Text = (CurrentContact.DisplayName != null ? CurrentContact.DisplayName : string.Empty);
            txtMobile.Text = (CurrentContact.Mobile != null ? CurrentContact.Mobile : string.Empty);
            TxtNotes.Text = (CurrentContact.Notes != null ? CurrentContact.Notes : string.Empty);
            txtPager.Text = (CurrentContact.Pager != null ? CurrentContact.Pager : string.Empty);
            txtPhone.Text = (CurrentContact.Phone != null ? CurrentContact.Phone : string.Empty);
            lblNoticeGarraTo.Text = ResourceManager.GetString("OUT_OF_DATE_WARNING");

        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing always reports Cancel, because the dialog has nothing to save.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
