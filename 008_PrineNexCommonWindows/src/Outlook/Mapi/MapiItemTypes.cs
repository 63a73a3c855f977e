/*
 * MAPI item kinds numbered 1 to 6; Unkown is listed first but is valued 7.
 */
namespace PrineNex.Common.Windows.Outlook.Mapi
{
    public enum MapiItemTypes
    {
        Unkown = 7,
        MailItem = 1,
        TaskItem = 2,
        AppointmentItem = 3,
        NoteItem = 4,
        JournalItem = 5,
        ContactItem = 6
    }
}
