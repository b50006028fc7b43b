/*
 * Copies a task's properties from a source Task onto a target Task, changing the target in place.
 * Each property is copied inside its own try block with an empty catch, so one property that
 * throws does not stop the rest. Most properties are read from both tasks and written only when
 * they differ. Body, categories, contacts, recurrence, sensitivity and reminder due-by are written
 * on every call.
 */
using System.Runtime.CompilerServices;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// The attribute keeps the JIT from inlining this method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CopyTaskChanges(Task source, Task target)
        {
            // An empty catch swallows any exception, which leaves this target property as it was.
            // The caller gets no sign of which properties failed.
            try
            {
                // Reading both sides and comparing first means an equal value is never written
                // back to the target.
                if (TextNotEquals(GetItemClass(target), GetItemClass(source)))
                {
                    SetItemClass(target, GetItemClass(source));
                }
            }
            catch
            {
            }
            try
            {
                if (TextNotEquals(GetItemSubject(target), GetItemSubject(source)))
                {
                    SetItemSubject(target, GetItemSubject(source));
                }
            }
            catch
            {
            }
            try
            {
                if (GetItemIsReminderSet(target) != GetItemIsReminderSet(source))
                {
                    SetItemIsReminderSet(target, GetItemIsReminderSet(source));
                }
            }
            catch
            {
            }
            try
            {
                // The body is written without a comparison, so it is assigned on every call, even
                // when unchanged.
                SetItemBody(target, GetItemBody(source));
            }
            catch
            {
            }
            try
            {
                SetItemCategories(target, GetItemCategories(source));
            }
            catch
            {
            }
            try
            {
                if (TextNotEquals(GetBillingInformation(target), GetBillingInformation(source)))
                {
                    SetBillingInformation(target, GetBillingInformation(source));
                }
            }
            catch
            {
            }
            try
            {
                // Companies is a list, so StringListsDiffer decides the difference instead of the
                // != operator.
                if (StringListsDiffer(GetCompanies(target), GetCompanies(source)))
                {
                    SetCompanies(target, GetCompanies(source));
                }
            }
            catch
            {
            }
            try
            {
                if (GetPercentComplete(target) != GetPercentComplete(source))
                {
                    SetPercentComplete(target, GetPercentComplete(source));
                }
            }
            catch
            {
            }
            try
            {
                if (TextNotEquals(GetMileage(target), GetMileage(source)))
                {
                    SetMileage(target, GetMileage(source));
                }
            }
            catch
            {
            }
            try
            {
                // ActualWork is a nullable int in the EWS API, so null and 0 count as different.
                // For example, a target of null and a source of 0 gives != true, and 0 is
                // assigned.
                if (target.ActualWork != source.ActualWork)
                {
                    target.ActualWork = source.ActualWork;
                }
            }
            catch
            {
            }
            try
            {
                if (TextNotEquals(GetItemInReplyTo(target), GetItemInReplyTo(source)))
                {
                    SetItemInReplyTo(target, GetItemInReplyTo(source));
                }
            }
            catch
            {
            }
            try
            {
                SetContacts(target, GetContacts(source));
            }
            catch
            {
            }
            try
            {
                // Nullable DateTime equality compares ticks and ignores Kind. Two values with
                // equal ticks but different Kind are therefore treated as equal and not copied.
                if (target.CompleteDate != source.CompleteDate)
                {
                    target.CompleteDate = source.CompleteDate;
                }
            }
            catch
            {
            }
            try
            {
                // Recurrence is written without a comparison, like body, categories and contacts.
                SetRecurrence(target, GetRecurrence(source));
            }
            catch
            {
            }
            try
            {
                if (target.DueDate != source.DueDate)
                {
                    target.DueDate = source.DueDate;
                }
            }
            catch
            {
            }
            try
            {
                if (TextNotEquals(GetItemCulture(target), GetItemCulture(source)))
                {
                    SetItemCulture(target, GetItemCulture(source));
                }
            }
            catch
            {
            }
            try
            {
                // The status values are compared with !=, so the status is set only on a mismatch.
                if (GetTaskStatus(target) != GetTaskStatus(source))
                {
                    SetTaskStatus(target, GetTaskStatus(source));
                }
            }
            catch
            {
            }
            try
            {
                SetSensitivity(target, GetSensitivity(source));
            }
            catch
            {
            }
            try
            {
                if (target.StartDate != source.StartDate)
                {
                    target.StartDate = source.StartDate;
                }
            }
            catch
            {
            }
            try
            {
                // The reminder due-by time is assigned unconditionally, whether or not
                // IsReminderSet was changed above.
                SetReminderDueBy(target, GetReminderDueBy(source));
            }
            catch
            {
            }
            try
            {
                // TotalWork is the last step. The method then returns with no result, whatever
                // succeeded or failed.
                if (target.TotalWork != source.TotalWork)
                {
                    target.TotalWork = source.TotalWork;
                }
            }
            catch
            {
            }
        }
    }
}
