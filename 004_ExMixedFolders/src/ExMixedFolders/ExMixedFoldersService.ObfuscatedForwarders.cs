/*
 * Static helpers that take loosely typed arguments, cast them to concrete types and forward each
 * call to one member. The targets are the Exchange Web Services objects, `MixJob`, settings,
 * threading, WCF channel objects and the configuration store, and each call returns the member's
 * result boxed as `object` where it is not a value type. Each method carries `NoInlining`, so it
 * keeps its own call frame instead of being folded into its caller. The nested class `p` uses the
 * same style of helpers. Its `hh` method loads a serialized subfolder job by name from `configDB`,
 * deserializes it and decides the order of the two matching accounts. It then adds the job to the
 * service's shared job list and attaches four of the service's methods to the job as event
 * delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Threading;
using ExMixedFolders.Logging;
using ExMixedFolders.Properties;
using Microsoft.Exchange.WebServices.Data;
using System.Net.Http;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using gvO4GtGkmvmOAoksNX;
using nGXJdoC3uAyL8ajOCq;
using System.Diagnostics;
using System.Management;
using ExMixedFolders;
using ExMixedFolders.Data;
using tpibe89dMqaAyWa5j67;
#pragma warning disable 1591
namespace ExMixedFolders {
public partial class ExMixedFoldersService : ServiceBase
    #pragma warning restore 1591
    {
/// <summary>
/// A wrong runtime type for `b` throws `InvalidCastException`; a null `b` passes the cast and then
/// fails on the member call with `NullReferenceException`.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
internal static bool ry8kwYGkX64cGtlpnbg(object b, object c) => ((nGXJdoC3uAyL8ajOCq.vUAWLdXl2AYG6RnVsG)b).lJhm9YHQwA((string)c);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object Fn5EyZGyt2y8EPGMUS7(object b, object c) => ((nGXJdoC3uAyL8ajOCq.vUAWLdXl2AYG6RnVsG)b).GaPmUaULZH((string)c);
/// <summary>
/// Assigning replaces any impersonation already set on this `ExchangeService`, so later requests
/// through it run as the given user id.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void CWSMK3GiSE5db5CyKNe(object b, object c) => ((Microsoft.Exchange.WebServices.Data.ExchangeService)b).ImpersonatedUserId = (Microsoft.Exchange.WebServices.Data.ImpersonatedUserId)c;
            [MethodImpl(MethodImplOptions.NoInlining)]
internal static void UDK6CKJj5PkaJ32ObrZ() {
EPglpBAq4Y6iH2mldM.ynvE6dtvUdmZs95nXS.kLjw4iIsCLsZtxc4lksN0j();
}
[MethodImpl(MethodImplOptions.NoInlining)]
internal static int rqvgSWGmCCcEjXYpbO4(object b) => ((Dictionary<string, FolderId[]>) b).Count;
/// <summary>
/// This setter and the next one report the outcome of the first and second subscription to the job
/// separately.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void w2mYyaGQLg6Ue40vMlH(object b, bool value) => ((MixJob)b).Subscription1Ok(value);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void JM4j2vGp7ET8B87OTWv(object b, bool value) => ((MixJob)b).Subscription2Ok(value);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object wBMDtYGjpx44RuEVW7K(object b) => ((Microsoft.Exchange.WebServices.Data.NotificationEvent)b).OldParentFolderId;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object uNZdV6Gaoksiw9eKMai(object b) => ((Microsoft.Exchange.WebServices.Data.NotificationEvent)b).ParentFolderId;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object aNagqZGxcvJ1DgAlC5O(object b) => ((AppDomain)b).FriendlyName;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static int CjYOiFJailIomu91yXA(object b) => ((ExMixedFolders.Properties.Settings)b).MaxDegreeOfParallelismInit;
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void HF1wSFJxqVIWkhsUR98(object b, object c, int progress, object d) {
// Casts each argument and passes them unchanged to `sendProgressInformationToConfigurator`;
// `progress` is passed as-is with no range check here.
sendProgressInformationToConfigurator((string)b, (string)c, progress, (MixJob)d);
    }
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object CqgRJlJFHOQpOA0tjcL(object b) => ((MixJob)b).ShortMixID();
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void M1kkPZJeNpmy7Pl78h8(object b, object c) => ((MixJob)b).ltc7NDtkNy((string)c);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static bool NSW6sLGF6ULtpmEp3tO(object b) => ((MixJob)b).IsSubfolder;
        private sealed partial class p {
            /// <summary>
            /// Store that `hh` reads serialized subfolder jobs from by name.
            /// </summary>
            public gvO4GtGkmvmOAoksNX.NFwtueLbA0sxD8QaSR configDB;
            
            /// <summary>
            /// Service instance whose credential list, job list, lock and handler methods `hh`
            /// uses; it must be set before `hh` runs.
            /// </summary>
            public ExMixedFoldersService hf;
            public Action<object> hg;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public p() {
                tv4ZeaPu4Cxpki8WaZbS();
                NwnVnHPuzSHhtW17ZO56(this);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void hh(object subjobnameObj) {
                string subjobname = (string)subjobnameObj;
                // Reads the job bytes for this name with a second argument of 1; a null result
                // means there is nothing to load, and the method returns without touching the
                // service.
                byte[] InitjobObs = (byte[])C5g8lEPLIq8YsPyLUnBM(configDB, subjobname, 1);
                if (InitjobObs == null) {
                    return;
                }
                MemoryStream ms = new MemoryStream(InitjobObs);
                try {
                    // The placeholder `MixJob` created here is replaced by the deserialized job a
                    // few lines down.
                    q jobScope = new q();
                    jobScope.subfolderjob = new MixJob();
                    IEnumerable<ExchangeServiceAcc> selectedcredentials;
                    // Deserialization with the shared `jobSerializer` runs under `jobFileLock`, so
                    // it cannot overlap other code that holds the same lock.
                    lock (ExMixedFoldersService.jobFileLock) {
                        jobScope.subfolderjob = (MixJob)v6tITlPLPpyrCCQ2cLjN(ExMixedFoldersService.jobSerializer, ms);
                    }
                    // The loaded job is marked as not in sync before it is logged and set up.
                    Dj0VFrPLsweO2oh45iIY(jobScope.subfolderjob, false);
                    // Logs the job's `SMixJobID` together with the text looked up for key 420008,
                    // at info level.
                    LgKaJDPLGwwufOg9x1mZ(lpOIcIPL9eYcs9RtL6IG(jobScope.subfolderjob), X35EIMPL67yQowSd8OBR(420008), Logger.loglevel.info);
                    // `Where` is deferred, so the `Count`, `First` and `Last` calls below each run
                    // the filter over `S3gD7hWdNx` again.
                    selectedcredentials = System.Linq.Enumerable.Where<ExchangeServiceAcc>(hf.S3gD7hWdNx, jobScope.hi);
                    // With no matching account, the account setup is skipped, but the job is still
                    // added to the job list and its handlers are attached.
                    if (System.Linq.Enumerable.Count<ExchangeServiceAcc>(selectedcredentials) > 0) {
                        // Ordinal string comparison: if the first matching account's `Serviceid`
                        // equals the job's `Servicename1`, that account is passed as the first
                        // one; otherwise the order is swapped. If only one account matches,
                        // `First` and `Last` return the same account, so both positions get it.
                        if (dcmwyLPLRu7c9aIOgihk(GrF4SlPLJPMGwPjQhNQn(System.Linq.Enumerable.First<ExchangeServiceAcc>(selectedcredentials)), DCf4ZrPLUqHyU03Uj1sJ(jobScope.subfolderjob)))
                            GBNyDsPLB9ioFKL4juxL(jobScope.subfolderjob, System.Linq.Enumerable.First<ExchangeServiceAcc>(selectedcredentials), System.Linq.Enumerable.Last<ExchangeServiceAcc>(selectedcredentials), false);
                        else
                            GBNyDsPLB9ioFKL4juxL(jobScope.subfolderjob, System.Linq.Enumerable.Last<ExchangeServiceAcc>(selectedcredentials), System.Linq.Enumerable.First<ExchangeServiceAcc>(selectedcredentials), false);
                    }
                    // `mixJob` refers to the same object as `jobScope.subfolderjob`, so both calls
                    // below act on the same job.
                    MixJob mixJob = jobScope.subfolderjob;
                    Hjv8D5PLqmMWbSCI0V1O(jobScope.subfolderjob, false);
                    Jyt2FhPL320LRUxBFpsG(mixJob, false);
                    // `KbUXzA01QC` guards `MVuDPsCD5G`, so adding the job cannot overlap other
                    // code that holds this lock.
                    lock (hf.KbUXzA01QC) {
                        hf.MVuDPsCD5G.Add(jobScope.subfolderjob);
                    }
                    // Each delegate binds a method of `hf`, so events raised by this job are
                    // handled by the owning service instance.
                    WS2UYTPL0TXn6bnE9lB2(jobScope.subfolderjob, new ExMixedFolders.MixJob.MeetingRequestHandlingHandler(hf.R1cXpC5wCB));
                    rBaDYaPLdAAWLT84prRy(jobScope.subfolderjob, new ExMixedFolders.MixJob.SubFolderEventHandler(hf.Ds5XnaRJNm));
                    lEq87JPLWdSXHqRtY2LP(jobScope.subfolderjob, new ExMixedFolders.MixJob.BeforeSubfolderCreate(hf.O6eXQHxAo7));
                    WeqVYEPLKZ0hkYD8BB4l(jobScope.subfolderjob, new ExMixedFolders.MixJob.SubFolderDeletedEventHandler(hf.NCIXrYEqEc));
                }
                finally {
                    // The `finally` block runs even when deserialization or setup throws, so the
                    // stream is always handed on for release.
                    if (ms != null)
                        XH3tB2PLgRarnYi4U7yO(ms);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void tv4ZeaPu4Cxpki8WaZbS() {
                HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool mpWHwUPu5ZM24WfIXygY() => true;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool mV8FWHPuZp4YEvdMXlUE() => false;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object C5g8lEPLIq8YsPyLUnBM(object b, object c, int d) => ((gvO4GtGkmvmOAoksNX.NFwtueLbA0sxD8QaSR)b).t0yFolZ7Rh((string)c, d);
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object v6tITlPLPpyrCCQ2cLjN(object b, object c) => ((System.Xml.Serialization.XmlSerializer)b).Deserialize((System.IO.Stream)c);
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void AqDfxhPL1mT2NsfIEsUU(object b) {
                // Throws `SynchronizationLockException` if the calling thread does not hold the
                // lock on `b`.
                Monitor.Exit(b);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void Dj0VFrPLsweO2oh45iIY(object b, bool value) => ((MixJob)b).InSync = value;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object lpOIcIPL9eYcs9RtL6IG(object b) => ((MixJob)b).SMixJobID;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object X35EIMPL67yQowSd8OBR(int b) {
                // Returns the text stored under the integer key, as used for log messages such as
                // the one in `hh`.
                return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(b);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void LgKaJDPLGwwufOg9x1mZ(object b, object c, Logger.loglevel level) {
                Logger.Log((string)b, (string)c, level);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GrF4SlPLJPMGwPjQhNQn(object b) => ((ExchangeServiceAcc)b).Serviceid;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object DCf4ZrPLUqHyU03Uj1sJ(object b) => ((MixJob)b).Servicename1;
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool dcmwyLPLRu7c9aIOgihk(object b, object c) {
                // Uses `string ==`, which compares ordinally and case-sensitively and treats two
                // nulls as equal.
                return (string)b == (string)c;
            }
        }

/// <summary>
/// Exposes the EWS error code of a failed response so that callers can branch on specific server
/// errors.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
internal static Microsoft.Exchange.WebServices.Data.ServiceError SujsY3JhvhDTyVkhoOe(object b) => ((Microsoft.Exchange.WebServices.Data.ServiceResponseException)b).ErrorCode;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void QiSMvCJD5c6myYtTu1v(object b, int c) {
// Forwards the object and the integer unchanged to `WN7XLfrnFp`.
WN7XLfrnFp(b, c);
}
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static System.Net.WebExceptionStatus e81wRDJbBMclyWNhA3b(object b) => ((System.Net.WebException)b).Status;
        [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EmqaW2JcNbk5hCXtYBq(int b) {
// Blocks the current thread for `b` milliseconds; `Timeout.Infinite` (-1) blocks forever, and any
// other negative value throws `ArgumentOutOfRangeException`.
Thread.Sleep(b);
}
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object a3XDIdJrLXFH73yg5CW(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeService)b).Url;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static Microsoft.Exchange.WebServices.Data.ExchangeVersion HN8gZ3J7uVgfIIoseBR(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).RequestedServerVersion;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void m84Ky8JnpaerqCV8Qx7(object b, object c) => ((Microsoft.Exchange.WebServices.Data.PropertySet)b).Add((Microsoft.Exchange.WebServices.Data.PropertyDefinitionBase)c);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static bool nVf7U9JSeatlwN9WCt1(object b, Microsoft.Exchange.WebServices.Data.WellKnownFolderName c) {
 // Forwards the object and the well-known folder name to `nUlXJk4Iww` and returns its bool result.
 return nUlXJk4Iww(b, c);
}
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object bGObQXJC0aThGSMfN66(Microsoft.Exchange.WebServices.Data.WellKnownFolderName b) => (Microsoft.Exchange.WebServices.Data.FolderId)b;
            
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object Nt6GdUJAVYbpiPahKah(Environment.SpecialFolder b) => System.Environment.GetFolderPath(b);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object mRDLW8JOL7WoIB7BCW6(object b) => ((ExMixedFolders.Properties.Settings)b).DBDataPath;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object LZthkPJocpean2nY88O(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).ClientRequestId;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static int qYQ8AtJl4lhJc8M65KW(object b) => ((Thread)b).ManagedThreadId;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object dv47f6JNdiauF9Yxkqy(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeService)b).TimeZone;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static int HbvXi6JvS5D2vmGBpeI(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).Timeout;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void cBZwxHJTybtvgL20O3U(object b, int c) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).Timeout = c;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void TQYTedJ27Kx3i3eFvHb(object b, object c) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).ClientRequestId = (string)c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object TeB9Z1JEFTJTfGrY7wD(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).Credentials;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void LiU6LYJVwjYqkFLstVe(object b, object c) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).Credentials = (Microsoft.Exchange.WebServices.Data.ExchangeCredentials)c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object xkTxfTJkDrrVRTnR1Ub(object b) => ((Microsoft.Exchange.WebServices.Data.ExchangeService)b).ImpersonatedUserId;
/// <summary>
/// Turning on EWS tracing only produces output through whatever `ITraceListener` is assigned by the
/// next helper.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void d9qstoJySjqL8QbUBlm(object b, bool c) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).TraceEnabled = c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void yny0TgJiVEtDxJHXTbq(object b, object c) => ((Microsoft.Exchange.WebServices.Data.ExchangeServiceBase)b).TraceListener = (Microsoft.Exchange.WebServices.Data.ITraceListener)c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void TfAaW2Jm50EwJZErlQ1(object b, object c) => ((Microsoft.Exchange.WebServices.Data.ExchangeService)b).Url = (System.Uri)c;
/// <summary>
/// This setter and the next one store change counts for the first and second side of the job
/// respectively.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void danduYJLjYKLTNjDBle(object b, int value) => ((MixJob)b).Serverchanges1 = value;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void D10gPZJuffjNxa2Z8qf(object b, int value) => ((MixJob)b).Serverchanges2 = value;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static bool GwBub0JXvCkjIA9fsFC(object b, object c, object d, bool testserver) => ((MixJob)b).Init((ExchangeServiceAcc)c, (ExchangeServiceAcc)d, testserver);
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object d0CiLqJ8BdMBmGK91AA(object b) => ((MixJob)b).LastFolderName1;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void TIywUdJHeNwrMiigocZ(object b, object c) => ((MixJob)b).LastFolderName1 = (string)c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void XG8Vk2JfcTyKwTYM3eZ(object b) {
            // Static call that takes the folder to update as an EWS `Folder`.
            MixJob.UpdateFolder((Microsoft.Exchange.WebServices.Data.Folder)b);
        }
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object BSfGKOJt2Sxew6eBCKD(object b) => ((MixJob)b).LastFolderName2;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void DKB2rQJMYqnfZvydIHL(object b, object c) => ((MixJob)b).LastFolderName2 = (string)c;
            
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object pDZsk3JdTQ3VQ206mx8(object b) => ((MixJob)b).UniquemixID;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ES1VYcJWxN9XaPNJ3hQ(object b, object c) => ((MixJob)b).UniquemixID = (string)c;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static bool JaXb8DJKguh0jCtDna0(object b, object c) => ((gvO4GtGkmvmOAoksNX.NFwtueLbA0sxD8QaSR)b).rPIFJfXSga((string)c);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void halqBxJq6VK0rjHWqiG(object b, object c) => ((MixJob)b).SMixJobID = (string)c;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object nxXtWaJ65aIWR6CLw4D(object b) => ((Microsoft.Exchange.WebServices.Data.Item)b).Id;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void wDNOyJJGZqe4Biny4VQ(object b, object c, object d, bool I_Deleted) => ((MixJob)b).SaveChangeKeyByFolderId((string)c, (Microsoft.Exchange.WebServices.Data.ItemId)d, I_Deleted);
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void MKJuXZJJK5IVCqp3oZW(object b, Microsoft.Exchange.WebServices.Data.DeleteMode mode, object c) {
// Static delete that takes the item, the EWS delete mode (hard, soft or move to Deleted Items) and
// a string argument.
MixJob.DeleteItem((Microsoft.Exchange.WebServices.Data.Item) b, mode, (string) c);
}
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void wM0SpcJU54aAI22EafV(object b, object c) => ((MixJob)b).OnFolderUpdate -= (MixJob.FolderUpdateEventHandler)c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object vuyGBoJRemLXirwjMYJ(object b, object c, int d) => ((gvO4GtGkmvmOAoksNX.NFwtueLbA0sxD8QaSR)b).t0yFolZ7Rh((string)c, d);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object e6BAPPJB0AbMR9EqiQM(object b) => ((MixJob)b).cloneAsSubfolder();
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object eTZ4OUJ3AWR0tL65UkK(object b, object c) => ((System.Xml.Serialization.XmlSerializer)b).Deserialize((System.IO.Stream)c);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void FbOTDQJ0nRQqAsJLaeA(object b, object c) => ((MixJob)b).FolderUniqueId1 = (string)c;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void KacMWcJYWqxqtY5MIhG(object b, object c) => ((MixJob)b).FolderPath1 = (string)c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void J0ihGTJwvJDSYnHtnDo(object b, object c) => ((MixJob)b).FolderPath2 = (string)c;            

#region "Stuff"

[MethodImpl(MethodImplOptions.NoInlining)]
internal static void YgoEmcJP9n20exCPLZr(object b, Microsoft.Exchange.WebServices.Data.ItemTraversal c) => ((Microsoft.Exchange.WebServices.Data.ItemView)b).Traversal = c;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void mNgYsbJ17MCtJuy1SYn(object b, object c) => ((Microsoft.Exchange.WebServices.Data.ViewBase)b).PropertySet = (Microsoft.Exchange.WebServices.Data.PropertySet)c;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void cTqgJGJssUmU4wr3QeB(object b, Microsoft.Exchange.WebServices.Data.OffsetBasePoint c) => ((Microsoft.Exchange.WebServices.Data.PagedView)b).OffsetBasePoint = c;
        
[MethodImpl(MethodImplOptions.NoInlining)]
internal static object hPGevQJ9HdM2EjJC5Qg(object b) {
 return MixJob.GetSubject((Item)b);
}
[MethodImpl(MethodImplOptions.NoInlining)]
internal static bool Cdi2SBJgZS9uZdbC0qf(object b, object c) => ((string)b).EndsWith((string)c);
#endregion

[MethodImpl(MethodImplOptions.NoInlining)]
internal static System.ServiceModel.CommunicationState ngjUNvGegWd9b5VErXT(object b) => ((System.ServiceModel.Channels.CommunicationObject)b).State;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void tfkKHnG5vuPX8Cnaq28(object b, object c, object d, bool isError) => ((IExServiceInformation)b).serviceStatusInformation((string)c, (string)d, isError);
        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void uLe5Y9GZ7qV8H50lXla(object b) => ((System.ServiceModel.Channels.CommunicationObject)b).Close();
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void c0bq7WG4l71YaiKIP5j(object b) => ((System.ServiceModel.Channels.CommunicationObject)b).Abort();
[MethodImpl(MethodImplOptions.NoInlining)]
internal static int Fu03HVGzvO0trSKvfBY(object b, object c, object d) => ((ExMixedFolders.Data.LinkData) b).Q2sIjWl4HQ((string) c, (string) d);
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Hu6FZ1JIf07ucNItfMv(Microsoft.Exchange.WebServices.Data.BasePropertySet b) {
            // Relies on the EWS implicit conversion from `BasePropertySet` to `PropertySet`, so a
            // base set such as `IdOnly` can be used where a full property set is needed.
            return (PropertySet)b;
        }
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void ieFmEfJQ0uywtMqk5fe(object b, bool c) => ((ExMixedFoldersService)b).Dispose(c);
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void VChEMWJp6eDbxQpR6Ve(object b, object c) => ((ServiceBase)b).ServiceName = (string)c;
[MethodImpl(MethodImplOptions.NoInlining)]
internal static void qYo5xrJ5i2je2VTT2oI(object b, object c) => ((MixJob)b).rHH7RFWFPY((string)c);
    }
}
