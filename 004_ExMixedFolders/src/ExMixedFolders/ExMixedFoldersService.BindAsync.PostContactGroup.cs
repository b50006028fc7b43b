/*
 * Wraps three blocking EWS Bind calls (post item, contact group and generic item) so they run
 * asynchronously under a retry policy. Each method builds its own level-3 EWS retry policy and
 * attaches the shared retrying handler. It then runs the Bind on a thread-pool task and detaches
 * the handler in finally. Failed binds are logged at info level, except ServiceResponseException
 * with error code 249, and are then rethrown to the caller.
 */
using System;
using System.ComponentModel.Design;
using System.Configuration.Install;
using System.Data.SQLite;
using System.ServiceProcess;
using System.Threading.Tasks;
using ExMixedFolders.Export.Mime;
using ExMixedFolders.Export.PST;
using ExMixedFolders.Export.VCF;
using ExMixedFolders.Export.VCF.Helper;
using ExMixedFolders.Export.VCF.ResourceTools;
using ExMixedFolders.Export.VCF.ResourceTools.ExchangeContacts;
using ExMixedFolders.Export.VCF.ResourceTools.PublicFolderContacts;
using ExMixedFolders.Export.VCF.ResourceTools.RecipientContacts;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using ExMixedFolders.Recovery;
using ExMixedFolders.WebServices.EWS;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using Newtonsoft.Json;
using System.IO.Compression;

namespace ExMixedFolders
{
    #region Hide

    public partial class ExMixedFoldersService : ServiceBase
    {
        public static async Task<PostItem> PostItemBindAsync(ExchangeService s, ItemId id, PropertySet pset, String info)
        {
            // A null or empty label falls back to the service's URL host, so host "srv01" yields
            // the policy label "Msrv01".
            if(string.IsNullOrEmpty(info)) info = (s.Url.Host);
            var retryPolicy = (RetryPolicy)RetryFactory.MakeEWSRetryPolicyL3("M" + info);
            // The handler is attached for this call only and detached in finally; detaching with a
            // new delegate works because delegates to the same static method compare equal.
            retryPolicy.Retrying += new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
            PostItem post = null;
            try
            {
                // ExecuteAsync invokes the lambda again on each attempt, so every retry issues a
                // fresh Bind, and Task.Run keeps the blocking request off the calling thread.
                post = await retryPolicy.ExecuteAsync(() => System.Threading.Tasks.Task.Run(() => PostItem.Bind(s, id, pset)));
            }
            catch (Exception e)
            {
                // Only a ServiceResponseException with code 249 goes unlogged; every other failure
                // is logged, and the bare throw keeps the original stack trace.
                if(!(e is ServiceResponseException) || !((int)((ServiceResponseException)e).ErrorCode==249)) Logger.Log("ePostItemBindAsync", string.Format("Error PostItem.Bind() {0} {1}", s.Url.Host, e.Message), Logger.loglevel.info); 
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the subscription made above is always
                // balanced.
                retryPolicy.Retrying -= new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
            }
            return post;
        }

        /// <summary>
        /// Same retry, logging and rethrow flow as PostItemBindAsync, returning a ContactGroup.
        /// </summary>
        public static async Task<ContactGroup> ContactGroupBindAsync(ExchangeService s, ItemId id, PropertySet pset, String info)
        {
            if(string.IsNullOrEmpty(info)) info = (s.Url.Host);
            var retryPolicy = (RetryPolicy)RetryFactory.MakeEWSRetryPolicyL3("M" + info);
            retryPolicy.Retrying += new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
            ContactGroup contactgroup = null;
            try
            {
                contactgroup = await retryPolicy.ExecuteAsync(() => System.Threading.Tasks.Task.Run(() => ContactGroup.Bind(s, id, pset)));
            }
            catch (Exception e)
            {
                if (!(e is ServiceResponseException) || !((int)((ServiceResponseException)e).ErrorCode == 249)) Logger.Log("eContactGroupBindAsync", string.Format("Error ContactGroup.Bind() {0} {1}", s.Url.Host, e.Message), Logger.loglevel.info);
                throw;
            }
            finally
            {
                retryPolicy.Retrying -= new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
            }
            return contactgroup;
        }

        /// <summary>
        /// Same flow again for a plain Item, usable when the caller does not need a specific item
        /// type.
        /// </summary>
        public static async Task<Item> ItemBindAsync(ExchangeService s, ItemId id, PropertySet pset, String info)
        {
            if(string.IsNullOrEmpty(info)) info = (s.Url.Host);
            var retryPolicy = (RetryPolicy)RetryFactory.MakeEWSRetryPolicyL3("M" + info);
            retryPolicy.Retrying += new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
            Item post = null;
            try
            { 
                post = await retryPolicy.ExecuteAsync(() => System.Threading.Tasks.Task.Run(() => Item.Bind(s, id, pset)));
            }
            catch (Exception e)
            {
                if (!(e is ServiceResponseException) || !((int)((ServiceResponseException)e).ErrorCode == 249)) Logger.Log("eItemBindAsync", string.Format("Error Item.Bind() {0} {1}", s.Url.Host, e.Message), Logger.loglevel.info);
                throw;
            }
            finally
            {
                retryPolicy.Retrying -= new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);
            }
            return post;
        }


    }

    #endregion
}
