/*
 * Shows a list of Outlook contacts as a row of link labels on top of IQLinkedListBox, and lets the
 * user open, reorder, delete and drag them between boxes. The Contacts ObserverList holds the
 * data, and its events do the work. Inserting rejects duplicates. Inserted adds a label and raises
 * ContactInserted. Removing vetoes deletes when the box is locked or AllowDelete is off. Removed
 * drops the label and raises ContactRemoved. Reordering detaches Inserted, Removed and Removing,
 * does Remove then Insert, reattaches them, and rebuilds every label with DataBind(). Bulk loading
 * through DataBind(IList) adds contacts with drawing and layout suspended on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using PrineNex.Common.Collections.Generics;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Outlook;
using PrineNex.Common.Windows.Outlook.Mapi;
using PrineNex.Common.Windows.Outlook.UI;
using PrineNex.Common.Windows.Views;

namespace PrineNex.Common.Windows.Controls
{
    public class IQContactLinkedListBox : IQLinkedListBox
    {
        #region Variable
        /// <summary>
        /// Created on first read of Contacts, which also wires the four list events; the reorder
        /// code reads Contacts before touching _contacts, so the field is set by then.
        /// </summary>
        private ObserverList<IOutlookContact> _contacts;
        /// <summary>
        /// Created on first read of ContactGroupToolTip, which hooks BeforeShow so group tooltips
        /// get their member list at show time.
        /// </summary>
        private IQToolTipController _contactGroupToolTip;
        private IContainer components;
        #endregion

        #region Public EventHandler
        /// <summary>
        /// 联系人插入后
        /// </summary>
        public event ContactInsertedHandler ContactInserted;
        public delegate void ContactInsertedHandler(object sender, IOutlookContact outlookContact);

        /// <summary>
        /// 联系人即将删除
        /// </summary>
        public event ContactRemovedHandler ContactRemoved;
        public delegate void ContactRemovedHandler(object sender, IOutlookContact outlookContact);
        #endregion

        #region Property
        /// <summary>
        /// Checked by _contacts_Removing and ClearContacts; when false, removal through the list is
        /// cancelled and ClearContacts does nothing.
        /// </summary>
        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("Appearance")]
        [Description("Gets or sets if delete is allowed"), DefaultValue(true)]
        public bool AllowDelete { set; get; }

        /// <summary>
        /// 取得列表中的联系人
        /// </summary>
        public ObserverList<IOutlookContact> Contacts
        {
            get
            {
                // Lazy creation ensures the handlers are attached exactly once, on the single list
                // instance.
                if (_contacts == null)
                {
                    _contacts = new ObserverList<IOutlookContact>();
                    _contacts.Inserting += _contacts_Inserting;
                    _contacts.Inserted += _contacts_Inserted;
                    _contacts.Removed += _contacts_Removed;
                    _contacts.Removing += _contacts_Removing;
                }
                return _contacts;
            }
        }

        /// <summary>
        /// 取得一个联系人工具提示控件
        /// </summary>
        protected IQToolTipController ContactGroupToolTip
        {
            get
            {
                if (_contactGroupToolTip == null)
                {
                    _contactGroupToolTip = new IQToolTipController();
                    _contactGroupToolTip.BeforeShow += ContactGroupToolTip_BeforeShow;
                }
                return _contactGroupToolTip;
            }
        }
        #endregion

        #region Konstruktor
        /// <summary>
        /// AllowDrop is taken from IsLocked only here; later lock changes are enforced by the
        /// IsLocked checks in the drag handlers.
        /// </summary>
        public IQContactLinkedListBox()
        {
            InitializeComponent();
            this.AllowDelete = true;
            this.DisplayMember = "DisplayName";
            this.AllowDrop = !this.IsLocked;
            this.ContextMenuItems = LinkedBoxContextMenuItems.All;
            this.ItemDoubleClicked += IQContactLinkedListBox_ItemClicked;
            this.ItemDeleted += IQContactLinkedListBox_ItemDeleted;
            this.ItemMovedDown += IQContactLinkedListBox_ItemMovedDown;
            this.ItemMovedUp += IQContactLinkedListBox_ItemMovedUp;
            this.ItemOpening += IQContactLinkedListBox_ItemOpening;
            this.AllItemsDeleted += IQContactLinkedListBox_AllItemsDeleted;
            this.DragDrop += IQContactLinkedListBox_DragDrop;
            this.DragEnter += IQContactLinkedListBox_DragEnter;
            this.ContextMenuOpend += IQContactLinkedListBox_ContextMenuOpend;
        }
        #endregion

        #region Eventhandler
        #region Drag&Drop
        private void IQContactLinkedListBox_DragEnter(object sender, DragEventArgs e)
        {
            // Only a LinkLabel payload is accepted, which is what linkLabel_MouseMove passes to
            // DoDragDrop; holding Ctrl asks for Copy, otherwise Move.
            if (e.Data.GetData(typeof(LinkLabel)) != null && !IsLocked)
            {
                e.Effect = ModifierKeys == Keys.Control ? DragDropEffects.Copy : DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Handles two cases: a label from this box is moved to a new position, or a label from
        /// another box is added as a new contact. The drop effect set here is what the source box's
        /// DoDragDrop sees in linkLabel_MouseMove.
        /// </summary>
        private void IQContactLinkedListBox_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                this.SuspendDrawing();
                //Dragdropoperation beginnt
                _doingDragDropOperation = true;
                //erstellt das LinkLabel von den übergebenen Data
                var linkLabel = e.Data.GetData(typeof(LinkLabel)) as LinkLabel;

                //Ziel Punkt für das LinkLabel
                var decPoint = ContentPanel.PointToClient(new Point(e.X, e.Y));
                //Ziel Control für das LinkLabel
                var decControl = ContentPanel.GetChildAtPoint(decPoint);
                //Drag Objekt
                var outlookContact = linkLabel.Tag as IOutlookContact;
                //Ziel ist das ContactLinkListBox
                if (Labels.Contains(linkLabel))
                {
                    //Ziel Control darf nicht leer sein
                    if (decControl != null)
                    {
                        // Dropping a label on itself, or on empty space, leaves the order
                        // unchanged.
                        if (decControl != linkLabel)
                        {
                            //ziel index (die Position muss beibehalten bleiben)
                            var targetPosition = Contacts.IndexOf(decControl.Tag as IOutlookContact);
                            //EventHandler entfernen
                            _contacts.Inserted -= _contacts_Inserted;
                            _contacts.Removed -= _contacts_Removed;
                            _contacts.Removing -= _contacts_Removing;
                            //Drag Objekt wird an der Zielposition plaziert
                            Contacts.Remove(outlookContact);
                            Contacts.Insert(targetPosition, outlookContact);
                            //EventHandler zurück setzen
                            _contacts.Inserted += _contacts_Inserted;
                            _contacts.Removed += _contacts_Removed;
                            _contacts.Removing += _contacts_Removing;
                            // Because no label events fired, the labels are rebuilt from the new
                            // list order.
                            DataBind();
                        }
                    }
                    // Reporting Scroll instead of Move keeps the source's Move branch in
                    // linkLabel_MouseMove from removing the contact it just reordered.
                    e.Effect = DragDropEffects.Scroll;
                }
                else
                {
                    // Bestehendes LinkLabel kopieren
                    if (linkLabel != null && linkLabel.Tag is IOutlookContact)
                    {
                        // doppelte Objekte verhindern.
                        if (!DoContactExist(outlookContact))
                        {
                            // Goes through Inserting and Inserted, so the label is created there.
                            // The effect from DragEnter is left in place, so on Move the source
                            // box then removes its own copy.
                            Contacts.Add(outlookContact);
                        }
                        else
                        {
                            //NIX machen bereits vorhanden
                            e.Effect = DragDropEffects.Scroll;
                        }
                    }
                }
            }
            finally
            {
                //dragdropoperation zu ende
                _doingDragDropOperation = false;
                this.ResumeDrawing();
            }
        }

        /// <summary>
        /// Starts a drag on any mouse move with the left button held. DoDragDrop blocks until the
        /// drop ends, and the contact is handled according to the returned effect.
        /// </summary>
        private void linkLabel_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseButtons != MouseButtons.Left || IsLocked)
            {
                return;
            }
            var linkLabel = sender as LinkLabel;

            var currenEffect = ModifierKeys == Keys.Control ? DragDropEffects.Copy : DragDropEffects.Move;
            var returnEffect = DoDragDrop(linkLabel, currenEffect);

            var outlookContact = linkLabel.Tag as IOutlookContact;
            if (returnEffect == DragDropEffects.Move)
            {
                if (Contacts.Contains(outlookContact))
                {
                    // Removing is detached so this box's lock or AllowDelete cannot keep a moved
                    // contact here. Removed still fires, so its label is deleted and
                    // ContactRemoved is raised.
                    Contacts.Removing -= _contacts_Removing;
                    Contacts.Remove(outlookContact);
                    Contacts.Removing += _contacts_Removing;
                }
            }
            else if (returnEffect == DragDropEffects.None)
            {
                // A drag no target accepted removes the contact through the normal handlers, so
                // Removing can still cancel it when the box is locked or AllowDelete is off.
                Contacts.Remove(outlookContact);
            }
        }
        #endregion


        #region ContextMenu
        private void IQContactLinkedListBox_ItemOpening(object sender, ItemModifiedEventArgs args)
        {
            if (args.ClickedItem is IOutlookContact)
            {
                ShowDetails(args.ClickedItem as IOutlookContact);
            }
        }

        /// <summary>
        /// Enables context menu entries for the clicked item. When the box is locked, only the
        /// entry named "Details" stays enabled and the method stops there.
        /// </summary>
        private void IQContactLinkedListBox_ContextMenuOpend(object sender, ContextMenuOpendArgs args)
        {
            //ContextMenuStrip ausgelösten Event stecken
            var contextMenu = sender as ContextMenuStrip;
            if (IsLocked)
            {
                foreach (ToolStripItem contextMenuItem in contextMenu.Items)
                {
                    if (contextMenuItem.Name == "Details")
                    {
                        contextMenuItem.Enabled = true;
                    }
                    else
                    {
                        contextMenuItem.Enabled = false;
                    }
                }
                return;
            }

            if (args.Item is IOutlookContact)
            {
                // Position
                var itemPosition = Contacts.IndexOf(args.Item as IOutlookContact);

                // The first item cannot move up and the last cannot move down. With three
                // contacts, index 0 disables MoveUp and index 2 disables MoveDown; a single
                // contact disables both.
                var moveUpEnabled = itemPosition == 0 ? false : true;
                var moveDownEnabled = itemPosition == Contacts.Count - 1 ? false : true;

                
                // Button aktivieren/deaktivieren
                var contexMenuItemDelete = contextMenu.Items["Delete"];
                // Each entry is looked up by name and skipped if absent, since ContextMenuItems
                // may leave some out.
                if (contexMenuItemDelete != null)
                {
                    contexMenuItemDelete.Enabled = true;
                }
                var contextMenuItemMoveUp = contextMenu.Items["MoveUp"];
                if (contextMenuItemMoveUp != null)
                {
                    contextMenuItemMoveUp.Enabled = moveUpEnabled;
                }

                var contextMenuItemMoveDown = contextMenu.Items["MoveDown"];
                if (contextMenuItemMoveDown != null)
                {
                    contextMenuItemMoveDown.Enabled = moveDownEnabled;
                }
            }
        }

        private void IQContactLinkedListBox_ItemMovedUp(object sender, ItemModifiedEventArgs args)
        {
            if (args.ClickedItem is IOutlookContact)
            {
                MoveUp(args.ClickedItem as IOutlookContact);
            }
        }

        private void IQContactLinkedListBox_ItemMovedDown(object sender, ItemModifiedEventArgs args)
        {
            if (args.ClickedItem is IOutlookContact)
            {
                MoveDown(args.ClickedItem as IOutlookContact);
            }
        }

        private void IQContactLinkedListBox_AllItemsDeleted(object sender, ItemModifiedEventArgs args)
        {
            ClearContacts();
        }

        private void IQContactLinkedListBox_ItemDeleted(object sender, ItemModifiedEventArgs args)
        {
            if (args.ClickedItem is IOutlookContact)
            {
                Contacts.Remove(args.ClickedItem as IOutlookContact);
            }
        }
        #endregion

        #region ContactListBox-Tasks
        /// <summary>
        /// Swaps the contact with its predecessor, using the same detach, Remove/Insert, reattach
        /// and DataBind pattern as drag reordering. Example: B at index 1 in A,B,C becomes A,C
        /// after removal, then B,A,C after inserting at 0. Index 0 is left alone.
        /// </summary>
        private void MoveUp(IOutlookContact contact)
        {
            if (Contacts.Contains(contact))
            {
                var itemPosition = Contacts.IndexOf(contact);

                if ((Contacts.Count - 1) >= itemPosition && itemPosition > 0)
                {
                    //EventHandler entfernen
                    _contacts.Inserted -= _contacts_Inserted;
                    _contacts.Removed -= _contacts_Removed;
                    _contacts.Removing -= _contacts_Removing;
                    //contact wird weiter nach oben gesetzt
                    Contacts.Remove(contact);
                    Contacts.Insert(itemPosition - 1, contact);
                    //EventHandler zurück setzen
                    _contacts.Inserted += _contacts_Inserted;
                    _contacts.Removed += _contacts_Removed;
                    _contacts.Removing += _contacts_Removing;
                    DataBind();
                }
            }
        }

        /// <summary>
        /// Mirror of MoveUp. Example: A at index 0 in A,B,C becomes B,C, then B,A,C after inserting
        /// at index 1; the last index is left alone because it must be below Count - 1.
        /// </summary>
        private void MoveDown(IOutlookContact contact)
        {
            if (Contacts.Contains(contact))
            {
                var itemPosition = Contacts.IndexOf(contact);

                if ((Contacts.Count - 1) > itemPosition && itemPosition >= 0)
                {
                    //EventHandler entfernen
                    _contacts.Inserted -= _contacts_Inserted;
                    _contacts.Removed -= _contacts_Removed;
                    _contacts.Removing -= _contacts_Removing;
                    // contact wird eien Stelle höher gesetzt
                    Contacts.Remove(contact);
                    Contacts.Insert(itemPosition + 1, contact);
                    //EventHandler zurück setzen
                    _contacts.Inserted += _contacts_Inserted;
                    _contacts.Removed += _contacts_Removed;
                    _contacts.Removing += _contacts_Removing;
                    DataBind();
                }
            }
        }
        #endregion
        #region NotifyOnChange List
        /// <summary>
        /// Setting Cancel stops the list from adding the item, so Inserted never runs and no label
        /// appears for a duplicate.
        /// </summary>
        private void _contacts_Inserting(object sender, ObserverListInsertEventArgs<IOutlookContact> e)
        {
            // doppelte Objekte verhindern.
            if (DoContactExist(e.Item))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The label text is read by reflection from the property named by DisplayMember
        /// ("DisplayName" by default); a value that is not a string yields null text.
        /// </summary>
        private void _contacts_Inserted(object sender, ObserverListInsertEventArgs<IOutlookContact> e)
        {
            var typeProperty = e.Item.GetType().GetProperty(DisplayMember);
            var displayText = typeProperty.CanRead ? typeProperty.GetValue(e.Item, null) as string : string.Empty;
            // The previous last label gets its trailing ";" before the new label is added without
            // one. Labels "Ann" plus a new Bob give "Ann;" and "Bob".
            AddLinkLabelSeperator();
            AddLinkLabel(displayText, e.Item, false);
            if (ContactInserted != null)
            {
                ContactInserted(this, e.Item);
            }
        }

        /// <summary>
        /// Every label gets the MouseMove drag hook. A contact group gets a placeholder tooltip so
        /// the controller handles the label; the real text is filled in by
        /// ContactGroupToolTip_BeforeShow.
        /// </summary>
        protected override LinkLabel AddLinkLabel(string name, object contact, bool addSeperator)
        {
            var linkLabel = base.AddLinkLabel(name, contact, addSeperator);
            linkLabel.MouseMove += linkLabel_MouseMove;
            //for ContactGroup
            if (contact is IOutlookContactGroup)
            {
                ContactGroupToolTip.SetToolTip(linkLabel, " ");
            }
            return linkLabel;
        }

        private void ContactGroupToolTip_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
        {
            var outlookGroup = e.SelectedControl != null ? e.SelectedControl.Tag as IOutlookContactGroup : null;
            if (outlookGroup != null)
            {
                // Members are joined by "; ", so a group of Ann and Bob shows "Ann; Bob".
                e.ToolTip = string.Join("; ", outlookGroup.Member.Select(m => m.DisplayName));
            }
        }

        /// <summary>
        /// Runs on the UI thread through IQAppDomain.Invoke. It changes only the last label, and
        /// only if that label is a LinkLabel not already ending in ";". Empty text is replaced by
        /// the "NoName" resource before the ";" is added, and the link area is reset to start at 0.
        /// </summary>
        private void AddLinkLabelSeperator()
        {
            if (Labels.Count == 0)
            {
                return;
            }
            IQAppDomain.Invoke(
                new Action(
                   () =>
                  {
                      if (Labels[Labels.Count - 1] is LinkLabel && !Labels[Labels.Count - 1].Text.EndsWith(";"))
                      {
                          if (string.IsNullOrEmpty(((LinkLabel)Labels[Labels.Count - 1]).Text))
                          {
                              ((LinkLabel)Labels[Labels.Count - 1]).Text = ResourceManager.GetString("NoName");
                          }
                          ((LinkLabel)Labels[Labels.Count - 1]).Text += ";";
                          ((LinkLabel)Labels[Labels.Count - 1]).LinkArea = new LinkArea(0, ((LinkLabel)Labels[Labels.Count - 1]).LinkArea.Length);
                      }
                  })
                );

        }
        /// <summary>
        /// The reorder paths detach this handler so their temporary Remove is never vetoed.
        /// </summary>
        private void _contacts_Removing(object sender, ObserverListRemoveEventArgs<IOutlookContact> e)
        {
            if (IsLocked || !AllowDelete)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Searches from the end for the label whose Tag is the same object as the removed item and
        /// deletes only the first match. It then strips the trailing ";" from the new last label:
        /// "Ann;", "Bob" with Bob removed leaves "Ann".
        /// </summary>
        private void _contacts_Removed(object sender, ObserverListRemoveEventArgs<IOutlookContact> e)
        {
            for (var i = Labels.Count - 1; i >= 0; i--)
            {
                if (Labels[i].Tag == e.Item)
                {
                    Labels.Remove(Labels[i]);
                    break;
                }
            }
            //Das Ende wieder bereinigen
            if (Labels.Count > 0)
            {
                var label = Labels[Labels.Count - 1] as LinkLabel;
                if (label != null)
                {
                    var labelText = !string.IsNullOrEmpty(label.Text) && label.Text.EndsWith(";") ? label.Text : null;
                    if (!string.IsNullOrEmpty(labelText))
                    {
                        label.Text = labelText.Remove(labelText.Length - 1, 1);
                    }
                }
            }

            if (ContactRemoved != null)
            {
                ContactRemoved(this, e.Item);
            }
        }
        #endregion

        #region Databindings
        /// <summary>
        /// Rebuilds all labels from Contacts in list order. The addSeperator flag is true for every
        /// label except the last, and the hint text is shown only for an empty list.
        /// </summary>
        public void DataBind()
        {
            Labels.Clear();
            for (var i = 0; i < Contacts.Count; i++)
            {
                var typeProperty = Contacts[i].GetType().GetProperty(DisplayMember);
                var displayText = typeProperty.CanRead ? typeProperty.GetValue(Contacts[i], null) as string : string.Empty;
                AddLinkLabel(displayText, Contacts[i], i != Contacts.Count - 1);
            }

            if (Contacts.Count == 0)
            {
                AddHintText();
            }
            else
            {
                RemoveHintText();
            }
        }

        /// <summary>
        /// Queues DataBind(contacts) on the UI thread through IQAppDomain.BeginInvoke and returns
        /// without waiting.
        /// </summary>
        public void DataBindAsync(IList contacts)
        {
            IQAppDomain.BeginInvoke(new Action(
                () =>
                {
                    DataBind(contacts);
                }));
        }

        public event EventHandler BindingComplete;

        /// <summary>
        /// Appends the given items to Contacts instead of replacing them. Each item is cast to
        /// IOutlookContact, so any other type throws InvalidCastException. Duplicates are dropped
        /// by Inserting.
        /// </summary>
        public void DataBind(IList contacts)
        {
            try
            {
                // Drawing and layout are suspended on the UI thread so the labels from all the
                // adds are laid out once. The finally block resumes them in reverse order, even if
                // an add throws.
                IQAppDomain.Invoke(new Action(
                    () =>
                    {
                        this.SuspendDrawing();
                        this.SuspendLayout();
                        ContentPanel.SuspendLayout();
                    }));
                foreach (var contact in contacts)
                {
                    Contacts.Add((IOutlookContact)contact);
                }

                // Raised after all adds but before drawing and layout resume.
                if (BindingComplete != null)
                {
                    BindingComplete(this, EventArgs.Empty);
                }
            }
            finally
            {
                IQAppDomain.Invoke(new Action(
                    () =>
                    {
                        ContentPanel.ResumeLayout();
                        this.ResumeLayout(true);
                        this.ResumeDrawing();
                    }));
            }
            try
            {
                // Auto size is calculated once, after layout has resumed with all new labels in
                // place.
                SuspendLayout();
                CalculateAutoSize();
            }
            finally
            {
                ResumeLayout(true);
            }
        }

        #endregion



        #endregion
        #region Methods
        private void IQContactLinkedListBox_ItemClicked(object sender, ItemClickedEventArgs args)
        {
            if (args.ClickedItem is IOutlookContact)
            {
                ShowDetails(args.ClickedItem as IOutlookContact);
            }
        }

        /// <summary>
        /// The parent window is the CurrentView handle, or this control's own handle. If
        /// MapiSession.OpenRecipientDetails returns false, ContactInfoDialog is shown instead.
        /// </summary>
        private void ShowDetails(IOutlookContact contact)
        {
            if (contact != null)
            {
                var handle = CurrentView != null ? CurrentView.Handle : Handle;
                // hier für eine MsExcchange ressource versuchen die gesammten details zu öffnen
                if (!MapiSession.OpenRecipientDetails(contact, (IntPtr)handle))
                {
                    OpenContactInformation(contact);
                }
            }
        }

        private void OpenContactInformation(IOutlookContact contact)
        {
            using (var dialog = new ContactInfoDialog(contact))
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the address book with multi-select and adds each chosen contact to Contacts. It
        /// returns null when the box is locked or nothing was picked. The returned list holds every
        /// picked contact, including any that Inserting rejected as a duplicate.
        /// </summary>
        public List<OutlookContact> ShowNewRecipientDialogSelector()
        {
            if (IsLocked)
            {
                return null;
            }
            var recipientList = new List<OutlookContact>();

            var form = CurrentView as IQBusinessObjectForm;
            var contacts = MapiSession.OpenRecipientSelector(new AddressBookSetting
            {
                ParentForm = CurrentView,
                AllowMultiSelect = true,
                CurrentBusinessObject = form != null ? form.CurrentBusinessObject : null,
                DialogTitleText = CurrentView.ResourceManager.GetString("ResourceOverview_RecipientSelectorTitle"),
                SelectorButtonText = CurrentView.ResourceManager.GetString("ResourceOverview_RecipientSelectorButtonText")
            });
            if (contacts != null && 0 < contacts.Count)
            {
                //Mail Adressen einfügen
                foreach (var contact in contacts)
                {
                    Contacts.Add(contact);
                    recipientList.Add(contact);
                }

                return recipientList;
            }

            return null;
        }

        /// <summary>
        ///     Gibt true zurück wenn das Contact schon vorhanden ist
        /// </summary>
        public bool DoContactExist(IOutlookContact outlookContact)
        {
            // Inserting, DragDrop and ClearContacts-free add paths all rely on this check to keep
            // each contact in the list once.
            return Contacts.GetItemByIOutlookContact(outlookContact) != null;
        }

        /// <summary>
        /// Does nothing when the box is locked or AllowDelete is off. Otherwise it raises
        /// ContactRemoved for every contact itself before clearing both the list and the labels.
        /// </summary>
        public void ClearContacts()
        {
            if (IsLocked || !AllowDelete)
            {
                return;
            }
            if (ContactRemoved != null)
            {
                foreach (var contact in Contacts)
                {
                    ContactRemoved(this, contact);
                }
            }
            Contacts.Clear();
            Labels.Clear();
        }

        public void RefreshDataSource()
        {
            // Labels whose Tag is a BusinessObject flagged as a search result get the style's
            // highlight colour; all others are reset to white.
            var bgColor = OutlookAppConfig.CurrentStyle.GetSearchHighligtColor();
            foreach (Control item in Labels)
            {
                var outlookContact = item.Tag as BusinessObject;
                item.BackColor = outlookContact != null && outlookContact.IsSearchResult ? bgColor : Color.White;
            }
        }
        #endregion

        private void IQContactLinkedListBox_Resize(object sender, EventArgs e)
        {
            CalculateAutoSize();
        }

        /// <summary>
        /// Disposes the component container created in InitializeComponent before the base control
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hooks Resize so the control recalculates its auto size whenever its size changes.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.Resize += IQContactLinkedListBox_Resize;
        }
    }
}
