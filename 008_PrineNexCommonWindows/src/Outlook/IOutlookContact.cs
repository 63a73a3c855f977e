/*
 * Models one contact as settable properties: identifiers such as EntryId, Sid and Type, name
 * parts, a postal address, phone and fax numbers, email and website, photo bytes and an optional
 * birthday. Implementations are passed to IContactLoader and IExchangeService, and
 * IOutlookContactGroup extends it.
 */
namespace PrineNex.Common.Windows.Outlook
{
    using System;

    /// <summary>
    /// OutlookContact Interface to present outlook contact
    /// </summary>
    public interface IOutlookContact
    {
        /// <summary>
        /// IContactLoader.GetSkillsByEntryId takes this value to find a contact's skills.
        /// </summary>
        String EntryId { get; set; }

        String Name { get; set; }

        byte[] Image { get; set; }

        String Address { get; set; }

        /// <summary>
        /// IContactLoader.GetSkillsBySid takes this value as its lookup key.
        /// </summary>
        String Sid { get; set; }

        String Type { get; set; }

        String Title { get; set; }

        String FirstName { get; set; }

        String LastName { get; set; }

        String CompanyName { get; set; }

        String Street { get; set; }

        String Zip { get; set; }

        String Location { get; set; }

        String Country { get; set; }

        String DisplayName { get; set; }
        
        String Supervisor { get; set; }
        
        string Initials { get; set; }

        String Department { get; set; }

        String Assistenz { get; set; }

        String Phone { get; set; }

        String Phone2 { get; set; }

        String Fax { get; set; }

        String Mobile { get; set; }

        String Pager { get; set; }

        String Notes { get; set; }

        String Email { get; set; }

        /// <summary>
        /// Nullable, so a contact with no birthday holds null instead of a default date.
        /// </summary>
        DateTime? Birthday { get; set; }

        String Position { get; set; }

        String Website { get; set; }
    }
}
