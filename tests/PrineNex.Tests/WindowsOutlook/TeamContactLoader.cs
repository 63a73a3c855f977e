using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrineNex.Common.Data.BusinessObjects;
using PrineNex.Common.Windows.Controls.Gantt;
using PrineNex.Common.Windows.Outlook;

namespace PrineNex.Tests.WindowsOutlook
{
    /// <summary>
    /// The GarraTo side as the add-in registers it: one address book "Project team" of two people,
    /// each with skills.
    /// </summary>
    public class TeamContactLoader : IContactLoader
    {
        public static readonly List<IOutlookContact> Team = new List<IOutlookContact>();
        public static readonly List<IOutlookContact> Opened = new List<IOutlookContact>();

        private class TeamBook : IAddressList
        {
            public Guid AddressBookId { get; } = Guid.NewGuid();
            public IEnumerable<IOutlookContact> Contacts { get { return Team; } }
            public void Reload() { }
            public override string ToString() { return "Project team"; }
        }

        public static void Fill()
        {
            Team.Clear();
            Opened.Clear();
            Team.Add(new OutlookContact { Name = "Bob Builder", DisplayName = "Bob Builder", Sid = "S-1-5-21-1-2-3-1002", Department = "Site" });
            Team.Add(new OutlookContact { Name = "Wendy Works", DisplayName = "Wendy Works", Sid = "S-1-5-21-1-2-3-1003", Department = "Planning" });
        }

        public List<IAddressList> GetGarraToAddressBooks() { return new List<IAddressList> { new TeamBook() }; }
        public void OpenContactDialog(IOutlookContact contact) { Opened.Add(contact); }
        public bool DeleteContact(IOutlookContact contact, object selectedAddressBook) { return Team.RemoveAll(c => c.Sid == contact.Sid) > 0; }
        public IList GetSkillsBySid(string sid) { return sid == Team[0].Sid ? new[] { new OutlookContact { Name = "Scaffolding" }, new OutlookContact { Name = "Welding" } } : new OutlookContact[0]; }
        public IList GetSkillsByEntryId(string entryId) { return new OutlookContact[0]; }

        public void CreateNewContact(BusinessObject addressBook) { throw new NotSupportedException(); }
        public void SaveBusinessObject(BusinessObject bo) { throw new NotSupportedException(); }
        public IList GetSkills() { throw new NotSupportedException(); }
        public IList GetAllSkilledContacts() { throw new NotSupportedException(); }
        public IIQGanttModel GetGanttModel(BusinessObject bo) { throw new NotSupportedException(); }
        public IIQGanttModel GetLoadChartModel() { throw new NotSupportedException(); }
        public void InitiateResourceGanttModel(IQLoadChart loadChart, IIQGanttModel resourceModel, List<OutlookContact> outlookContacts, BusinessObject bo,
                                               DateTime timeRangeStart, DateTime timeRangeEnd, bool allProjects, bool exchangeCalendar) { throw new NotSupportedException(); }
        public void Paint_LoadChart(object sender, PaintEventArgs e) { throw new NotSupportedException(); }
        public Color GetLoadChartColor() { throw new NotSupportedException(); }
        public KeyValuePair<Guid, Guid>? InviteContacts(IWin32Window owner) { throw new NotSupportedException(); }
    }
}
