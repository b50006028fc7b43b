/*
 * Typed, retrying wrappers around the Exchange Web Services Bind call for eight item classes: post
 * items, contact groups, e-mail messages, tasks, meeting requests, meeting cancellations, meeting
 * responses and meeting messages. Each class has a blocking method and an awaitable method with
 * the same steps. First, a missing label is filled from the service's description. Then a factory
 * that runs the class's own synchronous Bind on a pool thread is handed to ExecuteWithRetryAsync
 * typed as Item. Finally the returned Item is cast back to the requested class. The blocking forms
 * run that same path inside Task.Run and wait on Result.
 */
using System;
using System.Net.Security;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Timers;

using Microsoft.Exchange.WebServices.Data;
using Timer = System.Timers.Timer;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;

using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        #region COMPLEX ID'S

        /// <summary>
        /// Blocking form: the caller's thread waits until the bind, with any retries the helper
        /// makes, has finished. NoInlining keeps each wrapper as its own frame in stack traces.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static PostItem PostItemBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            // Null and the default empty string both mean no label was given. Whitespace such as "
            // " is not empty and is passed on unchanged.
            if (info == null || info == "")
            {
                // The label is built once, before the first attempt, so every retry made for this
                // call reports the same text.
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // The async lambda runs on a pool thread, so its awaits do not try to resume on a
            // caller's synchronization context that Result is blocking. A failure reaches the
            // caller wrapped in an AggregateException, not as the original exception type.
            return System.Threading.Tasks.Task.Run(async () =>
                {
                    // Passing a factory rather than an already started task lets the helper start
                    // a fresh Bind for each attempt. Typing the helper as Item lets one generic
                    // form serve all eight classes, and the cast restores the concrete type.
                    return (PostItem)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)PostItem.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// Awaitable form of the same bind: the caller is not blocked, and awaiting it surfaces the
        /// helper's exception directly rather than wrapped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<PostItem> PostItemBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            // Same label rule as the blocking form, so both forms of a class report alike when no
            // info is given.
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // Bind itself is synchronous, so the inner Task.Run is what keeps this method from
            // holding the caller's thread during the request.
            return (PostItem)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)PostItem.Bind(s, id, pset)),
                info);
            #endregion required
        }
        
        /// <summary>
        /// Blocking contact group bind. pset decides which properties are loaded, and id names the
        /// item to fetch.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ContactGroup ContactGroupBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // Blocking wait on Result, as in PostItemBind. Calling this from inside async code
            // ties up a thread for the whole bind, and the awaitable form below avoids that.
            return System.Threading.Tasks.Task.Run(async () =>
                {
                    // ContactGroup.Bind already returns a ContactGroup, so the outer cast only
                    // undoes the widening to Item made for the helper.
                    return (ContactGroup)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)ContactGroup.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// Awaitable contact group bind, sharing the label and retry path of ContactGroupBind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<ContactGroup> ContactGroupBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return (ContactGroup)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)ContactGroup.Bind(s, id, pset)),
                info);
            #endregion required
        }
        
        /// <summary>
        /// Blocking e-mail message bind, with the same label, retry and cast steps as the other
        /// classes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static EmailMessage EmailMessageBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // Every attempt runs inside this one outer task, so Result returns only after the
            // helper has stopped retrying or given up.
            return System.Threading.Tasks.Task.Run(async () =>
                {
                    return (EmailMessage)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)EmailMessage.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// Awaitable e-mail message bind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<EmailMessage> EmailMessageBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // Each attempt issues its own EmailMessage.Bind request with the same s, id and pset.
            return (EmailMessage)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)EmailMessage.Bind(s, id, pset)),
                info);
            #endregion required
        }
        
        /// <summary>
        /// The return type is written in full because Task alone would mean
        /// System.Threading.Tasks.Task in this file.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Microsoft.Exchange.WebServices.Data.Task TaskItemBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return System.Threading.Tasks.Task.Run(async () =>
                {
                    // The same full name is used for Bind and for the cast, so each resolves to
                    // the Exchange task item.
                    return (Microsoft.Exchange.WebServices.Data.Task)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)Microsoft.Exchange.WebServices.Data.Task.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// The outer Task is the awaitable wrapper, and its type argument is the Exchange task
        /// item, so both types appear in one signature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<Microsoft.Exchange.WebServices.Data.Task> TaskItemBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return (Microsoft.Exchange.WebServices.Data.Task)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)Microsoft.Exchange.WebServices.Data.Task.Bind(s, id, pset)),
                info);
            #endregion required
        }
        
        /// <summary>
        /// Blocking meeting request bind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MeetingRequest MeetingRequestBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // Same blocking pattern: the pool thread runs the retry loop while the caller waits on
            // Result.
            return System.Threading.Tasks.Task.Run(async () =>
                {
                    return (MeetingRequest)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)MeetingRequest.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// Awaitable meeting request bind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<MeetingRequest> MeetingRequestBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return (MeetingRequest)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)MeetingRequest.Bind(s, id, pset)),
                info);
            #endregion required
        }
        
        /// <summary>
        /// Blocking meeting cancellation bind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MeetingCancellation MeetingCancellationBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return System.Threading.Tasks.Task.Run(async () =>
                {
                    return (MeetingCancellation)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)MeetingCancellation.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// Awaitable meeting cancellation bind. Its label is resolved before the first await, on
        /// the caller's thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<MeetingCancellation> MeetingCancellationBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return (MeetingCancellation)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)MeetingCancellation.Bind(s, id, pset)),
                info);
            #endregion required
        }
        
        /// <summary>
        /// Blocking meeting response bind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MeetingResponse MeetingResponseBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return System.Threading.Tasks.Task.Run(async () =>
                {
                    return (MeetingResponse)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)MeetingResponse.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// Awaitable meeting response bind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<MeetingResponse> MeetingResponseBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            return (MeetingResponse)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)MeetingResponse.Bind(s, id, pset)),
                info);
            #endregion required
        }
        
        /// <summary>
        /// Blocking bind for the general meeting message class. MeetingRequest, MeetingCancellation
        /// and MeetingResponse each have their own wrappers above.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MeetingMessage MeetingMessageBind(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // Same blocking pattern. Exceptions from every attempt the helper does not absorb come
            // out of Result inside an AggregateException.
            return System.Threading.Tasks.Task.Run(async () =>
                {
                    return (MeetingMessage)await ExecuteWithRetryAsync<Item>(
                        () => System.Threading.Tasks.Task.Run(() => (Item)MeetingMessage.Bind(s, id, pset)),
                        info);
                }).Result;
            #endregion required
        }
        
        /// <summary>
        /// Awaitable meeting message bind, and the last of the eight pairs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public async static Task<MeetingMessage> MeetingMessageBindAsync(
            ExchangeService s,
            ItemId id,
            PropertySet pset,
            string info = "")
        {
            #region required
            if (info == null || info == "")
            {
                info = (string)FormatServiceInfo(GetServiceInfo(s));
            }

            // The cast back from Item matches the Bind in the factory, so each wrapper returns
            // exactly the class it names.
            return (MeetingMessage)await ExecuteWithRetryAsync<Item>(
                () => System.Threading.Tasks.Task.Run(() => (Item)MeetingMessage.Bind(s, id, pset)),
                info);
            #endregion required
        }

        #endregion COMPLEX ID'S
    }
}
