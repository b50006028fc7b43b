/*
 * Binds Exchange contact groups, tasks and email messages under a retry policy built by
 * RetryFactory. Each method builds a descriptor string, gets an EWS policy for it, attaches the
 * shared policy_Retrying handler, runs the synchronous Bind on the thread pool under that policy,
 * then detaches the handler and returns the bound item.
 */
using System;
using System.Data.SQLite;
using System.Net.Http;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Security.Permissions;
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.AccessControl;
using System.ServiceModel;
using ExMixedFolders.Helper;

using Humanizer;
using Microsoft.Win32;
using Microsoft.Practices.TransientFaultHandling;
using Microsoft.Exchange.WebServices;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        public static async Task<ContactGroup> ContactGroupBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                info = s.Url.Host;
            }

            // The policy string here comes from the numeric variant alone; info is not appended.
            var policy = (RetryPolicy)RetryFactory.MakeEWSRetryPolicyL3((string)RetryFactory.MakeRetryPolicyVariantL2(421820));

            // Attached before ExecuteAsync so that each retry attempt raises policy_Retrying; it
            // is removed again once the bind returns.
            policy.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;

            // The policy invokes this lambda afresh on each attempt, so every retry starts a new
            // Task.Run around a new synchronous Bind call.
            var newTask = policy.ExecuteAsync(() => System.Threading.Tasks.Task.Run(() => ContactGroup.Bind(s, id, pset)));

            var message = await newTask;

            policy.Retrying -= ExMixedFolders.Helper.RetryFactory.policy_Retrying;

            return message;
        }

        public static async Task<Microsoft.Exchange.WebServices.Data.Task> TaskItemBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            try
            {
                if (string.IsNullOrEmpty(info))
                {
                    info = s.Url.Host;
                }

                // When info was null or empty, the service URL's host is appended, so the policy
                // string differs per server.
                var policy = (RetryPolicy)RetryFactory.MakeEWSRetryPolicyL3((string)(RetryFactory.MakeRetryPolicyVariantL2(421866) + info));

                policy.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;

                var newTask = policy.ExecuteAsync(() => System.Threading.Tasks.Task.Run(() => Microsoft.Exchange.WebServices.Data.Task.Bind(s, id, pset)));

                var message = await newTask;

                policy.Retrying -= ExMixedFolders.Helper.RetryFactory.policy_Retrying;

                return message;
            }
            catch (Exception ex)
            {
                // Any failure, including exhausted retries, yields null instead of an exception,
                // so callers must check the result for null.
                return await System.Threading.Tasks.Task.FromResult((Microsoft.Exchange.WebServices.Data.Task)null);
            }
        }

        public static async Task<EmailMessage> EmailMessageBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                info = s.Url.Host;
            }

            // Same string construction as the task bind, but with no try block, so failures reach
            // the caller.
            var policy = (RetryPolicy)RetryFactory.MakeEWSRetryPolicyL3((string)(RetryFactory.MakeRetryPolicyVariantL2(421866) + info));

            policy.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;

            var newTask = policy.ExecuteAsync(() => System.Threading.Tasks.Task.Run(() => EmailMessage.Bind(s, id, pset)));

            var message = await newTask;

            policy.Retrying -= ExMixedFolders.Helper.RetryFactory.policy_Retrying;

            return message;
        }
    }
}
