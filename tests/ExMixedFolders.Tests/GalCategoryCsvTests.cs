using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;
using OpenXMLExcel;
using Xunit;

namespace ExMixedFolders.Tests
{
    // J7-J9: GAL, CATEGORY and CSV jobs run by the service (started as OnStart starts it, behind the licence check)
    // against the Exchange stand-in's store in a temp folder. Runs with MONO_IOMAP=all.
    public class GalCategoryCsvTests : IDisposable
    {
        // a tenant and store of this test process alone (other runs of the tests share the machine)
        static readonly string Tenant = "Tests009-" + System.Diagnostics.Process.GetCurrentProcess().Id;
        const string Domain = "example.com";
        readonly string store = Path.Combine(Path.GetTempPath(), "ExMixedFolders.Tests009." + Guid.NewGuid().ToString("N"));
        readonly string data = ExMixedFoldersService.GetDataPath(Tenant);
        readonly TestService service = new TestService();
        bool started;

        class TestService : ExMixedFoldersService
        {
            public void Start() { ServiceName = Tenant; OnStart(new string[0]); }
            public void Stop() { OnStop(); }
        }

        public GalCategoryCsvTests()
        {
            Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_DIR", store);
            foreach (string file in Directory.GetFiles(data))
                File.Delete(file);
        }

        public void Dispose()
        {
            if (started)
            {
                service.Stop();
                System.Threading.Thread.Sleep(1500);   // the monitoring loop (1 s ticks) ends before the next test's service starts
            }
            Directory.Delete(store, true);
            Directory.Delete(data, true);
        }

        // a mailbox of the store and a service connection file for it
        ExchangeService Mailbox(string user)
        {
            Directory.CreateDirectory(Path.Combine(store, user + "@" + Domain));
            var account = new ExchangeServiceAcc { Serviceid = user, Serviceurl = "http://localhost/EWS/Exchange.asmx", Domain = Domain, Username = user, MailAddress = user + "@" + Domain, Password = ExchangeServiceAcc.EncryptMessage("pw", "service1@exchangeserver1"), Requested_server_version = (int)ExchangeVersion.Exchange2013_SP1, Autodiscover = "False", UseImpersonation = "False" };
            using (var writer = new StreamWriter(Path.Combine(data, user + ".service.settings.conf")))
                new XmlSerializer(typeof(ExchangeServiceAcc)).Serialize(writer, account);
            return new ExchangeService(ExchangeVersion.Exchange2013_SP1) { Credentials = new WebCredentials(user, "pw", Domain), Url = new Uri(account.Serviceurl) };
        }

        void Job(string id, Action<MixJob> set)
        {
            var job = new MixJob { SMixJobID = id };
            set(job);
            using (var writer = new StreamWriter(Path.Combine(data, id + ".job.settings.conf")))
                new XmlSerializer(typeof(MixJob)).Serialize(writer, job);
        }

        // starts the service (what OnStart runs) and waits until its first tick's runs of the jobs have ended
        MixJob Start(string id)
        {
            started = true;
            service.Start();
            System.Threading.Thread.Sleep(1500);
            var running = (List<MixJob>)typeof(ExMixedFoldersService).GetField("LRdXi9NCV7", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
            for (int i = 0; i < 600 && running.Count > 0; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Empty(running);
            return service.mixJobs.Single(j => j.SMixJobID == id);
        }

        static List<Item> Items(ExchangeService mailbox, WellKnownFolderName folder)
        {
            var view = new ItemView(100) { PropertySet = new PropertySet(BasePropertySet.FirstClassProperties) };
            return mailbox.FindItems(folder, view).Items.ToList();
        }

        string ServiceLog()
        {
            return File.ReadAllText(Path.Combine(data, "service.log"));
        }

        static void Categories(ExchangeService mailbox, string name, string mappings)
        {
            new UserConfiguration(mailbox) { XmlData = Encoding.UTF8.GetBytes("<ExMixedFolders>" + mappings + "</ExMixedFolders>") }.Save(name, WellKnownFolderName.Calendar);
        }

        static IEnumerable<string> Appointments(ExchangeService mailbox)
        {
            return Items(mailbox, WellKnownFolderName.Calendar).Cast<Appointment>().Select(a => a.Subject + "/" + a.Location + "/" + a.Start.ToString("dd HH:mm")).OrderBy(a => a);
        }

        [Fact]
        public void GalJobMakesContactsAndAGroupAndFollowsTheGroupsMembers()
        {
            ExchangeService target = Mailbox("gal");
            ExchangeService list = Mailbox("admin");
            list.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, "~addresslist");
            foreach (string name in new[] { "Dennis Berg", "Debora Lang" })
            {
                var c = new Contact(list) { DisplayName = name, GivenName = name.Split(' ')[0], Surname = name.Split(' ')[1] };
                c.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(name.Split(' ')[0].ToLower() + "@" + Domain);
                c.CompanyName = "Old Co";
                c.PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry { Street = "Main St 1", City = "Berlin", State = "", CountryOrRegion = "" };
                c.Save(WellKnownFolderName.Contacts);
            }
            var group = new ContactGroup(list) { DisplayName = "Dev Team", FileAs = "devteam@" + Domain };
            group.Members.Add(new GroupMember("dennis@" + Domain));
            group.Members.Add(new GroupMember("debora@" + Domain));
            group.Save(WellKnownFolderName.Contacts);
            // as the window's add handler writes a GAL job: its one connection is Servicename2; default address options
            Job("gal1", j => { j.IsGAL = true; j.Direction = (int)MixJob.SyncDirection.TwoWays; j.Servicename2 = "gal"; j.FolderUniqueId2 = ((int)WellKnownFolderName.Contacts).ToString(); });

            MixJob job = Start("gal1");

            List<Item> items = Items(target, WellKnownFolderName.Contacts);
            Assert.Equal(new[] { "Debora Lang", "Dennis Berg" }, items.OfType<Contact>().Select(c => c.DisplayName).OrderBy(n => n));
            Assert.Equal(new[] { "debora@" + Domain, "dennis@" + Domain }, items.OfType<Contact>().Select(c => c.EmailAddresses[EmailAddressKey.EmailAddress1].Address).OrderBy(a => a));
            ContactGroup made = ContactGroup.Bind(target, items.OfType<ContactGroup>().Single().Id, new PropertySet(ContactGroupSchema.DisplayName, ContactGroupSchema.Members));
            Assert.Equal("Dev Team", made.DisplayName);
            Assert.Equal(new[] { "debora@" + Domain, "dennis@" + Domain }, made.Members.Select(m => m.AddressInformation.Address).OrderBy(a => a));

            // Debora leaves the group: the group in folder 2 follows, her contact stays (the job deletes nothing)
            group.Members.Clear();
            group.Members.Add(new GroupMember("dennis@" + Domain));
            group.Update(ConflictResolutionMode.AlwaysOverwrite);
            // and her company changes; her address, with an empty state, is the same
            Contact debora = list.FindItems(WellKnownFolderName.Contacts, new ItemView(10)).Items.OfType<Contact>().Single(c => c.DisplayName == "Debora Lang");
            debora.CompanyName = "New Co";
            debora.Update(ConflictResolutionMode.AlwaysOverwrite);
            service.RunJob(job);   // the timer's next run is a minute away

            items = Items(target, WellKnownFolderName.Contacts);
            Assert.Equal(new[] { "dennis@" + Domain }, ContactGroup.Bind(target, items.OfType<ContactGroup>().Single().Id, new PropertySet(ContactGroupSchema.Members)).Members.Select(m => m.AddressInformation.Address));
            Assert.Equal(new[] { "New Co", "Old Co" }, items.OfType<Contact>().Select(c => c.CompanyName).OrderBy(c => c));
        }

        [Fact]
        public void CategoryJobMergesTheCategoriesOfMailbox1IntoMailbox2()
        {
            Categories(Mailbox("anna"), "cat1", "<folderMapping ItemIDmapping='a' categoryName='Red team' categoryColor='1' /><folderMapping ItemIDmapping='b' categoryName='Blue' categoryColor='7' />");
            ExchangeService two = Mailbox("ben");
            Categories(two, "cat1", "<folderMapping ItemIDmapping='b' categoryName='Old blue' categoryColor='3' /><folderMapping ItemIDmapping='c' categoryName='Own' categoryColor='5' />");
            Job("cat1", j => { j.IsCategorySync = true; j.JobType = MixJob.SyncType.CATEGORY; j.Servicename1 = "anna"; j.Servicename2 = "ben"; });

            Start("cat1");

            var merged = System.Xml.Linq.XDocument.Parse(Encoding.UTF8.GetString(UserConfiguration.Bind(two, "cat1", WellKnownFolderName.Calendar, UserConfigurationProperties.XmlData).XmlData).TrimStart('\uFEFF'));
            Assert.Equal(new[] { "a Red team 1", "b Blue 7", "c Own 5" }, merged.Root.Elements("folderMapping")
                .Select(m => (string)m.Attribute("ItemIDmapping") + " " + (string)m.Attribute("categoryName") + " " + (string)m.Attribute("categoryColor")).OrderBy(m => m));
        }

        [Fact]
        public void CsvJobCreatesUpdatesAndDeletesAppointmentsAndAnXlsxGivesTheSameItems()
        {
            ExchangeService csv = Mailbox("csv"), xlsx = Mailbox("xlsx");
            var rows = new List<List<string>> { new List<string> { "1", "Kick-off", "Room 1", "2027-01-04 09:00", "2027-01-04 10:00" },
                new List<string> { "2", "Review", "Room 2", "2027-01-05 09:00", "2027-01-05 10:00" }, new List<string> { "3", "Retro", "Room 3", "2027-01-06 14:00", "2027-01-06 15:00" } };
            var sheet = new SLExcelUtility.SLExcelData { Headers = new List<string> { "autodetectionsettings", "SUBJECT", "LOCATION", "START", "END" }, DataRows = rows };
            string csvFile = Path.Combine(store, "import.csv"), xlsxFile = Path.Combine(store, "import.xlsx");
            File.WriteAllLines(csvFile, new[] { string.Join(";", sheet.Headers) }.Concat(rows.Select(r => string.Join(";", r))));
            File.WriteAllBytes(xlsxFile, new SLExcelUtility.SLExcelWriter().GenerateExcel(sheet));
            foreach (var side in new[] { Tuple.Create("csv", csv, csvFile), Tuple.Create("xlsx", xlsx, xlsxFile) })
                Job(side.Item1, j => { j.JobType = MixJob.SyncType.CSV; j.Servicename1 = j.Servicename2 = side.Item1; j.DefaultItemType = "IPF.Appointment"; j.ImportFile = side.Item3; j.CSVDeleteItems = true;
                    j.FolderUniqueId2 = Folder.Bind(side.Item2, WellKnownFolderName.Calendar).Id.UniqueId; });

            MixJob job = Start("csv");

            var expected = new[] { "Kick-off/Room 1/04 09:00", "Retro/Room 3/06 14:00", "Review/Room 2/05 09:00" };
            Assert.Equal(expected, Appointments(csv));
            Assert.Equal(expected, Appointments(xlsx));

            // line 2 removed, line 3 changed
            File.WriteAllLines(csvFile, new[] { string.Join(";", sheet.Headers), string.Join(";", rows[0]), "3;Retro;Room 9;2027-01-06 16:00;2027-01-06 17:00" });
            File.SetLastWriteTimeUtc(csvFile, DateTime.UtcNow.AddMinutes(1));
            service.RunJob(job);   // the timer's next run is a minute away

            Assert.Equal(new[] { "Kick-off/Room 1/04 09:00", "Retro/Room 9/06 16:00" }, Appointments(csv));
            Assert.Single(Items(csv, WellKnownFolderName.DeletedItems));
        }

        [Fact]
        public void CsvContactsAreUpdatedExceptLinesWhoseLogicIsAdd()
        {
            ExchangeService csv = Mailbox("csv");
            string file = Path.Combine(store, "contacts.csv");
            string header = "autodetectionsettings;autodetectionlogic;GIVENNAME;SURNAME;BUSINESSADRESSCITY;HOMEADRESSZIPCODE";
            File.WriteAllLines(file, new[] { header, "k1;add;Ann;Smith;Berlin;10115", "k2;;Bob;Jones;Paris;75001" });
            Job("contacts", j => { j.JobType = MixJob.SyncType.CSV; j.Servicename1 = j.Servicename2 = "csv"; j.DefaultItemType = "IPF.Contact"; j.ImportFile = file;
                j.FolderUniqueId2 = Folder.Bind(csv, WellKnownFolderName.Contacts).Id.UniqueId; });
            MixJob job = Start("contacts");

            File.WriteAllLines(file, new[] { header, "k1;add;Anna;Smith;Rome;00118", "k2;;Bobby;Jones;Lyon;69001" });
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
            service.RunJob(job);

            Assert.Equal(new[] { "Ann Berlin 10115", "Bobby Lyon 69001" }, Items(csv, WellKnownFolderName.Contacts)
                .Select(i => Contact.Bind(csv, i.Id)).Select(c => c.GivenName + " " + c.PhysicalAddresses[PhysicalAddressKey.Business].City + " " + c.PhysicalAddresses[PhysicalAddressKey.Home].PostalCode).OrderBy(c => c));
        }

        [Fact]
        public void MissingFileMalformedLineAndEmptyAddressListAreLoggedAndChangeNothing()
        {
            ExchangeService csv = Mailbox("csv"), gal = Mailbox("gal");
            string calendar = Folder.Bind(csv, WellKnownFolderName.Calendar).Id.UniqueId;
            string malformed = Path.Combine(store, "malformed.csv");
            File.WriteAllLines(malformed, new[] { "autodetectionsettings;SUBJECT;START;END", "1;Kick-off;2027-01-04 09:00;2027-01-04 10:00", "2;Review;2027-01-05 09:00;2027-01-05 10:00;extra" });
            var kept = new Appointment(csv) { Subject = "Kept", Start = DateTime.Now, End = DateTime.Now.AddHours(1) };
            kept.SetExtendedProperty(new ExProperties().CSVLinkID, "9");
            kept.Save(WellKnownFolderName.Calendar);
            Job("missing", j => { j.JobType = MixJob.SyncType.CSV; j.Servicename1 = j.Servicename2 = "csv"; j.DefaultItemType = "IPF.Appointment"; j.ImportFile = Path.Combine(store, "none.csv"); j.CSVDeleteItems = true; j.FolderUniqueId2 = calendar; });
            Job("malformed", j => { j.JobType = MixJob.SyncType.CSV; j.Servicename1 = j.Servicename2 = "csv"; j.DefaultItemType = "IPF.Appointment"; j.ImportFile = malformed; j.CSVDeleteItems = true; j.FolderUniqueId2 = calendar; });
            Job("emptygal", j => { j.IsGAL = true; j.Servicename2 = "gal"; j.FolderUniqueId2 = ((int)WellKnownFolderName.Contacts).ToString(); });

            Start("missing");

            string log = ServiceLog();
            Assert.Contains("INFO", log.Split('\n').Single(l => l.Contains("missing: Exception in Import CSV")));
            Assert.Contains("ERROR", log.Split('\n').Single(l => l.Contains("malformed: Exception in Import CSV")));
            Assert.Contains(Appointments(csv), a => a.StartsWith("Kept/"));
            Assert.Contains("emptygal: Anzahl Mitglieder nach den AssistenzEnumerator Mitglier sind: 0", log);
            Assert.Empty(Items(gal, WellKnownFolderName.Contacts));
        }
    }
}
