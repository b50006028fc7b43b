/*
 * Small static methods on the service class that each take loosely typed object arguments, cast
 * them to a concrete type and then do one thing: a member read or write, a method call, an event
 * removal or a library call. They cover several areas: revision and job data, folder statistics,
 * counter updates, strings from Resources, Exchange account and service properties, file writes,
 * Base64 and text decoding, and Humanizer formatting. None of them keeps state, so any state lives
 * in the objects passed in. Because arguments arrive as object, a wrong type fails with
 * InvalidCastException at the cast, and a null usually fails at the member access that follows.
 * Every method carries NoInlining, so the JIT keeps each one as its own call frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using DocumentFormat.OpenXml;
using ExMixedFolders.FolderStructure;
using ExMixedFolders.Properties;
using Humanizer;
using Humanizer.Bytes;
using Microsoft.Exchange.WebServices.Data;
using nGXJdoC3uAyL8ajOCq;
using TH5p8Q7x8gRH1d2YkY;

namespace ExMixedFolders
{
	public partial class ExMixedFoldersService : ServiceBase
	{
		/// <summary>
		/// Stores the name on the revision after casting both arguments. A non-string folderName
		/// throws InvalidCastException, while a null folderName passes the cast and is stored as
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetRevisionFolderName(object revision, object folderName)
		{
			((RevisionData)revision).FolderName = (string)folderName;
		}

		/// <summary>
		/// Returns the shared Encoding.UTF8 instance, whose preamble is the byte-order mark, so a
		/// file written with it begins with that mark.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUtf8Encoding()
		{
			return Encoding.UTF8;
		}

		/// <summary>
		/// Turns Base64 text into raw bytes and skips white space. A null argument throws
		/// ArgumentNullException, and text of the wrong length or with characters outside the
		/// Base64 alphabet throws FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DecodeBase64(object text)
		{
			return Convert.FromBase64String((string)text);
		}

		/// <summary>
		/// Turns bytes back into a string with the given encoding, so DecodeBase64 followed by this
		/// call with GetUtf8Encoding's object yields text. With Encoding.UTF8, invalid byte
		/// sequences become replacement characters instead of raising an error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DecodeBytes(object encoding, object bytes)
		{
			return ((Encoding)encoding).GetString((byte[])bytes);
		}

		/// <summary>
		/// Replaces every occurrence of oldChar, not just the first, and returns a new string,
		/// leaving the input as it was. For example, "a-b-c" with '-' and '_' gives "a_b_c".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceChar(object text, char oldChar, char newChar)
		{
			return ((string)text).Replace(oldChar, newChar);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetCanShowNamesInLog(object settings)
		{
			return ((Settings)settings).CanShowNamesInLog;
		}

		/// <summary>
		/// Returns Info typed as object, so the caller must cast it back to its real type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionInfo(object revision)
		{
			return ((RevisionData)revision).Info;
		}

		/// <summary>
		/// Wraps a unique folder id string in an EWS FolderId, the form that ExchangeService calls
		/// expect for a folder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateFolderId(object uniqueId)
		{
			return new FolderId((string)uniqueId);
		}

		/// <summary>
		/// Casts the service and the folder id, passes them on with the enum value unchanged to
		/// IsWellKnownFolderName, and returns that answer as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CheckWellKnownFolderName(object service, object folderId, WellKnownFolderName wellKnownFolderName)
		{
			return IsWellKnownFolderName((ExchangeService)service, (FolderId)folderId, wellKnownFolderName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionExMixedFoldersId(object revision)
		{
			return ((RevisionData)revision).ExMixedFoldersID;
		}

		/// <summary>
		/// The revision getters below come in pairs ending in 1 and 2. Each reads one member of the
		/// pair from the RevisionData, and members returned as object are boxed if they are value
		/// types.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionLastModifier1(object revision)
		{
			return ((RevisionData)revision).LastModifier1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionLastModifier2(object revision)
		{
			return ((RevisionData)revision).LastModifier2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionLastModification1(object revision)
		{
			return ((RevisionData)revision).LastModication1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionLastModification2(object revision)
		{
			return ((RevisionData)revision).LastModication2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionItemClass1(object revision)
		{
			return ((RevisionData)revision).ItemClass1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionItemClass2(object revision)
		{
			return ((RevisionData)revision).ItemClass2;
		}

		/// <summary>
		/// These count getters return int directly, so the call site needs no unboxing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRevisionItemCount1(object revision)
		{
			return ((RevisionData)revision).ItemCount1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRevisionItemCount2(object revision)
		{
			return ((RevisionData)revision).ItemCount2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRevisionExchangeItemCount1(object revision)
		{
			return ((RevisionData)revision).ExchangeItemCount1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRevisionExchangeItemCount2(object revision)
		{
			return ((RevisionData)revision).ExchangeItemCount2;
		}

		/// <summary>
		/// Copies the list's current contents into a new array, so later changes to the list do not
		/// show up in the array. An empty list gives an empty array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ListToArray(object list)
		{
			return ((List<string>)list).ToArray();
		}

		/// <summary>
		/// Creates the file or overwrites it, writing each string followed by a line terminator in
		/// the given encoding. Passing GetUtf8Encoding's object puts a byte-order mark at the
		/// start, and a missing directory throws DirectoryNotFoundException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteLinesWithEncoding(object path, object lines, object encoding)
		{
			File.WriteAllLines((string)path, (string[])lines, (Encoding)encoding);
		}

		/// <summary>
		/// Formats with exactly three arguments. For example, "{0}: {1} of {2}" with "Inbox", 3 and
		/// 10 gives "Inbox: 3 of 10". A placeholder index of 3 or higher throws FormatException,
		/// and a null argument prints as empty text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatThree(object format, object arg0, object arg1, object arg2)
		{
			return string.Format((string)format, arg0, arg1, arg2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStatisticsFolderName(object statistics)
		{
			return ((FolderStatistics)statistics).Foldername;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStatisticsItemClass(object statistics)
		{
			return ((FolderStatistics)statistics).ItemClass;
		}

		/// <summary>
		/// Count is returned as object, boxed if it is a value type, so the caller casts or unboxes
		/// it to its real type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStatisticsCount(object statistics)
		{
			return ((FolderStatistics)statistics).Count;
		}

		/// <summary>
		/// Sets the first flag of the pair; SetJobSubjobsLoaded2 sets the second in the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetJobSubjobsLoaded1(object job, bool value)
		{
			((MixJob)job).Subjobsloaded1 = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetJobSubjobsLoaded2(object job, bool value)
		{
			((MixJob)job).Subjobsloaded2 = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobItemCount1(object job)
		{
			return ((MixJob)job).ItemCount1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobItemCount2(object job)
		{
			return ((MixJob)job).ItemCount2;
		}

		/// <summary>
		/// Direction is returned as a raw int, and its meaning is set by MixJob.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobDirection(object job)
		{
			return ((MixJob)job).Direction;
		}

		/// <summary>
		/// Calls the job's isSomeFilterActive and returns the result unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsJobFilterActive(object job)
		{
			return ((MixJob)job).isSomeFilterActive();
		}

		/// <summary>
		/// Returns left minus right, so the result is negative when left is earlier. For example,
		/// 10:00 minus 09:30 on the same day gives 00:30:00. DateTime subtraction ignores Kind, so
		/// a local value and a UTC value are subtracted as if they were in the same zone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static TimeSpan SubtractDates(DateTime left, DateTime right)
		{
			return left - right;
		}

		/// <summary>
		/// Casts the counters object and passes the value to its FR48Y3Z9W method; any exception
		/// from that call reaches the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateCounters(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).FR48Y3Z9W(value);
		}

		/// <summary>
		/// Each counter setter below assigns one long property on the same counters object and
		/// nothing else, so every counter must be set by its own call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterItems1(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).Items1 = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterItems2(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).Items2 = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterServerchanges1(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).Serverchanges1 = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterServerchanges2(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).Serverchanges2 = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterMaxDegreeOfParallelism(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).MaxDegreeOfParallelism = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterFolderPairs(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).FolderPairs = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterFolderPairsWaitingToSync(object counters, long value)
		{
			((PjuwojSFpMkW5y2FWo)counters).FolderPairsWaitingToSync = value;
		}

		/// <summary>
		/// Each resource getter below returns one string property of Resources as object. The ones
		/// ending in Info pair with a like-named property that has no suffix.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentSyncStateInfoText()
		{
			return Resources.CurrentSyncStateInfo;
		}

		/// <summary>
		/// Formats the span in the given culture. Precision limits how many units appear, maxUnit
		/// caps the largest unit and minUnit the smallest. For example, 1 hour 30 minutes 10
		/// seconds with precision 2 gives "1 hour, 30 minutes" in English.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object HumanizeTimeSpan(TimeSpan timeSpan, int precision, object culture, Humanizer.Localisation.TimeUnit maxUnit, Humanizer.Localisation.TimeUnit minUnit)
		{
			return timeSpan.Humanize(precision, (CultureInfo)culture, maxUnit, minUnit);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentSyncStateText()
		{
			return Resources.CurrentSyncState;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTimeSinceText()
		{
			return Resources.timeSince;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChangesHourInfoText()
		{
			return Resources.changes_hourInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChangesHourText()
		{
			return Resources.changes_hour;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChangesSumInfoText()
		{
			return Resources.changesSumInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChangesSumText()
		{
			return Resources.changesSum;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTransferedMBSInfoText()
		{
			return Resources.TransferedMBSInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTransferedMBSText()
		{
			return Resources.TransferedMBS;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFolderPairsInfoText()
		{
			return Resources.FolderPairsInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFolderPairsText()
		{
			return Resources.FolderPairs;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRevisionsjobsInfoText()
		{
			return Resources.RevisionsjobsInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLeftCount1InfoText()
		{
			return Resources.leftCount1Info;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLeftCount1Text()
		{
			return Resources.leftCount1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRightCount1InfoText()
		{
			return Resources.rightCount1Info;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRightCount1Text()
		{
			return Resources.rightCount1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMaxDegreeOfParallelismInfoText()
		{
			return Resources.MaxDegreeOfParallelismInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTimeLeftText()
		{
			return Resources.timeLeft;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSubfolders2LoadText()
		{
			return Resources.subfolders2load;
		}

		/// <summary>
		/// Builds a Humanizer ByteSize from a number of megabytes, so 1.5 becomes a size of 1.5 MB,
		/// which HumanizeByteSize can then print.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ByteSize ToMegabytes(double value)
		{
			return value.Megabytes();
		}

		/// <summary>
		/// Prints the size with the given format string, using the largest unit that keeps the
		/// value at or above one, so 1.5 MB with "#.##" prints as "1.5 MB".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object HumanizeByteSize(ByteSize size, object format)
		{
			return size.Humanize((string)format);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetJobText()
		{
			return Resources.Job;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLeftFolderText()
		{
			return Resources.leftFolder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLeftCountText()
		{
			return Resources.leftCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRightFolderText()
		{
			return Resources.rightFolder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRightCountText()
		{
			return Resources.rightCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSyncStatusText()
		{
			return Resources.SyncStatus;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLastSyncText()
		{
			return Resources.LastSync;
		}

		/// <summary>
		/// Calls the job's SubjobsAreLoaded method rather than reading either flag set through
		/// SetJobSubjobsLoaded1 or SetJobSubjobsLoaded2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreJobSubjobsLoaded(object job)
		{
			return ((MixJob)job).SubjobsAreLoaded();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobChanges1(object job)
		{
			return ((MixJob)job).Changes1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobChanges2(object job)
		{
			return ((MixJob)job).Changes2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsJobInSync(object job)
		{
			return ((MixJob)job).InSync;
		}

		/// <summary>
		/// Passes the job unchanged to eHFXuxBE8c and returns its bool result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool EvaluateJobState(object job)
		{
			return eHFXuxBE8c(job);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFilterActiveText()
		{
			return Resources.FilterActive;
		}

		/// <summary>
		/// Returns the magnitude, so -7 gives 7. int.MinValue has no positive counterpart, so
		/// Math.Abs throws OverflowException for it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AbsoluteValue(int value)
		{
			return Math.Abs(value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobItemCountIncludingSubfolders1(object job)
		{
			return ((MixJob)job).ItemCountIncludingSubfolders1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobItemCountIncludingSubfolders2(object job)
		{
			return ((MixJob)job).ItemCountIncludingSubfolders2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetErrorText()
		{
			return Resources.Error;
		}

		/// <summary>
		/// Calls the job's canShowErrorInStatistics and returns its answer unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CanJobShowErrorInStatistics(object job)
		{
			return ((MixJob)job).canShowErrorInStatistics();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRunningText()
		{
			return Resources.Running;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLoadSubFoldersText()
		{
			return Resources.LoadSubFolders;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetReadyText()
		{
			return Resources.Ready;
		}

		/// <summary>
		/// Returns the DateTime exactly as stored on the job; its Kind tells whether it holds local
		/// or UTC time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetJobLastSyncTime(object job)
		{
			return ((MixJob)job).LastSyncTime;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobServerchanges1(object job)
		{
			return ((MixJob)job).Serverchanges1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetJobServerchanges2(object job)
		{
			return ((MixJob)job).Serverchanges2;
		}

		/// <summary>
		/// Unlike the int counters above, changes per hour is returned as a double.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double GetJobChangesPerHour(object job)
		{
			return ((MixJob)job).ChangesPerHour;
		}

		/// <summary>
		/// Works like WriteLinesWithEncoding without an encoding argument, so File.WriteAllLines
		/// writes UTF-8 with no byte-order mark.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WriteLines(object path, object lines)
		{
			File.WriteAllLines((string)path, (string[])lines);
		}

		/// <summary>
		/// Casts the notifier and calls upImGf1lFH on it; any exception from that call reaches the
		/// caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeNotifierStep(object notifier)
		{
			((vUAWLdXl2AYG6RnVsG)notifier).upImGf1lFH();
		}

		/// <summary>
		/// Detaches the handler with -=. Removal only matches an equal delegate, meaning the same
		/// target and method, and a handler that was never attached leaves the event unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveMeetingRequestHandler(object job, object handler)
		{
			((MixJob)job).OnMeetingRequestHandling -= (MixJob.MeetingRequestHandlingHandler)handler;
		}

		/// <summary>
		/// The handler must be of the event's own delegate type, because a delegate of any other
		/// type fails at the cast with InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveSyncSubfolderHandler(object job, object handler)
		{
			((MixJob)job).OnSyncSubfolder -= (MixJob.SubFolderEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveDeleteSubfolderHandler(object job, object handler)
		{
			((MixJob)job).OnDeleteSubfolder -= (MixJob.SubFolderDeletedEventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveBeforeSubfolderCreateHandler(object job, object handler)
		{
			((MixJob)job).OnBeforeSubfolderCreate -= (MixJob.BeforeSubfolderCreate)handler;
		}

		/// <summary>
		/// ExceptionObject is typed object and need not be an Exception, so handing it to
		/// GetInnerException can throw InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUnhandledExceptionObject(object args)
		{
			return ((UnhandledExceptionEventArgs)args).ExceptionObject;
		}

		/// <summary>
		/// Returns null when there is no inner exception, which is where a loop walking the
		/// exception chain stops.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInnerException(object exception)
		{
			return ((Exception)exception).InnerException;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetStreamingNotificationAllowed(object settings)
		{
			return ((Settings)settings).StreamingNotificationAllowed;
		}

		/// <summary>
		/// Passes the text to the account's Init and returns its bool result unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool InitServiceAccount(object account, object value)
		{
			return ((ExchangeServiceAcc)account).Init((string)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAccountMailAddress(object account)
		{
			return ((ExchangeServiceAcc)account).MailAddress;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAccountPassword(object account)
		{
			return ((ExchangeServiceAcc)account).Password;
		}

		/// <summary>
		/// A static call, so only the message and key strings are needed and no account instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DecryptAccountMessage(object message, object key)
		{
			return ExchangeServiceAcc.DecryptMessage((string)message, (string)key);
		}

		/// <summary>
		/// Accepts "True" or "False" in any letter case, with surrounding white space. Null gives
		/// false, and any other text, such as "1" or "yes", throws FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ParseBoolean(object value)
		{
			return Convert.ToBoolean((string)value);
		}

		/// <summary>
		/// Casts to ExchangeServiceBase, so an ExchangeService instance works here as well.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetTraceEnabled(object service)
		{
			return ((ExchangeServiceBase)service).TraceEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAccountDomain(object account)
		{
			return ((ExchangeServiceAcc)account).Domain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTraceListener(object service)
		{
			return ((ExchangeServiceBase)service).TraceListener;
		}

		/// <summary>
		/// Casts the notifier and calls zpemVQtJI7 with the flag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNotifierFlag(object notifier, bool value)
		{
			((vUAWLdXl2AYG6RnVsG)notifier).zpemVQtJI7(value);
		}

		/// <summary>
		/// The handler must be of the notifier's nested delegate type, or the cast throws
		/// InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PassNotifierHandler(object notifier, object handler)
		{
			((vUAWLdXl2AYG6RnVsG)notifier).U7mmy6OP6c((vUAWLdXl2AYG6RnVsG.EgqMhjd2RW9yyHjw6p)handler);
		}

		/// <summary>
		/// Like PassNotifierHandler, the callback must match the nested delegate type exactly
		/// before it reaches joQmrFdxCo.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PassNotifierCallback(object notifier, object callback)
		{
			((vUAWLdXl2AYG6RnVsG)notifier).joQmrFdxCo((vUAWLdXl2AYG6RnVsG.ipNCY5hEIVuCTDNsVr)callback);
		}

		/// <summary>
		/// Fills the array from static data bound to the field handle. The array must have a
		/// primitive element type and fit that data, or the runtime throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeArray(object array, RuntimeFieldHandle fieldHandle)
		{
			RuntimeHelpers.InitializeArray((Array)array, fieldHandle);
		}

		/// <summary>
		/// Casts the subscription, the name and the folder id array, and returns RA8m0yBWre's bool
		/// result unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool SubscribeNotifier(object notifier, object subscription, object name, object folderIds)
		{
			return ((vUAWLdXl2AYG6RnVsG)notifier).RA8m0yBWre((StreamingSubscription)subscription, (string)name, (FolderId[])folderIds);
		}

		/// <summary>
		/// Casts the notifier and calls dNNmKkxpmv on it with no arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeNotifierFinish(object notifier)
		{
			((vUAWLdXl2AYG6RnVsG)notifier).dNNmKkxpmv();
		}
	}
}
