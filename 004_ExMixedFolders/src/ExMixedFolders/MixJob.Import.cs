using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using ExMixedFolders.AD;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders
{
    // The members the GAL (MixJob.16), CATEGORY and CSV (MixJob.13-15) jobs call and no other file holds.
    public partial class MixJob
    {
        /// <summary>
        /// Static, so every job uses the same property definitions.
        /// </summary>
        private static readonly ExProperties importProperties = new ExProperties();

        /// <summary>Links a contact or contact group of a GAL job to its directory entry (the entry's SMTP address).</summary>
        internal ExtendedPropertyDefinition GalLinkID
        {
            get { return importProperties.GalLinkID; }
        }

        /// <summary>Links an item of a CSV job to its line (the value of the line's autodetectionsettings column).</summary>
        internal ExtendedPropertyDefinition CSVLinkID
        {
            get { return importProperties.CSVLinkID; }
        }

        /// <summary>The contact property groups and the special filter names of a GAL job.</summary>
        internal static class GalConstants
        {
            // SelectedGALList value that takes every user of the directory
            internal const string galsyncSpecialFilters_Allusers = "AllUsers";
            internal static readonly ExtendedPropertyDefinition[] Email1PropertyGroup = importProperties.Email1PropertyGroup;
            internal static readonly ExtendedPropertyDefinition[] Email2PropertyGroup = importProperties.Email2PropertyGroup;
        }

        // ---------------------------------------------------------------- connections

        private static bool isExchangeServiceValid(ExchangeServiceAcc account)
        {
            // All three conditions are needed. A connected flag with no service object still
            // counts as not valid.
            return account != null && account.Service_is_connected && account.Service != null;
        }

        // The service of side 1 (2), impersonating the user the job names for that side.
        private ExchangeService Esource(ExchangeServiceAcc account)
        {
            SetImpersonation(account, ImpersonationUser1);
            return account.Service;
        }

        private ExchangeService Etarget(ExchangeServiceAcc account)
        {
            SetImpersonation(account, ImpersonationUser2);
            return account.Service;
        }

        // The connection of side 1 (2): the service's account the job names, connected.
        private void ConnectService1(string password)
        {
            ExchangeServiceAcc account = ConnectedAccount(Servicename1, password);
            // A failed connection leaves ServiceAccount1 as it was.
            if (account != null)
                ServiceAccount1 = account;
        }

        private void ConnectService2(string password)
        {
            ExchangeServiceAcc account = ConnectedAccount(Servicename2, password);
            if (account != null)
                ServiceAccount2 = account;
        }

        private static ExchangeServiceAcc ConnectedAccount(string serviceid, string password)
        {
            List<ExchangeServiceAcc> accounts = ExMixedFoldersService.ServiceExMixedFolders.exchangeServices;
            ExchangeServiceAcc account;
            // The service list is shared between jobs, so only the lookup runs under the lock.
            // Init runs outside it.
            lock (accounts)
            {
                account = accounts.FirstOrDefault(a => a.Serviceid == serviceid);
            }
            // The account is returned only if it is already connected or Init succeeds with the
            // password. Otherwise the result is null and the caller keeps its previous account.
            return account != null && (account.Service_is_connected || account.Init(password)) ? account : null;
        }

        // ---------------------------------------------------------------- CATEGORY

        // The user configuration <name> of a well-known folder of the service's mailbox.
        private static object getCName(ExchangeService service, string name, WellKnownFolderName folder, UserConfigurationProperties properties)
        {
            return UserConfiguration.Bind(service, name, folder, properties);
        }

        private static byte[] getUserConfigurationData(UserConfiguration configuration)
        {
            return configuration.XmlData;
        }

        private static void setUserConfigurationData(UserConfiguration configuration, byte[] data)
        {
            configuration.XmlData = data;
        }

        /// <summary>The values the service's jobs carry, by job id and value name (the job file's element names).</summary>
        internal sealed class MixJobConnections
        {
            private readonly List<MixJob> jobs;

            internal MixJobConnections(List<MixJob> jobs)
            {
                this.jobs = jobs;
            }

            internal object this[string jobId, string name]
            {
                get
                {
                    MixJob job = jobs.FirstOrDefault(j => j.SMixJobID == jobId);
                    // The name must match a public instance property of MixJob exactly, including
                    // case. An unknown job id or name gives null.
                    PropertyInfo property = typeof(MixJob).GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                    return job == null || property == null ? null : property.GetValue(job, null);
                }
            }
        }

        private static MixJobConnections mixjobConnections(ExMixedFoldersService service)
        {
            lock (service.mixJobsLock)
            {
                // The indexer works on this copy, so jobs added or removed later are not seen.
                // Taking the copy under mixJobsLock keeps it from being made halfway through a
                // change.
                return new MixJobConnections(new List<MixJob>(service.mixJobs));
            }
        }

        // Writes the connection id into the root element of a category configuration; returns the new XmlData.
        private static byte[] setConnectionID(string connectionID, byte[] data)
        {
            XmlDocument document = new XmlDocument();
            using (MemoryStream stream = new MemoryStream(data))
                document.Load(stream);
            // An existing connectionID attribute is overwritten. Data that is not XML, including
            // empty data, makes Load throw.
            document.DocumentElement.SetAttribute("connectionID", connectionID);
            using (MemoryStream stream = new MemoryStream())
            {
                document.Save(stream);
                return stream.ToArray();
            }
        }

        // ---------------------------------------------------------------- CSV

        // True while another process holds the file open for writing.
        private static bool IsFileLocked(string path)
        {
            try
            {
                // Sharing only for reading makes the open fail while another handle holds the file
                // for writing. The stream is closed at once.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                }
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }

        private void CreateTargetItem(FolderId folder, Item item, MessageDisposition disposition)
        {
            if (item is EmailMessage)
            {
                // SaveOnly leaves the message unsent in the folder. Every other disposition sends
                // it and keeps the copy there. Non-mail items go through the busy-server retry.
                if (disposition == MessageDisposition.SaveOnly)
                    ((EmailMessage)item).Save(folder);
                else
                    ((EmailMessage)item).SendAndSaveCopy(folder);
                return;
            }
            SaveItem(folder, item, 0);
        }

        private static string RecursiveExceptionMessage(Exception ex)
        {
            return ExMixedFoldersService.GetExceptionMessageChain(ex);
        }

        // ---------------------------------------------------------------- GAL

        // Saves a new item in the folder; a save the server refuses as busy is tried again, up to ErrorRetry times.
        private void SaveItem(FolderId folder, Item item, int counter)
        {
            try
            {
                RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL2("PolicySaveItem");
                policy.Retrying += RetryFactory.policy_Retrying;
                policy.ExecuteAction(() =>
                {
                    if (item is Appointment)
                        ((Appointment)item).Save(folder, SendInvitationsMode.SendToNone);
                    else
                        item.Save(folder);
                });
                policy.Retrying -= RetryFactory.policy_Retrying;
            }
            catch (ServiceResponseException ex)
            {
                // Only a busy server is tried again, and only after the retry policy has given up.
                // The pause grows by one second per try: with ErrorRetry 3 the waits are 1, 2 and
                // 3 s, 6 s in all, and the recursion is at most ErrorRetry deep. Any other error,
                // or the last busy one, reaches the caller.
                if (ex.ErrorCode != ServiceError.ErrorServerBusy || counter >= ErrorRetry)
                    throw;
                Log(string.Format("Server busy while saving, try {0}", counter + 1), Logger.loglevel.info);
                System.Threading.Thread.Sleep(1000 * (counter + 1));
                SaveItem(folder, item, counter + 1);
            }
        }

        // The contact or contact group of folder 2 that a GAL job made for this directory address, or null.
        private Item GetExistingObject(string address)
        {
            // Two items are enough to tell one match from several. Count is therefore never above
            // 2, so the log reads 2 however many items link to the address.
            ItemView view = new ItemView(2, 0);
            // GalLinkID is loaded with the item, so the caller can read the link without binding
            // the item again.
            view.PropertySet = new PropertySet(BasePropertySet.FirstClassProperties, GalLinkID);
            SearchFilter filter = new SearchFilter.IsEqualTo(GalLinkID, address);
            FindItemsResults<Item> results = ((ExchangeService)ServiceAccount2).FindItems(FolderId2, filter, view);
            if (results.Items.Count > 1)
                Log(string.Format("{0} objects in the target folder link to {1}; the first is updated", results.Items.Count, address), Logger.loglevel.info);
            return results.Items.FirstOrDefault();
        }

        // Adds the directory entries the names resolve to (names separated by ';') to members, each address once:
        // with allMatches every entry a name matches, else only a name that resolves to one entry (a distinguished name).
        private void GetUserRecipients(ref List<NameResolution> members, string names, bool allMatches)
        {
            foreach (string name in names.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                NameResolutionCollection resolutions;
                try
                {
                    resolutions = ((ExchangeService)ServiceAccount1).ResolveName(name, ResolveNameSearchLocation.DirectoryOnly, true);
                }
                catch (ServiceResponseException ex)
                {
                    // Only "no results" skips a name. Any other error ends the whole call, and the
                    // entries added for earlier names stay in members.
                    if (ex.ErrorCode != ServiceError.ErrorNameResolutionNoResults)
                        throw;
                    Log(string.Format("No directory entry for '{0}'", name), Logger.loglevel.info);
                    continue;
                }
                // Without allMatches, a name that matches several entries adds none of them.
                if (!allMatches && resolutions.Count != 1)
                {
                    Log(string.Format("'{0}' is ambiguous ({1} entries), skipped", name, resolutions.Count), Logger.loglevel.info);
                    continue;
                }
                foreach (NameResolution resolution in resolutions)
                {
                    if (resolution.Mailbox == null || string.IsNullOrEmpty(resolution.Mailbox.Address))
                        continue;
                    // The check is case-insensitive and covers entries added by earlier calls as
                    // well. Entries added here always have a mailbox address.
                    if (members.Any(m => string.Equals(m.Mailbox.Address, resolution.Mailbox.Address, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    members.Add(resolution);
                }
            }
        }

        // FixContact (MixJob.23) tidies an address of the target contact: a state or country held as empty text is
        // cleared, so the update writes no empty field. True when the address changed.
        private static bool FixStateCountryHome(Contact contact)
        {
            return FixStateCountry(contact, PhysicalAddressKey.Home);
        }

        private static bool FixStateCountryBus(Contact contact)
        {
            return FixStateCountry(contact, PhysicalAddressKey.Business);
        }

        private static bool FixStateCountryOther(Contact contact)
        {
            return FixStateCountry(contact, PhysicalAddressKey.Other);
        }

        private static bool FixStateCountry(Contact contact, PhysicalAddressKey key)
        {
            PhysicalAddressEntry entry;
            // A contact without an address under this key is left unchanged.
            if (!contact.PhysicalAddresses.TryGetValue(key, out entry) || entry == null)
                return false;
            bool changed = false;
            // Only empty text is cleared. Null and whitespace stay as they are. A true result
            // tells the caller the contact needs updating.
            if (entry.State == "")
            {
                entry.State = null;
                changed = true;
            }
            if (entry.CountryOrRegion == "")
            {
                entry.CountryOrRegion = null;
                changed = true;
            }
            return changed;
        }

        // Lists the members from index start on in the job's log.
        private void PrintMessagefunc(ref List<NameResolution> members, int start)
        {
            // When start is at or past Count, nothing is logged. The number shown is the member's
            // index in the whole list.
            for (int i = start; i < members.Count; i++)
                Log(string.Format("Member {0}: {1} <{2}> {3}", i, members[i].Mailbox.Name, members[i].Mailbox.Address, members[i].Mailbox.MailboxType), Logger.loglevel.debug);
        }

        // The address lists of the directory below searchbase, through the directory the account's domain names.
        private ExchangeAddressListService AdConnect(ExchangeServiceAcc account, string searchbase)
        {
            try
            {
                ExchangeAddressListService service = new ExchangeAddressListService(account.ServerLDAP.Server, searchbase);
                // Null means either that the directory holds no address lists or that the
                // connection failed. Failures are logged and not thrown.
                return service.GetAllAddressLists().Any() ? service : null;
            }
            catch (Exception ex)
            {
                Log("Directory of " + account.Domain + ": " + ex.Message, Logger.loglevel.error);
                return null;
            }
        }
    }
}
