/*
 * Mirrors a selected set of Exchange recipients into the folder FolderId2 on the second mailbox
 * connection, as contacts and contact groups. Each entry is created if missing, or updated when
 * the update helpers report a change. MakeGalSync is called repeatedly but works only every
 * GalSyncInterval-th block of 24 calls. It connects both services, builds the member list from
 * SelectedGALList (all users, a parenthesised filter string parsed by ConvertXmlFilterList, or a
 * named address list), then writes each member while reporting progress. InSync is false while a
 * run is in progress, and LastSyncTime is set once the member loop ends normally.
 */
using ExMixedFolders.AD;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Windows.Forms;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Runs one poll step; an actual sync runs only when enough calls have accumulated, and
        /// most failures are logged rather than thrown to the caller.
        /// </summary>
        internal void MakeGalSync()
        {
            pollTicks += 1;
            // With whole-number ticks and GalSyncInterval 2, the method returns early until
            // pollTicks reaches 48; with an interval of 0 it never returns here.
            bool b1 = pollTicks / 24 < GalSyncInterval;
            if (b1)
            {
                return;
            }
            // The counter restarts only after the threshold is reached, so the next sync again
            // needs a full block of calls.
            pollTicks = 0;
            try
            {
                if (!IsGAL)
                {
                    // Error-Abbruch wenn Element keine GAL ist!
                    this.Log("Job is not recognized as GAL-Job. Will quit work on this!", Logger.loglevel.error);
                    // This return leaves the method entirely, so the final progress reset at the
                    // bottom is not sent for a non-GAL job.
                    return;
                }
                else
                {
                    this.Log($"Mixing/GAL-Sync-Job started for: {this.FolderPath2}", Logger.loglevel.debug);
                }
                // Connections are opened lazily; if either one is still null afterwards, the whole
                // sync block is skipped silently.
                if (ServiceAccount1 == null) { ConnectService1(null); }
                if (ServiceAccount2 == null) { ConnectService2(null); }
                if (!(ServiceAccount1 == null) && !(ServiceAccount2 == null))
                {
                    // Cleared here and set again only after the member loop finishes, so a run
                    // that returns early leaves InSync false.
                    InSync = false;
                    int percent = 0;
                    int i = 0;
                    // Every new item is saved into the second connection's folder, despite the
                    // variable name.
                    FolderId calendarFolder = FolderId2;
                    List<NameResolution> members = new List<NameResolution>();
                    // A null, empty or all-users selection takes every user recipient; any text
                    // containing both parentheses is treated as a filter string; anything else is
                    // taken as an address list name.
                    if (SelectedGALList == null || SelectedGALList == "" || SelectedGALList == GalConstants.galsyncSpecialFilters_Allusers)
                    {
                        // Wir synchronisieren ALLE Benutzer des Exchange-Servers
                        GetUserRecipients(ref members, "De;", true);
                        this.Log("Anzahl Mitglieder nach den AssistenzEnumerator Mitglier sind: " + members.Count(), Logger.loglevel.info);
                    }
                    else if (SelectedGALList.Contains('(') && SelectedGALList.Contains(')'))
                    {
                        // Aus einer Outlook-GAL wurde ein Filter über den Menüpunkt "Anlegen unter ..." ins GPO eingetragen!
                        List<Filter> filters = ConvertXmlFilterList();
                        // The filter branch starts from the same full user list and then removes
                        // members that fail any filter.
                        GetUserRecipients(ref members, "De;", true);
                        this.Log("Anzahl Mitglieder nach den AssistenzEnumerator Mitglier sind: " + members.Count(), Logger.loglevel.info);
                        // The index is adjusted by hand because members are removed inside the
                        // loop.
                        for (int idx = 0; idx < members.Count(); idx++)
                        {
                            if (!ExMixedFoldersService.service_is_running)
                            {
                                // End Service
                                break;
                            }
                            // A member survives only if every filter accepts it: a true result
                            // moves on to the next filter, and the first false result removes the
                            // member and stops checking further filters.
                            foreach (Filter filter in filters)
                            {
                                if (!ExMixedFoldersService.service_is_running)
                                {
                                    // End Service
                                    break;
                                }
                                string cn;
                                bool include;
                                include = Find_String_In_Contact(members[idx].Contact, out cn, filter);
                                if (include)
                                {
                                    continue;
                                }
                                else
                                {
                                    this.Log($"Benutzer '{members[idx].Contact.DisplayName}' wird über den Filter '{filter.Property}' = '{filter.Value}' übergangen, da Attribut ::{cn}:: entspricht nicht", Logger.loglevel.info);
                                    // RemoveAt shifts later members down one slot, so idx-- makes
                                    // the next iteration look at the member that moved into this
                                    // position.
                                    members.RemoveAt(idx);
                                    idx--;
                                }
                                // Reached only after a removal, so no further filters are
                                // evaluated against an index that now points at a different
                                // member.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // GAL-Synchronisations-Element aus Exchange-GAL
                        string searchbase = "";
                        // The directory search starts at the root naming context of the first
                        // connection's LDAP server.
                        searchbase = ServiceAccount1.ServerLDAP.RootNamingContext.ToString();
                        // A null result stops the sync with no member written; the return also
                        // skips the final progress reset.
                        ExchangeAddressListService eald = AdConnect(ServiceAccount1, searchbase);
                        if (eald == null)
                        {
                            this.Log("Exchange has GALs, but none could be found!", Logger.loglevel.error);
                            return;
                        }
                        // Global address lists are checked first; the first one whose name equals
                        // the selection contributes its members by distinguished name.
                        IEnumerable<ExMixedFolders.AD.AddressList> GALlist = eald.GetGlobalAddressLists();
                        foreach (var galsync in GALlist)
                        {
                            if (!ExMixedFoldersService.service_is_running)
                            {
                                // End Service
                                break;
                            }
                            if (SelectedGALList == galsync.Name)
                            {
                                if (!ExMixedFoldersService.service_is_running)
                                {
                                    // End Service
                                    break;
                                }
                                foreach (var element in galsync.GetMembers())
                                {
                                    if (!ExMixedFoldersService.service_is_running)
                                    {
                                        // End Service
                                        break;
                                    }
                                    GetUserRecipients(ref members, element.Properties["distinguishedName"][0].ToString(), false);
                                }
                                // Only the first name match is used; later lists with the same
                                // name are ignored.
                                break;
                            }
                        }

                        // All address lists are then searched by the same name, and members of the
                        // first match are also passed to GetUserRecipients.
                        IEnumerable<AddressList> alllists = eald.GetAllAddressLists();
                        foreach (AddressList addresslist in alllists)
                        {
                            if (SelectedGALList == addresslist.Name)
                            {
                                foreach (var element in addresslist.GetMembers())
                                {
                                    if (!ExMixedFoldersService.service_is_running)
                                    {
                                        // End Service
                                        break;
                                    }
                                    GetUserRecipients(ref members, element.Properties["distinguishedName"][0].ToString(), false);
                                }
                                break;
                            }
                        }

                    }
                    // Resets the progress counter after the member list has been built, before the
                    // write loop uses it.
                    i = 0;
                    PrintMessagefunc(ref members, 0);
                    PropertySet propset1 = new PropertySet(GalConstants.Email1PropertyGroup);
                    PropertySet propset2 = new PropertySet(GalConstants.Email2PropertyGroup);
                    // The version enum values are compared as bytes, so every ExchangeVersion
                    // ordered before Exchange2013 gets TextBody added to both property sets.
                    if ((byte)((Microsoft.Exchange.WebServices.Data.ExchangeService)ServiceAccount2).RequestedServerVersion < (Byte)ExchangeVersion.Exchange2013)
                    {
                        // Exchange vor 2013 kann die PropertySets nicht aufnehmen. Nehmen wir also den TextBody
                        propset1.Add(ItemSchema.TextBody);
                        propset2.Add(ItemSchema.TextBody);
                    }
                    #region Quellcode für Bearbeitung
                    // A failure on one member is caught inside the loop; depending on the error,
                    // the loop continues, breaks, or the whole method returns.
                    foreach (NameResolution member in members)
                    {
                        try
                        {
                            if (!ExMixedFoldersService.service_is_running)
                            {
                                // End Service
                                break;
                            }
                            // Computed before i is incremented, so with 4 members the reported
                            // values are 0, 25, 50 and 75; members.Count() is at least 1 here, so
                            // there is no division by zero.
                            percent = (100 * i / members.Count());
                            ExMixedFoldersService.sendProgressInformationToConfigurator(GetOwner(), SMixJobID, percent, this);
                            i++;

                            Microsoft.Exchange.WebServices.Data.Contact contactObj = null;
                            Microsoft.Exchange.WebServices.Data.ContactGroup groupcontactObj = null;
                            PropertySet attribs;
                            // Public groups and contact groups are looked up and cast as
                            // ContactGroup; every other mailbox type is treated as a single
                            // Contact.
                            if (member.Mailbox.MailboxType == MailboxType.PublicGroup || member.Mailbox.MailboxType == MailboxType.ContactGroup)
                            {
                                groupcontactObj = (Microsoft.Exchange.WebServices.Data.ContactGroup)GetExistingObject(member.Mailbox.Address);
                            }
                            else
                            {
                                contactObj = (Microsoft.Exchange.WebServices.Data.Contact)GetExistingObject(member.Mailbox.Address);
                            }

                            // Rebuilt for each member, so the AddRange further down only affects
                            // the current member's set.
                            attribs = new PropertySet(new ExProperties().Email3PropertyGroup);
                            attribs.AddRange(new ExProperties().Email2PropertyGroup);
                            attribs.AddRange(new ExProperties().Email1PropertyGroup);

                            if (contactObj == null && groupcontactObj == null)
                            {
                                // Contact existiert nicht
                                this.Log($"Target object doesn't exist. Creating new...", Logger.loglevel.debug);
                                if (member.Mailbox.MailboxType == MailboxType.PublicGroup || member.Mailbox.MailboxType == MailboxType.ContactGroup)
                                {
                                    // New items are bound to the second connection, which is also
                                    // where they are saved.
                                    groupcontactObj = new Microsoft.Exchange.WebServices.Data.ContactGroup(ServiceAccount2);
                                    UpdateContactGroup(member, member.Contact, groupcontactObj);
                                    // Stores the source mailbox address on the item, linking the
                                    // mirrored entry to its recipient.
                                    groupcontactObj.SetExtendedProperty(GalLinkID, member.Mailbox.Address);
                                    try
                                    {
                                        // A failed save is logged and rethrown, so the per-member
                                        // handlers below decide whether the loop continues.
                                        SaveItem(calendarFolder, groupcontactObj, 0);
                                        this.Log($"Object {member.Mailbox.Address} saved.", Logger.loglevel.info);
                                    }
                                    catch
                                    {
                                        this.Log($"Error during group Save() operation!", Logger.loglevel.error);
                                        throw;
                                    }
                                }
                                else
                                {
                                    // Single contacts are built by FixContact with no property
                                    // set, since there is nothing loaded to compare against yet.
                                    contactObj = new Microsoft.Exchange.WebServices.Data.Contact(ServiceAccount2);
                                    FixContact(member, member.Contact, contactObj, null);
                                    contactObj.SetExtendedProperty(GalLinkID, member.Mailbox.Address);
                                    try
                                    {
                                        SaveItem(calendarFolder, contactObj, 0);
                                        this.Log($"Object {member.Mailbox.Address} saved.", Logger.loglevel.info);
                                    }
                                    catch
                                    {
                                        this.Log($"Error during group Save() operation!", Logger.loglevel.error);
                                        throw;
                                    }
                                }
                            }
                            else
                            {
                                // Contact existiert bereits
                                this.Log($"Target object does exist. Will update...", Logger.loglevel.debug);
                                if (member.Mailbox.MailboxType == MailboxType.PublicGroup || member.Mailbox.MailboxType == MailboxType.ContactGroup)
                                {
                                    // Gruppe erkannt
                                    groupcontactObj.Load(attribs);
                                    // The group is loaded twice, first with the three email
                                    // property groups and then with first-class properties plus
                                    // the second email group.
                                    groupcontactObj.Load(new PropertySet(BasePropertySet.FirstClassProperties, propset2));
                                    // The link property is rewritten and the item updated only
                                    // when UpdateContactGroup returns true; otherwise nothing is
                                    // sent to the server.
                                    if (UpdateContactGroup(member, member.Contact, groupcontactObj))
                                    {
                                        groupcontactObj.SetExtendedProperty(GalLinkID, member.Mailbox.Address);
                                        try
                                        {
                                            UpdateItem(groupcontactObj);
                                            this.Log($"Object {member.Mailbox.Address} updated.", Logger.loglevel.info);
                                        }
                                        catch
                                        {
                                            this.Log($"Error during group Update() operation!", Logger.loglevel.error);
                                            throw;
                                        }
                                    }
                                    else
                                    {
                                        this.Log($"No need to update Object {member.Mailbox.Address}...", Logger.loglevel.debug);
                                    }
                                }
                                else
                                {
                                    // Einzelkontakt erkannt
                                    PropertySet propsetone = attribs;
                                    // propsetone is the same object as attribs, so this adds the
                                    // first email group to the set handed to FixContact.
                                    propsetone.AddRange(propset1);
                                    // As with groups, a true result means the contact changed and
                                    // must be written back.
                                    if (FixContact(member, member.Contact, contactObj, propsetone))
                                    {
                                        contactObj.SetExtendedProperty(GalLinkID, member.Mailbox.Address);
                                        try
                                        {
                                            UpdateItem(contactObj);
                                            this.Log($"Object {member.Mailbox.Address} updated.", Logger.loglevel.info);
                                        }
                                        catch
                                        {
                                            this.Log($"Error during group Update() operation!", Logger.loglevel.error);
                                            throw;
                                        }
                                    }
                                    else
                                    {
                                        this.Log($"No need to update Object {member.Mailbox.Address}...", Logger.loglevel.debug);
                                    }
                                }
                            }
                        }
                        catch (ServiceResponseException Etest)
                        {
                            // An internal server error or an irresolvable conflict ends the whole
                            // method with a return, which skips setting LastSyncTime, leaves
                            // InSync false and skips the final progress reset.
                            if (Etest.ErrorCode == ServiceError.ErrorInternalServerError)
                            {
                                this.Log($@"Developer-Exception: {Etest.Message}", Logger.loglevel.error);
                                return;
                            }
                            else if (Etest.ErrorCode == ServiceError.ErrorIrresolvableConflict)
                            {
                                this.Log($@"Developer-Exception: {Etest.Message}", Logger.loglevel.error);
                                return;
                            }
                            else if ((Int32)Etest.ErrorCode == 119)
                            {
                                // Code 119 is only logged, with the code's own explanatory text,
                                // and the loop continues with the next member.
                                this.Log($"Developer-Exception: {Etest.Message}", Logger.loglevel.error);
                                this.Log($"Developer-Info: Exception error Code: {(Int32)119} == ItemCountLimitExceeded. Das gerätselt-Limit für die Grupppe liegt derzeit bei max. 100 Konakten in der Gruppe.", Logger.loglevel.error);
                                this.Log($"Developer-Info: Sie müssen sich mit dem Entwickler hierzu in Verbindung setzen um dieses Limit für die Klassische Desktop und Webanwendung hochzusetzen.", Logger.loglevel.error);
                                
                            }
                            else if ((Int32)Etest.ErrorCode == 75 || (Int32)Etest.ErrorCode == 74 || (Int32)Etest.ErrorCode == 312 )
                            {
                                // Codes 74, 75 and 312 stop the member loop, but unlike the return
                                // above, this still sets LastSyncTime and InSync.
                                this.Log($@"Developer-Exception: {Etest.Message}", Logger.loglevel.error);
                                break;
                            }
                            else
                            {
                                // Any other service error is logged and processing continues with
                                // the next member.
                                this.Log($@"Developer-Exception: {Etest.Message}", Logger.loglevel.error);
                            }
                        }
                        catch (Exception e)
                        {
                            // Non-service errors are logged, including the inner exception text
                            // when one exists, and the loop continues.
                            string type = "";
                            if (e.InnerException != null)
                                type=e.InnerException.ToString();
                            this.Log($@"Developer-Exception: {e.ToString() + " InnerException: " + type}", Logger.loglevel.error);
                        }
                    }
                    #endregion
                    // Reached after the loop ends normally, by a service stop or by the break for
                    // codes 74, 75 and 312.
                    LastSyncTime = DateTime.Now;
                    InSync = true;
                }
            }
            catch (Exception e)
            {
                // Catches errors from the connection and member-collection steps, which run
                // outside the per-member handler.
                this.Log($@"Es gab einen Fehler: {e.ToString()}", Logger.loglevel.error);
            }
            // Resets the reported progress to 0 after a run or failure; the early returns above
            // never reach this line.
            ExMixedFoldersService.sendProgressInformationToConfigurator(GetOwner(), SMixJobID, 0, this);
        }

        /// <summary>
        /// Turns the parenthesised SelectedGALList text into Filter objects and appends them to
        /// inFilters, or to a new list when none is passed.
        /// </summary>
        private List<Filter> ConvertXmlFilterList(List<Filter> inFilters = null)
        {
            if (inFilters == null)
            {
                inFilters = new List<Filter>();
            }
            // For "(department=Sales)(!title=Intern)" the pieces are "", "department=Sales)" and
            // "!title=Intern)", and the empty first piece is skipped below.
            string[] onefilter = SelectedGALList.Split('(');
            foreach (string item in onefilter)
            {
                if (item != "")
                {
                    // Closing parentheses are stripped first; the property is the text before the
                    // first '=', and the value is the text after it, up to any second '='.
                    string proptag = item.Replace(")", "").Split('=')[0].Trim();
                    string propvalue = item.Replace(")", "").Split('=')[1].Trim();
                    bool invert = false;
                    // A leading '!' marks the filter as inverted, and every '!' is then removed
                    // from the property name, so "!title" becomes "title" with Invert true.
                    if (proptag.StartsWith("!"))
                    {
                        invert = true;
                        proptag = proptag.Replace("!", "");
                    }
                    // Ampersands are removed from the value before it is stored.
                    Filter currentfilter = new Filter { Invert = invert, Property = proptag, Value = propvalue.Replace("&", "") };
                    inFilters.Add(currentfilter);
                }

            }
            // Filters are returned in the order they appear in the text.
            return inFilters;
        }
    }
}
