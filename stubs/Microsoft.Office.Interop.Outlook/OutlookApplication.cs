// Stand-in for the Outlook desktop mail client (a host program that can't be had here). An in-memory
// application whose session, folders and items sit on a mail profile of the Redemption stand-in, so the
// Outlook objects and the MAPI objects of one profile show the same data. Send/receive sends what waits
// in the Outbox. Built into PrineNex.Common.Windows (see this folder's csproj for why). The objects the
// product releases with Marshal.ReleaseComObject (folders, items, recipients) derive from StandIn.ComObject,
// so they are COM objects under Mono, like those of the Redemption stand-in they are made after.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Redemption;

namespace OutlookStandIn
{
    [ProgId("Outlook.Application")]
    public class Application : Outlook._Application
    {
        private readonly Namespace _session;

        public Application() : this(MapiProfile.Get(MapiProfile.DefaultProfileName)) { }

        public Application(MapiProfile profile) { _session = new Namespace(profile); }

        public Outlook.NameSpace Session { get { return _session; } }
        public Outlook.Explorers Explorers { get; } = new ExplorerList();

        public Outlook.NameSpace GetNamespace(string Type)
        {
            if (Type != "MAPI") throw new COMException("unknown namespace " + Type, unchecked((int)0x80070057));
            return _session;
        }
    }

    public class ExplorerList : Outlook.Explorers { }

    public class Namespace : Outlook.NameSpace
    {
        private readonly Dictionary<RDOFolder, Folder> _folders = new Dictionary<RDOFolder, Folder>();

        internal Namespace(MapiProfile profile)
        {
            Profile = profile;
            Rdo = new RDOSession { MAPIOBJECT = profile };
            SendReceiveAll = new SendReceive(this);
            SyncObjects = new SyncObjectList(SendReceiveAll);
        }

        /// <summary>The one send/receive group, also the only entry of SyncObjects.</summary>
        public SendReceive SendReceiveAll { get; private set; }

        internal MapiProfile Profile { get; private set; }
        internal RDOSession Rdo { get; private set; }

        /// <summary>The MAPI session underneath, as Outlook hands it to MAPI libraries.</summary>
        public object MAPIOBJECT { get { return Profile; } }
        public Outlook.SyncObjects SyncObjects { get; private set; }

        public Outlook.Recipient GetRecipientFromID(string EntryID)
        {
            return new AddressRecipient(Rdo.GetAddressEntryFromID(EntryID));
        }

        public Folder GetDefaultFolder(Outlook.OlDefaultFolders FolderType)
        {
            return Wrap(Rdo.GetDefaultFolder((rdoDefaultFolders)(int)FolderType));
        }

        internal Folder Wrap(RDOFolder folder)
        {
            Folder wrapper;
            if (!_folders.TryGetValue(folder, out wrapper)) _folders[folder] = wrapper = new Folder(this, folder);
            return wrapper;
        }
    }

    public class SyncObjectList : Outlook.SyncObjects
    {
        private readonly List<Outlook.SyncObject> _list;
        internal SyncObjectList(params Outlook.SyncObject[] syncObjects) { _list = syncObjects.ToList(); }
        public int Count { get { return _list.Count; } }
        /// <summary>1-based.</summary>
        public Outlook.SyncObject Item(object Index) { return _list[Convert.ToInt32(Index) - 1]; }
    }

    /// <summary>The "All accounts" send/receive group: sends every saved item waiting in the Outbox.</summary>
    public class SendReceive : Outlook.SyncObject
    {
        private readonly Namespace _session;
        internal SendReceive(Namespace session) { _session = session; }

        public int Runs { get; private set; }

        public void Start()
        {
            lock (this)
            {
                var outbox = _session.Rdo.GetDefaultFolder(rdoDefaultFolders.olFolderOutbox);
                foreach (RDOMail mail in outbox.Items)
                {
                    mail.Send();
                }
                Runs++;
            }
        }
    }

    public class Folder : StandIn.ComObject, Outlook.MAPIFolder
    {
        internal Folder(Namespace session, RDOFolder folder)
        {
            Session = session;
            Rdo = folder;
            Items = new FolderItems(this);
        }

        internal Namespace Session { get; private set; }
        public RDOFolder Rdo { get; private set; }
        public string Name { get { return Rdo.Name; } }
        public string StoreID { get { return Rdo.StoreID; } }
        public Outlook.Items Items { get; private set; }
    }

    public class FolderItems : Outlook.Items, Outlook.ItemsEvents_Event
    {
        private readonly Folder _folder;
        internal FolderItems(Folder folder) { _folder = folder; }

        public event Outlook.ItemsEvents_ItemAddEventHandler ItemAdd;

        public int Count { get { return _folder.Rdo.Items.Count; } }

        /// <summary>A new item of the folder's kind; it joins the folder (and ItemAdd fires) when saved.</summary>
        public OutlookItem Add()
        {
            return OutlookItem.Wrap(_folder.Session, _folder.Rdo.Items.Add());
        }

        public OutlookItem Item(int index)
        {
            return OutlookItem.Wrap(_folder.Session, _folder.Rdo.Items.Item(index));
        }

        internal void RaiseItemAdd(OutlookItem item)
        {
            var handler = ItemAdd;
            if (handler != null) handler(item);
        }
    }

    /// <summary>What every kind of item shares; the MAPI message underneath is its MAPIOBJECT.</summary>
    public abstract class OutlookItem : StandIn.ComObject, Outlook._OutlookItem
    {
        internal Namespace Session { get; private set; }
        public RDOMail MAPIOBJECT { get; private set; }

        internal static OutlookItem Wrap(Namespace session, RDOMail message)
        {
            OutlookItem item;
            if (message is RDOTaskItem) item = new Task();
            else if (message is RDOAppointmentItem) item = new Appointment();
            else if (message is RDOContactItem) item = new Contact();
            else if (message.MessageClass == "IPM.StickyNote") item = new Note();
            else if (message.MessageClass == "IPM.Activity") item = new Journal();
            else item = new Mail();
            item.Session = session;
            item.MAPIOBJECT = message;
            return item;
        }

        public string Subject { get { return MAPIOBJECT.Subject; } set { MAPIOBJECT.Subject = value; } }
        public string EntryID { get { return MAPIOBJECT.EntryID; } }
        public string Body { get { return MAPIOBJECT.Body; } set { MAPIOBJECT.Body = value; } }
        public string Categories { get { return MAPIOBJECT.Categories; } set { MAPIOBJECT.Categories = value; } }
        public Outlook.Attachments Attachments { get { return new AttachmentList(MAPIOBJECT.Attachments); } }

        public object Parent
        {
            get
            {
                var folder = MAPIOBJECT.Parent as RDOFolder;
                return folder != null ? Session.Wrap(folder) : null;
            }
        }

        public void Save()
        {
            var isNew = MAPIOBJECT.EntryID == null;
            MAPIOBJECT.Save();
            var folder = Parent as Folder;
            if (isNew && folder != null) ((FolderItems)folder.Items).RaiseItemAdd(this);
        }

        /// <summary>Every format is written as the stand-in's .msg form.</summary>
        public void SaveAs(string Path, object Type)
        {
            MAPIOBJECT.SaveAs(Path, Type);
        }

        /// <summary>There is no window to ask from, so olPromptForSave discards like olDiscard.</summary>
        public void Close(Outlook.OlInspectorClose SaveMode)
        {
            if (SaveMode == Outlook.OlInspectorClose.olSave) Save();
        }
    }

    public class Mail : OutlookItem, Outlook.MailItem
    {
        public string HTMLBody { get { return MAPIOBJECT.HTMLBody; } set { MAPIOBJECT.HTMLBody = value; } }
        public DateTime ReceivedTime { get { return MAPIOBJECT.ReceivedTime; } }
        public string ConversationIndex { get { return MAPIOBJECT.ConversationIndex; } set { MAPIOBJECT.ConversationIndex = value; } }
        public string SenderName { get { return MAPIOBJECT.SenderName; } }
        public string To { get { return MAPIOBJECT.To; } }
        public string CC { get { return MAPIOBJECT.CC; } }
    }

    public class Task : OutlookItem, Outlook.TaskItem
    {
        private RDOTaskItem Rdo { get { return (RDOTaskItem)MAPIOBJECT; } }
        public DateTime StartDate { get { return Rdo.StartDate; } set { Rdo.StartDate = value; } }
        public DateTime DueDate { get { return Rdo.DueDate; } set { Rdo.DueDate = value; } }
    }

    public class Appointment : OutlookItem, Outlook.AppointmentItem
    {
        private RDOAppointmentItem Rdo { get { return (RDOAppointmentItem)MAPIOBJECT; } }
        public DateTime Start { get { return Rdo.Start; } set { Rdo.Start = value; } }
        public DateTime End { get { return Rdo.End; } set { Rdo.End = value; } }
    }

    public class Note : OutlookItem, Outlook.NoteItem { }

    public class Journal : OutlookItem, Outlook.JournalItem { }

    public class Contact : OutlookItem, Outlook.ContactItem { }

    public class AttachmentList : Outlook.Attachments
    {
        internal AttachmentList(RDOAttachments attachments) { Rdo = attachments; }
        public RDOAttachments Rdo { get; private set; }
        public int Count { get { return Rdo.Count; } }
    }

    /// <summary>A recipient of the address book; its free/busy string comes from the entry's mailbox calendar.</summary>
    public class AddressRecipient : StandIn.ComObject, Outlook.Recipient
    {
        private readonly RDOAddressEntry _entry;
        internal AddressRecipient(RDOAddressEntry entry) { _entry = entry; }

        public string FreeBusy(DateTime Start, int MinPerChar, object CompleteFormat)
        {
            return _entry.GetFreeBusy(Start, MinPerChar, CompleteFormat);
        }
    }
}
