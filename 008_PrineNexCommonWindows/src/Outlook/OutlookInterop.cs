namespace Outlook
{
    using System;

    // The rest of the mail client's interop types the code calls (Outlook.cs declares the others).
    // They sit beside Outlook.cs because they and the types there name each other; the in-memory
    // mail client that implements them is the stand-in in stubs/Microsoft.Office.Interop.Outlook.
    // Only the members used here are declared.

    /// <summary>
    /// Item types the mail client creates; values match the type library.
    /// </summary>
    public enum OlItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3,
        olJournalItem = 4,
        olNoteItem = 5,
        olPostItem = 6,
        olDistributionListItem = 7
    }

    /// <summary>
    /// Default folders; values match the type library.
    /// </summary>
    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderOutbox = 4,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderCalendar = 9,
        olFolderContacts = 10,
        olFolderJournal = 11,
        olFolderNotes = 12,
        olFolderTasks = 13,
        olFolderDrafts = 16
    }

    public interface NameSpace
    {
        SyncObjects SyncObjects { get; }

        Recipient GetRecipientFromID(string EntryID);
    }

    public interface SyncObject
    {
        void Start();
    }

    public interface Explorers
    {
    }

    public interface Items
    {
    }

    public interface Attachments
    {
    }

    /// <summary>
    /// Members every item kind shares; SaveAs takes an OlSaveAsType as a variant.
    /// </summary>
    public interface _OutlookItem
    {
        string Subject { get; }
        string EntryID { get; }
        object Parent { get; }
        string Body { get; }
        string Categories { get; set; }
        void Save();
        void SaveAs(string Path, object Type);
        void Close(OlInspectorClose SaveMode);
    }

    public interface _MailItem : _OutlookItem
    {
        string HTMLBody { get; }
        DateTime ReceivedTime { get; }
        string ConversationIndex { get; }
        string SenderName { get; }
        string To { get; }
        string CC { get; }
        Attachments Attachments { get; }
    }

    public interface MailItem : _MailItem
    {
    }

    public interface _TaskItem : _OutlookItem
    {
        DateTime StartDate { get; }
        DateTime DueDate { get; }
        Attachments Attachments { get; }
    }

    public interface TaskItem : _TaskItem
    {
    }

    public interface _AppointmentItem : _OutlookItem
    {
        DateTime Start { get; }
        DateTime End { get; }
        Attachments Attachments { get; }
    }

    public interface AppointmentItem : _AppointmentItem
    {
    }

    public interface _NoteItem : _OutlookItem
    {
    }

    public interface NoteItem : _NoteItem
    {
    }

    public interface _JournalItem : _OutlookItem
    {
        Attachments Attachments { get; }
    }

    public interface JournalItem : _JournalItem
    {
    }

    public interface _ContactItem : _OutlookItem
    {
        Attachments Attachments { get; }
    }

    public interface ContactItem : _ContactItem
    {
    }
}
