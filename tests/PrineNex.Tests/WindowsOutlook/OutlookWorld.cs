using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using PrineNex.Common.Threading;
using PrineNex.Common.Windows.Outlook;
using Redemption;

namespace PrineNex.Tests.WindowsOutlook
{
    /// <summary>
    /// The mail profile the Outlook tests work on: a global address list with the user Ann (whose
    /// mailbox is the profile's store), Bob (with a mailbox of his own) and a distribution list, and
    /// an Outlook contacts list. Runs test bodies on an STA thread, as the MAPI layer demands.
    /// </summary>
    internal class OutlookWorld
    {
        public const string AnnSid = "S-1-5-21-1004336348-1177238915-682003330-1001";

        public MapiProfile Profile;
        public RDOAddressList Gal, ContactsList;
        public RDOAddressEntry Ann, Bob, Team;
        public RDOStore BobsMailbox;

        public static OutlookWorld Create()
        {
            MapiProfile.Reset();
            OutlookAppConfig.SetCurrrentOutlookInformation("16.0.4266.1001", "White", "Tests");
            OutlookAppConfig.ResetVisualStyle();
            var world = new OutlookWorld { Profile = MapiProfile.Get("Tests") };
            var profile = world.Profile;

            world.Gal = profile.AddressBook.AddList("Global Address List", 0x20000);
            world.Ann = world.Gal.AddressEntries.Add("EX", "Ann Admin", "/o=Org/cn=Recipients/cn=ann");
            world.Ann.SMTPAddress = "ann@example.test";
            world.Ann.NTAccountSid = AnnSid;
            world.Ann.Mailbox = profile.Stores.DefaultStore;
            world.Bob = world.Gal.AddressEntries.Add("EX", "Bob Builder", "/o=Org/cn=Recipients/cn=bob");
            world.Bob.SMTPAddress = "bob@example.test";
            world.Bob.Department = "Site";
            world.Bob[0x3A08001E] = "+49 30 1234";
            world.BobsMailbox = profile.AddStore("Mailbox - Bob Builder");
            world.Bob.Mailbox = world.BobsMailbox;
            world.Team = world.Gal.AddressEntries.Add("EX", "Team", "/o=Org/cn=Recipients/cn=team");
            world.Team.DisplayType = 1;
            world.Team.Members.Add("EX", "Cid Carpenter", "/o=Org/cn=Recipients/cn=cid").SMTPAddress = "cid@example.test";
            world.Team.Members.Add("SMTP", "Dora Driver", "dora@example.test").SMTPAddress = "dora@example.test";

            world.ContactsList = profile.AddressBook.AddList("Contacts", 0x50000);
            world.ContactsList.AddressEntries.Add("SMTP", "Eve External", "eve@partner.test").SMTPAddress = "eve@partner.test";

            profile.CurrentUser = world.Ann;
            profile.AddAccount("Exchange", world.Ann);
            return world;
        }

        /// <summary>A saved appointment in Bob's calendar.</summary>
        public void AddToBobsCalendar(DateTime start, DateTime end, rdoBusyStatus status)
        {
            var appointment = (RDOAppointmentItem)BobsMailbox.GetDefaultFolder(rdoDefaultFolders.olFolderCalendar).Items.Add();
            appointment.Start = start;
            appointment.End = end;
            appointment.BusyStatus = status;
            appointment.Save();
        }

        /// <summary>
        /// Runs the body on a new STA thread with the invoker registered there, and rethrows what it threw.
        /// With a time limit, a body still running past it (a message loop that never settles) is aborted and fails.
        /// </summary>
        public static void OnSta(Action body, TimeSpan? limit = null)
        {
            Exception failure = null;
            var invoker = IQAppDomain._invoker;
            var thread = new Thread(() =>
            {
                try
                {
                    IQAppDomain._invoker = null;
                    IQAppDomain.Register();
                    body();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                finally
                {
                    // The invoker's control lives on this thread, which ends here: others get theirs back.
                    IQAppDomain._invoker = invoker;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(limit ?? Timeout.InfiniteTimeSpan))
            {
                thread.Abort();
                thread.Join();
                throw new TimeoutException("the STA thread did not finish within " + limit.Value);
            }
            if (failure != null)
            {
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }
    }
}
