/*
 * Forwards untyped object arguments to a mix job by casting them to the job, account, handler or
 * IDisposable types and then calling the matching member. Each cast throws InvalidCastException
 * when an argument has another type. NoInlining keeps every helper a separate call instead of
 * being merged into its caller.
 */
using Humanizer;
using System;
using System.Collections.Concurrent;
using System.Configuration.Install;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceProcess;
using System.Windows.Forms;

namespace ExMixedFolders
{
    [System.ComponentModel.LicenseProvider(typeof(tpibe89dMqaAyWa5j67.dkfDoj956bxmfdHk8Oj))]
    public partial class ExMixedFoldersService : ServiceBase
    {
        private sealed partial class MixJobProxy
        {
            /// <summary>
            /// Returns the result of Init unchanged; c and d go in as the first and second account,
            /// in that order.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool InitMixJob(object b, object c, object d, bool testserver) => ((MixJob)b).Init((ExchangeServiceAcc)c, (ExchangeServiceAcc)d, testserver);
            /// <summary>
            /// Overwrites the flag on each call, so a later call wins.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetSubjobsLoaded2(object b, bool value) => ((MixJob)b).Subjobsloaded2 = value;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetSubjobsLoaded1(object b, bool value) => ((MixJob)b).Subjobsloaded1 = value;
            /// <summary>
            /// Each += adds another subscription, so passing the same handler twice makes it run
            /// twice; a null c adds nothing.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddMeetingRequestHandling(object b, object c) => ((MixJob)b).OnMeetingRequestHandling += (MixJob.MeetingRequestHandlingHandler)c;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddSyncSubfolder(object b, object c) => ((MixJob)b).OnSyncSubfolder += (MixJob.SubFolderEventHandler)c;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddBeforeSubfolderCreate(object b, object c) => ((MixJob)b).OnBeforeSubfolderCreate += (MixJob.BeforeSubfolderCreate)c;
            /// <summary>
            /// Like the other Add helpers, this only subscribes and never removes a handler.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void AddDeleteSubfolder(object b, object c) => ((MixJob)b).OnDeleteSubfolder += (MixJob.SubFolderDeletedEventHandler)c;
            /// <summary>
            /// A null b throws NullReferenceException before Dispose runs.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void DisposeObject(object b) => ((System.IDisposable)b).Dispose();
        }
    }
}
