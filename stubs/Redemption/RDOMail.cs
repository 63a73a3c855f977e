// Stand-in for the Redemption MAPI library (no package is served, and MAPI needs a desktop mail profile).
// This file: messages of every kind (mail, task, appointment, contact), their recipients and attachments,
// held in memory; sending moves a message to Sent Items and delivers a copy to each resolved recipient
// that has a mailbox here. .msg files are written in the stand-in's own XML form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Redemption
{
    public enum rdoMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5 }

    public enum rdoBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3 }

    public class RDOMail : StandIn.ComObject
    {
        /// <summary>Properties by MAPI tag (int) or by name (string).</summary>
        private readonly Dictionary<object, object> _fields = new Dictionary<object, object>();

        public RDOMail()
        {
            MessageClass = "IPM.Note";
            Recipients = new RDORecipients(this);
            Attachments = new RDOAttachments();
        }

        /// <summary>
        /// Files the message under a profile and folder. Static, so the folder keeps the message as its creator
        /// holds it: inside its own members a COM object is a second reference, which is no COM object (see Ole32.cs).
        /// </summary>
        internal static void Attach(RDOMail message, MapiProfile profile, RDOFolder folder)
        {
            message.Profile = profile;
            message.Parent = folder;
            message.Self = message;
        }

        internal MapiProfile Profile { get; private set; }
        /// <summary>The message as its creator holds it (see Attach).</summary>
        internal RDOMail Self { get; private set; }

        internal T Get<T>(string name) { object value; return _fields.TryGetValue(name, out value) ? (T)value : default(T); }
        internal void Set(object key, object value) { _fields[key] = value; }
        internal object GetNamed(string name)
        {
            var property = GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0);
            return property != null ? property.GetValue(this, null) : null;
        }

        /// <summary>Any MAPI property by tag; unset ones read as null.</summary>
        public dynamic this[object PropTag] { get { return Fields[PropTag]; } set { Fields[PropTag] = value; } }
        public FieldAccessor Fields { get { return new FieldAccessor(_fields); } }

        public string EntryID { get; internal set; }
        public object Parent { get; internal set; }
        public string MessageClass { get { return Get<string>("MessageClass"); } set { Set("MessageClass", value); } }
        public string Subject { get { return Get<string>("Subject"); } set { Set("Subject", value); } }
        public string Body { get { return Get<string>("Body"); } set { Set("Body", value); } }
        public string HTMLBody { get { return Get<string>("HTMLBody"); } set { Set("HTMLBody", value); } }
        public string Categories { get { return Get<string>("Categories"); } set { Set("Categories", value); } }
        public string SenderName { get { return Get<string>("SenderName"); } set { Set("SenderName", value); } }
        public string ConversationIndex { get { return Get<string>("ConversationIndex"); } set { Set("ConversationIndex", value); } }
        public DateTime ReceivedTime { get { return Get<DateTime>("ReceivedTime"); } set { Set("ReceivedTime", value); } }
        public bool Sent { get { return Get<bool>("Sent"); } private set { Set("Sent", value); } }
        public RDORecipients Recipients { get; private set; }
        public RDOAttachments Attachments { get; private set; }
        public string To { get { return Recipients.Names(1); } }
        public string CC { get { return Recipients.Names(2); } }
        internal string MsgFile { get; set; }

        public virtual void Save()
        {
            if (MsgFile != null)
            {
                Redemption.MsgFile.Write(this, MsgFile);
                return;
            }
            if (EntryID == null) EntryID = MapiError.NewId();
            var folder = Parent as RDOFolder;
            if (folder != null) folder.Items.Join(Self);
        }

        /// <summary>Submits the message: it lands in Sent Items and in the Inbox of every resolved recipient with a mailbox.</summary>
        public virtual void Send()
        {
            Submit();
            Delete();
            EntryID = MapiError.NewId();
            Attach(Self, Profile, Profile.Stores.DefaultStore.GetDefaultFolder(rdoDefaultFolders.olFolderSentMail));
            Save();
            Deliver(this);
        }

        internal void Submit()
        {
            if (Recipients.Count == 0) throw new COMException("MAPI_E_NO_RECIPIENTS: the message has no recipients", unchecked((int)0x80040607));
            Recipients.ResolveAll();
            Fields[0x1035001E] = "<" + Guid.NewGuid().ToString("N") + "@standin.local>";
            SenderName = Profile.CurrentUser != null ? Profile.CurrentUser.Name : null;
            Sent = true;
        }

        /// <summary>A copy of <paramref name="message"/> for each resolved recipient that has a mailbox here.</summary>
        internal void Deliver(RDOMail message)
        {
            foreach (RDORecipient recipient in Recipients)
            {
                var mailbox = recipient.AddressEntry != null ? recipient.AddressEntry.Mailbox : null;
                if (mailbox == null) continue;
                var copy = message.MemberwiseCloneDeep();
                copy.EntryID = null;
                copy.ReceivedTime = DateTime.Now;
                Attach(copy, mailbox.Profile, mailbox.GetDefaultFolder(rdoDefaultFolders.olFolderInbox));
                copy.Save();
            }
        }

        public void Delete()
        {
            var folder = Parent as RDOFolder;
            if (folder != null) folder.Items.List.Remove(this);
        }

        public void Display(object Modal = null)
        {
            if (Profile != null) Profile.Inspectors.Add(this);
        }

        public void SaveAs(string Path, object Type = null)
        {
            Redemption.MsgFile.Write(this, Path);
        }

        internal RDOMail MemberwiseCloneDeep()
        {
            var copy = (RDOMail)Activator.CreateInstance(GetType());
            foreach (var pair in _fields) copy.Set(pair.Key, pair.Value);
            foreach (RDORecipient r in Recipients) copy.Recipients.Copy(r);
            foreach (RDOAttachment a in Attachments) copy.Attachments.List.Add(a);
            return copy;
        }

        internal IEnumerable<KeyValuePair<object, object>> AllFields() { return _fields; }
    }

    /// <summary>
    /// Fields[tag]: tags may be ints, longs, enums or "http://schemas.microsoft.com/mapi/proptag/0x..."
    /// strings. Binary values are given back as arrays of boxed bytes, as MAPI variants come.
    /// </summary>
    public class FieldAccessor
    {
        private readonly Dictionary<object, object> _fields;
        internal FieldAccessor(Dictionary<object, object> fields) { _fields = fields; }

        public dynamic this[object PropTag]
        {
            get
            {
                var value = Raw(PropTag);
                var bytes = value as byte[];
                return bytes != null ? bytes.Cast<object>().ToArray() : value;
            }
            set
            {
                var boxed = value as object[];
                _fields[Normalize(PropTag)] = boxed != null && boxed.All(b => b is byte) ? boxed.Cast<byte>().ToArray() : (object)value;
            }
        }

        internal object Raw(object tag)
        {
            object value;
            return _fields.TryGetValue(Normalize(tag), out value) ? value : null;
        }

        internal static object Normalize(object tag)
        {
            var text = tag as string;
            if (text != null)
            {
                var slash = text.LastIndexOf("/0x", StringComparison.OrdinalIgnoreCase);
                if (slash < 0) return text;
                tag = Convert.ToUInt32(text.Substring(slash + 3), 16);
            }
            var number = unchecked((int)Convert.ToInt64(tag));
            // String properties are kept under one tag whether asked for as PT_STRING8 or PT_UNICODE.
            return (number & 0xFFFF) == 0x001F ? (number & ~0xFFFF) | 0x001E : number;
        }
    }

    public class RDOTaskItem : RDOMail
    {
        public RDOTaskItem() { MessageClass = "IPM.Task"; }
        public DateTime StartDate { get { return Get<DateTime>("StartDate"); } set { Set("StartDate", value); } }
        public DateTime DueDate { get { return Get<DateTime>("DueDate"); } set { Set("DueDate", value); } }
        public bool Complete { get { return Get<bool>("Complete"); } set { Set("Complete", value); } }
        public int PercentComplete { get { return Get<int>("PercentComplete"); } set { Set("PercentComplete", value); } }
        public bool ReminderSet { get { return Get<bool>("ReminderSet"); } set { Set("ReminderSet", value); } }
        public bool ReminderPlaySound { get { return Get<bool>("ReminderPlaySound"); } set { Set("ReminderPlaySound", value); } }
        public DateTime ReminderTime { get { return Get<DateTime>("ReminderTime"); } set { Set("ReminderTime", value); } }
        public bool Assigned { get { return Get<bool>("Assigned"); } private set { Set("Assigned", value); } }

        /// <summary>Turns the task into a task request for its recipients.</summary>
        public void Assign()
        {
            Assigned = true;
            MessageClass = "IPM.TaskRequest";
        }
    }

    public class RDOAppointmentItem : RDOMail
    {
        public RDOAppointmentItem() { MessageClass = "IPM.Appointment"; }
        public DateTime Start { get { return Get<DateTime>("Start"); } set { Set("Start", value); } }
        public DateTime End { get { return Get<DateTime>("End"); } set { Set("End", value); } }
        public string Location { get { return Get<string>("Location"); } set { Set("Location", value); } }
        public rdoMeetingStatus MeetingStatus { get { return Get<rdoMeetingStatus>("MeetingStatus"); } set { Set("MeetingStatus", value); } }
        public rdoBusyStatus BusyStatus { get { return Get<rdoBusyStatus>("BusyStatus"); } set { Set("BusyStatus", value); } }
        public bool ReminderSet { get { return Get<bool>("ReminderSet"); } set { Set("ReminderSet", value); } }
        public bool ReminderPlaySound { get { return Get<bool>("ReminderPlaySound"); } set { Set("ReminderPlaySound", value); } }
        public int ReminderMinutesBeforeStart { get { return Get<int>("ReminderMinutesBeforeStart"); } set { Set("ReminderMinutesBeforeStart", value); } }

        /// <summary>Given on the first save or send unless set before.</summary>
        public string GlobalAppointmentID { get { return Get<string>("GlobalAppointmentID"); } set { Set("GlobalAppointmentID", value); } }

        public override void Save()
        {
            if (GlobalAppointmentID == null) GlobalAppointmentID = "040000008200E00074C5B7101A82E008" + MapiError.NewId();
            base.Save();
        }

        /// <summary>The meeting stays in the organizer's calendar; each attendee with a mailbox gets the request (or the cancellation).</summary>
        public override void Send()
        {
            Submit();
            Save();
            var request = MemberwiseCloneDeep();
            request.MessageClass = MeetingStatus == rdoMeetingStatus.olMeetingCanceled ? "IPM.Schedule.Meeting.Canceled" : "IPM.Schedule.Meeting.Request";
            Deliver(request);
        }
    }

    public class RDOContactItem : RDOMail
    {
        public RDOContactItem() { MessageClass = "IPM.Contact"; }
        public string FullName { get { return Get<string>("FullName"); } set { Set("FullName", value); } }
        public string Email1Address { get { return Get<string>("Email1Address"); } set { Set("Email1Address", value); } }
        /// <summary>True when the contact carries its photo as the ContactPicture.jpg attachment.</summary>
        public bool HasPicture { get { return Attachments.List.Any(a => a.DisplayName == "ContactPicture.jpg"); } }
    }

    public interface IRDORecipient
    {
        string Address { get; }
        bool Resolve(object ShowDialog = null, object ParentWndHandle = null);
    }

    public class RDORecipient : IRDORecipient
    {
        private readonly RDORecipients _owner;
        internal RDORecipient(RDORecipients owner, string name) { _owner = owner; Name = name; Type = 1; }

        public string Name { get; set; }
        /// <summary>1 To, 2 CC, 3 BCC.</summary>
        public int Type { get; set; }
        public bool Resolved { get { return AddressEntry != null; } }
        public RDOAddressEntry AddressEntry { get; internal set; }
        public string Address { get { return AddressEntry != null ? AddressEntry.Address : Name; } }

        /// <summary>Resolves against the address book; a plain SMTP address resolves to a one-off entry.</summary>
        public bool Resolve(object ShowDialog = null, object ParentWndHandle = null)
        {
            var profile = _owner.Message.Profile;
            if (AddressEntry == null && profile != null) AddressEntry = profile.AddressBook.ResolveName(Name);
            if (AddressEntry != null) Name = AddressEntry.Name;
            return Resolved;
        }

        public void Delete() { _owner.Remove(this); }
    }

    public class RDORecipients : StandIn.ComObject, IEnumerable
    {
        internal readonly List<RDORecipient> List = new List<RDORecipient>();
        internal RDORecipients(RDOMail message) { Message = message; }
        internal RDOMail Message { get; private set; }
        internal void Remove(RDORecipient recipient) { List.Remove(recipient); }

        public int Count { get { return List.Count; } }
        public RDORecipient Item(object Index) { return List[Convert.ToInt32(Index) - 1]; }

        public RDORecipient Add(object Source)
        {
            var entry = Source as RDOAddressEntry;
            var recipient = new RDORecipient(this, entry != null ? entry.Name : Convert.ToString(Source)) { AddressEntry = entry };
            List.Add(recipient);
            return recipient;
        }

        /// <summary>True when every recipient resolved.</summary>
        public bool ResolveAll(object ShowDialog = null, object ParentWndHandle = null)
        {
            return List.Select(r => r.Resolve()).ToList().All(resolved => resolved);
        }

        internal void Copy(RDORecipient source)
        {
            List.Add(new RDORecipient(this, source.Name) { Type = source.Type, AddressEntry = source.AddressEntry });
        }

        internal string Names(int type)
        {
            return string.Join("; ", List.Where(r => r.Type == type).Select(r => r.Name));
        }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }
    }

    public class RDOAttachment
    {
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public int Position { get; set; }
        public int Type { get; set; }
        public byte[] Content { get; set; }

        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, Content ?? new byte[0]); }
    }

    public interface IRDOAttachments
    {
        RDOAttachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
    }

    public class RDOAttachments : IRDOAttachments, IEnumerable
    {
        internal readonly List<RDOAttachment> List = new List<RDOAttachment>();

        public int Count { get { return List.Count; } }
        public RDOAttachment Item(object Index) { return List[Convert.ToInt32(Index) - 1]; }

        /// <summary>Source is a file path whose content is copied in (attached by value).</summary>
        public RDOAttachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            var path = Convert.ToString(Source);
            var attachment = new RDOAttachment
            {
                FileName = Path.GetFileName(path),
                DisplayName = DisplayName as string ?? Path.GetFileName(path),
                Type = Type == null ? 1 : Convert.ToInt32(Type),
                Position = Position == null ? List.Count + 1 : Convert.ToInt32(Position),
                Content = File.ReadAllBytes(path)
            };
            List.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }
    }

    /// <summary>The stand-in's .msg form: an XML file holding the message's properties, recipients and attachments.</summary>
    internal static class MsgFile
    {
        public static void Write(RDOMail message, string path)
        {
            var root = new XElement("message", new XAttribute("type", message.GetType().Name));
            foreach (var field in message.AllFields().Where(f => f.Value != null))
            {
                root.Add(new XElement("field", new XAttribute("key", field.Key), new XAttribute("kind", field.Key is int ? "tag" : "name"),
                    new XAttribute("type", field.Value.GetType().FullName), ToText(field.Value)));
            }
            foreach (RDORecipient r in message.Recipients)
            {
                root.Add(new XElement("recipient", new XAttribute("type", r.Type), r.Name));
            }
            foreach (RDOAttachment a in message.Attachments)
            {
                root.Add(new XElement("attachment", new XAttribute("name", a.DisplayName ?? string.Empty), Convert.ToBase64String(a.Content ?? new byte[0])));
            }
            root.Save(path);
        }

        public static RDOMail Open(MapiProfile profile, string path, bool createNew)
        {
            if (createNew)
            {
                var created = new RDOMail { MsgFile = path };
                RDOMail.Attach(created, profile, null);
                return created;
            }
            if (!File.Exists(path)) throw new COMException("STG_E_FILENOTFOUND: " + path, unchecked((int)0x80030002));
            var root = XElement.Load(path);
            var message = (RDOMail)Activator.CreateInstance(typeof(RDOMail).Assembly.GetType("Redemption." + (string)root.Attribute("type")));
            RDOMail.Attach(message, profile, null);
            message.MsgFile = path;
            foreach (var field in root.Elements("field"))
            {
                var type = Type.GetType((string)field.Attribute("type"));
                var value = FromText(field.Value, type);
                if ((string)field.Attribute("kind") == "tag") message.Fields[int.Parse((string)field.Attribute("key"))] = value;
                else message.Set((string)field.Attribute("key"), value);
            }
            foreach (var r in root.Elements("recipient"))
            {
                message.Recipients.Add(r.Value).Type = (int)r.Attribute("type");
            }
            foreach (var a in root.Elements("attachment"))
            {
                message.Attachments.List.Add(new RDOAttachment { DisplayName = (string)a.Attribute("name"), FileName = (string)a.Attribute("name"), Content = Convert.FromBase64String(a.Value) });
            }
            return message;
        }

        private static string ToText(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString("o");
            if (value is byte[]) return Convert.ToBase64String((byte[])value);
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(DateTime)) return DateTime.Parse(text, null, System.Globalization.DateTimeStyles.RoundtripKind);
            if (type == typeof(byte[])) return Convert.FromBase64String(text);
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
