using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

namespace ExMixedFolders.Tests
{
    // J5, J6, J10, J11 through the service (behind the licence check: the test creates ExMixedFoldersService and runs
    // OnStart), against the Exchange stand-in's store and its SOAP endpoint on a free local port.
    public class BackupRevisionMailTests : IDisposable
    {
        /// <summary>
        /// The process id keeps the tenant's directories and service name apart from those of
        /// another test process running at the same time.
        /// </summary>
        static readonly string Tenant = "Tests008-" + Process.GetCurrentProcess().Id;
        static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        static readonly string Store = Path.Combine(Path.GetTempPath(), "ExMixedFolders." + Tenant + ".store");
        static readonly string Work = Path.Combine(Path.GetTempPath(), "ExMixedFolders." + Tenant);
        static readonly string Data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExMixedFolders", Tenant);
        static Process endpoint;
        static string url;
        ExMixedFoldersService service;

        static string FindRoot(string dir) => File.Exists(Path.Combine(dir, "ExMixedFolders.sln")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

        public BackupRevisionMailTests()
        {
            // Set before the endpoint starts so the child process inherits it.
            Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_DIR", Store);
            // Only the first constructor wipes Store and Work, so later tests still see the
            // folders and items earlier ones made; that is why each test uses its own folder
            // names.
            if (endpoint == null)
            {
                foreach (string dir in new[] { Store, Work })
                    if (Directory.Exists(dir)) Directory.Delete(dir, true);
                // Port 0 lets the system choose a free port; the listener is stopped at once so
                // the endpoint can bind to it.
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                url = "http://localhost:" + port + "/EWS/Exchange.asmx";
                endpoint = Process.Start(new ProcessStartInfo("mono", Path.Combine(Root, "stubs/Exchange/Endpoint/bin/Debug/net48/ExchangeEndpoint.exe") + " " + port) { UseShellExecute = false });
                // Cleanup runs once, when the test domain unloads, not after each test.
                AppDomain.CurrentDomain.DomainUnload += (s, e) => { endpoint.Kill(); endpoint.WaitForExit(); Directory.Delete(Store, true); Directory.Delete(Work, true); };
                // Waits until the endpoint accepts connections.
                Until(() => { try { new TcpClient("localhost", port).Close(); return true; } catch (SocketException) { return false; } });
            }
            // Data is recreated for every test, so no job, service setting or log survives from
            // the previous test.
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(Work);
            // The error addresses are alice → admin, bob → itself and admin → none; the error mail
            // tests expect admin's and bob's inboxes to get each mail.
            foreach (string mailbox in new[] { "alice@example.com", "bob@example.com", "admin@example.com" })
            {
                Directory.CreateDirectory(Path.Combine(Store, mailbox));
                Write(mailbox + ".service.settings.conf", new ExchangeServiceAcc
                {
                    Serviceid = mailbox, Serviceurl = url, Username = mailbox, MailAddress = mailbox, Requested_server_version = (int)ExchangeVersion.Exchange2013,
                    Password = ExchangeServiceAcc.EncryptMessage("secret", "service1@exchangeserver1"), ErrorMailAddress = mailbox == "alice@example.com" ? "admin@example.com" : mailbox == "bob@example.com" ? mailbox : null
                });
            }
        }

        public void Dispose()
        {
            StopService();
            Directory.Delete(Data, true);
        }

        void StopService()
        {
            // OnStop is not public, so it is reached by reflection. Clearing the field afterwards
            // keeps Dispose from stopping a service the test already stopped.
            if (service != null)
                typeof(ExMixedFoldersService).GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
            service = null;
        }

        static void Until(Func<bool> done)
        {
            // At most 300 polls 100 ms apart, about 30 s. A timeout passes silently, so the
            // assertions after the call report the failure.
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
        }

        static void Write(string file, object o)
        {
            // The service reads these files from Data. A job's Paused flag shows up in its file as
            // <Paused>true</Paused>, which the tests wait for.
            using (StreamWriter writer = new StreamWriter(Path.Combine(Data, file)))
                new XmlSerializer(o.GetType()).Serialize(writer, o);
        }

        static ExchangeService Mailbox(string smtp) => new ExchangeService(ExchangeVersion.Exchange2013) { Url = new Uri(url), Credentials = new WebCredentials(smtp, "secret") };

        static Folder NewFolder(ExchangeService s, FolderId parent, string name)
        {
            Folder folder = new Folder(s) { DisplayName = name, FolderClass = "IPF.Note" };
            folder.Save(parent);
            return folder;
        }

        /// <summary>
        /// Gives null when no child has that name and throws when two have it. Only the first 100
        /// folders are searched.
        /// </summary>
        static Folder Child(ExchangeService s, FolderId parent, string name) => s.FindFolders(parent, new FolderView(100)).Folders.SingleOrDefault(f => f.DisplayName == name);

        static Item[] Items(ExchangeService s, FolderId folder) => s.FindItems(folder, new ItemView(100)).Items.ToArray();

        // as the window's add handler writes a backup or recover job: its one connection is Servicename1
        static MixJob Job(string id, string mailbox, Folder folder) => new MixJob
        {
            SMixJobID = id, Servicename1 = mailbox, Mailbox1 = mailbox, FolderUniqueId1 = folder.Id.UniqueId, SyncSubfolders = true, BackupInterval = 1,
            BackupStartDate = DateTime.Now.AddDays(-1), Backup_directory = Work + "/"
        };

        /// <summary>
        /// Empty until the service has written service.log, so Contains checks keep polling instead
        /// of throwing.
        /// </summary>
        string Log => File.Exists(Path.Combine(Data, "service.log")) ? File.ReadAllText(Path.Combine(Data, "service.log")) : "";

        void StartService()
        {
            // Data is named after Tenant, the same name the service gets here.
            service = new ExMixedFoldersService { ServiceName = Tenant };
            typeof(ExMixedFoldersService).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { new string[0] });
        }

        [Fact]
        public void BackupRunsAfterCommandAndRecoverRestoresIntoAnotherMailboxThenPauses()
        {
            ExchangeService alice = Mailbox("alice@example.com"), bob = Mailbox("bob@example.com");
            Folder folder = NewFolder(alice, new FolderId(WellKnownFolderName.MsgFolderRoot), "Team");
            new Contact(alice) { GivenName = "Carl", Surname = "Contact", Subject = "Carl Contact" }.Save(folder.Id);
            Appointment meeting = new Appointment(alice) { Subject = "Meeting", Start = DateTime.Now.AddDays(1), End = DateTime.Now.AddDays(1).AddHours(1) };
            meeting.Attachments.AddFileAttachment("agenda.txt", new byte[] { 1, 2, 3 });
            meeting.Save(folder.Id);
            new EmailMessage(alice) { Subject = "Mail", Body = "in the subfolder" }.Save(NewFolder(alice, folder.Id, "Sub").Id);
            MixJob backup = Job("backup1", "alice@example.com", folder);
            backup.IsBackup = true;
            backup.JobType = MixJob.SyncType.BACKUP;
            // copied.sqlite appears only once the backup is written and the command has run with
            // %FILE% replaced, so the wait below covers both.
            backup.AfterBackupCMD = "/bin/cp";
            backup.AfterBackupArgs = "%FILE% " + Work + "/copied.sqlite";
            backup.Backup_directory = Work; // as the window's folder dialog gives it, without a closing separator
            Write("backup1.job.settings.conf", backup);
            StartService();
            Until(() => File.Exists(Work + "/copied.sqlite"));
            Assert.True(File.Exists(Work + "/backup1.sqlite"), Log);
            Assert.True(File.Exists(Work + "/copied.sqlite"), Log);

            // The backup job's file is removed before the restart so the service does not load
            // that job again.
            StopService();
            File.Delete(Path.Combine(Data, "backup1.job.settings.conf"));
            Folder restore = NewFolder(bob, new FolderId(WellKnownFolderName.MsgFolderRoot), "Restore");
            MixJob recover = Job("recover1", "bob@example.com", restore);
            recover.IsRecover = true;
            recover.JobType = MixJob.SyncType.RECOVER;
            // For a recover job, Backup_directory holds the path of the backup file, not a folder.
            recover.Backup_directory = Work + "/backup1.sqlite";
            Write("recover1.job.settings.conf", recover);
            StartService();
            Until(() => Log.Contains("Recover ended"));

            // The restored tree goes below a "Top of Information Store" folder in the target:
            // Restore/Top of Information Store/Team.
            Folder team = Child(bob, Child(bob, restore.Id, "Top of Information Store").Id, "Team");
            Item[] items = Items(bob, team.Id);
            // Mail is not expected here because it was saved in Team's subfolder Sub.
            Assert.Equal(new[] { "Carl Contact", "Meeting" }, items.Select(i => i.Subject).OrderBy(x => x));
            Appointment restored = Appointment.Bind(bob, items.Single(i => i.Subject == "Meeting").Id);
            Assert.Equal(new byte[] { 1, 2, 3 }, ((FileAttachment)restored.Attachments.Single()).Content);
            Assert.Equal("Carl", Contact.Bind(bob, items.Single(i => i.Subject == "Carl Contact").Id).GivenName);
            Assert.Equal("Mail", Items(bob, Child(bob, team.Id, "Sub").Id).Single().Subject);
            Assert.Contains("Item:Meeting to Folder:Team ", Log);
            // The recover job pauses itself once it has run, and the service writes that back into
            // its settings file.
            Until(() => File.ReadAllText(Path.Combine(Data, "recover1.job.settings.conf")).Contains("<Paused>true</Paused>"));
            Assert.Contains("<Paused>true</Paused>", File.ReadAllText(Path.Combine(Data, "recover1.job.settings.conf")));

            // into the mailbox root, as the window offers it (MsgFolderRoot's number): the path goes on below the root
            StopService();
            File.Delete(Path.Combine(Data, "recover1.job.settings.conf"));
            recover.SMixJobID = "recover2";
            recover.FolderUniqueId1 = ((int)WellKnownFolderName.MsgFolderRoot).ToString();
            Write("recover2.job.settings.conf", recover);
            StartService();
            Until(() => File.ReadAllText(Path.Combine(Data, "recover2.job.settings.conf")).Contains("<Paused>true</Paused>"));
            // With the root as target there is no "Top of Information Store" level: Team lies
            // directly below the root.
            Folder intoRoot = Child(bob, new FolderId(WellKnownFolderName.MsgFolderRoot), "Team");
            Assert.Equal(new[] { "Carl Contact", "Meeting" }, Items(bob, intoRoot.Id).Select(i => i.Subject).OrderBy(x => x));
            Assert.Equal("Mail", Items(bob, Child(bob, intoRoot.Id, "Sub").Id).Single().Subject);

            // into a folder named like the backup's subfolder: that subfolder keeps its own level
            StopService();
            File.Delete(Path.Combine(Data, "recover2.job.settings.conf"));
            recover.SMixJobID = "recover3";
            recover.FolderUniqueId1 = NewFolder(bob, restore.Id, "Sub").Id.UniqueId;
            Write("recover3.job.settings.conf", recover);
            StartService();
            Until(() => File.ReadAllText(Path.Combine(Data, "recover3.job.settings.conf")).Contains("<Paused>true</Paused>"));
            // The target named Sub is not merged with the backup's Sub: Restore/Sub/Top of
            // Information Store/Team/Sub.
            Folder intoSub = Child(bob, Child(bob, Child(bob, restore.Id, "Sub").Id, "Top of Information Store").Id, "Team");
            Assert.Equal(new[] { "Carl Contact", "Meeting" }, Items(bob, intoSub.Id).Select(i => i.Subject).OrderBy(x => x));
            Assert.Equal("Mail", Items(bob, Child(bob, intoSub.Id, "Sub").Id).Single().Subject);
        }

        [Fact]
        public void BackupBeforeItsStartDateDoesNothingAndAnItemFailingInABatchIsExportedAlone()
        {
            ExchangeService alice = Mailbox("alice@example.com");
            Folder later = NewFolder(alice, new FolderId(WellKnownFolderName.MsgFolderRoot), "Later");
            Folder broken = NewFolder(alice, new FolderId(WellKnownFolderName.MsgFolderRoot), "Broken");
            new EmailMessage(alice) { Subject = "Good" }.Save(broken.Id);
            // a record whose id names no item file: listed in the folder, but its export fails (ErrorItemNotFound)
            string file = Directory.GetFiles(Path.Combine(Store, "alice@example.com", "items"), "*.xml", SearchOption.AllDirectories).Single(f => File.ReadAllText(f).Contains("Good"));
            string id = Items(alice, broken.Id).Single().Id.UniqueId;
            // The ghost id takes the same form as the store's ids but names no item file.
            string ghost = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("alice@example.com|" + Guid.NewGuid()));
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(file), Guid.NewGuid() + ".xml"), File.ReadAllText(file).Replace(id, ghost).Replace("Good", "Ghost"));
            MixJob notYet = Job("later", "alice@example.com", later);
            notYet.IsBackup = true;
            // The start date is tomorrow, so later.sqlite must never appear.
            notYet.BackupStartDate = DateTime.Now.AddDays(1);
            Write("later.job.settings.conf", notYet);
            MixJob batch = Job("broken", "alice@example.com", broken);
            batch.IsBackup = true;
            // a command without arguments, as the window writes it when its arguments box is left empty (no AfterBackupArgs)
            File.WriteAllText(Work + "/noargs.sh", "#!/bin/sh\ntouch " + Work + "/noargs.ran\n");
            Process.Start("chmod", "+x " + Work + "/noargs.sh").WaitForExit();
            batch.AfterBackupCMD = Work + "/noargs.sh";
            batch.AfterBackupArgs = null;
            Write("broken.job.settings.conf", batch);
            StartService();
            Until(() => Log.Contains("Backup finished"));
            // Gives the after-backup command time to start after the log line.
            Thread.Sleep(1000);

            Until(() => File.Exists(Work + "/noargs.ran"));
            Assert.True(File.Exists(Work + "/noargs.ran"), Log);
            Assert.False(File.Exists(Work + "/later.sqlite"));
            Assert.Contains(" item export failed: ", Log);
            using (var db = new System.Data.SQLite.SQLiteConnection("Data Source=" + Work + "/broken.sqlite"))
            {
                db.Open();
                // Only Good's row holds item data. Ghost failed on its own, and Good was still
                // exported from the same batch.
                Assert.Equal(1L, new System.Data.SQLite.SQLiteCommand("select count(*) from Folders where itemdata is not null", db).ExecuteScalar());
            }
        }

        [Fact]
        public void RecoverFromAMissingFileIsLoggedAndLeavesTheFolderAlone()
        {
            ExchangeService bob = Mailbox("bob@example.com");
            Folder restore = NewFolder(bob, new FolderId(WellKnownFolderName.MsgFolderRoot), "Empty");
            MixJob recover = Job("missing", "bob@example.com", restore);
            recover.IsRecover = true;
            // Opening a missing file gives an empty SQLite database, so the first query fails, as
            // the assertion below expects.
            recover.Backup_directory = Work + "/nothere.sqlite";
            Write("missing.job.settings.conf", recover);
            StartService();
            Until(() => Log.Contains("Job failed"));

            Assert.Contains("no such table: folders", File.ReadAllText(Path.Combine(Data, "errors.log")));
            // The failed recover must create no folder or item in the target.
            Assert.Empty(bob.FindFolders(restore.Id, new FolderView(10)).Folders);
            Assert.Empty(Items(bob, restore.Id));
        }
        [Fact]
        public void RevisionWritesBothFoldersIntoTheDbAndRemovesTheNewerDuplicate()
        {
            ExchangeService alice = Mailbox("alice@example.com"), bob = Mailbox("bob@example.com");
            Folder left = NewFolder(alice, new FolderId(WellKnownFolderName.MsgFolderRoot), "Left");
            Folder right = NewFolder(bob, new FolderId(WellKnownFolderName.MsgFolderRoot), "Right");
            var kept = new System.Collections.Generic.List<string>();
            // two "Dup" contacts of one address (the newer goes) and two of other addresses (not duplicates: they stay)
            foreach (string mail in new[] { "dup", "dup", "solo", "c", "d" })
            {
                Contact contact = new Contact(alice) { Subject = mail == "solo" ? "Solo" : "Dup", GivenName = mail };
                contact.EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(mail + "@example.com");
                contact.Save(left.Id);
                // Kept are the first "dup" contact and the ones for c and d. The second "dup" is
                // the newer duplicate and is expected to be removed. Solo is checked on its own
                // below.
                if (kept.Count == 0 || mail.Length == 1) kept.Add(contact.Id.UniqueId);
                // The pause of 1.1 s gives each contact a different creation time, even at
                // one-second resolution, so "newer" is well defined.
                Thread.Sleep(1100);
            }
            new Contact(bob) { Subject = "Other", GivenName = "Other" }.Save(right.Id);
            MixJob job = Job("rev", "alice@example.com", left);
            job.Servicename2 = job.Mailbox2 = "bob@example.com";
            job.FolderUniqueId2 = right.Id.UniqueId;
            job.RemoveDuplicates = 1;
            job.Paused = true;
            Write("rev.job.settings.conf", job);
            // the revision runs when DBDataPath (the .db folder) is set; the service reloads its settings every 10 s
            System.Configuration.SettingsLoadedEventHandler dbDataPath = (s, e) => ExMixedFolders.Properties.Settings.Default["DBDataPath"] = Work;
            ExMixedFolders.Properties.Settings.Default.SettingsLoaded += dbDataPath;
            ExMixedFolders.Properties.Settings.Default.Reload();
            try
            {
                StartService();
                Until(() => Log.Contains(" entries in ")); // the revision's closing line
            }
            finally
            {
                ExMixedFolders.Properties.Settings.Default.SettingsLoaded -= dbDataPath;
                ExMixedFolders.Properties.Settings.Default.Reload();
            }

            using (var db = new System.Data.SQLite.SQLiteConnection("Data Source=" + Work + "/" + Tenant + "/rev.db"))
            {
                db.Open();
                Assert.Equal(6L, new System.Data.SQLite.SQLiteCommand("select count(distinct ItemId1) from clockworkV2 where ItemId1 <> ''", db).ExecuteScalar());
                // each item's ItemId2 row holds its counts and class in the columns of side 2
                Assert.Equal(6L, new System.Data.SQLite.SQLiteCommand("select count(distinct ItemId2) from clockworkV2 where ItemId2 <> '' and ItemCount2 > 0 and ItemClass2 = 'IPM.Contact'", db).ExecuteScalar());
            }
            // Only the newer "dup" contact is gone; c and d share the subject but not the address,
            // so they stay.
            Assert.Equal(kept.OrderBy(x => x), Items(alice, left.Id).Where(i => i.Subject == "Dup").Select(i => i.Id.UniqueId).OrderBy(x => x));
            Assert.Single(Items(alice, left.Id), i => i.Subject == "Solo");
        }

        // the mails in the ErrorMailAddress mailbox (shared by the tests) after one pass of the error mail
        EmailMessage[] MailErrors()
        {
            // Called directly, so the test does not wait for the service's timer.
            service.SendErrorMail();
            ExchangeService admin = Mailbox("admin@example.com");
            // The inbox still holds mails from earlier tests, so callers pick their mail by its
            // body.
            return Items(admin, new FolderId(WellKnownFolderName.Inbox)).Select(i => EmailMessage.Bind(admin, i.Id)).ToArray();
        }

        [Fact]
        public void ErrorsLogIsMailedWithServiceLogAndRenamed()
        {
            StartService();
            File.WriteAllText(Path.Combine(Data, "errors.log"), "first error\nsecond error\n");
            EmailMessage mail = MailErrors().Single(m => m.Body.Text.StartsWith("first error"));

            Assert.Contains(Tenant, mail.Subject);
            Assert.Equal("first error\nsecond error\n", mail.Body.Text);
            Assert.Equal("service.log", mail.Attachments.Single().Name);
            // After mailing, errors.log is renamed to errors.temp, so the same errors are not sent
            // twice.
            Assert.False(File.Exists(Path.Combine(Data, "errors.log")));
            Assert.True(File.Exists(Path.Combine(Data, "errors.temp")));
            // every account with an error mail address gets it
            ExchangeService bob = Mailbox("bob@example.com");
            Assert.Single(Items(bob, new FolderId(WellKnownFolderName.Inbox)), i => EmailMessage.Bind(bob, i.Id).Body.Text.StartsWith("first error"));

            // the next mail holds only the errors since, and errors.log is cleared again
            File.WriteAllText(Path.Combine(Data, "errors.log"), "third error\n");
            Assert.Single(MailErrors(), m => m.Body.Text == "third error\n");
            Assert.False(File.Exists(Path.Combine(Data, "errors.log")));
        }

        [Fact]
        public void NoErrorsLogNoMailAndALargeServiceLogIsZipped()
        {
            StartService();
            int before = MailErrors().Length;
            // Without errors.log, a second pass sends no mail.
            Assert.Equal(before, MailErrors().Length);
            File.WriteAllText(Path.Combine(Data, "errors.log"), "an error\n");
            // Appends 1100 × 1024 = 1,126,400 bytes, enough for service.log to be sent zipped.
            File.AppendAllText(Path.Combine(Data, "service.log"), new string('x', 1100 * 1024));
            Assert.Equal("service.log.zip", MailErrors().Single(m => m.Body.Text == "an error\n").Attachments.Single().Name);
        }
    }
}
