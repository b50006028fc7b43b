using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

namespace ExMixedFolders.Tests
{
    // J4: MIX jobs run by the service behind the licence check (what OnStart runs), in a tenant of their own, with
    // the job and accounts written the way the window writes them and two mailboxes in the Exchange stand-in's store.
    public class MixJobTests : IDisposable
    {
        // a tenant and a store of this test process alone (another run of the tests may share the machine)
        static readonly string Tenant = "Tests004Mix" + Process.GetCurrentProcess().Id;
        /// <summary>
        /// The tests write job and connection files here, and the tenant's service reads them from
        /// here.
        /// </summary>
        static readonly string Data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExMixedFolders", Tenant);
        /// <summary>
        /// A named string property in the Common set. The copy must carry it along with the item's
        /// own fields.
        /// </summary>
        static readonly ExtendedPropertyDefinition LinkName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Common, 0x8586, MapiPropertyType.String);
        readonly string store = Path.Combine(Path.GetTempPath(), "ExMixedFolders." + Tenant + ".store");
        readonly TestService service = new TestService();
        readonly ExchangeService alice, bob;
        bool started;

        class TestService : ExMixedFoldersService
        {
            public void Start() { ServiceName = Tenant; OnStart(new string[0]); }
            public void Stop() { OnStop(); }
        }

        public MixJobTests()
        {
            // Anything left by an earlier run with the same process id is removed, so both
            // directories start empty.
            foreach (string dir in new[] { Data, store })
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
            }
            // Set before the mailboxes are made, so their ExchangeService calls go to this test's
            // store.
            Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_DIR", store);
            alice = Mailbox("alice@example.com");
            bob = Mailbox("bob@example.com");
        }

        public void Dispose()
        {
            if (started)
            {
                service.Stop();
                Thread.Sleep(1500); // the monitoring loop (1 s ticks) ends before the next test's service starts
            }
            foreach (string dir in new[] { Data, store })
                Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes the connection file named by the address, which WriteJob uses as Servicename1 and
        /// Servicename2.
        /// </summary>
        ExchangeService Mailbox(string mail)
        {
            Directory.CreateDirectory(Path.Combine(store, mail));
            var account = new ExchangeServiceAcc
            {
                Serviceid = mail, Serviceurl = "http://localhost/EWS/Exchange.asmx", MailAddress = mail, Username = mail,
                Password = ExchangeServiceAcc.EncryptMessage("secret", "service1@exchangeserver1"), Requested_server_version = 4
            };
            using (var writer = new StreamWriter(Path.Combine(Data, mail + ".service.settings.conf")))
                new XmlSerializer(typeof(ExchangeServiceAcc)).Serialize(writer, account);
            return new ExchangeService(ExchangeVersion.Exchange2013) { Url = new Uri(account.Serviceurl), Credentials = new WebCredentials(mail, "secret") };
        }

        static Folder NewFolder(ExchangeService service, string name, FolderId parent = null)
        {
            var folder = new Folder(service) { DisplayName = name };
            // Without a parent, the folder goes directly under the message folder root.
            folder.Save(parent ?? new FolderId(WellKnownFolderName.MsgFolderRoot));
            return folder;
        }

        static Contact NewContact(ExchangeService service, FolderId folder, string givenName)
        {
            var contact = new Contact(service) { GivenName = givenName, Surname = "Smith", FileAs = "Smith, " + givenName };
            contact.Save(folder);
            return contact;
        }

        /// <summary>
        /// The paths are "alice/&lt;id&gt;" and "bob/&lt;id&gt;" or "Public/&lt;id&gt;", which the
        /// errors log quotes. The job is returned so that a caller can change it and write it
        /// again.
        /// </summary>
        static MixJob WriteJob(string id, Folder folder1, Folder folder2, MixJob.SyncDirection direction, bool subfolders = false, bool paused = false, bool public2 = false, string mailbox1 = "alice@example.com")
        {
            var job = new MixJob
            {
                SMixJobID = id, JobType = MixJob.SyncType.MIX, Servicename1 = mailbox1, Servicename2 = "bob@example.com",
                Mailbox1 = mailbox1, Mailbox2 = "bob@example.com", FolderPath1 = mailbox1.Split('@')[0] + "/" + id,
                FolderPath2 = (public2 ? "Public/" : "bob/") + id, FolderUniqueId1 = folder1.Id.UniqueId, FolderUniqueId2 = folder2.Id.UniqueId,
                Folder1_valid = true, Folder2_valid = true, Direction = (int)direction, SyncSubfolders = subfolders, Paused = paused
            };
            using (var writer = new StreamWriter(Path.Combine(Data, id + ".job.settings.conf")))
                new XmlSerializer(typeof(MixJob)).Serialize(writer, job);
            return job;
        }

        static bool WaitFor(Func<bool> condition)
        {
            // Waits at most 200 × 100 ms = 20 s. The last call checks once more, so a condition
            // met at the end still counts.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        // the service as OnStart starts it (the accounts, no job yet)
        void Start()
        {
            started = true;
            service.Start();
        }

        // the job files written since are loaded as the loop loads them and run once; the timer's first tick (1 s after
        // the start) has passed, its next one is a minute away, so the test runs the jobs itself
        MixJob[] Load(params string[] ids)
        {
            // 1.5 s lets the first tick (1 s after the start) pass before the files written since
            // are loaded.
            Thread.Sleep(1500);
            service.ReloadJobs();
            MixJob[] jobs = ids.Select(id => service.mixJobs.Single(j => j.SMixJobID == id)).ToArray();
            // Paused jobs are loaded but not run, since Run would expect a new LastSyncTime.
            foreach (MixJob job in jobs.Where(j => !j.Paused))
                Run(job);
            return jobs;
        }

        // one more run of the job through the service's dispatch (the timer's next run is a minute away)
        void Run(MixJob job)
        {
            DateTime last = job.LastSyncTime;
            service.RunJob(job);
            // A run that returned without syncing leaves LastSyncTime as it was and fails here.
            Assert.NotEqual(last, job.LastSyncTime);
        }

        // the job loop's tick, as the timer calls it (the timer's next one is a minute away); waits for the runs it started
        void Tick(ExMixedFoldersService on = null)
        {
            on = on ?? service;
            // TimerTick is invoked through reflection with a null state, so the name must match
            // the service's method.
            typeof(ExMixedFoldersService).GetMethod("TimerTick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(on, new object[] { null });
            // The same private list as in GalCategoryCsvTests; the tick only starts runs, so the
            // wait covers them.
            var running = (System.Collections.Generic.List<MixJob>)typeof(ExMixedFoldersService).GetField("LRdXi9NCV7", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(on);
            Assert.True(WaitFor(() => running.Count == 0));
        }

        static string[] Names(ExchangeService service, Folder folder)
        {
            return Items(service, folder).OfType<Contact>().Select(c => c.GivenName).OrderBy(n => n).ToArray();
        }

        static Contact Rename(Contact contact, string givenName)
        {
            contact.GivenName = givenName;
            contact.Update(ConflictResolutionMode.AlwaysOverwrite);
            return contact;
        }

        static string Errors()
        {
            string file = Path.Combine(Data, "errors.log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        static Item[] Items(ExchangeService service, Folder folder)
        {
            // Each item is bound again with LinkName, so its ExtendedProperties holds the value to
            // compare.
            return service.FindItems(folder.Id, new ItemView(100)).Items
                .Select(i => Item.Bind(service, i.Id, new PropertySet(BasePropertySet.FirstClassProperties, LinkName))).ToArray();
        }

        [Fact]
        public void MixJobCopiesItemsOnceWithTheirPropertiesAndKeepsThemInStep()
        {
            Start();
            Folder f1 = NewFolder(alice, "Mixed"), f2 = NewFolder(bob, "Mixed");
            Contact contact = NewContact(alice, f1.Id, "Ann");
            DateTime start = DateTime.Today.AddDays(1).AddHours(9);
            var appointment = new Appointment(alice) { Subject = "Review", Location = "Room 1", Start = start, End = start.AddHours(1) };
            appointment.SetExtendedProperty(LinkName, "Ann Smith");
            appointment.Save(f1.Id, SendInvitationsMode.SendToNone);
            var mail = new EmailMessage(alice) { Subject = "Hello", Body = new MessageBody("Hi Bob") };
            mail.Save(f1.Id);
            WriteJob("Mix1", f1, f2, MixJob.SyncDirection.LeftToRight);

            MixJob job = Load("Mix1")[0];
            // Load has already run the job once. A second run must not copy again, so three items
            // remain.
            Run(job);

            Item[] copies = Items(bob, f2);
            Assert.Equal(3, copies.Length);
            Assert.Equal("Ann", copies.OfType<Contact>().Single().GivenName);
            Appointment copy = copies.OfType<Appointment>().Single();
            Assert.Equal(new object[] { "Review", "Room 1", start, "Ann Smith" }, new object[] { copy.Subject, copy.Location, copy.Start, copy.ExtendedProperties.Single(p => p.PropertyDefinition.Id == 0x8586).Value });
            Assert.Equal("Hello", copies.OfType<EmailMessage>().Single().Subject);

            contact.GivenName = "Anna";
            contact.Update(ConflictResolutionMode.AlwaysOverwrite);
            appointment.SetExtendedProperty(LinkName, "Anna Smith");
            appointment.Update(ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
            // Hard deleting the source item must remove its copy at the next run.
            mail.Delete(DeleteMode.HardDelete);
            Run(job);

            copies = Items(bob, f2);
            Assert.Equal(2, copies.Length);
            Assert.Equal("Anna", copies.OfType<Contact>().Single().GivenName);
            Assert.Equal("Anna Smith", copies.OfType<Appointment>().Single().ExtendedProperties.Single(p => p.PropertyDefinition.Id == 0x8586).Value);
            Assert.Empty(copies.OfType<EmailMessage>());
        }
        [Fact]
        public void DirectionSaysWhichWayChangesGoAndFolder1WinsAConflict()
        {
            Start();
            Folder back1 = NewFolder(alice, "Back"), back2 = NewFolder(bob, "Back"), both1 = NewFolder(alice, "Both"), both2 = NewFolder(bob, "Both");
            NewContact(alice, back1.Id, "Left");
            NewContact(bob, back2.Id, "Right");
            Contact one = NewContact(alice, both1.Id, "One"), two = NewContact(bob, both2.Id, "Two");
            // RightToLeft brings Right to folder 1 and takes nothing back to folder 2.
            WriteJob("Back", back1, back2, MixJob.SyncDirection.RightToLeft);
            WriteJob("Both", both1, both2, MixJob.SyncDirection.TwoWays);
            MixJob[] jobs = Load("Back", "Both");
            Run(jobs[0]);
            Run(jobs[1]);

            Assert.Equal(new[] { "Left", "Right" }, Names(alice, back1));
            Assert.Equal(new[] { "Right" }, Names(bob, back2));
            Assert.Equal(new[] { "One", "Two" }, Names(alice, both1));
            Assert.Equal(new[] { "One", "Two" }, Names(bob, both2));

            Rename(one, "One+");
            Rename(two, "Two+");
            Run(jobs[1]);
            Assert.Equal(new[] { "One+", "Two+" }, Names(alice, both1));
            Assert.Equal(new[] { "One+", "Two+" }, Names(bob, both2));

            // the same contact changed on both sides: folder 1 goes first, its change stands on both sides
            Rename(one, "Alice's");
            // Bob's copy is found by the name the last run gave it.
            Rename(Items(bob, both2).OfType<Contact>().Single(c => c.GivenName == "One+"), "Bob's");
            Run(jobs[1]);
            Assert.Equal(new[] { "Alice's", "Two+" }, Names(alice, both1));
            Assert.Equal(new[] { "Alice's", "Two+" }, Names(bob, both2));
        }

        [Fact]
        public void SubfoldersAreCreatedSynchronisedByTheirSubJobsRenamedAndDropped()
        {
            Start();
            Folder tree1 = NewFolder(alice, "Tree"), tree2 = NewFolder(bob, "Tree");
            Folder sub = NewFolder(alice, "Sub", tree1.Id);
            NewContact(alice, sub.Id, "Deep");
            WriteJob("Tree", tree1, tree2, MixJob.SyncDirection.LeftToRight, subfolders: true);
            MixJob job = Load("Tree")[0];

            MixJob subjob = null;
            Assert.True(WaitFor(() => (subjob = service.subfolderJobs.FirstOrDefault()) != null));
            Run(subjob);
            Folder copy = bob.FindFolders(tree2.Id, new FolderView(10)).Folders.Single();
            Assert.Equal("Sub", copy.DisplayName);
            Assert.Equal(new[] { "Deep" }, Names(bob, copy));
            Assert.Equal(new[] { "alice/Tree/Sub", "bob/Tree/Sub" }, new[] { subjob.FolderPath1, subjob.FolderPath2 });
            // The service writes a SlideChanges_<job id>.svg into the data folder, naming the
            // sub-job's folder path.
            Assert.Contains("alice/Tree/Sub", File.ReadAllText(Path.Combine(Data, "SlideChanges_Tree.svg")));

            sub.DisplayName = "Renamed";
            sub.Update();
            Run(job);
            Assert.Equal("Renamed", bob.FindFolders(tree2.Id, new FolderView(10)).Folders.Single().DisplayName);

            // one slot: the tick starts Tree, its sub-job waits; Tree's run finds the subfolder deleted and drops the
            // sub-job, which then never runs nor comes back into the service's database
            DateTime ran = subjob.LastSyncTime;
            // The deletion happens after the last sub-job run, so its LastSyncTime recorded above
            // must stay as it is.
            sub.Delete(DeleteMode.HardDelete);
            // MaxDegreeOfParallelism is static, so it stays at 1 for the tests that run after this
            // one in the same process.
            ExMixedFoldersService.MaxDegreeOfParallelism = 1;
            Tick();
            Assert.True(WaitFor(() => service.subfolderJobs.Count == 0));
            // 3 s is longer than a tick, so a sub-job still queued would have run by then.
            Thread.Sleep(3000);
            Assert.Equal(ran, subjob.LastSyncTime);
            Assert.Empty(new C.SQLExecutor(Tenant).GetList("Tree"));
        }

        [Fact]
        public void ACopyOfATwoWaySubfolderRenamedTwiceIsMirroredBothTimes()
        {
            Start();
            Folder tree1 = NewFolder(alice, "Both"), tree2 = NewFolder(bob, "Both");
            Folder sub = NewFolder(alice, "Sub", tree1.Id);
            WriteJob("Both", tree1, tree2, MixJob.SyncDirection.TwoWays, subfolders: true);
            MixJob job = Load("Both")[0];
            MixJob subjob = null;
            Assert.True(WaitFor(() => (subjob = service.subfolderJobs.FirstOrDefault()) != null));
            Run(subjob);
            foreach (string name in new[] { "B", "C" })
            {
                // The copy is renamed in bob's folder; each rename has to reach alice's folder on
                // the next run of the main job.
                Folder copy = bob.FindFolders(tree2.Id, new FolderView(10)).Folders.Single();
                copy.DisplayName = name;
                copy.Update();
                Run(job);
                Assert.Equal(name, alice.FindFolders(tree1.Id, new FolderView(10)).Folders.Single().DisplayName);
                Assert.Equal(name, bob.FindFolders(tree2.Id, new FolderView(10)).Folders.Single().DisplayName);
            }
        }

        [Fact]
        public void ADeletedCopyComesBackAMissingFolderIsAnErrorAPausedJobWaits()
        {
            Start();
            Folder src = NewFolder(alice, "Src"), dst = NewFolder(bob, "Dst"), gone = NewFolder(alice, "Gone"), wait1 = NewFolder(alice, "Wait"), wait2 = NewFolder(bob, "Wait");
            Contact kept = NewContact(alice, src.Id, "Kept");
            NewContact(alice, gone.Id, "Lost");
            NewContact(alice, wait1.Id, "Waiting");
            WriteJob("Copy", src, dst, MixJob.SyncDirection.LeftToRight);
            WriteJob("Gone", gone, dst, MixJob.SyncDirection.LeftToRight);
            WriteJob("Wait", wait1, wait2, MixJob.SyncDirection.LeftToRight, paused: true);
            // Gone's folder 1 is deleted before any run, and Load leaves Gone out, so only the
            // explicit RunJob below runs it.
            gone.Delete(DeleteMode.HardDelete);
            MixJob[] jobs = Load("Copy", "Wait");

            // Deleting the copy and renaming the source leads the next run to bring the copy back
            // with the new name.
            Items(bob, dst).Single().Delete(DeleteMode.HardDelete);
            Rename(kept, "Kept again");
            Run(jobs[0]);
            Assert.Equal(new[] { "Kept again" }, Names(bob, dst));

            // RunJob is called directly, since a run that stops at the missing folder sets no new
            // LastSyncTime.
            service.RunJob(service.mixJobs.Single(j => j.SMixJobID == "Gone"));
            Assert.Contains("Gone: Folder of the job not found (alice/Gone / bob/Gone)", Errors());

            // A paused job copies nothing even when it is run by hand.
            service.RunJob(jobs[1]);
            Assert.Empty(Items(bob, wait2));
        }

        [Fact]
        public void ItemsFoundByTheirSearchKeyAreLinkedOnceAndTheSourceIsLeftAlone()
        {
            Start();
            Folder f1 = NewFolder(alice, "Twins"), f2 = NewFolder(bob, "Twins");
            // A random key, the same value on both sides, in the extended property 0x300B.
            byte[] key = Guid.NewGuid().ToByteArray();
            foreach (var side in new[] { Tuple.Create(alice, f1), Tuple.Create(bob, f2) })
            {
                var twin = new Contact(side.Item1) { GivenName = "Twin", Surname = "Smith", FileAs = "Smith, Twin" };
                twin.SetExtendedProperty(new ExtendedPropertyDefinition(0x300B, MapiPropertyType.Binary), key);
                twin.Save(side.Item2.Id);
            }
            WriteJob("Twins", f1, f2, MixJob.SyncDirection.LeftToRight);
            MixJob job = Load("Twins")[0];

            // The contact is renamed after the link was made, so the run below has to update bob's
            // twin and not add a second contact.
            ItemId id = Rename((Contact)Items(alice, f1).Single(), "Twin+").Id;
            Run(job);
            Assert.Equal(new[] { "Twin+" }, Names(bob, f2));
            // the job (one way) does not write to the source again after it linked it
            Assert.Equal(id.ChangeKey, Item.Bind(alice, id, PropertySet.IdOnly).Id.ChangeKey);
        }

        [Fact]
        public void EveryDueJobOfATickRunsThoughThereAreMoreJobsThanParallelSlots()
        {
            // the shipped settings run two jobs at a time; the timer's first tick hands on all three
            Folder[] folders = new[] { "First", "Second", "Third" }.Select(name => NewFolder(alice, name)).ToArray();
            // All jobs are written before Start, so the first tick finds three due jobs and more
            // than the two slots.
            Folder[] copies = new[] { "First", "Second", "Third" }.Select(name => NewFolder(bob, name)).ToArray();
            for (int i = 0; i < 3; i++)
            {
                NewContact(alice, folders[i].Id, folders[i].DisplayName);
                WriteJob(folders[i].DisplayName, folders[i], copies[i], MixJob.SyncDirection.LeftToRight);
            }
            // Only the timer's ticks run them here; each wait is bounded at 20 s.
            Start();
            for (int i = 0; i < 3; i++)
                Assert.True(WaitFor(() => Names(bob, copies[i]).Length == 1), folders[i].DisplayName + " never ran");
        }

        [Fact]
        public void ARestartedServiceGoesOnFromTheSyncStateTheJobKeptInItsFile()
        {
            Start();
            Folder f1 = NewFolder(alice, "Kept"), f2 = NewFolder(bob, "Kept");
            NewContact(alice, f1.Id, "Ann");
            WriteJob("Kept", f1, f2, MixJob.SyncDirection.LeftToRight);
            MixJob kept = Load("Kept")[0];
            service.ReloadJobs();   // the service's own write of the job file is no change to reload
            Assert.Same(kept, service.mixJobs.Single(j => j.SMixJobID == "Kept"));
            // An edit on folder 2 of a one-way job. It survives the restart only if the sync state
            // is resumed from the job file and the item is not copied over again.
            Rename(Items(bob, f2).OfType<Contact>().Single(), "Edited in folder 2");
            service.Stop();
            Thread.Sleep(1500);

            var again = new TestService();
            // Taken before the start, so the first tick's run after the restart is later than
            // this.
            DateTime restarted = DateTime.Now;
            again.Start();
            try
            {
                MixJob job = again.mixJobs.Single(j => j.SMixJobID == "Kept");
                Assert.True(WaitFor(() => job.LastSyncTime > restarted));
                Assert.Equal(new[] { "Edited in folder 2" }, Names(bob, f2));
            }
            finally
            {
                again.Stop();
            }
        }

        [Fact]
        public void AContactIsCopiedWithItsNamesIntoAPublicFolder()
        {
            Start();
            // The folder 2 is under the public folders root, and public2 writes its path as
            // "Public/ToPublic".
            Folder f1 = NewFolder(alice, "ToPublic"), f2 = NewFolder(bob, "ToPublic", new FolderId(WellKnownFolderName.PublicFoldersRoot));
            NewContact(alice, f1.Id, "Ann");
            var mail = new EmailMessage(alice) { Subject = "Card" };
            // A contact carried as an item attachment of a mail; it must arrive as an attachment
            // and not as a contact of its own.
            ItemAttachment<Contact> card = mail.Attachments.AddItemAttachment<Contact>();
            card.Name = "Bob";
            card.Item.GivenName = "Bob";
            mail.Save(f1.Id);
            WriteJob("ToPublic", f1, f2, MixJob.SyncDirection.LeftToRight, public2: true);
            Load("ToPublic");
            Assert.Equal(new[] { "Ann" }, Names(bob, f2));
            var copy = (ItemAttachment)Items(bob, f2).OfType<EmailMessage>().Single().Attachments.Single();
            copy.Load();
            Assert.Equal("Bob", ((Contact)copy.Item).GivenName);
        }

        [Fact]
        public void ARunThatFindsFolder2GoneSyncsNothingAndTheItemsArriveOnceTheJobNamesANewFolder()
        {
            Start();
            Folder f1 = NewFolder(alice, "Moved"), gone = NewFolder(bob, "Gone");
            NewContact(alice, f1.Id, "Early");
            WriteJob("Moved", f1, gone, MixJob.SyncDirection.LeftToRight, subfolders: true);
            gone.Delete(DeleteMode.HardDelete);
            Thread.Sleep(1500);
            service.ReloadJobs();
            // The run with folder 2 gone must copy nothing; Early arrives only after the job names
            // the new folder.
            service.RunJob(service.mixJobs.Single(j => j.SMixJobID == "Moved"));

            // the window's folder browser points folder 2 at a new folder in the job file it loaded
            Folder f2 = NewFolder(bob, "Moved");
            string file = Path.Combine(Data, "Moved.job.settings.conf");
            MixJob edited;
            using (var reader = new StreamReader(file))
                edited = (MixJob)new XmlSerializer(typeof(MixJob)).Deserialize(reader);
            edited.FolderUniqueId2 = f2.Id.UniqueId;
            // Cleared together with the new id, as the window's folder browser writes them.
            edited.LastFolderName2 = "";
            using (var writer = new StreamWriter(file))
                new XmlSerializer(typeof(MixJob)).Serialize(writer, edited);
            NewContact(alice, f1.Id, "Late");
            Load("Moved");
            Assert.Equal(new[] { "Early", "Late" }, Names(bob, f2));
        }

        [Fact]
        public void AFolderDeletedOnOneSideOfASyncedTwoWayJobIsDeletedOnTheOtherOnceWhereTheJobAllowsIt()
        {
            Folder gone1 = NewFolder(alice, "Gone"), copy2 = NewFolder(bob, "Gone"), kept1 = NewFolder(alice, "Kept"), kept2 = NewFolder(bob, "Kept");
            Folder new1 = NewFolder(alice, "New"), new2 = NewFolder(bob, "New"), back1 = NewFolder(alice, "Back"), back2 = NewFolder(bob, "Back");
            NewContact(alice, NewFolder(alice, "Sub", gone1.Id).Id, "Deep");
            NewContact(alice, NewFolder(alice, "Sub", kept1.Id).Id, "Keep");
            NewContact(alice, back1.Id, "Bea");
            WriteJob("Back", back1, back2, MixJob.SyncDirection.TwoWays);
            WriteJob("Gone", gone1, copy2, MixJob.SyncDirection.TwoWays, subfolders: true);
            MixJob kept = WriteJob("Kept", kept1, kept2, MixJob.SyncDirection.TwoWays, subfolders: true);
            // The flag is changed after WriteJob wrote the file, so the file is written again.
            kept.DontAllowDelete2 = true;
            using (var writer = new StreamWriter(Path.Combine(Data, "Kept.job.settings.conf")))
                new XmlSerializer(typeof(MixJob)).Serialize(writer, kept);
            // a new job (no subfolders) whose folder 2 is gone before its first run: its run aborts, its folder 1 stays
            WriteJob("New", new1, new2, MixJob.SyncDirection.TwoWays);
            // Folder 2 of New is deleted before the service starts, so the run aborts and folder 1
            // with Card must stay.
            NewContact(alice, new1.Id, "Card");
            new2.Delete(DeleteMode.HardDelete);
            Start();   // the first tick, a second after the start, syncs Gone, Kept and Back
            MixJob gone = service.mixJobs.Single(j => j.SMixJobID == "Gone");
            // Both must hold before any folder is deleted: New is disabled by its error, and Gone
            // has run once.
            Assert.True(WaitFor(() => service.mixJobs.Single(j => j.SMixJobID == "New").IsErrordisabled && gone.LastSyncTime > DateTime.MinValue));
            Tick();   // the sub-jobs of Sub sync
            MixJob subjob = service.subfolderJobs.Single(j => j.MainJobID == "Gone");
            DateTime ran = subjob.LastSyncTime;
            // New's folder 1 is still under the message folder root.
            Assert.Equal(Folder.Bind(alice, WellKnownFolderName.MsgFolderRoot).Id, Folder.Bind(alice, new1.Id).ParentFolderId);

            gone1.Delete(DeleteMode.HardDelete);
            back2.Delete(DeleteMode.HardDelete);
            Tick();
            Assert.True(gone.IsErrordisabled);
            // Back is two-way and back2 is gone, so alice's back1 is moved to the recoverable
            // deletions folder.
            Assert.Equal(Folder.Bind(alice, WellKnownFolderName.RecoverableItemsDeletions).Id, Folder.Bind(alice, back1.Id).ParentFolderId);
            Assert.DoesNotContain(service.subfolderJobs, j => j.MainJobID == "Gone");
            Tick();
            Assert.Equal(ran, subjob.LastSyncTime);
            Assert.Empty(new C.SQLExecutor(Tenant).GetList("Gone"));
            Assert.Contains("Folder of the job deleted", Errors());

            // the window's Save restarts the service: the deleted copies stay where they are, also after a further tick;
            // Kept, whose folder 1 went while the service was stopped, keeps its folder 2 and drops its sub-job
            service.Stop();
            // 1.5 s lets the monitoring loop end before the second service starts.
            Thread.Sleep(1500);
            kept1.Delete(DeleteMode.HardDelete);
            var again = new TestService();
            again.Start();
            try
            {
                Assert.True(WaitFor(() => again.mixJobs.Single(j => j.SMixJobID == "Gone").IsErrordisabled));
                Tick(again);
                Tick(again);
                // Copies already deleted stay where they are after the restart and two more ticks.
                Assert.Equal(Folder.Bind(bob, WellKnownFolderName.RecoverableItemsDeletions).Id, Folder.Bind(bob, copy2.Id).ParentFolderId);
                Assert.Equal(Folder.Bind(alice, WellKnownFolderName.RecoverableItemsDeletions).Id, Folder.Bind(alice, back1.Id).ParentFolderId);
                Assert.Equal(Folder.Bind(alice, WellKnownFolderName.MsgFolderRoot).Id, Folder.Bind(alice, new1.Id).ParentFolderId);
                Assert.Equal(new[] { "Card" }, Names(alice, new1));
                // Kept forbids deletes on side 2, so kept2 stays under the root although kept1 is
                // gone.
                Assert.Equal(Folder.Bind(bob, WellKnownFolderName.MsgFolderRoot).Id, Folder.Bind(bob, kept2.Id).ParentFolderId);
                Assert.Empty(new C.SQLExecutor(Tenant).GetList("Kept"));
                Assert.DoesNotContain("Error checking folder delete", Errors());
            }
            finally
            {
                again.Stop();
            }
        }

        [Fact]
        public void TwoJobsThatShareAFolderKeepEachItemOnceInEveryFolder()
        {
            ExchangeService carol = Mailbox("carol@example.com");
            Start();
            Folder one = NewFolder(alice, "One"), two = NewFolder(carol, "Two"), hub = NewFolder(bob, "Hub");
            var sides = new[] { Tuple.Create(alice, one), Tuple.Create(carol, two), Tuple.Create(bob, hub) };
            NewContact(alice, one.Id, "Ann");
            NewContact(carol, two.Id, "Ben");
            NewContact(bob, hub.Id, "Cid");
            WriteJob("One", one, hub, MixJob.SyncDirection.TwoWays);
            WriteJob("Two", two, hub, MixJob.SyncDirection.TwoWays, mailbox1: "carol@example.com");
            Thread.Sleep(1500);
            service.ReloadJobs();
            // Items travel one → hub → two over more than one tick; four ticks let every job pass
            // every item.
            for (int i = 0; i < 4; i++)
                Tick();
            foreach (var side in sides)
                Assert.Equal(new[] { "Ann", "Ben", "Cid" }, Names(side.Item1, side.Item2));

            // an edit in one job's folder and a delete in the other's reach all three folders
            Rename(Items(alice, one).OfType<Contact>().Single(c => c.GivenName == "Ann"), "Ann+");
            Items(carol, two).OfType<Contact>().Single(c => c.GivenName == "Ben").Delete(DeleteMode.HardDelete);
            // Three ticks bring the edit and the delete through the hub to all three folders.
            for (int i = 0; i < 3; i++)
                Tick();
            foreach (var side in sides)
                Assert.Equal(new[] { "Ann+", "Cid" }, Names(side.Item1, side.Item2));

            // new items of the shared folder, copied by both jobs side by side (two slots) while another process of the
            // store holds bob's mailbox for 3 s (both read a new item before either links it): each source and its
            // two copies carry one link id, and each job's pair links them by it
            string[] added = { "Dan", "Eve", "Fay", "Gus" };
            // Four new items in the shared folder, so both jobs copy them in the same ticks.
            foreach (string name in added)
                NewContact(bob, hub.Id, name);
            // Needs python3 on the path. It takes a lock on byte 0 of bob's .lock file and holds
            // it for 3 s.
            var busy = Process.Start(new ProcessStartInfo("python3", "-c \"import fcntl, sys, time; f = open(sys.argv[1], 'a'); fcntl.lockf(f, fcntl.LOCK_EX, 1, 0); print(1, flush=True); time.sleep(3)\" " + Path.Combine(store, "bob@example.com", ".lock"))
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits for the printed line, so the ticks start while the lock is held.
            busy.StandardOutput.ReadLine();
            for (int i = 0; i < 3; i++)
                Tick();
            foreach (var side in sides)
                Assert.Equal(new[] { "Ann+", "Cid" }.Concat(added), Names(side.Item1, side.Item2));
            // The link id is a named binary property; source and copies must hold equal bytes.
            var linkId = new ExtendedPropertyDefinition(new Guid("6ED8DA90-450B-101B-98DA-00AA003F1305"), "ExMixedFoldersLinkId", MapiPropertyType.Binary);
            Func<Tuple<ExchangeService, Folder>, string, Item> bind = (side, name) => Item.Bind(side.Item1,
                Items(side.Item1, side.Item2).OfType<Contact>().Single(c => c.GivenName == name).Id, new PropertySet(linkId));
            foreach (string name in added)
            {
                Item source = bind(sides[2], name);
                string link = Convert.ToBase64String((byte[])source.ExtendedProperties.Single().Value);
                foreach (var side in sides.Take(2))
                {
                    Item copy = bind(side, name);
                    Assert.Equal(link, Convert.ToBase64String((byte[])copy.ExtendedProperties.Single().Value));
                    // GetLinkedItemId takes the link, then the source folder id and the target
                    // folder id; both directions are checked.
                    Assert.Equal(copy.Id.UniqueId, service.items_links.GetLinkedItemId(link, hub.Id.UniqueId, side.Item2.Id.UniqueId));
                    Assert.Equal(source.Id.UniqueId, service.items_links.GetLinkedItemId(link, side.Item2.Id.UniqueId, hub.Id.UniqueId));
                }
            }
        }
    }
}
