/*
 * Keeps yearly all-day events in a mailbox's default Calendar in step with a contact's birthday
 * and wedding anniversary. The method binds the contact with its link id, subject and both dates,
 * then handles each date in its own try block, so a birthday failure is logged and the anniversary
 * side still runs. For each date it looks for events linked to the contact by name or by search
 * key and tagged through IsContactLink4Birthday (1 for birthday, 0 for anniversary). It removes
 * duplicates or an event whose start no longer matches, and creates a fresh recurring event when
 * no matching one is left.
 */
using System;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Helper;
using ExMixedFolders.PropertyInformation;
using Microsoft.Practices.TransientFaultHandling;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// The contact bind on the next line sits outside both try blocks, so its exceptions reach
        /// the caller; everything after it is caught and logged.
        /// </summary>
        private void SyncContactBitrhdayWithAppointmentsmex005(ExchangeService objSourceMailbox, ItemId objContactItemId)
        {
            Contact contactItem = ExMixedFoldersService.ContactItemBind(objSourceMailbox, objContactItemId, new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { ExMixedFoldersLinkId, ItemSchema.Subject, ContactSchema.Birthday, ContactSchema.WeddingAnniversary }), "");
            try
            {
                // The birthday block runs only when Birthday is among the contact's loaded
                // properties.
                if (contactItem.GetLoadedPropertyDefinitions().Contains(ContactSchema.Birthday))
                {
                    string strbdsubject = "Happy Birthday {0}";
                    Folder standardkalender = ExMixedFoldersService.FolderBind(objSourceMailbox, WellKnownFolderName.Calendar, PropertySet.IdOnly, "");
                    // The view returns at most 100 ids from the start of the Calendar, without
                    // subfolders, so the count checks below see no more than those 100 matches.
                    ItemView view = new ItemView(100, 0);
                    view.Traversal = ItemTraversal.Shallow;
                    view.PropertySet = new PropertySet(BasePropertySet.IdOnly);
                    view.OffsetBasePoint = OffsetBasePoint.Beginning;
                    // An event counts as linked when either its contact link name equals the
                    // mapped contact name or its search key equals the contact's binary id.
                    SearchFilter linkedToContact = new SearchFilter.IsEqualTo(KnownExtendedProperties.Instance.PidLidContactLinkName, GetCNMapping(contactItem));
                    byte[] contactid = GetBinary(contactItem);
                    // The filter compares the search key as Base64 text of the same bytes that a
                    // new event stores raw.
                    var strContactid = Convert.ToBase64String(contactid);
                    SearchFilter fakebdAppointment = new SearchFilter.IsEqualTo(KnownExtendedProperties.Instance.PidLidContactLinkSearchKey, strContactid);
                    SearchFilter contactFilter = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, new SearchFilter[] { linkedToContact, fakebdAppointment });
                    // The value 1 keeps birthday events apart from anniversary events, which the
                    // second block tags and searches with 0.
                    SearchFilter bdFilter = new SearchFilter.IsEqualTo(IsContactLink4Birthday, 1);
                    SearchFilter sfCol;
                    sfCol = new SearchFilter.SearchFilterCollection(LogicalOperator.And, new SearchFilter[] { contactFilter, bdFilter });

                    // The search runs under a retry policy, and the logging handler is attached
                    // only around this call and removed afterwards.
                    RetryPolicy retryPolicy = RetryFactory.MakeEWSRetryPolicyL1("Birthday");
                    retryPolicy.Retrying += RetryFactory.policy_Retrying;
                    FindItemsResults<Item> findResults = retryPolicy.ExecuteAction<FindItemsResults<Item>>(delegate
                    {
                        return standardkalender.FindItems(sfCol, view);
                    });
                    retryPolicy.Retrying -= RetryFactory.policy_Retrying;

                    // With two or more matches, every one is soft-deleted and the count stays
                    // above 1, so CreateNew remains true and exactly one new event is made below.
                    // For example, 3 matches give 3 deletions and 1 creation.
                    if (findResults.Count() > 1)
                    {
                        foreach (Item itemResult in findResults)
                        {
                            DeleteJobItem(itemResult, DeleteMode.SoftDelete);
                            WriteLog("Deleted Event for " + contactItem.Subject, Logging.Logger.loglevel.info);
                        }
                    }

                    DateTime DateTimeValue = contactItem.Birthday.Value;

                    // With zero matches, neither branch changes this and a new event is created.
                    bool CreateNew = true;
                    // A single match is kept only if its recurrence start equals the contact's
                    // birthday; if the birthday was edited on the contact, the old series is
                    // soft-deleted and replaced.
                    if (findResults.Count() == 1)
                    {
                        Appointment appBirthday = ExMixedFoldersService.AppointmntItemBind(objSourceMailbox, findResults.Items.First().Id, new PropertySet(AppointmentSchema.Recurrence), "");
                        if (appBirthday.Recurrence.StartDate != DateTimeValue)
                        {
                            DeleteJobItem(appBirthday, DeleteMode.SoftDelete);
                            string contactname = contactItem.Subject;
                            WriteLog("Deleted Event for " + contactname, Logging.Logger.loglevel.info);
                            CreateNew = true;
                        }
                        else
                        {
                            CreateNew = false;
                        }
                    }

                    if (CreateNew == true)
                    {
                        Appointment birtyhayEvent = new Appointment(objSourceMailbox);
                        // The {0} placeholder is filled with GetCNMapping's value, the same value
                        // stored as the link name, so the next search finds this event.
                        birtyhayEvent.Subject = String.Format(strbdsubject, GetCNMapping(contactItem));
                        // The event recurs yearly on the birthday's month and day, starting at the
                        // birthday itself; that start is what the next run compares against.
                        birtyhayEvent.Recurrence = new Recurrence.YearlyPattern(DateTimeValue, (Month)DateTimeValue.Month, DateTimeValue.Day);
                        // NeverEnds leaves the series without an end date.
                        birtyhayEvent.Recurrence.NeverEnds();
                        birtyhayEvent.IsResponseRequested = false;
                        birtyhayEvent.IsReminderSet = false;
                        birtyhayEvent.IsAllDayEvent = true;
                        birtyhayEvent.Body = new MessageBody(Properties.Resources.birthdayBody);
                        birtyhayEvent.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Free;
                        // These three properties are what the search filters above match on, so
                        // setting them is what lets later runs find, keep or replace this event.
                        birtyhayEvent.SetExtendedProperty(IsContactLink4Birthday, 1);
                        birtyhayEvent.SetExtendedProperty(KnownExtendedProperties.Instance.PidLidContactLinkName, GetCNMapping(contactItem));
                        birtyhayEvent.SetExtendedProperty(KnownExtendedProperties.Instance.PidLidContactLinkSearchKey, contactid);
                        // SendToNone saves the appointment without sending any meeting messages.
                        birtyhayEvent.Save(SendInvitationsMode.SendToNone);
                        string contactname = contactItem.Subject;
                        WriteLog("Added new Event for " + contactname, Logging.Logger.loglevel.info);
                    }
                }
            }
            catch (Exception loginfo1)
            {
                // The error is logged at info level and swallowed, so the anniversary block below
                // still runs.
                WriteLog("Error in Function SyncContactBitrhdayWithAppointmentsmex005 with Exception: " + loginfo1.Message, Logging.Logger.loglevel.info);
            }



            try
            {
                // The anniversary block mirrors the birthday block with its own view, filter and
                // retry policy; only the tag value 0, the subject text, the body resource and the
                // date differ.
                if (contactItem.GetLoadedPropertyDefinitions().Contains(ContactSchema.WeddingAnniversary))
                {
                    string weddingbdsubject = "Happy Wedding Anniversary {0}";
                    Folder standardkalender2 = ExMixedFoldersService.FolderBind(objSourceMailbox, WellKnownFolderName.Calendar, PropertySet.IdOnly, "");
                    ItemView view2 = new ItemView(100, 0);
                    view2.Traversal = ItemTraversal.Shallow;
                    view2.PropertySet = new PropertySet(BasePropertySet.IdOnly);
                    view2.OffsetBasePoint = OffsetBasePoint.Beginning;
                    SearchFilter linkedToContact2 = new SearchFilter.IsEqualTo(KnownExtendedProperties.Instance.PidLidContactLinkName, GetCNMapping(contactItem));
                    byte[] contactid2 = GetBinary(contactItem);
                    var strContactid2 = Convert.ToBase64String(contactid2);
                    SearchFilter fakebdAppointment2 = new SearchFilter.IsEqualTo(KnownExtendedProperties.Instance.PidLidContactLinkSearchKey, strContactid2);
                    SearchFilter contactFilter = new SearchFilter.SearchFilterCollection(LogicalOperator.Or, new SearchFilter[] { linkedToContact2, fakebdAppointment2 });
                    // The value 0 marks anniversary events, so birthday events tagged 1 are
                    // excluded from this search.
                    SearchFilter bdFilter = new SearchFilter.IsEqualTo(IsContactLink4Birthday, 0);
                    SearchFilter sfCol2;
                    sfCol2 = new SearchFilter.SearchFilterCollection(LogicalOperator.And, new SearchFilter[] { contactFilter, bdFilter });

                    RetryPolicy retryPolicy3 = RetryFactory.MakeEWSRetryPolicyL1("Birthday");
                    retryPolicy3.Retrying += RetryFactory.policy_Retrying;
                    FindItemsResults<Item> findResults3 = retryPolicy3.ExecuteAction<FindItemsResults<Item>>(delegate
                    {
                        return standardkalender2.FindItems(sfCol2, view2);
                    });
                    retryPolicy3.Retrying -= RetryFactory.policy_Retrying;

                    // The duplicate rule is the same: two or more matches are all soft-deleted,
                    // and createWd stays true so one replacement is created.
                    if (findResults3.Count() > 1)
                    {
                        foreach (Item itemResult in findResults3)
                        {
                            string contactname = contactItem.Subject;
                            WriteLog("Deleted Event for " + contactname, Logging.Logger.loglevel.info);
                            DeleteJobItem(itemResult, DeleteMode.SoftDelete);
                        }
                    }

                    DateTime weddingDateTimeValue = contactItem.WeddingAnniversary.Value;

                    bool createWd = true;
                    if (findResults3.Count() == 1)
                    {
                        Appointment appBirthday = ExMixedFoldersService.AppointmntItemBind(objSourceMailbox, findResults3.Items.First().Id, new PropertySet(AppointmentSchema.Recurrence), "");
                        string contactname = contactItem.Subject;
                        // A single match survives only when its recurrence start equals the
                        // current anniversary date; otherwise it is removed and rebuilt.
                        if (appBirthday.Recurrence.StartDate != weddingDateTimeValue)
                        {
                            DeleteJobItem(appBirthday, DeleteMode.SoftDelete);
                            WriteLog("Deleted Event for " + contactname, Logging.Logger.loglevel.info);
                            createWd = true;
                        }
                        else
                        {
                            createWd = false;
                        }
                    }

                    if (createWd == true)
                    {
                        Appointment weddingEvent = new Appointment(objSourceMailbox);
                        weddingEvent.Subject = String.Format(weddingbdsubject, GetCNMapping(contactItem));
                        // The event recurs yearly on the anniversary's month and day, starting at
                        // the anniversary date, with no end.
                        weddingEvent.Recurrence = new Recurrence.YearlyPattern(weddingDateTimeValue, (Month)weddingDateTimeValue.Month, weddingDateTimeValue.Day);
                        weddingEvent.Recurrence.NeverEnds();
                        weddingEvent.IsResponseRequested = false;
                        weddingEvent.IsReminderSet = false;
                        weddingEvent.IsAllDayEvent = true;
                        weddingEvent.Body = new MessageBody(Properties.Resources.weddingAnniversary);
                        weddingEvent.LegacyFreeBusyStatus = LegacyFreeBusyStatus.Free;
                        // The tag 0 lets the anniversary search find this event while the birthday
                        // search skips it.
                        weddingEvent.SetExtendedProperty(IsContactLink4Birthday, 0);
                        weddingEvent.SetExtendedProperty(KnownExtendedProperties.Instance.PidLidContactLinkName, GetCNMapping(contactItem));
                        // The raw bytes stored here are the same ones the search compares through
                        // their Base64 form.
                        weddingEvent.SetExtendedProperty(KnownExtendedProperties.Instance.PidLidContactLinkSearchKey, contactid2);
                        weddingEvent.Save(SendInvitationsMode.SendToNone);
                        string contactname = contactItem.Subject;
                        WriteLog("Added new Event for " + contactname, Logging.Logger.loglevel.info);
                    }
                }
            }
            catch (Exception loginfo2)
            {
                // The error is logged at info level and swallowed, so the method returns normally
                // to its caller.
                WriteLog("Error in Function SyncContactWeddingAnniversaryWithAppointmentsmex005 with Exception: " + loginfo2.Message, Logging.Logger.loglevel.info);
            }
        }
    }
}
