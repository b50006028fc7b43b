/*
 * Binds Exchange folders and items through EWS under a retry policy built by RetryFactory. Each
 * method creates a fresh policy, runs the blocking Bind call on a thread-pool task inside the
 * policy's ExecuteAsync, and awaits it, so failures the policy treats as transient are retried
 * before the caller sees an exception. The folder method and the static item method attach
 * RetryFactory.policy_Retrying for the call and detach it afterwards.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Exchange.WebServices.Autodiscover;
using System;
using System.Configuration.Install;
using System.Data.SQLite;
using System.ServiceProcess;
using System.Xml.Serialization;

using System.Collections.Concurrent;

using System.Net.Http.Headers;
using System.Net.Http;

using System.Management;
using ExMixedFolders.Helper;
using ExMixedFolders.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;

using System.Net.Http.Formatting;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;

using Humanizer;
using Microsoft.Practices.TransientFaultHandling;
using System.IO.Compression;


namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {

        async Task<Folder> FolderBindAsync(ExchangeService s, FolderId id, PropertySet pset, string info)
        {
            Folder retval = null;

            // With no caller-supplied label, the host of the service URL becomes the label passed
            // to the retry policy.
            if (string.IsNullOrEmpty(info))
                info = s.Url.Host;

            var retry = RetryFactory.MakeEWSRetryPolicyL3("<unreadable>" + info);
            retry.Retrying += RetryFactory.policy_Retrying;

            retval = await retry.ExecuteAsync(() => {
                // Task.Run moves the blocking Folder.Bind onto the thread pool, giving
                // ExecuteAsync a Task it can await and retry.
                return System.Threading.Tasks.Task.Run(() => { return Folder.Bind(s, id, pset); });

            });
            // The handler is removed only after a successful call; if every attempt fails, the
            // awaited exception propagates and this line is skipped.
            retry.Retrying -= RetryFactory.policy_Retrying;

            return retval;
        }



        async Task<Item> ItemBindAsync(ExchangeService s, ItemId id, PropertySet pset)
        {
            var retry = RetryFactory.MakeEWSRetryPolicyL3("trying to bind to item ");

            await retry.ExecuteAsync(() => {
                return System.Threading.Tasks.Task.Run(() => { return Item.Bind(s, id, pset); });

            });


            return Item.Bind(s, id, pset);
        }
        /// <summary>
        /// The static overload takes its retry label straight from the caller and subscribes the
        /// retry handler.
        /// </summary>
        static async Task<Item> ItemBindAsync(ExchangeService s, ItemId id, PropertySet pset, string info)
        {
            var retry = RetryFactory.MakeEWSRetryPolicyL3(info);

            retry.Retrying += RetryFactory.policy_Retrying;

            await retry.ExecuteAsync(() => {
                return System.Threading.Tasks.Task.Run(() => { return Item.Bind(s, id, pset); });

            });

            retry.Retrying -= RetryFactory.policy_Retrying;


            return Item.Bind(s, id, pset);
        }
    }
}
