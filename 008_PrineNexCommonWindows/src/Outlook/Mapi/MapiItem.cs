using System;
using System.Text;
using System.Runtime.InteropServices;
using PrineNex.Common.Utils;
using static PrineNex.Common.Resources.IQResourceManager;

namespace PrineNex.Common.Windows.Outlook.Mapi
{
    /// <summary>
    /// Wraps one desktop mail item of any supported kind and forwards each member to the matching
    /// typed interface. The wrapper holds the COM reference; Close, SaveAndClose and Dispose each
    /// release it, so the instance must not be used after any of them.
    /// </summary>
    public class MapiItem : IDisposable
    {
        private readonly object _item;
        /// <summary>
        /// Null until Type is first read; the detected kind is cached for the life of the wrapper.
        /// </summary>
        private MapiItemTypes? _type;

        public MapiItem(object item)
        {
            _item = item;
        }

        public MapiItemTypes Type
        {
            get
            {
                if (!_type.HasValue)
                {
                    // Starts as Unkown so that an object of none of the six kinds still yields a
                    // value and members fall to their default branches.
                    _type = MapiItemTypes.Unkown;
                    // Order of the checks does not matter here because each kind is tested against
                    // its own interface.
                    if (_item is global::Outlook.MailItem)
                        _type = MapiItemTypes.MailItem;
                    else if (_item is global::Outlook.TaskItem)
                        _type = MapiItemTypes.TaskItem;
                    else if (_item is global::Outlook.AppointmentItem)
                        _type = MapiItemTypes.AppointmentItem;
                    else if (_item is global::Outlook.NoteItem)
                        _type = MapiItemTypes.NoteItem;
                    else if (_item is global::Outlook.JournalItem)
                        _type = MapiItemTypes.JournalItem;
                    else if (_item is global::Outlook.ContactItem)
                        _type = MapiItemTypes.ContactItem;
                }
                return _type.Value;
            }
        }
        
        public string Subject
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).Subject;
                    case MapiItemTypes.TaskItem:
                        return ((global::Outlook.TaskItem)_item).Subject;
                    case MapiItemTypes.AppointmentItem:
                        return ((global::Outlook.AppointmentItem)_item).Subject;
                    case MapiItemTypes.NoteItem:
                        return ((global::Outlook.NoteItem)_item).Subject;
                    case MapiItemTypes.JournalItem:
                        return ((global::Outlook.JournalItem)_item).Subject;
                    case MapiItemTypes.ContactItem:
                        return ((global::Outlook.ContactItem)_item).Subject;
                    default:
                        return string.Empty;
                }
            }
        }

        public string EntryId
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).EntryID;
                    case MapiItemTypes.TaskItem:
                        return ((global::Outlook.TaskItem)_item).EntryID;
                    case MapiItemTypes.AppointmentItem:
                        return ((global::Outlook.AppointmentItem)_item).EntryID;
                    case MapiItemTypes.NoteItem:
                        return ((global::Outlook.NoteItem)_item).EntryID;
                    case MapiItemTypes.JournalItem:
                        return ((global::Outlook.JournalItem)_item).EntryID;
                    case MapiItemTypes.ContactItem:
                        return ((global::Outlook.ContactItem)_item).EntryID;
                    default:
                        return string.Empty;
                }
            }
        }

        public string StoreId
        {
            get
            {
                // Stays empty when the item has no folder parent or its kind is unknown.
                var storeId = string.Empty;
                global::Outlook.MAPIFolder parentFolder = null;
                try
                {
                    switch (Type)
                    {
                        case MapiItemTypes.MailItem:
                            // Parent may be something other than a folder, so the cast uses "as"
                            // and a null result leaves the store id empty.
                            parentFolder = ((global::Outlook.MailItem)_item).Parent as global::Outlook.MAPIFolder;
                            break;
                        case MapiItemTypes.TaskItem:
                            parentFolder = ((global::Outlook.TaskItem)_item).Parent as global::Outlook.MAPIFolder;
                            break;
                        case MapiItemTypes.AppointmentItem:
                            parentFolder = ((global::Outlook.AppointmentItem)_item).Parent as global::Outlook.MAPIFolder;
                            // An appointment can be parented by another appointment rather than a
                            // folder; in that case the store is taken from that appointment's
                            // folder, one level up only.
                            if (parentFolder == null)
                            {
                                var parentApp = ((global::Outlook.AppointmentItem)_item).Parent as global::Outlook.AppointmentItem;
                                if (parentApp != null)
                                    parentFolder = parentApp.Parent as global::Outlook.MAPIFolder;
                            }
                            break;
                        case MapiItemTypes.NoteItem:
                            parentFolder = ((global::Outlook.NoteItem)_item).Parent as global::Outlook.MAPIFolder;
                            break;
                        case MapiItemTypes.JournalItem:
                            parentFolder = ((global::Outlook.JournalItem)_item).Parent as global::Outlook.MAPIFolder;
                            break;
                        case MapiItemTypes.ContactItem:
                            parentFolder = ((global::Outlook.ContactItem)_item).Parent as global::Outlook.MAPIFolder;
                            break;
                    }
                    if (parentFolder != null)
                        storeId = parentFolder.StoreID;
                }
                finally
                {
                    // Only the folder reference is released; the intermediate parent appointment
                    // is not.
                    if (parentFolder != null) 
                        Marshal.ReleaseComObject(parentFolder);
                }
                return storeId;
            }
        }

        /// <summary>
        /// Opens a separate session and looks the item up by EntryId; returns empty when the lookup
        /// does not yield a mail object.
        /// </summary>
        public string MessageId
        {
            get
            {
                using (var session = new MapiSession())
                {
                    var mailItem = session.GetItemFromID(EntryId) as Redemption.RDOMail;
                    return mailItem != null ? mailItem.Fields[(int)IQRdoPropTags.IQPR_INTERNET_MESSAGE_ID] : string.Empty;
                }
            }
        }

        public string Body
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).Body;
                    case MapiItemTypes.TaskItem:
                        return ((global::Outlook.TaskItem)_item).Body;
                    case MapiItemTypes.AppointmentItem:
                        return ((global::Outlook.AppointmentItem)_item).Body;
                    case MapiItemTypes.NoteItem:
                        return ((global::Outlook.NoteItem)_item).Body;
                    case MapiItemTypes.JournalItem:
                        return ((global::Outlook.JournalItem)_item).Body;
                    case MapiItemTypes.ContactItem:
                        return ((global::Outlook.ContactItem)_item).Body;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Only mail converts from its HTML body; every other kind converts the plain Body, so
        /// formatting in those items is not carried over.
        /// </summary>
        public string BodyRTF
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return Windows.Controls.Utils.TextConverter.HTMLToRTF(((global::Outlook.MailItem)_item).HTMLBody);
                    case MapiItemTypes.TaskItem:
                        return Windows.Controls.Utils.TextConverter.PlainTextToRTF(Body);
                    case MapiItemTypes.AppointmentItem:
                        return Windows.Controls.Utils.TextConverter.PlainTextToRTF(Body);
                    case MapiItemTypes.NoteItem:
                        return Windows.Controls.Utils.TextConverter.PlainTextToRTF(Body);
                    case MapiItemTypes.JournalItem:
                        return Windows.Controls.Utils.TextConverter.PlainTextToRTF(Body);
                    case MapiItemTypes.ContactItem:
                        return Windows.Controls.Utils.TextConverter.PlainTextToRTF(Body);
                    default:
                        return string.Empty;
                }
            }
        }

        public string Categories
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).Categories;
                    case MapiItemTypes.TaskItem:
                        return ((global::Outlook.TaskItem)_item).Categories;
                    case MapiItemTypes.AppointmentItem:
                        return ((global::Outlook.AppointmentItem)_item).Categories;
                    case MapiItemTypes.NoteItem:
                        return ((global::Outlook.NoteItem)_item).Categories;
                    case MapiItemTypes.JournalItem:
                        return ((global::Outlook.JournalItem)_item).Categories;
                    case MapiItemTypes.ContactItem:
                        return ((global::Outlook.ContactItem)_item).Categories;
                    default:
                        return string.Empty;
                }
            }
            // Every assignment saves the item at once, so setting categories also commits any
            // other pending edits on it. Unknown kinds are ignored.
            set
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        ((global::Outlook.MailItem)_item).Categories = value;
                        ((global::Outlook.MailItem)_item).Save();
                        break;
                    case MapiItemTypes.TaskItem:
                        ((global::Outlook.TaskItem)_item).Categories = value;
                        ((global::Outlook.TaskItem)_item).Save();
                        break;
                    case MapiItemTypes.AppointmentItem:
                        ((global::Outlook.AppointmentItem)_item).Categories = value;
                        ((global::Outlook.AppointmentItem)_item).Save();
                        break;
                    case MapiItemTypes.NoteItem:
                        ((global::Outlook.NoteItem)_item).Categories = value;
                        ((global::Outlook.NoteItem)_item).Save();
                        break;
                    case MapiItemTypes.JournalItem:
                        ((global::Outlook.JournalItem)_item).Categories = value;
                        ((global::Outlook.JournalItem)_item).Save();
                        break;
                    case MapiItemTypes.ContactItem:
                        ((global::Outlook.ContactItem)_item).Categories = value;
                        ((global::Outlook.ContactItem)_item).Save();
                        break;
                }
            }
        }

        /// <summary>
        /// Only tasks and appointments have dates; for tasks this is StartDate, and End below is
        /// DueDate.
        /// </summary>
        public DateTime? Start
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.TaskItem:
                        return ((global::Outlook.TaskItem)_item).StartDate;
                    case MapiItemTypes.AppointmentItem:
                        return ((global::Outlook.AppointmentItem)_item).Start;
                    default:
                        return null;
                }
            }
        }

        public DateTime? End
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.TaskItem:
                        return ((global::Outlook.TaskItem)_item).DueDate;
                    case MapiItemTypes.AppointmentItem:
                        return ((global::Outlook.AppointmentItem)_item).End;
                    default:
                        return null;
                }
            }

        }

        public DateTime? ReceivedDate
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).ReceivedTime;
                    default:
                        return null;
                }
            }

        }

        public string ConversationIndex
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        var conversationIndex = ((global::Outlook.MailItem)_item).ConversationIndex;
                        // Keeps only the first 44 characters, so replies in one thread that share
                        // that prefix compare equal. Shorter or empty values are returned as they
                        // are.
                        if (!string.IsNullOrEmpty(conversationIndex) && conversationIndex.Length >= 44)
                            conversationIndex = conversationIndex.Substring(0, 44);
                        return conversationIndex;
                    default:
                        return null;
                }
            }
        }

        public string Sender
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).SenderName;
                    default:
                        return string.Empty;
                }
            }
        }

        public string Recipient
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).To;
                    default:
                        return string.Empty;
                }
            }
        }

        public string CCRecipient
        {
            get
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        return ((global::Outlook.MailItem)_item).CC;
                    default:
                        return string.Empty;
                }
            }

        }

        /// <summary>
        /// The casts to the underscore interfaces pick the SaveAs method unambiguously. Unknown
        /// kinds do nothing.
        /// </summary>
        public void SaveAs(string path, global::Outlook.OlSaveAsType type)
        {
            switch (Type)
            {
                case MapiItemTypes.MailItem:
                    ((global::Outlook._MailItem)((global::Outlook.MailItem)_item)).SaveAs(path, type);
                    break;
                case MapiItemTypes.TaskItem:
                    ((global::Outlook._TaskItem)((global::Outlook.TaskItem)_item)).SaveAs(path, type);
                    break;
                case MapiItemTypes.AppointmentItem:
                    ((global::Outlook._AppointmentItem)((global::Outlook.AppointmentItem)_item)).SaveAs(path, type);
                    break;
                case MapiItemTypes.NoteItem:
                    ((global::Outlook._NoteItem)((global::Outlook.NoteItem)_item)).SaveAs(path, type);
                    break;
                case MapiItemTypes.JournalItem:
                    ((global::Outlook._JournalItem)((global::Outlook.JournalItem)_item)).SaveAs(path, type);
                    break;
                case MapiItemTypes.ContactItem:
                    ((global::Outlook._ContactItem)((global::Outlook.ContactItem)_item)).SaveAs(path, type);
                    break;
            }
        }

        /// <summary>
        /// Notes have no attachments here and return null, as unknown kinds do; callers must check
        /// for null.
        /// </summary>
        public global::Outlook.Attachments GetAttachments()
        {
            switch (Type)
            {
                case MapiItemTypes.MailItem:
                    return ((global::Outlook.MailItem)_item).Attachments;
                case MapiItemTypes.TaskItem:
                    return ((global::Outlook.TaskItem)_item).Attachments;
                case MapiItemTypes.AppointmentItem:
                    return ((global::Outlook.AppointmentItem)_item).Attachments;
                case MapiItemTypes.JournalItem:
                    return ((global::Outlook.JournalItem)_item).Attachments;
                case MapiItemTypes.ContactItem:
                    return ((global::Outlook.ContactItem)_item).Attachments;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Any error from Close is swallowed, but the COM reference is released in every case, so
        /// the wrapper is unusable afterwards.
        /// </summary>
        public void Close(global::Outlook.OlInspectorClose saveMode)
        {
            try
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        ((global::Outlook.MailItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.TaskItem:
                        ((global::Outlook.TaskItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.AppointmentItem:
                        ((global::Outlook.AppointmentItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.NoteItem:
                        ((global::Outlook.NoteItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.JournalItem:
                        ((global::Outlook.JournalItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.ContactItem:
                        ((global::Outlook.ContactItem)_item).Close(saveMode);
                        break;
                }
            }
            catch
            {
            }
            finally
            {
                Marshal.ReleaseComObject(_item);
            }

        }

        /// <summary>
        /// Saves explicitly before closing, whatever saveMode asks for. A failure is shown to the
        /// user in a message box that can be suppressed for the exception type, and the reference
        /// is still released.
        /// </summary>
        public void SaveAndClose(global::Outlook.OlInspectorClose saveMode)
        {
            try
            {
                switch (Type)
                {
                    case MapiItemTypes.MailItem:
                        ((global::Outlook.MailItem)_item).Save();
                        ((global::Outlook.MailItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.TaskItem:
                        ((global::Outlook.TaskItem)_item).Save();
                        ((global::Outlook.TaskItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.AppointmentItem:
                        ((global::Outlook.AppointmentItem)_item).Save();
                        ((global::Outlook.AppointmentItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.NoteItem:
                        ((global::Outlook.NoteItem)_item).Save();
                        ((global::Outlook.NoteItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.JournalItem:
                        ((global::Outlook.JournalItem)_item).Save();
                        ((global::Outlook.JournalItem)_item).Close(saveMode);
                        break;
                    case MapiItemTypes.ContactItem:
                        ((global::Outlook.ContactItem)_item).Save();
                        ((global::Outlook.ContactItem)_item).Close(saveMode);
                        break;
                }
            }
            catch (Exception ex)
            {
                var dontShowAgainText = StringResources.GetString("MSGBOX_DONTSHOWAGAIN");
                var title = StringResources.GetString("GARRATO_APP_TITLE");
                var desc = StringResources.GetString("GARRATO_ACCESS_TO_OUTLOOKITEM_DENY") + ex.Message;
                var _messageBox = (new Common.Controls.MessageBox());
                _messageBox.Show(AppConfig.RegistryRootKey + "\\Common\\Notification", ex.GetType().Name, System.Windows.Forms.DialogResult.OK, dontShowAgainText,
                                 desc, title, System.Windows.Forms.MessageBoxButtons.OK,
                                 System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
            finally
            {
                Marshal.ReleaseComObject(_item);
            }
        }

        /// <summary>
        /// Releases the same reference that Close and SaveAndClose release, so only one of these
        /// should be called.
        /// </summary>
        public void Dispose()
        {
            ComObjectUtils.ReleaseComObject(_item);
        }
    }
}
