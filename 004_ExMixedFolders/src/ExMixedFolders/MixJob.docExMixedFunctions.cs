using System;
using System.Text;
using System.Xml;
using ExMixedFolders.EWS_Proxy;
using ExMixedFolders.Helper;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>Static item helpers of the sync (MixJob.ItemChange.cs).</summary>
        internal static class docExMixedFunctions
        {
            /// <summary>An item that came in from outside: a delivered message not sent by the mailbox, or a meeting it was invited to.</summary>
            internal static bool TMixIsRecievedAndMixing(Item item)
            {
                bool isDraft;
                MeetingResponseType responseType;
                // Drafts and messages with IsFromMe are not received. A message loaded without
                // IsDraft counts as not received, because TryGetProperty then returns false.
                if (item is EmailMessage)
                    return item.TryGetProperty(ItemSchema.IsDraft, out isDraft) && !isDraft && !GetIsFromMe(item);
                return IsMeeting(item) && item.TryGetProperty(AppointmentSchema.MyResponseType, out responseType) && responseType != MeetingResponseType.Organizer;
            }

            /// <summary>Describes the item for the log: subject, class and last modification time.</summary>
            internal static object GetItemLastModifTime(Item item)
            {
                // A null item gives an empty string. Properties that weren't loaded stay blank,
                // e.g. "Hello (IPM.Note, )". Format "u" prints the time as it is, without
                // converting it to UTC.
                if (item == null)
                    return "";
                string subject, itemClass;
                DateTime lastModified;
                item.TryGetProperty(ItemSchema.Subject, out subject);
                item.TryGetProperty(ItemSchema.ItemClass, out itemClass);
                string time = item.TryGetProperty(ItemSchema.LastModifiedTime, out lastModified) ? lastModified.ToString("u") : "";
                return $"{subject} ({itemClass}, {time})";
            }

            /// <summary>S/MIME encrypted items (their content can't be copied property by property).</summary>
            internal static bool TIsEncrypted(Item item)
            {
                string itemClass;
                if (item == null || !item.TryGetProperty(ItemSchema.ItemClass, out itemClass) || itemClass == null)
                    return false;
                // "IPM.Note.SMIME" and any class below it count, case aside; a class ending in
                // ".MultipartSigned" does not.
                return itemClass.StartsWith("IPM.Note.SMIME", StringComparison.OrdinalIgnoreCase)
                    && !itemClass.EndsWith(".MultipartSigned", StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// A meeting message always counts; an appointment counts only when IsMeeting was
            /// loaded and is true.
            /// </summary>
            internal static bool IsMeeting(Item item)
            {
                bool isMeeting;
                if (item is MeetingMessage)
                    return true;
                return item is Appointment && item.TryGetProperty(AppointmentSchema.IsMeeting, out isMeeting) && isMeeting;
            }

            /// <summary>A reply (a meeting response): the message names the message it answers.</summary>
            internal static bool GetInReplyTo(Item item)
            {
                string inReplyTo;
                return item is EmailMessage && item.TryGetProperty(EmailMessageSchema.InReplyTo, out inReplyTo) && !string.IsNullOrEmpty(inReplyTo);
            }

            /// <summary>Sent by the mailbox itself: its own messages, the meetings it organizes.</summary>
            internal static bool GetIsFromMe(Item item)
            {
                bool isFromMe;
                MeetingResponseType responseType;
                if (item is EmailMessage)
                    return item.TryGetProperty(EmailMessageSchema.IsFromMe, out isFromMe) && isFromMe;
                return item is Appointment && item.TryGetProperty(AppointmentSchema.MyResponseType, out responseType)
                    && responseType == MeetingResponseType.Organizer;
            }

            internal static bool GetIsReminderSet(Item item)
            {
                bool isReminderSet;
                return item != null && item.TryGetProperty(ItemSchema.IsReminderSet, out isReminderSet) && isReminderSet;
            }

            internal static object UnWrapItemID(string uniqueId)
            {
                return new ItemId(uniqueId);
            }

            /// <summary>ExportItems/UploadItems need Exchange 2010 SP1 on both sides.</summary>
            internal static bool CanCopyByMime(ExchangeService service1, ExchangeService service2)
            {
                // Exchange2010 itself fails this test; Exchange2010_SP1 or later must be requested
                // on both services.
                return service1.RequestedServerVersion > ExchangeVersion.Exchange2010 && service2.RequestedServerVersion > ExchangeVersion.Exchange2010;
            }

            /// <summary>Uploads an exported item into the folder (new, or over the linked item); returns its id.</summary>
            internal static object ImportExchangeMimeContent(ExchangeService service, FolderId folderId, CreateActionType createAction, string itemId, byte[] data)
            {
                return EWSProxy.UploadItem(service, folderId, createAction, itemId, data);
            }

            /// <summary>Drops the characters XML 1.0 can't carry (ErrorCorruptData on save).</summary>
            internal static string GetRidOfInvalidXmlString(string text)
            {
                if (text == null)
                    return null;
                StringBuilder valid = new StringBuilder(text.Length);
                for (int i = 0; i < text.Length; i++)
                {
                    // IsXmlSurrogatePair takes the low char first, hence text[i + 1] before
                    // text[i]. The ++i skips the low half that has just been appended.
                    if (XmlConvert.IsXmlChar(text[i]))
                        valid.Append(text[i]);
                    else if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
                        valid.Append(text[i]).Append(text[++i]);
                }
                return valid.ToString();
            }
        }
    }
}
