/*
 * Static helpers on MixJob, each of which takes loosely typed arguments (mostly object), casts
 * them to a concrete type and makes one call or property access. Reference results come back typed
 * as object. Every method is marked NoInlining, so the JIT keeps each as its own call frame
 * instead of folding it into the caller. The groups are string and date arithmetic, EWS sync and
 * find-result accessors, event raisers, readers of the object returned by GetDefaultSettings, and
 * pass-throughs to other MixJob members, ExMixedFoldersService and LinkData. None of them keeps
 * state; passing an argument of the wrong runtime type throws InvalidCastException at the cast.
 */
using ApP9jdKEfULBZOdr0o;
using ExMixedFolders.Data;
using ExMixedFolders.EWS_Proxy;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using ExMixedFolders.Properties;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// The argument must be a string at runtime. A null passes the cast but throws
        /// NullReferenceException when Length is read, so callers cannot use this to test for null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object b)
        {
            return ((string)b).Length;
        }

        /// <summary>
        /// Returns the tail starting at index c. For example, "abcdef" with 2 gives "cdef", and c
        /// equal to the length gives "". A c that is negative or past the length throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringFrom(object b, int c)
        {
            return ((string)b).Substring(c);
        }

        /// <summary>
        /// Uses the single-argument string.EndsWith, which compares with the current culture rather
        /// than ordinally. A null suffix throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEndsWith(object b, object c)
        {
            return ((string)b).EndsWith((string)c);
        }

        /// <summary>
        /// Each call returns a fresh random Guid. No other member here holds or reuses it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Guid CreateGuid()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// Takes d characters starting at c. For example, "abcdef" with 1 and 3 gives "bcd". The
        /// range c+d must stay within the string, or ArgumentOutOfRangeException is thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringRange(object b, int c, int d)
        {
            return ((string)b).Substring(c, d);
        }

        /// <summary>
        /// Delegate.Combine treats a null side as empty: null plus a handler returns that handler.
        /// Two delegates of different types throw ArgumentException. The result is a new invocation
        /// list, which the caller has to store back itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombineDelegates(object b, object c)
        {
            return Delegate.Combine((Delegate)b, (Delegate)c);
        }

        /// <summary>
        /// Removes the last occurrence of c's invocation list from b. Removing the only handler
        /// yields null, so anything raised later from the stored result must be null-checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RemoveDelegate(object b, object c)
        {
            return Delegate.Remove((Delegate)b, (Delegate)c);
        }

        /// <summary>
        /// Casts both text arguments to string before passing them and the level to Logger.Log, so
        /// non-string objects fail here rather than inside the logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteLog(object b, object c, Logger.loglevel level)
        {
            Logger.Log((string)b, (string)c, level);
        }

        /// <summary>
        /// Returns b minus c. The result is positive when b is later: 10:05 minus 10:00 gives five
        /// minutes. DateTime subtraction ignores Kind, so mixing local and UTC values skews the
        /// result by the offset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan SubtractDates(DateTime b, DateTime c)
        {
            return b - c;
        }

        /// <summary>
        /// Casts b to T1jJ1bkJrrbgtEgPSg and passes the integer to its MrFGUWMCZ. GetTrackerValue
        /// reads through hCEKAEOD1 on the same type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrackerValue(object b, int c)
        {
            ((ApP9jdKEfULBZOdr0o.T1jJ1bkJrrbgtEgPSg)b).MrFGUWMCZ(c);
        }

        /// <summary>
        /// Same cast as SetTrackerValue, with the flag passed to NxhbM5MSM.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrackerFlag(object b, bool c)
        {
            ((ApP9jdKEfULBZOdr0o.T1jJ1bkJrrbgtEgPSg)b).NxhbM5MSM(c);
        }

        /// <summary>
        /// Passes b unchanged to ExMixedFoldersService.gFYXBix5ji and returns whatever it yields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetServiceObject(object b)
        {
            return ExMixedFoldersService.gFYXBix5ji(b);
        }

        /// <summary>
        /// The argument is cast to string and handed to RetryFactory.MakeEWSRetryPolicyL2. The
        /// returned policy is typed as object, so callers cast it back before running actions under
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MakeRetryPolicyL2(object b)
        {
            return ExMixedFolders.Helper.RetryFactory.MakeEWSRetryPolicyL2((string)b);
        }

        /// <summary>
        /// Forwards to the service's static progress reporter. The last argument must be a MixJob,
        /// which lets the report be attributed to this job.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SendProgress(object b, object c, int progress, object d)
        {
            ExMixedFoldersService.sendProgressInformationToConfigurator((string)b, (string)c, progress, (MixJob)d);
        }

        /// <summary>
        /// Format placeholders {0} and {1} take c and d. For example, "{0} of {1}" with 3 and 10
        /// gives "3 of 10". A placeholder index of 2 or more throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatWithTwoArgs(object b, object c, object d)
        {
            return string.Format((string)b, c, d);
        }

        /// <summary>
        /// Reads how many folder changes one sync response returned. Zero is possible even while
        /// HasMoreFolderChanges is true, so a count of zero alone does not end paging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetFolderChangeCount(object b)
        {
            return ((ChangeCollection<FolderChange>)b).Count;
        }

        /// <summary>
        /// Calls the instance method on the service object in b. The flag is named as choosing the
        /// direction, left to right or the reverse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void MarkHierarchyChange(object b, object c, bool is_left_to_right)
        {
            ((ExMixedFoldersService)b).MarkFolderHierarchieChange((MixJob)c, is_left_to_right);
        }

        /// <summary>
        /// The EWS Folder attached to a folder change. It may be null for deletions, where only
        /// FolderId is filled in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChangedFolder(object b)
        {
            return ((FolderChange)b).Folder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChangedFolderId(object b)
        {
            return ((FolderChange)b).FolderId;
        }

        /// <summary>
        /// Works on any Change, folder or item. The ChangeType values are Create, Update, Delete
        /// and ReadFlagChange.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ChangeType GetChangeType(object b)
        {
            return ((Change)b).ChangeType;
        }

        /// <summary>
        /// This raiser and the two like it call Invoke on the cast delegate directly. A null
        /// delegate, meaning no subscribers, throws NullReferenceException, so callers must check
        /// before raising.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RaiseBeforeSubfolderCreate(object b, object c, object d)
        {
            ((BeforeSubfolderCreate)b).Invoke(c, (SubfolderEventArgs)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RaiseFolderUpdate(object b, object c, object d)
        {
            ((FolderUpdateEventHandler)b).Invoke(c, (SubfolderEventArgs)d);
        }

        /// <summary>
        /// Uses the EWS implicit conversion from a string id to FolderId, which builds an id
        /// without contacting the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToFolderId(object b)
        {
            return (FolderId)(string)b;
        }

        /// <summary>
        /// Passes all five arguments to q6n7ITp6N0 and returns its result unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CallFolderHelper(object b, object c, int d, object e, object f)
        {
            return q6n7ITp6N0(b, c, d, e, f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RaiseSubFolderDeleted(object b, object c, object d)
        {
            ((SubFolderDeletedEventHandler)b).Invoke(c, (SubfolderEventArgs)d);
        }

        /// <summary>
        /// The ServiceResponse carried by a failed EWS call. It pairs with GetResponseErrorCode,
        /// GetResponseResult and GetResponseErrorMessage for inspecting it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionResponse(object b)
        {
            return ((ServiceResponseException)b).Response;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ServiceError GetResponseErrorCode(object b)
        {
            return ((ServiceResponse)b).ErrorCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatWithThreeArgs(object b, object c, object d, object e)
        {
            return string.Format((string)b, c, d, e);
        }

        /// <summary>
        /// The opaque state string from a folder hierarchy sync. It must be passed to the next sync
        /// call to receive only later changes, and it is paired with HasMoreFolderChanges to decide
        /// whether to loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFolderSyncState(object b)
        {
            return ((ChangeCollection<FolderChange>)b).SyncState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasMoreFolderChanges(object b)
        {
            return ((ChangeCollection<FolderChange>)b).MoreChangesAvailable;
        }

        /// <summary>
        /// Blocks the calling thread. Zero only yields the time slice, -1 waits forever, and other
        /// negative values throw ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SleepMilliseconds(int b)
        {
            Thread.Sleep(b);
        }

        /// <summary>
        /// The item-level counterparts of the folder sync accessors. The state from one page is fed
        /// into the next item sync request while HasMoreItemChanges is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemSyncState(object b)
        {
            return ((ChangeCollection<ItemChange>)b).SyncState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetItemChangeCount(object b)
        {
            return ((ChangeCollection<ItemChange>)b).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasMoreItemChanges(object b)
        {
            return ((ChangeCollection<ItemChange>)b).MoreChangesAvailable;
        }

        /// <summary>
        /// Reads the error code directly from the exception, without going through its Response.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ServiceError GetExceptionErrorCode(object b)
        {
            return ((ServiceResponseException)b).ErrorCode;
        }

        /// <summary>
        /// Takes no input, unlike MakeRetryPolicyL2, and returns RetryFactory's policy for item
        /// synchronisation as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MakeSyncFolderItemsRetryPolicy()
        {
            return ExMixedFolders.Helper.RetryFactory.MakeEWSRetryPolicySyncFolderItemsStrategy();
        }

        /// <summary>
        /// Returns the shared Settings instance. Each settings reader below casts its argument back
        /// to Settings, so that argument should be this object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultSettings()
        {
            return ExMixedFolders.Properties.Settings.Default;
        }

        /// <summary>
        /// An integer count of seconds. Combined with SecondsToTimeSpan and SubtractTimeSpan, a
        /// setting of 30 taken from 12:00:30 gives a cutoff of 12:00:00.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLastModificationTimeDiff(object b)
        {
            return ((ExMixedFolders.Properties.Settings)b).LastModificationTimeDiffInSeconds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan SecondsToTimeSpan(double b)
        {
            return TimeSpan.FromSeconds(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime SubtractTimeSpan(DateTime b, TimeSpan c)
        {
            return b - c;
        }

        /// <summary>
        /// Reads the integer through hCEKAEOD1 on the same type that SetTrackerValue writes to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTrackerValue(object b)
        {
            return ((ApP9jdKEfULBZOdr0o.T1jJ1bkJrrbgtEgPSg)b).hCEKAEOD1();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChangedItemId(object b)
        {
            return ((ItemChange)b).ItemId;
        }

        /// <summary>
        /// The Hashtable indexer returns null for a missing key instead of throwing, so callers
        /// cannot tell an absent key from a stored null. A null key throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHashtableValue(object b, object c)
        {
            return ((Hashtable)b)[c];
        }

        /// <summary>
        /// The change key versions an item or folder id; it is different after every server-side
        /// modification of that object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChangeKey(object b)
        {
            return ((ServiceId)b).ChangeKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChangedItem(object b)
        {
            return ((ItemChange)b).Item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetLastModifiedTime(object b)
        {
            return ((Item)b).LastModifiedTime;
        }

        /// <summary>
        /// Strict comparison of ticks with Kind ignored. Equal times give false here and in
        /// IsLater.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEarlier(DateTime b, DateTime c)
        {
            return b < c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetItemChangeListCount(object b)
        {
            return ((List<ItemChange>)b).Count;
        }

        /// <summary>
        /// Forwards to the service's static log reporter. Three strings and the error flag are
        /// passed through, and the last argument must be the MixJob.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SendLog(object b, object c, object d, bool isError, object e)
        {
            ExMixedFoldersService.sendLogInformationToConfigurator((string)b, (string)c, (string)d, isError, (MixJob)e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetItemListCount(object b)
        {
            return ((List<Item>)b).Count;
        }

        /// <summary>
        /// Result is Success, Warning or Error. ErrorMessage and ErrorCode carry the details when
        /// it is not Success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ServiceResult GetResponseResult(object b)
        {
            return ((ServiceResponse)b).Result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResponseErrorMessage(object b)
        {
            return ((ServiceResponse)b).ErrorMessage;
        }

        /// <summary>
        /// Returns orBDIFIjlL applied to both arguments, unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckPair(object b, object c)
        {
            return orBDIFIjlL(b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetSleepSetting(object b)
        {
            return ((ExMixedFolders.Properties.Settings)b).Sleep;
        }

        /// <summary>
        /// -1 removes the limit, while 0 or any other negative value throws
        /// ArgumentOutOfRangeException from ParallelOptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMaxDegreeOfParallelism(object b, int c)
        {
            ((ParallelOptions)b).MaxDegreeOfParallelism = c;
        }

        /// <summary>
        /// The count is a snapshot. Other threads may enqueue exceptions right after it is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetExceptionQueueCount(object b)
        {
            return ((ConcurrentQueue<Exception>)b).Count;
        }

        /// <summary>
        /// Passes the integer token to aDE6bY7UeqF5X and returns the handle it gives.
        /// TypeFromHandle and GetEnumValues can turn that handle into a Type and list its values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RuntimeTypeHandle ResolveTypeHandle(int token)
        {
            return m2TAAlEMmUgMxy00Hi.v5YtVfWifJhOgIFBA0.aDE6bY7UeqF5X(token);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type TypeFromHandle(RuntimeTypeHandle b)
        {
            return Type.GetTypeFromHandle(b);
        }

        /// <summary>
        /// Enum.GetValues throws ArgumentException when the Type is not an enum. The Array comes
        /// back typed as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEnumValues(Type b)
        {
            return Enum.GetValues(b);
        }

        /// <summary>
        /// Relies on the EWS implicit conversion from BasePropertySet, which yields a PropertySet
        /// with that base. RemoveFromPropertySet and SetBasePropertySet can then adjust the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToPropertySet(BasePropertySet b)
        {
            return (PropertySet)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetItemTraversal(object b, ItemTraversal c)
        {
            ((ItemView)b).Traversal = c;
        }

        /// <summary>
        /// Chooses whether SetViewOffset counts from the start or the end of the result set. The
        /// two are used together when paging with HasMoreItems.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOffsetBasePoint(object b, OffsetBasePoint c)
        {
            ((PagedView)b).OffsetBasePoint = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOrderBy(object b)
        {
            return ((ItemView)b).OrderBy;
        }

        /// <summary>
        /// Appends a sort key to the view's ordering. Keys apply in the order they were added, so
        /// the first added sorts first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddOrderBy(object b, object c, SortDirection d)
        {
            ((OrderByCollection)b).Add((PropertyDefinitionBase)c, d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemId(object b)
        {
            return ((Item)b).Id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemSubject(object b)
        {
            return ((Item)b).Subject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetViewOffset(object b, int c)
        {
            ((PagedView)b).Offset = c;
        }

        /// <summary>
        /// True while the server reports items past the current page. The caller then advances the
        /// view offset and queries again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasMoreItems(object b)
        {
            return ((FindItemsResults<Item>)b).MoreAvailable;
        }

        /// <summary>
        /// EvaluateCheckA through EvaluateCheckE each pass one argument to a different odd-named
        /// MixJob method, Ryw77pftCZ, iZT7Dkdos8, odO7PHYRZI, Sq2DzKBVHr and nwl7XaUNQC, and return
        /// its boolean.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EvaluateCheckA(object b)
        {
            return Ryw77pftCZ(b);
        }

        /// <summary>
        /// Unlike GetItemSubject, this goes through MixJob.GetSubject rather than reading
        /// Item.Subject directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSubjectOf(object b)
        {
            return GetSubject((Item)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EvaluateCheckB(object b)
        {
            return iZT7Dkdos8(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EvaluateCheckC(object b)
        {
            return odO7PHYRZI(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EvaluateCheckD(object b)
        {
            return Sq2DzKBVHr(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EvaluateCheckE(object b)
        {
            return nwl7XaUNQC(b);
        }

        /// <summary>
        /// Only changes the local item. Nothing reaches the server until the item is saved or
        /// updated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetItemExtendedProperty(object b, object c, object d)
        {
            ((Item)b).SetExtendedProperty((ExtendedPropertyDefinition)c, d);
        }

        /// <summary>
        /// This setting and the public-folder variant below are separate booleans read from the
        /// same Settings object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetIgnoreReadFlagChange(object b)
        {
            return ((ExMixedFolders.Properties.Settings)b).IgnoreReadFlagChange;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetIgnoreReadFlagChangeOnPublicFolders(object b)
        {
            return ((ExMixedFolders.Properties.Settings)b).IgnoreReadFlagChangeOnPublicFolders;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLogLevelSetting(object b)
        {
            return ((ExMixedFolders.Properties.Settings)b).LogLevel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object b)
        {
            return ((MemberInfo)b).Name;
        }

        /// <summary>
        /// Meaningful for read-flag changes, where the change carries the new read state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetChangeIsRead(object b)
        {
            return ((ItemChange)b).IsRead;
        }

        /// <summary>
        /// The separate setters exist because IsRead is declared on EmailMessage and PostItem, not
        /// on Item. Passing an item of another type throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEmailIsRead(object b, bool c)
        {
            ((EmailMessage)b).IsRead = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPostIsRead(object b, bool c)
        {
            ((PostItem)b).IsRead = c;
        }

        /// <summary>
        /// Both appointment accessors need an Appointment at runtime. Casting another item type
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static AppointmentType GetAppointmentType(object b)
        {
            return ((Microsoft.Exchange.WebServices.Data.Appointment)b).AppointmentType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetAppointmentEnd(object b)
        {
            return ((Microsoft.Exchange.WebServices.Data.Appointment)b).End;
        }

        /// <summary>
        /// The three LinkData forwarders cast their first argument to LinkData and their keys to
        /// string before calling XCwIHZDd3V, M3ZIYBXKV5 and OfkIgWm4Lr.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int LinkDataLookupNumber(object b, object c, object d)
        {
            return ((LinkData)b).XCwIHZDd3V((string)c, (string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool LinkDataCheck(object b, object c, object d)
        {
            return ((LinkData)b).M3ZIYBXKV5((string)c, (string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsLater(DateTime b, DateTime c)
        {
            return b > c;
        }

        /// <summary>
        /// EWS implicit conversion from a string id to ItemId, the item counterpart of ToFolderId.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToItemId(object b)
        {
            return (ItemId)(string)b;
        }

        /// <summary>
        /// Encodes the byte array as standard Base64: three bytes give four characters, so {1,2,3}
        /// gives "AQID". A null array throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(object b)
        {
            return Convert.ToBase64String((byte[])b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LinkDataLookup(object b, object c)
        {
            return ((LinkData)b).OfkIgWm4Lr((string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetIsReminderSet(object b)
        {
            return ((Item)b).IsReminderSet;
        }

        /// <summary>
        /// Releases a lock on b. It throws SynchronizationLockException if the calling thread does
        /// not hold that lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExitMonitor(object b)
        {
            Monitor.Exit(b);
        }

        /// <summary>
        /// Passes the service, target folder, create action, a string and the raw bytes to
        /// EWSProxy.UploadItem, and returns its result as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object UploadItemToFolder(object b, object c, CreateActionType oCreateActionType, object d, object e)
        {
            return ExMixedFolders.Helper.EWSProxy.UploadItem((ExchangeService)b, (FolderId)c, oCreateActionType, (string)d, (byte[])e);
        }

        /// <summary>
        /// Returns false when the property was not present on the item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RemoveItemExtendedProperty(object b, object c)
        {
            return ((Item)b).RemoveExtendedProperty((ExtendedPropertyDefinition)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIsReminderSet(object b, bool c)
        {
            ((Item)b).IsReminderSet = c;
        }

        /// <summary>
        /// Returns false when the definition was not in the set. The set must not be one of the
        /// shared read-only PropertySets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RemoveFromPropertySet(object b, object c)
        {
            return ((PropertySet)b).Remove((PropertyDefinitionBase)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemBody(object b)
        {
            return ((Item)b).Body;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBodyText(object b)
        {
            return ((MessageBody)b).Text;
        }

        /// <summary>
        /// Returns k6RD6NcqIa of the argument unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConvertValue(object b)
        {
            return k6RD6NcqIa(b);
        }

        /// <summary>
        /// Casts the text to string and assigns it to the body. Like the other setters, this only
        /// changes the local object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBodyText(object b, object c)
        {
            ((MessageBody)b).Text = (string)c;
        }

        /// <summary>
        /// Calls oyYDhSrfFh with both arguments and returns nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyPair(object b, object c)
        {
            oyYDhSrfFh(b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetItemClass(object b)
        {
            return ((Item)b).ItemClass;
        }

        /// <summary>
        /// Overwrites the item's message class string with the cast value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetItemClass(object b, object c)
        {
            ((Item)b).ItemClass = (string)c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBasePropertySet(object b, BasePropertySet c)
        {
            ((PropertySet)b).BasePropertySet = c;
        }

        /// <summary>
        /// Casts the item and property set and calls MixJob.LoadItem with them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadItemWith(object b, object c)
        {
            LoadItem((Microsoft.Exchange.WebServices.Data.Item)b, (Microsoft.Exchange.WebServices.Data.PropertySet)c);
        }
    }
}
