using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using ExMixedFolders.Data;
using ExMixedFolders.Helper;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders
{
    // What the MIX job (MixJob.4/.27/.28.cs) and the *Bind family of ExMixedFoldersService.12.cs call on the service
    // and nothing defines: the item links table, the binds of contacts and appointments, the retry they share.
    public partial class ExMixedFoldersService : ServiceBase
    {
        /// <summary>The links between the items of the mixed folders (table items_links).</summary>
        internal readonly ItemsLinks items_links = new ItemsLinks();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Contact ContactItemBind(ExchangeService s, ItemId id, PropertySet pset, string info = "")
        {
            if (info == null || info == "")
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            return System.Threading.Tasks.Task.Run(async () => (Contact)await ExecuteWithRetryAsync<Item>(() => System.Threading.Tasks.Task.Run(() => (Item)Contact.Bind(s, id, pset)), info)).Result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Appointment AppointmntItemBind(ExchangeService s, ItemId id, PropertySet pset, string info = "")
        {
            if (info == null || info == "")
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            return System.Threading.Tasks.Task.Run(async () => (Appointment)await ExecuteWithRetryAsync<Item>(() => System.Threading.Tasks.Task.Run(() => (Item)Appointment.Bind(s, id, pset)), info)).Result;
        }

        /// <summary>Runs a bind with the L3 retry policy of the EWS calls, logging its retries.</summary>
        internal static async System.Threading.Tasks.Task<T> ExecuteWithRetryAsync<T>(Func<System.Threading.Tasks.Task<T>> action, string info)
        {
            RetryPolicy policy = RetryFactory.MakeEWSRetryPolicyL3(info);
            policy.Retrying += RetryFactory.policy_Retrying;
            try
            {
                return await policy.ExecuteAsync(action);
            }
            finally
            {
                policy.Retrying -= RetryFactory.policy_Retrying;
            }
        }

        /// <summary>The messages of an exception and of its inner exceptions, for the log.</summary>
        internal static string GetExceptionMessageChain(Exception ex)
        {
            string chain = ex.Message;
            if (ex is AggregateException)
            {
                foreach (Exception inner in ((AggregateException)ex).InnerExceptions)
                    chain += " -> " + GetExceptionMessageChain(inner);
            }
            else if (ex.InnerException != null)
                chain += " -> " + GetExceptionMessageChain(ex.InnerException);
            return chain;
        }

        internal static object GetServiceInfo(ExchangeService s) => s.Url;

        internal static object FormatServiceInfo(object url) => "Bind " + (url == null ? "" : ((Uri)url).Host);
    }
}
