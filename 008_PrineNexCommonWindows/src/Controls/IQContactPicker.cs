/*
 * Pairs a linked contact list box with a drop-down browse button so the user can pick Outlook
 * contacts, either from a quick-access menu or from the address book dialog. Contacts is the list
 * box's own list. The constructor hooks that list's Inserted and Removed events, which raise
 * ContactChanged and push each inserted contact onto the front of QuickAccessContacts. Just before
 * the button's menu pops up, UpdateQuickSelectContacts rebuilds it. It drains the one-shot loader
 * into QuickAccessContacts, adds a check item per contact and ends with a "more" item that runs
 * Browse. AllowMultiContacts decides whether a pick is added to the list or replaces its content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Resources;
using PrineNex.Common.Windows.Controls;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;
using PrineNex.Common.Windows.Outlook.UI;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    public class IQContactPicker : UserControl, IIQControl
    {
        #region Delegates ########################


        #region dlgContactChanged -> delegate void ContactChangedHandler
        /// <summary>
        /// The argument is the single contact that was inserted or removed, never the whole list.
        /// </summary>
        public delegate void ContactChangedHandler(IOutlookContact contact);
        #endregion dlgContactChanged -> delegate void ContactChangedHandler
        #endregion Delegates ########################

        #region Events ########################

        #region evContactChanged -> event ContactChanged
        /// <summary>
        /// Raised once per insert into or removal from Contacts, through the two list handlers.
        /// </summary>
        public event ContactChangedHandler ContactChanged;
        #endregion evContactChanged -> event ContactChanged
        #endregion Events ########################

        #region Controls ########################
        private System.ComponentModel.IContainer components;
        private IQTableLayoutPanel tlpMain;
        private IQContactLinkedListBox lcbContacts;
        /// <summary>
        /// UpdateQuickSelectContacts clears and refills this button's command items on every popup.
        /// </summary>
        protected IQDropDownButton btnBrowse;
        #endregion Controls ########################

        #region Methods ########################

        #region Constructors and Destructors

        #region ctxIQContactPicker -> IQContactPicker()
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="IQContactPicker"/> class.
        /// </summary>
        public IQContactPicker()
            : base()
        {
            // Must run first, because ContextMenuItems, Contacts and AllowDelete all forward to
            // lcbContacts, which is created here.
            InitializeComponent();

            // Sets the same value the ContextMenuItems DefaultValue attribute declares, so the
            // designer does not serialize it.
            this.ContextMenuItems = IQLinkedListBox.LinkedBoxContextMenuItems.Details;
            // Contacts returns lcbContacts.Contacts, so these handlers see changes made through
            // either this control or the list box itself.
            this.Contacts.Removed += new EventHandler<ObserverListRemoveEventArgs<IOutlookContact>>(Contacts_Removed);
            this.Contacts.Inserted += new EventHandler<ObserverListInsertEventArgs<IOutlookContact>>(Contacts_Inserted);
            // Matches the DefaultValue(false) on AllowDelete.
            this.AllowDelete = false;
        }
        #endregion ctxIQContactPicker -> IQContactPicker()

        #region Dispose(bool disposing)
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // Runs whatever the disposing flag. The IsDisposed check skips a button that is
            // already disposed.
            if (this.btnBrowse != null && !this.btnBrowse.IsDisposed)
            {
                this.btnBrowse.Dispose();
            }

            base.Dispose(disposing);

            // Cleared after the base call so the control keeps no reference to its form's view. A
            // later CurrentView read would search again through FindForm.
            this._currentView = null;
        }
        #endregion Dispose(bool disposing)

        #endregion Constructors and Destructors

        #region Component Designer generated code
        /// <summary>
        /// Column 0 is left empty and auto-sized so OnLoad can move the button into it. Column 1
        /// takes all remaining width for the list box, and column 2 holds the button by default.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tlpMain = new IQTableLayoutPanel();
            this.lcbContacts = new IQContactLinkedListBox();
            this.btnBrowse = new IQDropDownButton();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.AutoSize = true;
            this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpMain.ColumnCount = 3;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.Controls.Add(this.lcbContacts, 1, 0);
            this.tlpMain.Controls.Add(this.btnBrowse, 2, 0);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 2;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.Size = new System.Drawing.Size(194, 26);
            this.tlpMain.TabIndex = 0;
            // 
            // lcbContacts
            // 
            this.lcbContacts.AllowDrop = true;
            this.lcbContacts.AutoSize = true;
            this.lcbContacts.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.lcbContacts.BackColor = System.Drawing.SystemColors.Window;
            this.lcbContacts.DisplayMember = "DisplayName";
            this.lcbContacts.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lcbContacts.HintText = null;
            this.lcbContacts.Location = new System.Drawing.Point(3, 3);
            this.lcbContacts.MinimumSize = new System.Drawing.Size(50, 0);
            this.lcbContacts.Name = "lcbContacts";
            this.lcbContacts.SelectedValue = null;
            this.lcbContacts.Size = new System.Drawing.Size(144, 20);
            this.lcbContacts.TabIndex = 3;
            // 
            // btnBrowse
            // 
            this.btnBrowse.AutoSize = true;
            this.btnBrowse.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnBrowse.Location = new System.Drawing.Point(153, 3);
            this.btnBrowse.MinimumSize = new System.Drawing.Size(38, 0);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(38, 20);
            this.btnBrowse.TabIndex = 4;
            this.btnBrowse.Text = "...";
            this.btnBrowse.ToolStripMenuItem = null;
            this.btnBrowse.BeforePopup += new System.ComponentModel.CancelEventHandler(this.btnBrowse_BeforePopup);
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowseForContact_Click);
            // 
            // IQContactPicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tlpMain);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "IQContactPicker";
            this.Size = new System.Drawing.Size(194, 26);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion Component Designer generated code

        #region Public Methods

        #region mtdClearContacts -> void ClearContacts()
        /// <summary>
        /// Removes one item at a time so each removal raises Removed and therefore ContactChanged.
        /// For three contacts it calls RemoveAt(2), RemoveAt(1), RemoveAt(0) and raises three
        /// events. Going from the end keeps every remaining index valid.
        /// </summary>
        public void ClearContacts()
        {
            try
            {
                // Layout stays suspended during the removals; the finally block resumes it even if
                // a handler throws.
                this.SuspendLayout();

                for (int i = this.Contacts.Count - 1; 0 <= i; i--)
                {
                    this.Contacts.RemoveAt(i);
                }
            }
            finally
            {
                // Passing true performs the layout that was held back while removing.
                this.ResumeLayout(true);
            }
        }
        #endregion mtdClearContacts -> void ClearContacts()

        #region mtdUpdate -> void Update()
        /// <summary>
        /// Rebinds the list box so it shows the current Contacts. It hides Control.Update, so a
        /// call through a Control-typed reference runs the base repaint instead of this rebind.
        /// </summary>
        public void Update()
        {
            this.lcbContacts.DataBind();
        }
        #endregion mtdUpdate -> void Update()

        #region mtdShowNewRecipientDialogSelector -> List<OutlookContact> ShowNewRecipientDialogSelector()
        /// <summary>
        /// Opens the outlook my address book.
        /// </summary>
        /// <returns>list of selected contacts</returns>
        public List<OutlookContact> ShowNewRecipientDialogSelector()
        {

            // Snapshot of the contacts as they were before the dialog opens. It is only used to
            // refill the list if it is empty afterwards.
            ObserverList<IOutlookContact> selectedContacts = new ObserverList<IOutlookContact>();
            // Contacts reads through lcbContacts, so both are checked. If either is null the
            // method returns null without opening anything.
            if (this.lcbContacts != null && this.Contacts != null)
            {
                selectedContacts.AddRange(this.Contacts);

                // The dialog's parent is the current view. A business object is passed only when
                // that view is an IQBusinessObjectForm, and multi-select follows
                // AllowMultiContacts.
                AddressBookSetting settings = new AddressBookSetting 
                    { 
                        ParentForm = this.CurrentView, 
                        CurrentBusinessObject = this.CurrentView is IQBusinessObjectForm ? ((IQBusinessObjectForm)this.CurrentView).CurrentBusinessObject : null, 
                        AllowMultiSelect = this.AllowMultiContacts 
                    };
                // Contact groups are left out of the preselection; only plain contacts are handed
                // to the dialog as already selected.
                settings.SelectedContacts.AddRange(this.Contacts.Where(c => !(c is IOutlookContactGroup)));
                
                //OpenAddressBook dialog
                List<OutlookContact> representativeSelector = MapiSession.OpenRecipientSelector(settings);
                // A non-empty result goes back to the caller unchanged. This method never adds
                // those contacts itself; Browse does that.
                if (representativeSelector != null && 0 < representativeSelector.Count)
                {
                    return representativeSelector;
                }
                else if (this.Contacts.Count == 0)
                {
                    // Reached when the dialog returns nothing and the list became empty while it
                    // was open. The snapshot is re-added, and each re-added contact raises
                    // Inserted.
                    this.Contacts.AddRange(selectedContacts);
                }
            }
            // Null means nothing was chosen; callers treat it as "leave the list as it is".
            return null;
        }
        #endregion mtdShowNewRecipientDialogSelector -> List<OutlookContact> ShowNewRecipientDialogSelector()

        #region mtdLock -> void Lock()
        public void Lock()
        {
            // Only the browse button is disabled; the list box and its contacts are not touched.
            this.btnBrowse.Enabled = false;
        }
        #endregion mtdLock -> void Lock()

        #region mtdUnlock -> void Unlock()
        public void Unlock()
        {
            this.btnBrowse.Enabled = true;
        }
        #endregion mtdUnlock -> void Unlock()

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Forwards the removed contact, not the remaining list, to ContactChanged subscribers.
        /// </summary>
        private void Contacts_Removed(object sender, ObserverListRemoveEventArgs<IOutlookContact> e)
        {
            if (ContactChanged != null)
            {
                ContactChanged(e.Item);
            }
        }

        private void Contacts_Inserted(object sender, ObserverListInsertEventArgs<IOutlookContact> e)
        {
            // Each newly picked contact goes to the front of the quick list. The Inserting handler
            // below sets Cancel when an equal contact is already there.
            this.QuickAccessContacts.Insert(0, e.Item);
            if (ContactChanged != null)
            {
                ContactChanged(e.Item);
            }
        }

        private void _quickAccessContacts_Inserting(object sender, ObserverListInsertEventArgs<IOutlookContact> e)
        {
            // Equality is decided by GetItemByIOutlookContact, not by reference, so a different
            // instance of the same contact also sets Cancel.
            if (this.QuickAccessContacts.GetItemByIOutlookContact(e.Item) != null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs before every popup, so the menu reflects the current Contacts and
        /// QuickAccessContacts each time it opens.
        /// </summary>
        protected virtual void UpdateQuickSelectContacts()
        {
            // Clears the previous popup's items; without this, every opening would append another
            // full set.
            this.btnBrowse.ClearCommandItems();

            if (this.QuickAccessQuickAccessContactsLoader != null)
            {
                // The loader is called at most once: it is set to null right after, so later
                // popups only read QuickAccessContacts.
                var loadedContacts = this.QuickAccessQuickAccessContactsLoader();
                if (loadedContacts != null)
                {
                    // OfType keeps only IOutlookContact entries and skips nulls and other types,
                    // and each one passes through the duplicate check in the Inserting handler.
                    this.QuickAccessContacts.AddRange(loadedContacts.OfType<IOutlookContact>());
                }

                this.QuickAccessQuickAccessContactsLoader = null;
            }

            bool quickAccessContactsExists = this.QuickAccessContacts.Count > 0;
            if (quickAccessContactsExists)
            {
                foreach (var contact in this.QuickAccessContacts)
                {
                    var barButtonItem = this.btnBrowse.AddCommandItem(contact.DisplayName, DevExpress.XtraBars.BarButtonStyle.Check, false);
                    // The check state starts as whether the contact is in the list box right now.
                    barButtonItem.Down = this.lcbContacts.DoContactExist(contact);
                    // The handler passes the negation of Down as isChecked to OnContactClick. If
                    // Down is true when it runs, the contact is added; if false, it is removed.
                    barButtonItem.ItemClick += (e, s) =>
                        {
                            this.OnContactClick(contact, !barButtonItem.Down);
                        };
                }
            }

            // The last argument is true only when quick-access items were added above; with an
            // empty quick list this is the menu's only item.
            var btnContactPiecker = this.btnBrowse.AddCommandItem(IQResourceManager.StringResources.GetString("CONTACTS_MORE"), DevExpress.XtraBars.BarButtonStyle.Default, quickAccessContactsExists);
            btnContactPiecker.ItemClick += (e, s) =>
                {
                    this.Browse();
                };
        }

        #region ovrOnLoad -> override void OnLoad(EventArgs e)
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A null or Right position leaves the button in column 2. Only Left moves it to the
            // empty column 0. The check runs once at load, so changing the property afterwards has
            // no effect.
            if (this.ContactButtonPosition == LeftRightAlignment.Left)
            {
                // Drawing is suspended around the column change and resumed right after it.
                this.SuspendDrawing();
                this.tlpMain.SetColumn(this.btnBrowse, 0);
                this.ResumeDrawing();
            }
        }
        #endregion ovrOnLoad -> override void OnLoad(EventArgs e)

        #region mtdOnContactClick -> void OnContactClick(IOutlookContact contact, bool isChecked)

        /// <summary>
        /// A null contact is ignored. For isChecked true the contact is removed; otherwise it is
        /// added, after clearing the list in single-contact mode, and the list box is rebound.
        /// </summary>
        private void OnContactClick(IOutlookContact contact, bool isChecked)
        {
            if (contact == null)
            {
                return;
            }

            if (isChecked)
            {
                // The list's own instance is looked up and removed, since the quick-access
                // instance may be a different object for the same contact.
                IOutlookContact linkedContact = this.lcbContacts.Contacts.GetItemByIOutlookContact(contact);

                if (linkedContact != null)
                {
                    this.Contacts.Remove(linkedContact);
                }
            }
            else
            {
                if (!this.AllowMultiContacts)
                {
                    // lcbContacts.Contacts is the same list as Contacts, so in single-contact mode
                    // this empties it before the add. The result holds exactly one contact.
                    this.lcbContacts.Contacts.Clear();
                }
                this.Contacts.Add(contact);

                // Rebinds the list box only after an add; the remove branch does not rebind.
                this.Update();
            }
        }
        #endregion mtdOnContactClick -> void OnContactClick(IOutlookContact contact, bool isChecked)

        #region Browse
        private void btnBrowseForContact_Click(object sender, EventArgs e)
        {
            this.Browse();
        }

        /// <summary>
        /// Shared by the button click and the "more" menu item. It opens the dialog and applies its
        /// result.
        /// </summary>
        private void Browse()
        {
            var contacts = this.ShowNewRecipientDialogSelector();

            // ShowNewRecipientDialogSelector returns either null or a non-empty list, so
            // contacts[0] below always exists.
            if (contacts != null)
            {
                if (this.AllowMultiContacts)
                {
                    foreach(var contact in contacts)
                    {
                        this.Contacts.Add(contact);
                    }
                }
                else
                {
                    // In single-contact mode the list is emptied and only the first returned
                    // contact is kept, even if the dialog returned several.
                    this.lcbContacts.Contacts.Clear();
                    this.Contacts.Add(contacts[0]);
                }

                this.Update();
            }
        }
        #endregion Browse
        #endregion Private Methods

        private void btnBrowse_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Rebuilds the quick menu just before it is shown, so check states match the list's
            // current content.
            this.UpdateQuickSelectContacts();
        }
        #endregion Methods

        #region Properties ########################

        #region prpCurrentView -> IQView
        /// <summary>
        /// Gets the current parent <see cref="IQView"/>.
        /// </summary>
        /// <value>The current parent view.</value>
        [Browsable(false)]
        [Bindable(false)]
        public IQView CurrentView
        {
            // Resolves lazily through FindForm. While the control is not on an IQView form it
            // returns null and tries again on the next read.
            get
            {
                if (this._currentView == null)
                {
                    var parentView = this.FindForm() as IQView;
                    if (parentView != null)
                    {
                        // Caches the form's CurrentView rather than the form itself. Dispose
                        // clears this cache.
                        this._currentView = parentView.CurrentView;
                    }
                }

                return this._currentView;
            }
        }
        private IQView _currentView;
        #endregion prpCurrentView -> IQView

        #region prpContactButtonPosition -> LeftRightAlignment?
        /// <summary>
        /// Gets or sets the position of the contact browse button
        /// </summary>
        [DefaultValue(LeftRightAlignment.Right)]
        public LeftRightAlignment? ContactButtonPosition { get; set; }
        #endregion prpContactButtonPosition -> LeftRightAlignment?

        #region prpBrowseButtonText -> string BrowseButtonText
        /// <summary>
        /// Gets or sets the text associated with this control.
        /// </summary>
        /// <returns>
        /// The text associated with this control.
        /// </returns>
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [Description("Gets or sets the text string displayed within the button control.")]
        [Browsable(true)]
        public string BrowseButtonText
        {
            // Reads and writes the browse button's own Text, which InitializeComponent sets to
            // "...".
            get { return this.btnBrowse.Text; }
            set { this.btnBrowse.Text = value; }
        }

        #endregion prpBrowseButtonText -> string BrowseButtonText

        #region Behaviors

        #region prpContextMenuItems -> IQLinkedListBox.LinkedBoxContextMenuItems ContextMenuItems
        /// <summary>
        /// Gets or sets the contect menu items.
        /// </summary>
        /// <value>The context menu items.</value>
        [Category("Data")]
        [DefaultValue(IQLinkedListBox.LinkedBoxContextMenuItems.Details)]
        public IQLinkedListBox.LinkedBoxContextMenuItems ContextMenuItems
        {
            // Stored on the list box, not in this control.
            get { return this.lcbContacts.ContextMenuItems; }
            set { this.lcbContacts.ContextMenuItems = value; }
        }
        #endregion prpContextMenuItems -> IQLinkedListBox.LinkedBoxContextMenuItems ContextMenuItems

        #region prpAllowDelete -> bool AllowDelete
        /// <summary>
        /// Gets or sets a value indicating whether this
        /// contact picker allow null value.
        /// </summary>
        /// <value><c>true</c> if allow delete; otherwise, <c>false</c>.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [Description("Gets or sets the contact picker allow null value.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(false)]
        public bool AllowDelete
        {
            // Stored on the list box; the constructor sets it to false.
            get { return this.lcbContacts.AllowDelete; }
            set { this.lcbContacts.AllowDelete = value; }
        }
        #endregion prpAllowDelete -> bool AllowDelete

        #region prpAllowMultiContacts -> bool AllowMultiContacts
        /// <summary>
        /// Gets or sets a value indicating whether this
        /// contact picker allow multi contact selection.
        /// </summary>
        /// <value><c>true</c> if allow multi contact selection; otherwise, <c>false</c>.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        [Description("Gets or sets the contact picker allow multi contact selection.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(false)]
        public bool AllowMultiContacts
        {
            get
            {
                // Kept only here; it is read each time a contact is picked and when the dialog
                // settings are built, so a change applies from the next pick.
                return this._allowMultiContacts;
            }
            set
            {
                this._allowMultiContacts = value;
            }
        }

        private bool _allowMultiContacts;
        #endregion prpAllowMultiContacts -> bool AllowMultiContacts

        #region prpContacts -> ObserverList<IOutlookContact> Contacts
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Bindable(false)]
        public ObserverList<IOutlookContact> Contacts
        {
            get
            {
                // Returns the list box's own list, so changes through it raise the handlers hooked
                // in the constructor.
                return this.lcbContacts.Contacts;
            }
        }
        #endregion prpContacts -> ObserverList<IOutlookContact> Contacts

        #region prpFirstContact -> IOutlookContact FirstContact
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Bindable(false)]
        public IOutlookContact FirstContact
        {
            get
            {
                // Returns null for an empty list instead of throwing.
                if (this.Contacts.Count <= 0)
                {
                    return null;
                }
                else
                {
                    return this.Contacts[0];
                }
            }
            set
            {
                // Replaces the whole list: two contacts set to X leave only X, and null leaves the
                // list empty. The list box is rebound in both cases.
                this.Contacts.Clear();
                if (value != null)
                {
                    this.Contacts.Add(value);
                }

                this.Update();
            }
        }
        #endregion prpFirstContact -> IOutlookContact FirstContact

        #region Quick contacts
        #region prpQuickAccessContactsLoader -> Func<IEnumerable> QuickAccessQuickAccessContactsLoader
        /// <summary>
        /// Read once at the next popup, then set to null. Assigning a new function makes the
        /// following popup load again, adding only entries that are IOutlookContact and not already
        /// present.
        /// </summary>
        public Func<IEnumerable> QuickAccessQuickAccessContactsLoader { get; set; }
        #endregion prpQuickAccessContactsLoader -> Func<IEnumerable> QuickAccessQuickAccessContactsLoader

        #region prpQuickAccessContacts -> ObserverList<IOutlookContact> QuickAccessContacts
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Bindable(false)]
        public ObserverList<IOutlookContact> QuickAccessContacts
        {
            get
            {
                // Created on first read, and the duplicate-guard handler is attached exactly once,
                // together with the list.
                if (this._quickAccessContacts == null)
                {
                    this._quickAccessContacts = new ObserverList<IOutlookContact>();

                    this._quickAccessContacts.Inserting +=
                        new EventHandler<ObserverListInsertEventArgs<IOutlookContact>>(_quickAccessContacts_Inserting);
                }

                return this._quickAccessContacts;
            }
        }

        private ObserverList<IOutlookContact> _quickAccessContacts;
        #endregion prpQuickAccessContacts -> ObserverList<IOutlookContact> QuickAccessContacts
        #endregion Quick contacts
        #region prpHintText -> string HintText
        public string HintText
        {
            get
            {
                // Forwards to the list box.
                return this.lcbContacts.HintText;
            }
            set
            {
                this.lcbContacts.HintText = value;
            }
        }
        #endregion prpHintText -> string HintText
        #endregion Behaviors
        #endregion Properties ########################
    }
}
