using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

namespace ExMixedFolders.Tests
{
    // J3/J12: the service's start behind the licence check (what OnStart runs, as mono-service would call it) in a
    // tenant of its own, with files written the way the window writes them and mailboxes in the Exchange stand-in.
    public class ServiceTests : IDisposable
    {
        // a tenant and store of this process, so that runs side by side don't meet
        static readonly string Tenant = "Tests004-" + System.Diagnostics.Process.GetCurrentProcess().Id;
        /// <summary>
        /// Main's licence refusals go to errors.log directly under Root, not under the tenant.
        /// </summary>
        static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExMixedFolders");
        static readonly string Data = Path.Combine(Root, Tenant);
        readonly string store = Path.Combine(Path.GetTempPath(), "ExMixedFolders." + Tenant + ".store");
        readonly TestService service = new TestService();
        bool started;

        class TestService : ExMixedFoldersService
        {
            /// <summary>
            /// The tests write every file into Root/Tenant and expect the started service to find
            /// them there.
            /// </summary>
            public void Start() { ServiceName = Tenant; OnStart(new string[0]); }
            public void Stop() { OnStop(); }
        }

        public ServiceTests()
        {
            // Emptied first so leftovers of an earlier run with the same process id can't satisfy
            // a check.
            foreach (string dir in new[] { Data, store })
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
            }
            // Only these two mailboxes exist, so an account whose mail has no folder here can't
            // connect.
            Directory.CreateDirectory(Path.Combine(store, "alice@example.com"));
            Directory.CreateDirectory(Path.Combine(store, "bob@example.com"));
            // Must be set before any start, which is when accounts connect.
            Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_DIR", store);
            WriteAccount("Alice", "alice@example.com");
            WriteAccount("Bob", "bob@example.com");
        }

        public void Dispose()
        {
            // Only a started service is stopped; a test that stops it itself clears the flag
            // first.
            if (started) service.Stop();
            // Cleared so the next test, and Main's refusal check, begin with no service instance.
            ExMixedFoldersService.ServiceExMixedFolders = null;
            Directory.Delete(Data, true);
            Directory.Delete(store, true);
        }

        static void WriteAccount(string id, string mail)
        {
            // The password is stored encrypted, as the window writes it; the service must decrypt
            // it to connect.
            var account = new ExchangeServiceAcc
            {
                Serviceid = id, Serviceurl = "http://localhost/EWS/Exchange.asmx", MailAddress = mail, Username = mail,
                Password = ExchangeServiceAcc.EncryptMessage("secret", "service1@exchangeserver1"), Requested_server_version = 4
            };
            using (var writer = new StreamWriter(Path.Combine(Data, id + ".service.settings.conf")))
                new XmlSerializer(typeof(ExchangeServiceAcc)).Serialize(writer, account);
        }

        static void WriteJob(string id, string account1, string account2)
        {
            // A well-known folder is given by its enum number as text, not by an Exchange id.
            string contacts = ((int)WellKnownFolderName.Contacts).ToString();
            var job = new MixJob
            {
                SMixJobID = id, Servicename1 = account1, Servicename2 = account2, FolderPath1 = "Contacts", FolderPath2 = "Contacts",
                FolderUniqueId1 = contacts, FolderUniqueId2 = contacts, Folder1_valid = true, Folder2_valid = true,
                DefaultItemType = "IPF.Contact", Direction = (int)MixJob.SyncDirection.TwoWays, Reset = true
            };
            using (var writer = new StreamWriter(Path.Combine(Data, id + ".job.settings.conf")))
                new XmlSerializer(typeof(MixJob)).Serialize(writer, job);
        }

        /// <summary>
        /// An absent file reads as "", so Contains checks keep failing until the service writes it;
        /// ReadWrite sharing lets it read while the service holds the file.
        /// </summary>
        static string Log(string dir, string name)
        {
            string file = Path.Combine(dir, name);
            if (!File.Exists(file)) return "";
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// About 30 s at most; the last call re-reads the state, so a condition met during the
        /// final sleep still counts.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        void Start()
        {
            // Set before starting, so Dispose still stops a service whose start threw.
            started = true;
            service.Start();
        }

        [Fact]
        public void StartLoadsAccountsAndJobAndHandsTheJobToItsKind()
        {
            WriteJob("Contacts1", "Alice", "Bob");
            Start();

            Assert.True(WaitFor(() => Log(Data, "service.log").Contains("Contacts1: Job handed to mix")), Log(Data, "service.log"));
            string log = Log(Data, "service.log");
            Assert.Contains("Contacts1: Job loaded from Contacts1.job.settings.conf", log);
            Assert.Contains("Service started: 2 connection(s), 1 job(s)", log);
        }

        [Fact]
        public void AJobToLoadIsImportedAsAJobFileWithItsFoldersAndLoaded()
        {
            // No folder ids are given: the import has to resolve both paths, and
            // "Mailbox\\Shared\\Sub" must end at Sub under Shared.
            var job = new MixJob { Servicename1 = "Alice", Servicename2 = "Bob", Mailbox1 = "alice@example.com", Mailbox2 = "bob@example.com", FolderPath1 = "Mailbox\\Shared\\Sub", FolderPath2 = "Shared" };
            using (var writer = new StreamWriter(Path.Combine(Data, "Imported.jobtoload")))
                new XmlSerializer(typeof(MixJob)).Serialize(writer, job);
            Start();

            Assert.True(WaitFor(() => Log(Data, "service.log").Contains("Imported: Job loaded from Imported.job.settings.conf")), Log(Data, "service.log"));
            Assert.False(File.Exists(Path.Combine(Data, "Imported.jobtoload")));
            MixJob imported;
            using (var reader = new StreamReader(Path.Combine(Data, "Imported.job.settings.conf")))
                imported = (MixJob)new XmlSerializer(typeof(MixJob)).Deserialize(reader);
            Assert.False(string.IsNullOrEmpty(imported.FolderUniqueId1) || string.IsNullOrEmpty(imported.FolderUniqueId2));
            // a path of several folders names a folder in each
            var alice = new ExchangeService(ExchangeVersion.Exchange2013) { Url = new Uri("http://localhost/EWS/Exchange.asmx"), Credentials = new WebCredentials("alice@example.com", "secret") };
            Folder sub = Folder.Bind(alice, new FolderId(imported.FolderUniqueId1));
            Assert.Equal("Sub", sub.DisplayName);
            Assert.Equal("Shared", Folder.Bind(alice, sub.ParentFolderId).DisplayName);
        }

        [Fact]
        public void UnreadableJobFileAndAccountThatCantConnectAreLoggedAndSkipped()
        {
            // Unclosed XML whose Direction isn't a number, so it can't be deserialized.
            File.WriteAllText(Path.Combine(Data, "Broken.job.settings.conf"), "<MixJob><Direction>two</Direction>");
            WriteAccount("Nobody", "nobody@example.com");
            WriteJob("Lost", "Nobody", "Bob");
            Start();

            Assert.True(WaitFor(() => Log(Data, "errors.log").Contains("Lost: Preconditions failed; job stops")), Log(Data, "service.log"));
            string errors = Log(Data, "errors.log");
            Assert.Contains("Broken.job.settings.conf. Data or file is corrupted", errors);
            Assert.Contains("Connection Nobody can't connect", errors);
            Assert.DoesNotContain("Job handed", Log(Data, "service.log"));
        }

        [Fact]
        public void StopWhileAJobRunsEndsTheLoop()
        {
            WriteJob("Contacts1", "Alice", "Bob");
            Start();
            Assert.True(WaitFor(() => Log(Data, "service.log").Contains("Job handed to mix")));

            // Cleared before the stop so Dispose doesn't stop the service a second time.
            started = false;
            service.Stop();
            Assert.False(ExMixedFoldersService.service_is_running);
            string log = Log(Data, "service.log");
            Assert.Contains("Service stopped", log);
            // Nothing may be written after the stop: the log must stay exactly as it was.
            Thread.Sleep(2500);
            Assert.Equal(log, Log(Data, "service.log"));
        }

        [Fact]
        public void StartRotatesALargeServiceLogAndCleansOldLogFiles()
        {
            // One byte over 10 MiB, 10,485,761 bytes, so the size check must rotate it.
            File.WriteAllText(Path.Combine(Data, "service.log"), new string('x', 10 * 1024 * 1024 + 1));
            string old = Path.Combine(Data, "job.old.txt"), recent = Path.Combine(Data, "job.txt");
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");
            // 31 days old; the file written just now must survive the same cleanup.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-31));
            // the size is checked once in ten minutes of a process: as in a process that starts now
            typeof(ExMixedFolders.Logging.Logger).GetField("lastcleanlog", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, int.MinValue);
            Start();

            Assert.True(WaitFor(() => Log(Data, "service.log").Contains("Service started")));
            // The rotated log keeps every byte: it is moved aside, not truncated.
            Assert.Equal(10 * 1024 * 1024 + 1, new FileInfo(Path.Combine(Data, "service.old.log")).Length);
            Assert.True(new FileInfo(Path.Combine(Data, "service.log")).Length < 1024 * 1024);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
        }

        [Fact]
        public void MainRefusesWithoutALicence()
        {
            ExMixedFoldersService.ServiceExMixedFolders = null;
            // Only text written after this length is checked, so earlier refusals in the shared
            // file don't count.
            int logged = Log(Root, "errors.log").Length;
            MethodInfo main = typeof(ExMixedFoldersService).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);

            // Reflection wraps what Main throws, so the licence error arrives as the inner
            // exception.
            var e = Assert.Throws<TargetInvocationException>(() => main.Invoke(null, new object[] { new[] { Tenant } }));
            Assert.IsType<LicenseException>(e.InnerException);
            Assert.Null(ExMixedFoldersService.ServiceExMixedFolders);
            Assert.Contains("Licence: Licence refused", Log(Root, "errors.log").Substring(logged));
        }
    }
}
