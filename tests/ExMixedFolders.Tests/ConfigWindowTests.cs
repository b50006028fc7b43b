using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ExMixedFoldersConfig;
using ExMixedFoldersConfig.Excel;
using Microsoft.Exchange.WebServices.Data;
using Xunit;

namespace ExMixedFolders.Tests
{
    // J14-J21 (002): the parts of the configuration window that run without WPF
    public class ConfigWindowTests
    {
        /// <summary>
        /// Every field differs by id, so rows or columns mixed up by the Excel round trip show in
        /// the asserts. The password is stored already encrypted, and the test compares the
        /// encrypted strings as they are.
        /// </summary>
        static ExchangeServiceAcc Service(string id, string url)
        {
            return new ExchangeServiceAcc { Serviceid = id, Serviceurl = url, MailAddress = id + "@example.com", Username = id, Password = ExchangeServiceAcc.EncryptMessage("pw-" + id, "service1@exchangeserver1"), Requested_server_version = 2, Autodiscover = "False", TrustEachCert = "True", UseImpersonation = "False", ImpersonationIdType = 2 };
        }

        [Fact]
        public void ExcelExportAndImportGiveBackTheServicesAndJobs()
        {
            var services = new List<ExchangeServiceAcc> { Service("Conn1", "https://one.example/EWS/Exchange.asmx"), Service("Conn2", "https://two.example/EWS/Exchange.asmx") };
            var jobs = new List<MixJob>
            {
                new MixJob { SMixJobID = "SyncJob", Direction = (int)MixJob.SyncDirection.TwoWays, Servicename1 = "Conn1", FolderPath1 = "Mailbox/Calendar", Servicename2 = "Conn2", FolderPath2 = "Public/Team", SyncSubfolders = true, DefaultItemType = "IPF.Appointment", LastModificationLimit = 30 },
                new MixJob { SMixJobID = "GALJob", IsGAL = true, Servicename2 = "Conn2", FolderPath2 = "Mailbox/Contacts", SelectedGALList = "Default Global Address List", GalSyncInterval = 6 },
                new MixJob { SMixJobID = "BackupJob", IsBackup = true, Servicename1 = "Conn1", FolderPath1 = "Mailbox/Inbox", Backup_directory = "/backups/", BackupInterval = 3, AfterBackupCMD = "gzip", AfterBackupArgs = "%FILE%" },
            };
            // The workbook goes through a file because ReadFromExcel takes a path, not bytes.
            string file = Path.Combine(Path.GetTempPath(), "ExMixedFolders.Tests002.xlsx");
            File.WriteAllBytes(file, new EditinExcel().GenerateExcel(jobs, services));

            var back = new EditinExcel();
            back.ReadFromExcel(file, null);

            Assert.Equal(new[] { "Conn1", "Conn2" }, back.edited_services.Select(s => s.Serviceid));
            Assert.Equal(services[1].Serviceurl, back.edited_services[1].Serviceurl);
            Assert.Equal(services[1].Password, back.edited_services[1].Password);
            Assert.Equal(new[] { 2, 2 }, back.edited_services.Select(s => s.ImpersonationIdType));
            Assert.Equal(new[] { "SyncJob", "GALJob", "BackupJob" }, back.edited_mixjobs.Select(j => j.SMixJobID));
            MixJob sync = back.edited_mixjobs[0], gal = back.edited_mixjobs[1], backup = back.edited_mixjobs[2];
            Assert.Equal((int)MixJob.SyncDirection.TwoWays, sync.Direction);
            Assert.Equal("Public/Team", sync.FolderPath2);
            Assert.Equal(30, sync.LastModificationLimit);
            // The GAL job was written with IsGAL alone, so reading it back must leave IsBackup
            // false.
            Assert.True(gal.IsGAL && !gal.IsBackup);
            Assert.Equal("Default Global Address List", gal.SelectedGALList);
            Assert.True(backup.IsBackup);
            Assert.Equal("/backups/", backup.Backup_directory);
            Assert.Equal(3, backup.BackupInterval);
        }

        [Fact]
        public void TheFolderBrowsersPathOfAFolderTwoLevelsDownNamesEveryParent()
        {
            // The process id keeps this store apart from that of another test run on the same
            // machine.
            string store = Path.Combine(Path.GetTempPath(), "ExMixedFolders.Tests002.store" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(Path.Combine(store, "alice@example.com"));
            // This must be set before the first Folder.Save below, because the ExchangeService
            // calls are served from this directory.
            System.Environment.SetEnvironmentVariable("EXCHANGE_STANDIN_DIR", store);
            try
            {
                var service = new ExchangeService(ExchangeVersion.Exchange2013) { Url = new System.Uri("http://localhost/EWS/Exchange.asmx"), Credentials = new WebCredentials("alice@example.com", "secret") };
                var team = new Folder(service) { DisplayName = "Team" };
                // Team sits under the message folder root and Sub under Team, so the expected path
                // names two levels above Team as well.
                team.Save(WellKnownFolderName.MsgFolderRoot);
                var sub = new Folder(service) { DisplayName = "Sub" };
                sub.Save(team.Id);

                var chosen = new ExchangeFolder(service, sub.Id, "", new string[0], "alice@example.com");
                Assert.Equal("Root/Top of Information Store/Team/Sub/", chosen.FolderPath);
            }
            finally
            {
                // The finally block removes the store also when the assert fails.
                Directory.Delete(store, true);
            }
        }

        [Fact]
        public void AJobPastedAndSavedByTheWindowIsLoadedByTheService()
        {
            // A tenant of its own per process, so ReloadJobs finds only the file written here.
            string tenant = "Tests002-" + System.Diagnostics.Process.GetCurrentProcess().Id;
            string path = ExMixedFoldersService.GetDataPath(tenant);
            var copied = new MixJob { SMixJobID = "SyncJob", Servicename1 = "Conn1", FolderUniqueId1 = "AAMkFolder1", Servicename2 = "Conn2", FolderUniqueId2 = "9", Direction = (int)MixJob.SyncDirection.RightToLeft, Syncdata1 = "seen-by-SyncJob", Reset = false };
            // MainWindow.RightClickPasteCmdExecutedMixJob, then buttonSave_Click: one file per job, XmlSerializer of MixJob
            MixJob pasted = copied.cloneAsNewJob("SyncJob.1");
            // cloneAsNewJob gives the paste a new id. The asserts show it keeps the folder ids and
            // direction, drops Syncdata1, sets Reset and leaves the copied job untouched. false
            // overwrites a file of the same name, and the name pattern id + ".job.settings.conf"
            // is the one ReloadJobs reads.
            using (TextWriter tw = TextWriter.Synchronized(new StreamWriter(path + pasted.SMixJobID + ".job.settings.conf", false)))
                new XmlSerializer(typeof(MixJob)).Serialize(tw, pasted);

            var service = new ExMixedFoldersService { ServiceName = tenant };
            service.ReloadJobs();
            // ReloadJobs has already read the file, so the tenant folder is removed before the
            // asserts and a failing assert leaves nothing behind.
            Directory.Delete(path, true);

            // Single holds because the new tenant folder held only this one job file.
            MixJob loaded = Assert.Single(service.mixJobs);
            Assert.Equal("SyncJob.1", loaded.SMixJobID);
            Assert.Equal(new[] { "AAMkFolder1", "9" }, new[] { loaded.FolderUniqueId1, loaded.FolderUniqueId2 });
            Assert.Equal((int)MixJob.SyncDirection.RightToLeft, loaded.Direction);
            Assert.Null(loaded.Syncdata1);
            Assert.True(loaded.Reset);
            // The clone must not rename the job it was copied from.
            Assert.Equal("SyncJob", copied.SMixJobID);
        }
    }
}
