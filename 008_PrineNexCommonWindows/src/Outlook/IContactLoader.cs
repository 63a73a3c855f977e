namespace PrineNex.Common.Windows.Outlook
{
    using PrineNex.Common.Collections.Generics;
    using PrineNex.Common.Data.BusinessObjects;
    using PrineNex.Common.Windows.Controls.Gantt;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Loads, edits and deletes contacts and address books, and supplies load-chart models.
    /// </summary>
    public interface IContactLoader
    {
        List<IAddressList> GetGarraToAddressBooks();

        void OpenContactDialog(IOutlookContact contact);

        /// <summary>
        /// selectedAddressBook is untyped, so the implementation decides which address book types
        /// it accepts.
        /// </summary>
        bool DeleteContact(IOutlookContact contact, object selectedAddressBook);

        void CreateNewContact(BusinessObject addressBook);

        /// <summary>
        /// Sets defaults in Model (BusinessObject) for the Contact, so the GarraTo contact form contains some specified data when shown.
        /// </summary>
        /// <param name="bo">The BusinessObject of the new Contact (i.e. new resource). NOT the AddressBook.</param>
        void SaveBusinessObject(BusinessObject bo);

        /// <summary>
        /// gets the skills assigned to a contact by ENTRYID of contact
        /// </summary>
        /// <param name="entryId"></param>
        /// <returns></returns>
        IList GetSkillsByEntryId(string entryId);

        /// <summary>
        /// Skill lookup by Sid instead of entry id.
        /// </summary>
        IList GetSkillsBySid(string sid);

        IList GetSkills();

        IList GetAllSkilledContacts();

        #region Load Chart

        IIQGanttModel GetGanttModel(BusinessObject bo);

        IIQGanttModel GetLoadChartModel();

        /// <summary>
        /// Fills resourceModel for the given contacts within the given time range; allProjects and
        /// exchangeCalendar choose which data is included.
        /// </summary>
        void InitiateResourceGanttModel(IQLoadChart loadChart, IIQGanttModel resourceModel, 
                                        List<OutlookContact> outlookContacts, BusinessObject bo, 
                                        DateTime timeRangeStart, DateTime timeRangeEnd, bool allProjects, bool exchangeCalendar);

        /// <summary>
        /// Paint handler signature, so it can be attached directly to a chart's Paint event.
        /// </summary>
        void Paint_LoadChart(object sender, PaintEventArgs e);

        Color GetLoadChartColor();

        /// <summary>
        /// Returns null when no invitation result is produced; otherwise a pair of ids.
        /// </summary>
        KeyValuePair<Guid, Guid>? InviteContacts(IWin32Window owner);
        #endregion
    }
}
