/*
 * Shows a list of Outlook contacts in a Windows Forms list box that the user fills through a MAPI
 * recipient selector, then reorders and deletes from. Two collections are kept in step: the
 * Contacts observer list, whose Inserted handler places new entries into the visible Items, and
 * Items itself, which the delete and move operations edit directly. Double-click opens the
 * selector when nothing is selected; double-click or Return on a selected contact opens its
 * details. A lock flag blocks adding, deleting and moving, and the context menu recomputes its
 * enabled items each time it opens. Captions and dialog texts are read from, and written back to,
 * resources under a caller-given prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraBars;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;
using PrineNex.Common.Windows.Outlook.UI;
using PrineNex.Common.Windows.Properties;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{

    /// <summary>
    /// Implements IIQControl and IResource, so the hosting view can lock it and feed it localized
    /// texts through Lock, Unlock, AssignResourceData and UpdateResourceData.
    /// </summary>
    [ToolboxBitmap(typeof(ListBox))]
    public class IQOutlookContactList : ListBox, IIQControl, IResource
    {
        //*************************************************************** EVENTS

        public delegate void ContactRemovedEventHandler(object sender, OutlookContactListContactRemovedEventArgs e);
        /// <summary>
        /// Raised by DeleteItem after the contact has left both Contacts and Items, carrying the
        /// removed contact; Dispose detaches all subscribers.
        /// </summary>
        public event ContactRemovedEventHandler ContactRemoved;

        //************************************************************ PROPERTIES

        private bool _showDelteItemMessageBox = true;
        /// <summary>
        /// Defaults to true; when false, DeleteItem removes the selected contact without the Yes/No
        /// confirmation.
        /// </summary>
        public bool ShowDelteItemMessageBox
        {
            get { return _showDelteItemMessageBox; }
            set { _showDelteItemMessageBox = value; }
        }

        public BarButtonItem DeleteRibbonButton { get; set; }
        public BarButtonItem MoveUpRibbonButton { get; set; }
        public BarButtonItem MoveDownRibbonButton { get; set; }

        private ObserverList<IOutlookContact> _contacts;
        /// <summary>
        /// The list is created on first access and the Inserted subscription is made only then, so
        /// the handler is attached once for the life of the control.
        /// </summary>
        public ObserverList<IOutlookContact> Contacts
        {
            get
            {
                if (_contacts == null)
                {
                    _contacts = new ObserverList<IOutlookContact>();
                    _contacts.Inserted += _contacts_Inserted;
                }
                return _contacts;
            }
        }

        /// <summary>
        /// Used as the selector dialog title in ShowNewRecipientDialogSelector; filled by
        /// AssignResourceData or SetNewRecipientDialogResource.
        /// </summary>
        [Category("Resource")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string RecipientSelectorTitle { get; set; }

        [Category("Resource")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string RecipientSelectorButtonText { get; set; }

        /// <summary>
        /// Confirmation text and caption for DeleteItem; they come from fixed keys shared by every
        /// instance, not from the prefixed keys.
        /// </summary>
        [Category("Resource")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DeleteConfirmationText { get; set; }

        [Category("Resource")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DeleteConfirmationCaption { get; set; }

        /// <summary>
        /// Menu captions; AssignResourceData copies each one onto its menu item when its key
        /// exists, so setting these properties later does not change the menu.
        /// </summary>
        [Category("Resource")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ContextDeleteButtonText { get; set; }

        [Category("Resource")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ContextUpButtonText { get; set; }

        [Category("Resource")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ContextDownButtonText { get; set; }

        /// <summary>
        /// Changed only by Lock and Unlock; MoveUp, MoveDown, DeleteItem and the add path of
        /// PerformDoubleClick do nothing while it is true.
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
        }

        //**************************************************************** FILEDs

        private IQView _currentView;
        private bool _isLocked;

        //************************************************************ CONSTRUCTOR

        public IQOutlookContactList()
        {
            _isLocked = false;
            // InitializeComponent must run before Init, because Init assigns and hooks
            // cmOutlookContacts, which is created there.
            InitializeComponent();
            Init();
        }

        //********************************************************** PUBLIC METHODS

        private void Init()
        {
            // Rows display the Name property of each contact object.
            DisplayMember = "Name";
            DoubleClick += IQOutlookContactListBox_DoubleClick;
            InitContextMenu();
            KeyUp += this.IQOutlookContactList_KeyUp;
            Enter += IQOutlookContactList_Enter;
            Leave += IQOutlookContactList_Leave;
            SelectedIndexChanged += IQOutlookContactList_SelectedIndexChanged;
        }

        private void InitContextMenu()
        {
            ContextMenuStrip = cmOutlookContacts;
            // Menu states are recomputed on every opening, so they follow the current selection
            // and lock state rather than only what Lock or Unlock last set.
            ContextMenuStrip.Opening += ContextMenuStrip_Opening;
        }

        void ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            SecureContextMenu();
            SecureRibbonButtons();
        }

        void IQOutlookContactListBox_DoubleClick(object sender, EventArgs e)
        {
            PerformDoubleClick();
        }

        /// <summary>
        /// Overrides the view that CurrentView would otherwise find through the parent form; a null
        /// view throws ArgumentException.
        /// </summary>
        public void SetCurentView(IQView view)
        {
            if (view == null)
            {
                throw new ArgumentException("current view null");
            }
            _currentView = view;
        }

        public void SetNewRecipientDialogResource(string caption, string buttonText)
        {
            RecipientSelectorButtonText = buttonText;
            RecipientSelectorTitle = caption;
        }

        /// <summary>
        /// With no selection the list acts as an add button unless locked; with a selection it
        /// shows details, even while locked.
        /// </summary>
        private void PerformDoubleClick()
        {
            if(SelectedItem == null)
            {
                if(!IsLocked)
                {
                    ShowNewRecipientDialogSelector();
                }
            }
            else
            {
                IOutlookContact entry = SelectedItem as IOutlookContact;
                if(entry != null)
                {
                    // The details dialog is parented to the current view's window when one is
                    // known, else to this control; a false result falls back to the built-in
                    // ContactInfoDialog.
                    if(!MapiSession.OpenRecipientDetails(entry, CurrentView != null ? CurrentView.Handle : Handle))
                    {
                        OpenContactInformation(entry);
                    }
                }
            }
        }

        private void OpenContactInformation(IOutlookContact contact)
        {
            using(ContactInfoDialog dlg = new ContactInfoDialog(contact))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the multi-select address book and merges the picked contacts. A new contact goes
        /// into Contacts and becomes selected; when Inserted fires for each Add, _contacts_Inserted
        /// puts it after the selected row, so several picks keep their order: with [A, B] and A
        /// selected, picking X then Y gives [A, X, Y, B].
        /// </summary>
        public List<OutlookContact> ShowNewRecipientDialogSelector()
        {
            List<OutlookContact> contactlist = new List<OutlookContact>();
            List<OutlookContact> addedContacts = MapiSession.OpenRecipientSelector(new AddressBookSetting
                                                                                   {
                                                                                       ParentForm = CurrentView,
                                                                                       AllowMultiSelect = true,
                                                                                       DialogTitleText = RecipientSelectorTitle,
                                                                                       SelectorButtonText = RecipientSelectorButtonText
                                                                                   });
            // Returns null, not an empty list, when the dialog gives nothing back or nothing was
            // picked; callers must test for null.
            if (addedContacts != null && 0 < addedContacts.Count)
            {
                foreach (OutlookContact c in addedContacts)
                {
                    if(!DoContactExist(c))
                    {
                        Contacts.Add(c);
                        SelectedItem = c;
                    }
                    else if(!DoContactExistInOutlookContactList(c))
                    {
                        // The contact is already in Contacts but missing from the visible Items,
                        // so it is shown again without a second Contacts entry.
                        Items.Add(c);
                    }
                    // Every picked contact is returned, including ones that were already present.
                    contactlist.Add(c);
                }
                return contactlist;
            }
            return null;
        }

        /// <summary>
        /// Matches on equal EntryId, or on Name and Address both being equal; a stored contact with
        /// a null EntryId can only match by name and address. Example: same name, different address
        /// and no EntryId counts as new.
        /// </summary>
        private bool DoContactExist(OutlookContact outlookContact)
        {
            bool contactExist = false;
            foreach(IOutlookContact contact in Contacts)
            {
                if((contact.EntryId != null && contact.EntryId.Equals(outlookContact.EntryId)) || 
                    (contact.Name != null && contact.Name.Equals(outlookContact.Name) && 
                    (contact.Address != null && contact.Address.Equals(outlookContact.Address))))
                {
                    contactExist = true;
                    break;
                }             
            }
			return contactExist;
        }

        /// <summary>
        /// Applies the DoContactExist matching rule to the rows in Items instead of Contacts,
        /// skipping rows that are not OutlookContact.
        /// </summary>
        private bool DoContactExistInOutlookContactList(OutlookContact contact)
        {
            bool contactExist = false;
            foreach (var item in Items)
            {
                OutlookContact c = item as OutlookContact;
                if (c != null)
                {
                    // Like the check on Contacts, this comparison guards EntryId, Name and
                    // Address against null.
                    if ((c.EntryId != null && c.EntryId.Equals(contact.EntryId)) ||
                        (c.Name != null && c.Name.Equals(contact.Name) && c.Address != null && c.Address.Equals(contact.Address)))
                    {
                        contactExist = true;
                        break;
                    }
                }
            }
            return contactExist;
        }

        [Browsable(false)]
        [Bindable(false)]
        public IQView CurrentView
        {
            // Resolved lazily: with no view set, it asks the parent form, when that form is an
            // IQView, for its CurrentView and caches it. Before the control sits on such a form
            // the result is null and the lookup repeats on the next access.
            get
            {
                if (_currentView == null)
                {
                    IQView view = FindForm() as IQView;
                    if (view != null)
                    {
                        _currentView = view.CurrentView;
                    }
                }
                return _currentView;
            }
        }

        /// <summary>
        /// Greys the background and disables the menu items; SecureContextMenu keeps them disabled
        /// on later openings while the flag is set.
        /// </summary>
        public void Lock()
        {
            _isLocked = true;
            BackColor = SystemColors.Control;
            tsmiDelete.Enabled = false;
            tsmiMoveDown.Enabled = false;
            tsmiMoveUp.Enabled = false;
        }

        public void Unlock()
        {
            _isLocked = false;
            BackColor = SystemColors.Window;
            tsmiDelete.Enabled = true;
            tsmiMoveDown.Enabled = true;
            tsmiMoveUp.Enabled = true;
        }

        /// <summary>
        /// Keys are the prefix plus a fixed suffix, e.g. prefix "Main" gives
        /// "Main_RecipientSelectorTitle". Each property changes only when its key exists, so
        /// missing keys keep the current text.
        /// </summary>
        public virtual void AssignResourceData(IQResourceManager resourceManager, String resourcePraefix)
        {
            if(resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if(String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is null or Empty");
            }

            String recipientSelectorTitle = resourcePraefix + "_RecipientSelectorTitle";
            if (resourceManager.Contains(recipientSelectorTitle))
            {
                RecipientSelectorTitle = resourceManager.GetString(recipientSelectorTitle);
            }

            String recipientSelectorButtonText = resourcePraefix + "_RecipientSelectorButtonText";
            if (resourceManager.Contains(recipientSelectorButtonText))
            {
                RecipientSelectorButtonText = resourceManager.GetString(recipientSelectorButtonText);
            }

            String contextDeleteButtonText = resourcePraefix + "_contextDeleteButtonText";
            if(resourceManager.Contains(contextDeleteButtonText))
            {
                ContextDeleteButtonText = resourceManager.GetString(contextDeleteButtonText);
                tsmiDelete.Text = ContextDeleteButtonText;
            }

            String contextUpButtonText = resourcePraefix + "_contextUpButtonText";
            if (resourceManager.Contains(contextUpButtonText))
            {
                ContextUpButtonText = resourceManager.GetString(contextUpButtonText);
                tsmiMoveUp.Text = ContextUpButtonText;
            }

            String contextDownButtonText = resourcePraefix + "_contextDownButtonText";
            if(resourceManager.Contains(contextDownButtonText))
            {
                ContextDownButtonText = resourceManager.GetString(contextDownButtonText);
                tsmiMoveDown.Text = ContextDownButtonText;
            }

            // The two confirmation keys carry no prefix, so every instance reading from the same
            // resource manager gets the same confirmation text.
            String deleteConfirmationText = "ERRORPROVIDER_DELETE_CONFIRMATION_TEXT";
            if(resourceManager.Contains(deleteConfirmationText))
            {
                DeleteConfirmationText = resourceManager.GetString(deleteConfirmationText);
            }

            String deleteConfirmationCaption = "ERRORPROVIDER_DELETE_CONFIRMATION_CAPTION";
            if(resourceManager.Contains(deleteConfirmationCaption))
            {
                DeleteConfirmationCaption = resourceManager.GetString(deleteConfirmationCaption);
            }
        }

        /// <summary>
        /// Writes default entries only for keys the manager lacks, leaving existing ones untouched;
        /// null properties are written as empty strings. Unlike AssignResourceData, the key puts
        /// the control Name after the prefix: prefix "Main" and Name "lstTo" give
        /// "MainlstTo_RecipientSelectorTitle".
        /// </summary>
        public virtual void UpdateResourceData(IQResourceManager resourceManager, IResourceWriter writer, String resourcePraefix)
        {
            if(resourceManager == null)
            {
                throw new ArgumentNullException("resourceManager");
            }

            if(writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            if(String.IsNullOrEmpty(resourcePraefix))
            {
                throw new ArgumentException("resourcePraefix is NULL or EMPTY");
            }

            String recipientSelectorTitle = resourcePraefix + Name + "_RecipientSelectorTitle";
            if(!resourceManager.Contains(recipientSelectorTitle))
            {
                writer.AddResource(recipientSelectorTitle, RecipientSelectorTitle ?? String.Empty);
            }

            String recipientSelectorButtonText = resourcePraefix + Name + "_RecipientSelectorButtonText";
            if (!resourceManager.Contains(recipientSelectorButtonText))
            {
                writer.AddResource(recipientSelectorButtonText, RecipientSelectorButtonText ?? String.Empty);
            }
            String contextDeleteButtonText = resourcePraefix + Name + "_contextDeleteButtonText";
            if (!resourceManager.Contains(contextDeleteButtonText))
            {
                writer.AddResource(contextDeleteButtonText, ContextDeleteButtonText ?? String.Empty);
            }
            String contextUpButtonText = resourcePraefix + Name + "_contextUpButtonText";
            if(!resourceManager.Contains(contextUpButtonText))
            {
                writer.AddResource(contextUpButtonText, ContextUpButtonText ?? String.Empty);
            }
            String contextDownButtonText = resourcePraefix + Name + "_contextDownButtonText";
            if(!resourceManager.Contains(contextDownButtonText))
            {
                writer.AddResource(contextDownButtonText, ContextDownButtonText ?? String.Empty);
            }

            String deleteConfirmationText = "ERRORPROVIDER_DELETE_CONFIRMATION_TEXT";
            if(!resourceManager.Contains(deleteConfirmationText))
            {
                writer.AddResource(deleteConfirmationText, DeleteConfirmationText ?? String.Empty);
            }

            String deleteConfirmationCaption = "ERRORPROVIDER_DELETE_CONFIRMATION_CAPTION";
            if(!resourceManager.Contains(deleteConfirmationCaption))
            {
                writer.AddResource(deleteConfirmationCaption, DeleteConfirmationCaption ?? String.Empty);
            }
        }

        /// <summary>
        /// A new contact is shown just after the selected row, or appended when SelectedIndex is -1
        /// because nothing is selected; focus then returns to the list.
        /// </summary>
        private void _contacts_Inserted(object sender, ObserverListInsertEventArgs<IOutlookContact> e)
        {
            if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
            {
                Items.Insert(SelectedIndex + 1, e.Item);
            }
            else
            {
                Items.Add(e.Item);
            }
            Focus();
        }

        /// <summary>
        /// Return acts like a double-click only with a selection, so it never opens the selector;
        /// Delete always goes through DeleteItem, which checks lock and selection itself.
        /// </summary>
        public virtual void IQOutlookContactList_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && SelectedItem != null)
            {
                PerformDoubleClick();
            }
            else if (e.KeyCode == Keys.Delete)
            {
                DeleteItem();
            }
        }

        /// <summary>
        /// Removes only the first selected contact, from Contacts and Items both, then raises
        /// ContactRemoved; does nothing while locked.
        /// </summary>
        public void DeleteItem()
        {
            if(IsLocked)
            {
                return;
            }
            // With confirmations turned off, the deletion counts as confirmed.
            bool confirmed = ShowDelteItemMessageBox ? AskForDeletion() : true;

            if (0 < SelectedItems.Count & confirmed)
            {
                // can only delete one item
                IOutlookContact entry = SelectedItems[0] as IOutlookContact;
                if (entry != null)
                {
                    Contacts.Remove(entry);
                    Items.Remove(entry);
                    if (ContactRemoved != null)
                    {
                        OutlookContactListContactRemovedEventArgs args =
                            new OutlookContactListContactRemovedEventArgs(entry);
                        ContactRemoved(this, args);
                    }
                }
                SecureRibbonButtons();
            }
        }

        private bool AskForDeletion()
        {
            return DialogResult.Yes == ShowItemDeleteMessageBox();
        }

        private DialogResult ShowItemDeleteMessageBox()
        {
            String message = DeleteConfirmationText;
            String caption = DeleteConfirmationCaption;

            // Button2 makes No the default, so pressing Enter declines the deletion.
            return MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                   MessageBoxDefaultButton.Button2);
        }

        /// <summary>
        /// Routes menu clicks to the same public methods outside callers use, so the lock checks
        /// apply either way.
        /// </summary>
        private void cmOutlookContacts_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == tsmiMoveDown) // move down
            {
                MoveDown();
            }
            else if (e.ClickedItem == tsmiMoveUp) // move up
            {
                MoveUp();
            }
            else if (e.ClickedItem == tsmiDelete) // delete
            {
                DeleteItem();
            }
        }

        /// <summary>
        /// Swaps the selected contact with the one above and moves the selection with it: with [A,
        /// B, C] and B at index 1, the result is [B, A, C] with index 0 selected. Only Items
        /// changes; Contacts keeps its order.
        /// </summary>
        public void MoveUp()
        {
            if(IsLocked)
            {
                return;
            }

            if (0 < SelectedItems.Count)
            {
                IOutlookContact entry = SelectedItems[0] as IOutlookContact;
                // Index 0 has nothing above it, so no swap happens there.
                if (entry != null && 0 < SelectedIndex)
                {
                    int currentIndex = SelectedIndex;
                    IOutlookContact item = Items[currentIndex - 1] as IOutlookContact;
                    Items[currentIndex - 1] = entry;
                    Items[currentIndex] = item;
                    SelectedIndex = currentIndex - 1;
                }
                SecureRibbonButtons();
            }
        }

        /// <summary>
        /// Mirror of MoveUp: swaps with the next row, and the last row stays put.
        /// </summary>
        public void MoveDown()
        {
            if(IsLocked)
            {
                return;
            }

            if (0 < SelectedItems.Count)
            {
                IOutlookContact entry = SelectedItems[0] as IOutlookContact;
                if (entry != null && SelectedIndex < Items.Count - 1)
                {
                    int currentIndex = SelectedIndex;
                    IOutlookContact item = Items[currentIndex + 1] as IOutlookContact;
                    Items[currentIndex + 1] = entry;
                    Items[currentIndex] = item;
                    SelectedIndex = currentIndex + 1;
                }
                SecureRibbonButtons();
            }
        }

        private void IQOutlookContactList_Leave(object sender, EventArgs e)
        {
        }

        private void IQOutlookContactList_Enter(object sender, EventArgs e)
        {
            SecureRibbonButtons();
        }

        private void IQOutlookContactList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SecureRibbonButtons();
        }

        private void SecureRibbonButtons()
        {
        }

        /// <summary>
        /// sets correct context menu states
        /// </summary>
        private void SecureContextMenu()
        {
            if (!IsLocked)
            {
                if (SelectedIndices.Count > 0)
                {
                    // Up is enabled unless the first selected index is 0, Down unless the last
                    // selected index is the final row, Delete whenever something is selected.
                    // Example: with three rows and row 2 selected, only Up and Delete are enabled.
                    bool isFirstItemSelected = SelectedIndices[0] != 0;
                    bool isLastItemSelected = SelectedIndices[SelectedIndices.Count - 1] != Items.Count - 1;
                    tsmiMoveUp.Enabled = isFirstItemSelected;
                    tsmiMoveDown.Enabled = isLastItemSelected;
                    tsmiDelete.Enabled = true;
                }
                else
                {
                    tsmiMoveDown.Enabled = false;
                    tsmiMoveUp.Enabled = false;
                    tsmiDelete.Enabled = false;
                }
            }
            else
            {
                tsmiMoveDown.Enabled = false;
                tsmiMoveUp.Enabled = false;
                tsmiDelete.Enabled = false;
            }
        }

        /// <summary>
        /// Hidden from the property grid; the control's menu is the ContextMenuStrip set in
        /// InitContextMenu.
        /// </summary>
        [Browsable(false)]
        public override ContextMenu ContextMenu
        {
            get { return base.ContextMenu; }
            set { base.ContextMenu = value; }
        }

        #region Dispose

        /// <summary>
        /// Drops the cached view, disposes designer components and unsubscribes every
        /// ContactRemoved handler before the base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _currentView = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (ContactRemoved != null)
            {
                foreach (Delegate idel in ContactRemoved.GetInvocationList())
                {
                    ContactRemoved -= (ContactRemovedEventHandler)idel;
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component-Initialization

        private System.ComponentModel.IContainer components = null;
        private IQContextMenuStrip cmOutlookContacts;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Public, so outside code can change these items, but SecureContextMenu overwrites their
        /// Enabled state each time the menu opens.
        /// </summary>
        public ToolStripMenuItem tsmiMoveUp;
        public ToolStripMenuItem tsmiMoveDown;
        public ToolStripMenuItem tsmiDelete;

        /// <summary>
        /// Builds the context menu with Move Up, Move Down, a separator and Delete, and routes its
        /// clicks to cmOutlookContacts_ItemClicked.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmOutlookContacts = new IQContextMenuStrip();
            this.tsmiMoveUp = new ToolStripMenuItem();
            this.tsmiMoveDown = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsmiDelete = new ToolStripMenuItem();
            this.cmOutlookContacts.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmOutlookContacts
            // 
            this.cmOutlookContacts.Items.AddRange(new ToolStripItem[] {
                this.tsmiMoveUp,
                this.tsmiMoveDown,
                this.toolStripSeparator1,
                this.tsmiDelete});
            this.cmOutlookContacts.Name = "cmOutlookContacts";
            this.cmOutlookContacts.Size = new Size(139, 76);
            this.cmOutlookContacts.ItemClicked += new ToolStripItemClickedEventHandler(this.cmOutlookContacts_ItemClicked);
            // 
            // tsmiMoveUp
            // 
            this.tsmiMoveUp.Image = Properties.Resources.rb_Move_Up_small;
            this.tsmiMoveUp.Name = "tsmiMoveUp";
            this.tsmiMoveUp.Size = new Size(138, 22);
            this.tsmiMoveUp.Text = "Move Up";
            // 
            // tsmiMoveDown
            // 
            this.tsmiMoveDown.Image = Properties.Resources.rb_Move_Down_small;
            this.tsmiMoveDown.Name = "tsmiMoveDown";
            this.tsmiMoveDown.Size = new Size(138, 22);
            this.tsmiMoveDown.Text = "Move Down";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(135, 6);
            // 
            // tsmiDelete
            // 
            this.tsmiDelete.Image = Properties.Resources.rb_Delete_small;
            this.tsmiDelete.Name = "tsmiDelete";
            this.tsmiDelete.Size = new Size(138, 22);
            this.tsmiDelete.Text = "Delete";
            // 
            // IQOutlookContactList
            // 
            this.Size = new Size(120, 95);
            this.cmOutlookContacts.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
