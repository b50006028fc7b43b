/*
 * Builds the list of Exchange Web Services property definitions to request for a given item kind,
 * chosen by the generic type argument T. The single static Init method compares T against a fixed
 * set of types by exact type equality and appends the matching schema properties to one list.
 * FileInfo is handled first and returns early with only the item id. Every other T then gets the
 * properties specific to its kind (email, appointment, contact or task, if any), followed by a
 * shared block of general item properties.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;

namespace ExMixedFolders.Mapping
{
    /// <summary>
    /// The type parameter carries no value; it serves only as a key that selects which property set
    /// Init returns, so callers write MappingProperties&lt;Contact&gt;.Init() and similar.
    /// </summary>
    public class MappingProperties<T>
    {
        /// <summary>
        /// Returns a new list on each call, so the caller may modify it without affecting later
        /// calls. The order of entries is the order of the Add calls: kind-specific properties
        /// first, then the general item properties.
        /// </summary>
        public static List<Microsoft.Exchange.WebServices.Data.PropertyDefinition> Init()
        {
            List<Microsoft.Exchange.WebServices.Data.PropertyDefinition> propDefs = new List<Microsoft.Exchange.WebServices.Data.PropertyDefinition>();

            // Checks use exact type equality, not assignability, so a derived type such as
            // EmailMessage matches none of the specific branches below and receives only the
            // general item block.
            if (typeof(T) == typeof(System.IO.FileInfo))
            {
                // For files, only the item id is requested; returning here keeps the general item
                // block from being added.
                propDefs.Add(ItemSchema.Id);
                return propDefs;
            }
            
            // Email-oriented properties for T exactly equal to Item, ending with the full MIME
            // content of the message. Although Appointment, Contact and Task derive from Item,
            // they never enter this branch because the comparison is exact.
            if(typeof(T) == typeof(Microsoft.Exchange.WebServices.Data.Item))
            {
            propDefs.Add(EmailMessageSchema.InternetMessageId);
            propDefs.Add(EmailMessageSchema.BccRecipients);
            propDefs.Add(EmailMessageSchema.CcRecipients);
            propDefs.Add(EmailMessageSchema.ConversationTopic);
            propDefs.Add(EmailMessageSchema.From);
            propDefs.Add(EmailMessageSchema.InternetMessageId);
            propDefs.Add(EmailMessageSchema.IsDeliveryReceiptRequested);
            propDefs.Add(EmailMessageSchema.IsRead);
            propDefs.Add(EmailMessageSchema.IsReadReceiptRequested);
            propDefs.Add(EmailMessageSchema.IsResponseRequested);           
            propDefs.Add(EmailMessageSchema.ReceivedBy);
            propDefs.Add(EmailMessageSchema.ReceivedRepresenting);
            propDefs.Add(EmailMessageSchema.ReplyTo);
            propDefs.Add(EmailMessageSchema.Sender);
            propDefs.Add(EmailMessageSchema.ToRecipients);
            propDefs.Add(ItemSchema.MimeContent);
            }

            // Calendar-specific properties, requested only when T is exactly Appointment. They
            // cover timing and time zones, recurrence, attendees and the organizer, conflicting or
            // adjacent meetings, and online-meeting details.
            if (typeof(T) == typeof(Microsoft.Exchange.WebServices.Data.Appointment))
            {
                propDefs.Add(AppointmentSchema.AdjacentMeetingCount);
                propDefs.Add(AppointmentSchema.AdjacentMeetings);
                propDefs.Add(AppointmentSchema.AllowNewTimeProposal);
                propDefs.Add(AppointmentSchema.AppointmentReplyTime);
                propDefs.Add(AppointmentSchema.AppointmentSequenceNumber);
                propDefs.Add(AppointmentSchema.AppointmentState);
                propDefs.Add(AppointmentSchema.AppointmentType);           
                propDefs.Add(AppointmentSchema.ConferenceType);
                propDefs.Add(AppointmentSchema.ConflictingMeetingCount);
                propDefs.Add(AppointmentSchema.ConflictingMeetings);
                propDefs.Add(AppointmentSchema.DeletedOccurrences);
                propDefs.Add(AppointmentSchema.Duration);
                propDefs.Add(AppointmentSchema.End);
                propDefs.Add(AppointmentSchema.EndTimeZone);
                propDefs.Add(AppointmentSchema.EnhancedLocation);               
                propDefs.Add(AppointmentSchema.ICalDateTimeStamp);
                propDefs.Add(AppointmentSchema.ICalRecurrenceId);
                propDefs.Add(AppointmentSchema.ICalUid);
                propDefs.Add(AppointmentSchema.IsAllDayEvent);
                propDefs.Add(AppointmentSchema.IsCancelled);
                propDefs.Add(AppointmentSchema.IsMeeting);
                propDefs.Add(AppointmentSchema.IsOnlineMeeting);
                propDefs.Add(AppointmentSchema.IsRecurring);
                propDefs.Add(AppointmentSchema.IsResponseRequested);
                propDefs.Add(AppointmentSchema.JoinOnlineMeetingUrl);
                propDefs.Add(AppointmentSchema.LegacyFreeBusyStatus);
                propDefs.Add(AppointmentSchema.Location);
                propDefs.Add(AppointmentSchema.MeetingRequestWasSent);
                propDefs.Add(AppointmentSchema.MeetingWorkspaceUrl);
                propDefs.Add(AppointmentSchema.MyResponseType);
                propDefs.Add(AppointmentSchema.NetShowUrl);
                propDefs.Add(AppointmentSchema.OnlineMeetingSettings);
                propDefs.Add(AppointmentSchema.OptionalAttendees);
                propDefs.Add(AppointmentSchema.Organizer);
                propDefs.Add(AppointmentSchema.OriginalStart);
                propDefs.Add(AppointmentSchema.Recurrence);
                propDefs.Add(AppointmentSchema.RequiredAttendees);
                propDefs.Add(AppointmentSchema.Resources);
                propDefs.Add(AppointmentSchema.Start);
                propDefs.Add(AppointmentSchema.StartTimeZone);
                propDefs.Add(AppointmentSchema.TimeZone);
                propDefs.Add(AppointmentSchema.When);
            }

            // Contact-specific properties, requested only when T is exactly Contact: names and
            // phonetic names, addresses, phone and instant-messaging numbers, organization and
            // reporting details, and the photo.
            if (typeof(T) == typeof(Microsoft.Exchange.WebServices.Data.Contact))
            {
                propDefs.Add(ContactSchema.Alias);
                propDefs.Add(ContactSchema.AssistantName);
                propDefs.Add(ContactSchema.Birthday);
                propDefs.Add(ContactSchema.BusinessHomePage);
                propDefs.Add(ContactSchema.Children);
                propDefs.Add(ContactSchema.Companies);
                propDefs.Add(ContactSchema.CompanyName);
                propDefs.Add(ContactSchema.CompleteName);
                propDefs.Add(ContactSchema.ContactSource);
                propDefs.Add(ContactSchema.Department);
                propDefs.Add(ContactSchema.DirectoryId);
                propDefs.Add(ContactSchema.DirectReports);
                propDefs.Add(ContactSchema.DisplayName);
                propDefs.Add(ContactSchema.EmailAddresses);
                propDefs.Add(ContactSchema.FileAs);
                propDefs.Add(ContactSchema.FileAsMapping);
                propDefs.Add(ContactSchema.Generation);
                propDefs.Add(ContactSchema.GivenName);
                propDefs.Add(ContactSchema.HasPicture);
                propDefs.Add(ContactSchema.ImAddresses);
                propDefs.Add(ContactSchema.Initials);
                propDefs.Add(ContactSchema.JobTitle);
                propDefs.Add(ContactSchema.Manager);
                propDefs.Add(ContactSchema.ManagerMailbox);
                propDefs.Add(ContactSchema.MiddleName);
                propDefs.Add(ContactSchema.Mileage);
                propDefs.Add(ContactSchema.MSExchangeCertificate);
                propDefs.Add(ContactSchema.NickName);
                propDefs.Add(ContactSchema.Notes);
                propDefs.Add(ContactSchema.OfficeLocation);
                propDefs.Add(ContactSchema.PhoneNumbers);
                propDefs.Add(ContactSchema.PhoneticFirstName);
                propDefs.Add(ContactSchema.PhoneticFullName);             
                propDefs.Add(ContactSchema.PhoneticLastName);
                propDefs.Add(ContactSchema.Photo);
                propDefs.Add(ContactSchema.PhysicalAddresses);
                propDefs.Add(ContactSchema.PostalAddressIndex);
                propDefs.Add(ContactSchema.Profession);               
                propDefs.Add(ContactSchema.SpouseName);
                propDefs.Add(ContactSchema.Surname);
                propDefs.Add(ContactSchema.WeddingAnniversary);
            }

            // Task-specific properties, requested only when T is exactly Task: dates, completion
            // state and percentage, delegation, ownership, recurrence and work totals.
            if (typeof(T) == typeof(Microsoft.Exchange.WebServices.Data.Task))
            {
                propDefs.Add(TaskSchema.ActualWork);
                propDefs.Add(TaskSchema.AssignedTime);
                propDefs.Add(TaskSchema.BillingInformation);
                propDefs.Add(TaskSchema.ChangeCount);
                propDefs.Add(TaskSchema.Companies);
                propDefs.Add(TaskSchema.CompleteDate);
                propDefs.Add(TaskSchema.Contacts);
                propDefs.Add(TaskSchema.DelegationState);
                propDefs.Add(TaskSchema.Delegator);
                propDefs.Add(TaskSchema.DueDate);
                propDefs.Add(TaskSchema.IsComplete);
                propDefs.Add(TaskSchema.IsRecurring);
                propDefs.Add(TaskSchema.IsTeamTask);
                propDefs.Add(TaskSchema.Mileage);
                propDefs.Add(TaskSchema.Mode);
                propDefs.Add(TaskSchema.Owner);
                propDefs.Add(TaskSchema.PercentComplete);
                propDefs.Add(TaskSchema.Recurrence);
                propDefs.Add(TaskSchema.StartDate);
                propDefs.Add(TaskSchema.Status);
                propDefs.Add(TaskSchema.StatusDescription);    
                propDefs.Add(TaskSchema.TotalWork);
            }

            // Because the FileInfo case has already returned, this block runs for every T that
            // reaches this point, including types that matched no branch above. For such a type,
            // for example string, the result holds only these general item properties.
            if(typeof(T) != typeof(System.IO.FileInfo))
            {
                // General properties that apply to any item: identity and class, subject and
                // bodies, timestamps, flags, reminder settings, retention, sensitivity and size.
                // They are appended after the kind-specific entries, so for Contact the list holds
                // the contact properties first and these items afterwards.
                propDefs.Add(ItemSchema.ArchiveTag);
                propDefs.Add(ItemSchema.Body);
                propDefs.Add(ItemSchema.Categories);
                propDefs.Add(ItemSchema.Culture);
                propDefs.Add(ItemSchema.DateTimeCreated);
                propDefs.Add(ItemSchema.DateTimeReceived);
                propDefs.Add(ItemSchema.DateTimeSent);
                propDefs.Add(ItemSchema.DisplayCc);
                propDefs.Add(ItemSchema.DisplayTo);
                propDefs.Add(ItemSchema.Flag);
                propDefs.Add(ItemSchema.HasAttachments);
                propDefs.Add(ItemSchema.IconIndex);
                // Because the id is part of this shared block, every list Init returns contains
                // ItemSchema.Id, both here and through the early FileInfo return.
                propDefs.Add(ItemSchema.Id);
                propDefs.Add(ItemSchema.Importance);
                propDefs.Add(ItemSchema.InReplyTo);
                propDefs.Add(ItemSchema.IsAssociated);
                propDefs.Add(ItemSchema.IsDraft);
                propDefs.Add(ItemSchema.IsFromMe);
                propDefs.Add(ItemSchema.IsReminderSet);
                propDefs.Add(ItemSchema.IsResend);
                propDefs.Add(ItemSchema.IsSubmitted);
                propDefs.Add(ItemSchema.IsUnmodified);
                propDefs.Add(ItemSchema.ItemClass);
                propDefs.Add(ItemSchema.LastModifiedName);
                propDefs.Add(ItemSchema.LastModifiedTime);
                propDefs.Add(ItemSchema.ReminderDueBy);
                propDefs.Add(ItemSchema.ReminderMinutesBeforeStart);
                propDefs.Add(ItemSchema.RetentionDate);
                propDefs.Add(ItemSchema.Sensitivity);
                propDefs.Add(ItemSchema.Size);
                propDefs.Add(ItemSchema.Subject);
                propDefs.Add(ItemSchema.TextBody);
            }

            // Reached for every T except FileInfo. A type that matched no specific branch still
            // receives the general item block and so never gets an empty list.
            return propDefs;
        }
    }
}
