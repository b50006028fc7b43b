/*
 * Decides, item by item, whether a mix job should handle an Exchange item, and tracks whether
 * subfolder subjobs are ready. The item checks filter by subject prefix (the Category list) or
 * read extended properties: meeting response status, contact link name and private flags. Each
 * property reader calls TryGetProperty, casts the value, and swallows failures, so a missing or
 * oddly typed property yields false. The subjobsLoaded1 and subjobsLoaded2 fields are shared
 * state. SynchronizeSubfolders1 sets the first after calling MixSubfolders, and SubjobsAreLoaded
 * reads both according to JobType, Direction and waitForSubjobs.
 */
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Returns true for a null item or an empty Category. Otherwise the item passes only if its
        /// subject starts with a plain entry and with no '~' entry, comparing case-insensitively.
        /// With Category "Report;~Report Old", subject "Report Q1" passes, but "Report Old 2019"
        /// matches both entries and fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsIncludedByCategory(Item b)
        {
            bool flag1 = true;
            if (b == null)
                return flag1;
            if (Category != "")
            {
                flag1 = false;
                // Entries are separated by ';', and empty pieces from doubled or trailing
                // separators are dropped, so "A;;B;" gives two entries.
                string[] strArray1 = Category.Split(new char[1] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string s3 in strArray1)
                {
                    // '~' entries are exclusions and are ignored here. If every entry carries '~',
                    // nothing can set the flag, and only the '@' rule below can include the item.
                    if (!s3.Contains('~') && b.Subject != null && b.Subject.ToLower().StartsWith(s3.ToLower()))
                    {
                        Log("MixJob: skipping Item " + b.Subject, Logger.loglevel.info);
                        flag1 = true;
                        break;
                    }
                }
                // A Category made of exactly one entry starting with '@' includes every item,
                // whatever its subject.
                if (((IEnumerable<string>)strArray1).Count<string>() == 1 && strArray1.First<string>().StartsWith("@"))
                    flag1 = true;
                if (flag1)
                {
                    foreach (string s3 in strArray1)
                    {
                        // Trim removes '~' only at the ends of the entry, so "~Old" becomes "old",
                        // while a '~' inside the text stays and must appear in the subject.
                        if (s3.Contains('~') && b.Subject != null && b.Subject.ToLower().StartsWith(s3.ToLower().Trim(new char[1] { '~' })))
                        {
                            Log("MixJob: skipping Item " + b.Subject, Logger.loglevel.info);
                            flag1 = false;
                            break;
                        }
                    }
                }
            }
            return flag1;
        }

        /// <summary>
        /// True when the response status property holds the integer 4 or the exact, case-sensitive
        /// string "Accepted".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAccepted(object b)
        {
            bool flag1 = false;
            try
            {
                object result = null;
                if (((ServiceObject)b).TryGetProperty((PropertyDefinitionBase)KnownExtendedProperties.Instance.PidLidResponseStatus, out result))
                {
                    try
                    {
                        // Unboxing to int throws InvalidCastException for any other boxed type,
                        // which sends a string value to the comparison in the handler.
                        flag1 = (int)result == 4;
                    }
                    catch (InvalidCastException ex)
                    {
                        flag1 = string.Equals((string)result, "Accepted");
                    }
                }
            }
            catch (Exception ex)
            {
                // A null or non-ServiceObject argument, or a value that is neither int nor string,
                // lands here and the method returns false.
                Logger.log("MixJob", "Skipping Item due to GeteData Issue[" + ex.ToString(), Logger.loglevel.debug);
            }
            return flag1;
        }

        /// <summary>
        /// Same pattern as IsAccepted, but matches the integer 5 or the string "Declined".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsDeclined(object b)
        {
            bool flag1 = false;
            try
            {
                object result = null;
                if (((ServiceObject)b).TryGetProperty((PropertyDefinitionBase)KnownExtendedProperties.Instance.PidLidResponseStatus, out result))
                {
                    try
                    {
                        flag1 = (int)result == 5;
                    }
                    catch (InvalidCastException ex)
                    {
                        flag1 = string.Equals((string)result, "Declined");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log("MixJob", "Skipping Item due to GeteData Issue[" + ex.ToString(), Logger.loglevel.debug);
            }
            return flag1;
        }

        /// <summary>
        /// Appointments answer through IsMeeting. Other items count as received meetings when the
        /// response status is set to something other than 0, "Organized" or "None", and they also
        /// have recipients.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsReceivedMeeting(object b)
        {
            bool flag1 = false;
            if (b == null)
            {
                Logger.log("MixJob", "Skipping Item without data", Logger.loglevel.debug);
                return false;
            }
            if (b is Appointment)
                return ((Appointment)b).IsMeeting;
            try
            {
                object result = null;
                if (((ServiceObject)b).TryGetProperty((PropertyDefinitionBase)KnownExtendedProperties.Instance.PidLidResponseStatus, out result))
                {
                    try
                    {
                        // A missing response status property leaves the result false.
                        flag1 = (int)result != 0;
                    }
                    catch (InvalidCastException ex)
                    {
                        flag1 = (string)result != "Organized" && (string)result != "None";
                    }
                    // Both branches come to the same rule: unless the subject starts with
                    // "Cancelled: " or "Canceled: ", an empty or null DisplayTo turns the result
                    // back to false. A cancellation keeps true even with no recipients.
                    if (flag1)
                    {
                        if (string.IsNullOrEmpty(((Item)b).Subject))
                        {
                            if (((Item)b).DisplayTo == null || string.Equals(((Item)b).DisplayTo, ""))
                                flag1 = false;
                        }
                        else if (!((Item)b).Subject.StartsWith("Cancelled: ") && !((Item)b).Subject.StartsWith("Canceled: "))
                        {
                            if (string.IsNullOrEmpty(((Item)b).DisplayTo))
                                flag1 = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log("MixJob", "Skipping Item due to GeteData Issue[" + ex.ToString(), Logger.loglevel.debug);
            }
            return flag1;
        }

        /// <summary>
        /// True only when the contact link name exists, is a string and is not empty. Any exception
        /// gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasContactLink(object b)
        {
            bool flag1 = false;
            try
            {
                object result = null;
                if (((ServiceObject)b).TryGetProperty((PropertyDefinitionBase)KnownExtendedProperties.Instance.PidLidContactLinkName, out result) && result is string && result.ToString().Length > 0)
                    flag1 = true;
            }
            catch
            {
            }
            return flag1;
        }

        /// <summary>
        /// Reads the job's own cleaned-private marker. A missing property, a non-bool value or any
        /// other failure yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsCleanedPrivate(object b)
        {
            bool flag1 = false;
            try
            {
                object result = null;
                if (((ServiceObject)b).TryGetProperty((PropertyDefinitionBase)ExProperties.propCleanedPrivate, out result))
                    flag1 = (bool)result;
            }
            catch
            {
            }
            return flag1;
        }

        /// <summary>
        /// Same pattern on the shared private flag: only a stored true makes the item private.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsPrivate(object b)
        {
            bool flag1 = false;
            try
            {
                object result = null;
                if (((ServiceObject)b).TryGetProperty((PropertyDefinitionBase)KnownExtendedProperties.Instance.PidLidPrivate, out result))
                    flag1 = (bool)result;
            }
            catch
            {
            }
            return flag1;
        }

        /// <summary>
        /// Both branches return the same sum. Direction 3 only changes the order of the two
        /// CountMsgs calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int CountMessages()
        {
            if (Direction != 3)
            {
                return CountMsgs(true) + CountMsgs(false);
            }
            else
            {
                return CountMsgs(false) + CountMsgs(true);
            }
        }

        /// <summary>
        /// Write-only. Readers go through SubjobsAreloaded1 or SubjobsAreLoaded.
        /// </summary>
        public bool Subjobsloaded1 { [MethodImpl(MethodImplOptions.NoInlining)] set { this.subjobsLoaded1 = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SubjobsAreloaded1()
        {
            // When subfolder syncing is off, there is nothing to load, so the side counts as
            // loaded.
            return this.subjobsLoaded1 || !SyncSubfolders;
        }

        public bool Subjobsloaded2 { [MethodImpl(MethodImplOptions.NoInlining)] set { this.subjobsLoaded2 = value; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SubjobsAreloaded2()
        {
            return this.subjobsLoaded2 || !SyncSubfolders;
        }

        /// <summary>
        /// Jobs other than InOut never wait. Direction 2 needs both sides loaded, Directions 0 and
        /// 3 need side 1, and Direction 1 needs side 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SubjobsAreLoaded()
        {
            bool flag1 = JobType != SyncType.InOut;
            if (flag1)
                return true;
            bool flag2 = Direction == 2;
            if (flag2)
            {
                if (this.subjobsLoaded1 && this.subjobsLoaded2)
                    return true;
                else
                    return !this.waitForSubjobs;
            }
            bool flag3 = Direction == 0;
            if (flag3)
            {
                if (this.subjobsLoaded1)
                    return true;
                else
                    return !this.waitForSubjobs;
            }
            bool flag4 = Direction == 1;
            if (flag4)
            {
                if (this.subjobsLoaded2)
                    return true;
                else
                    return !this.waitForSubjobs;
            }
            bool flag5 = Direction == 3;
            if (flag5)
            {
                if (this.subjobsLoaded1)
                    return true;
                else
                    return !this.waitForSubjobs;
            }
            // Other Direction values, like an unloaded side, report loaded unless waitForSubjobs
            // is set.
            return !this.waitForSubjobs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SynchronizeSubfolders1()
        {
            // Public folders on either side are re-mixed on every call, even after loading.
            // Without SyncSubfolders, the side is just marked loaded.
            bool flag = (!this.subjobsLoaded1 || Is1PublicFolder || Is2PublicFolder) && SyncSubfolders;
            if (!flag)
            {
                this.subjobsLoaded1 = true;
                return;
            }
            if (!ServiceAccount1.Service_is_connected)
                ServiceAccount1.Init(null);
            if (!ServiceAccount2.Service_is_connected)
                ServiceAccount2.Init(null);
            // If either account still cannot connect, the flag is left unchanged so a later call
            // can retry.
            if (!ServiceAccount2.Service_is_connected || !ServiceAccount1.Service_is_connected)
                return;
            try
            {
                // The last argument is true only for Direction 0.
                this.MixSubfolders((ExchangeService)ServiceAccount1.Service, (ExchangeService)ServiceAccount2.Service, this.FolderId1, this.FolderId2, false, Direction == 0);
                this.subjobsLoaded1 = true;
            }
            catch (AggregateException ex)
            {
                foreach (Exception current in ex.InnerExceptions)
                {
                    Log("Skipping Folders due to runtime issue {" + current.ToString(), Logger.loglevel.info);
                }
                // A failed run clears the flag, even one set earlier, so SubjobsAreLoaded reports
                // side 1 as not loaded again.
                this.subjobsLoaded1 = false;
            }
            catch (Exception ex)
            {
                Log("Skipping Folders due to runtime issue {" + ex.ToString(), Logger.loglevel.info);
                this.subjobsLoaded1 = false;
            }
        }
    }
}
