using System;
using System.ComponentModel;
using System.IO;
using ExMixedFolders.Logging;

namespace tpibe89dMqaAyWa5j67
{
    // The licence provider named by the [LicenseProvider] attribute of ExMixedFoldersService (ExMixedFoldersService.17.cs).
    // The keys it would check (lic.txt, written by the configuration window) are verified by the product's licence
    // code, whose keys and secrets are not part of the sources: it refuses every key, and logs why.
    internal class dkfDoj956bxmfdHk8Oj : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            string reason = ExMixedFolders.Helper.EnterpriseLic.Refusal();
            Logger.LogError("Licence", reason);
            if (allowExceptions)
                throw new LicenseException(type, instance, reason);
            return null;
        }
    }
}

namespace ExMixedFolders.Helper
{
    // The licence kinds the service and the configuration window ask for (enterprise, subscription per tenant).
    // None can be verified here (see dkfDoj956bxmfdHk8Oj): they refuse.
    public static class EnterpriseLic
    {
        internal static string LicenceFile
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ExMixedFolders\\lic.txt"; }
        }

        internal static string Refusal()
        {
            if (!File.Exists(LicenceFile))
                return "Licence refused: no licence keys (" + LicenceFile + " is missing)";
            return "Licence refused: the keys in " + LicenceFile + " can't be verified, the licence check's keys are not part of this build";
        }

        public static bool IsLicensedAsEnterprise()
        {
            Logger.Log("Licence", "Enterprise: " + Refusal(), Logger.loglevel.debug);
            return false;
        }

        public static bool IsLicensedAsSubscription(string mandant)
        {
            Logger.Log("Licence", "Subscription " + mandant + ": " + Refusal(), Logger.loglevel.debug);
            return false;
        }

        public static int SubscriptionMailboxCount(string mandant)
        {
            Logger.Log("Licence", "Subscription mailboxes " + mandant + ": " + Refusal(), Logger.loglevel.debug);
            return 0;
        }
    }
}

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : System.ServiceProcess.ServiceBase
    {
        // The subscription licence of a tenant comes from the maker's licence server, which is not part of this build.
        public static void DownloadSubscriptionLicense(string mandant)
        {
            Logger.LogError("Licence", "Subscription licence of " + mandant + " not downloaded: the licence server is not part of this build");
        }
    }
}
