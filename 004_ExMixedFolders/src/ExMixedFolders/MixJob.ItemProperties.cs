/*
 * Finds an item in a second account's folder by matching an extended property against an id
 * string, and writes a row of string values onto an EWS item by field name. FindByIDProperty2
 * binds the folder given by FolderUniqueId2 through ServiceAccount2, runs a filtered FindItems
 * under a retry policy, and rebinds the single match with its full first-class properties.
 * SetPropertyToItem walks parallel lists of field names and values. Contact fields such as
 * picture, e-mail, address parts, phone numbers and FileAs get dedicated handling; any other field
 * is matched by reflection against writable public properties and converted by property type. No
 * Update or Save call is made here.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Returns the bound item when exactly one item carries the given CSVLinkID value, null
        /// when none does, and throws when several do.
        /// </summary>
        private Item FindByIDProperty2(string idstring)
        {
            // Only the folder's Id is used afterwards, so IdOnly keeps the bind light.
            Folder folderf2 = ExMixedFoldersService.FolderBind(ServiceAccount2.Service, new FolderId(FolderUniqueId2), PropertySet.IdOnly, "");
            // Only the first page of at most 10 results is read, which is enough to tell zero, one
            // or more than one match apart.
            ItemView view = new ItemView(10, 0);
            view.PropertySet = new PropertySet(BasePropertySet.IdOnly, ItemSchema.Subject, CSVLinkID);
            // Shallow traversal searches only the folder's own items, not its subfolders.
            view.Traversal = ItemTraversal.Shallow;
            view.OffsetBasePoint = OffsetBasePoint.Beginning;

            // Exact equality on the CSVLinkID extended property; the id string is compared as
            // given.
            SearchFilter searchFilter1 = new SearchFilter.IsEqualTo(CSVLinkID, idstring);

            // Retry count and delay come from settings; the detection strategy decides which
            // exceptions count as transient and are retried, while others surface at once.
            Microsoft.Practices.TransientFaultHandling.RetryPolicy retryPolicy = new Microsoft.Practices.TransientFaultHandling.RetryPolicy<Microsoft.Practices.EnterpriseLibrary.WindowsAzure.TransientFaultHandling.ServiceBus.ServiceBusTransientErrorDetectionStrategy>(Properties.Settings.Default.ThrottleRetries, Properties.Settings.Default.ThrottleRetriesDelay);
            // The handler is attached only around this call and detached after it.
            retryPolicy.Retrying += ExMixedFolders.Helper.RetryFactory.policy_Retrying;
            FindItemsResults<Item> findResults1 = retryPolicy.ExecuteAction(() =>
            {
                FindItemsResults<Item> findResults = ServiceAccount2.Service.FindItems(folderf2.Id, searchFilter1, view);

                return findResults;
            });
            retryPolicy.Retrying -= ExMixedFolders.Helper.RetryFactory.policy_Retrying;



            // Count() enumerates the returned page, so it yields 0 to 10 here.
            bool twActiveItem1 = findResults1.Count() == 1;
            if (twActiveItem1)
            {
                // A second server call loads first-class properties plus CSVLinkID, since the
                // search view above returned only Id, Subject and CSVLinkID.
                return Item.Bind(ServiceAccount2.Service, findResults1.Items[0].Id, new PropertySet(BasePropertySet.FirstClassProperties, CSVLinkID));
            }

            bool twActiveConflict = findResults1.Count() > 1;
            if (twActiveConflict)
            {
                // Any count from 2 to 10 lands here.
                throw new Exception("found 2 items in destination as " + FolderUniqueId2 + " This should not happen");
            }

            return null;
        }

        /// <summary>
        /// values and _fields are parallel lists; the loop runs over values.Count, so _fields needs
        /// at least as many entries. Field names are compared in upper case, and the first matching
        /// branch wins. For a non-Contact item, a Contact-only field falls through to the
        /// reflection branch at the end.
        /// </summary>
        private void SetPropertyToItem(List<string> values, List<string> _fields, Item item)
        {
            for (int i = 0; i < values.Count(); i++)
            {
                // The value for IMAGEFILE is a file path on the local disk.
                if (_fields[i] == "IMAGEFILE" && item is Contact)
                {
                    // Three cases: an existing file becomes the contact picture; an empty value on
                    // an already saved contact loads its attachments so the current picture can be
                    // removed; a non-empty path that does not exist is logged. An empty value on a
                    // new contact changes nothing.
                    if (File.Exists(values[i]))
                    {
                        ((Contact)item).SetContactPicture(values[i]);
                    }
                    else if (string.IsNullOrEmpty(values[i]) && item.IsNew == false)
                    {
                        ((Contact)item).Load(new PropertySet(ItemSchema.Attachments));
                        ((Contact)item).RemoveContactPicture();
                    }
                    else if (!string.IsNullOrEmpty(values[i]))
                    {
                        // The item keeps whatever picture it had.
                        Log(string.Format("Contact Image {0} not found", values[i]), Logging.Logger.loglevel.error);
                    }
                }
                else if (_fields[i] == "EMAIL1ADDRESS" && item is Contact)
                {
                    // An empty value clears the slot by assigning null; otherwise the raw string
                    // becomes the address.
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).EmailAddresses[EmailAddressKey.EmailAddress1] = null;
                    else
                        ((Contact)item).EmailAddresses[EmailAddressKey.EmailAddress1] = new EmailAddress(values[i]);
                }
                else if (_fields[i] == "EMAIL2ADDRESS" && item is Contact)
                {
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).EmailAddresses[EmailAddressKey.EmailAddress2] = null;
                    else
                        ((Contact)item).EmailAddresses[EmailAddressKey.EmailAddress2] = new EmailAddress(values[i]);
                }
                else if (_fields[i] == "EMAIL3ADDRESS" && item is Contact)
                {
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).EmailAddresses[EmailAddressKey.EmailAddress3] = null;
                    else
                        ((Contact)item).EmailAddresses[EmailAddressKey.EmailAddress3] = new EmailAddress(values[i]);
                }
                else if (_fields[i] == "HOMEADRESSCITY" && item is Contact)
                {
                    // The Home entry is created first when missing, so setting one part of the
                    // address never indexes a key that is absent.
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Home) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home] = new PhysicalAddressEntry();
                    // An empty value sets an empty string rather than removing the entry, so the
                    // address entry stays on the contact.
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].City = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].City = values[i];
                }
                else if (_fields[i] == "BUSINESSADRESSCITY" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Business) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].City = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].City = values[i];
                }
                else if (_fields[i] == "HOMEADRESSCOUNTRY" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Home) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].CountryOrRegion = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].CountryOrRegion = values[i];
                }
                else if (_fields[i] == "BUSINESSADRESSCOUNTRY" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Business) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].CountryOrRegion = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].CountryOrRegion = values[i];
                }
                else if (_fields[i] == "HOMEADRESSZIPCODE" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Home) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].PostalCode = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].PostalCode = values[i];
                }
                else if (_fields[i] == "BUSINESSADRESSZIPCODE" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Business) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].PostalCode = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].PostalCode = values[i];
                }
                else if (_fields[i] == "HOMEADRESSSTATE" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Home) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].State = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].State = values[i];
                }
                else if (_fields[i] == "BUSINESSADRESSSTATE" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Business) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].State = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].State = values[i];
                }
                else if (_fields[i] == "HOMEADDRESSSTATE" && item is Contact)
                {
                    // Both spellings, HOMEADRESSSTATE and HOMEADDRESSSTATE, write the same Home
                    // State.
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Home) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].State = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Home].State = values[i];
                }
                else if (_fields[i] == "BUSINESSADDRESSSTATE" && item is Contact)
                {
                    if (((Contact)item).PhysicalAddresses.Contains(PhysicalAddressKey.Business) == false)
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry();
                    if (string.IsNullOrEmpty(values[i]))
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].State = "";
                    else
                        ((Contact)item).PhysicalAddresses[PhysicalAddressKey.Business].State = values[i];
                }
                else if (_fields[i].StartsWith("PHONENUMBER"))
                {
                    // The suffix after PHONENUMBER is parsed as the numeric value of
                    // PhoneNumberKey, e.g. "PHONENUMBER3" gives "3", so slot (PhoneNumberKey)3.
                    string s = _fields[i].Replace("PHONENUMBER", "");
                    int nr = 0;
                    // A suffix that is not a number is skipped without a log entry.
                    if (int.TryParse(s, out nr))
                    {
                        // An empty value clears that phone slot; any other text is stored
                        // unchanged.
                        if (string.IsNullOrEmpty(values[i]))
                            ((Contact)item).PhoneNumbers[(PhoneNumberKey)nr] = null;
                        else
                            ((Contact)item).PhoneNumbers[(PhoneNumberKey)nr] = values[i];
                    }
                }
                else if (_fields[i].StartsWith("FROM"))
                {
                    ((PostItem)item).From = new EmailAddress(values[i]);
                }
                else if (_fields[i].StartsWith("FILEAS") && item is Contact)
                {
                    // FileAs is only set on new contacts with a non-empty value; existing contacts
                    // keep theirs.
                    if (item.IsNew && !string.IsNullOrEmpty(values[i]))
                    {
                        ((Contact)item).FileAs = values[i];
                    }
                }
                else
                {
                    // Matched by prefix, so any field beginning with DATASYNCOPTIONS is treated
                    // this way.
                    if (_fields[i].StartsWith("DATASYNCOPTIONS"))
                    {
                        // On an existing item the field is skipped with a debug log; on a new item
                        // it continues into the reflection lookup below.
                        if (!item.IsNew) // update not possible
                        {
                            Log("DataSyncOptions can only be set at creation time", Logging.Logger.loglevel.debug);
                            continue;
                        }
                    }

                    // The runtime type is reflected, so properties declared on subclasses such as
                    // Contact or PostItem are included.
                    PropertyInfo[] pi = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                    foreach (PropertyInfo pr in pi)
                    {
                        // Read-only properties are never considered.
                        if (pr.CanWrite == true)
                        {
                            // The try wraps each property on its own, so a bad value is logged and
                            // the loop goes on to the remaining properties and fields.
                            try
                            {
                                // The field must equal the upper-cased property name, e.g.
                                // "SUBJECT" matches Subject.
                                if (_fields[i] == pr.Name.ToUpper())
                                {
                                    // The type is picked by full name; a property of any type not
                                    // listed below is left untouched without a log entry.
                                    if (pr.PropertyType.FullName == "System.String")
                                    {
                                        // Strings are assigned as given, so an empty value
                                        // overwrites the current one.
                                        pr.SetValue(item, values[i]);
                                    }
                                    else if (pr.PropertyType.FullName == "Microsoft.Exchange.WebServices.Data.MessageBody")
                                    {
                                        // The raw text becomes the body content.
                                        pr.SetValue(item, new MessageBody(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName == "System.Boolean")
                                    {
                                        // An empty value leaves the property as it is; text that
                                        // Convert.ToBoolean cannot read, such as "yes", throws and
                                        // is logged below.
                                        if (!string.IsNullOrEmpty(values[i]))
                                            pr.SetValue(item, Convert.ToBoolean(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName == "System.Int32")
                                    {
                                        // Same pattern as the boolean case: empty is skipped,
                                        // other text must parse as an integer.
                                        if (!string.IsNullOrEmpty(values[i]))
                                            pr.SetValue(item, Convert.ToInt32(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName.EndsWith("ImportanceType"))
                                    {
                                        // The enum value is given as its number, e.g. "2", and
                                        // parsed as an integer.
                                        if (!string.IsNullOrEmpty(values[i]))
                                            pr.SetValue(item, Convert.ToInt32(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName.EndsWith("SensitivityType"))
                                    {
                                        // Same numeric handling as importance.
                                        if (!string.IsNullOrEmpty(values[i]))
                                            pr.SetValue(item, Convert.ToInt32(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName.EndsWith("FlagStatus"))
                                    {
                                        // The flag status is written through the PidTagFlagStatus
                                        // extended property instead of the reflected property;
                                        // with no empty check, an empty value throws in
                                        // Convert.ToInt32 and is caught below.
                                        item.SetExtendedProperty(PropertyInformation.KnownExtendedProperties.Instance.PidTagFlagStatus, Convert.ToInt32(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName == "System.Double")
                                    {
                                        if (!string.IsNullOrEmpty(values[i]))
                                            pr.SetValue(item, Convert.ToDouble(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName.Contains("System.DateTime") && pr.PropertyType.FullName.Contains("System.Nullable"))
                                    {
                                        // Matches a nullable DateTime, whose full name contains
                                        // both System.Nullable and System.DateTime.
                                        DateTime dt;
                                        // Text that TryParse rejects, including an empty value,
                                        // clears the property to null instead of raising an error.
                                        if (DateTime.TryParse(values[i], out dt))
                                        {
                                            pr.SetValue(item, dt);
                                        }
                                        else
                                        {
                                            pr.SetValue(item, null);
                                        }
                                    }
                                    else if (pr.PropertyType.FullName.Contains("System.DateTime"))
                                    {
                                        // For a plain DateTime an empty value is skipped;
                                        // DateTime.Parse uses the current culture, and text it
                                        // rejects throws and is logged below.
                                        if (!string.IsNullOrEmpty(values[i]))
                                            pr.SetValue(item, DateTime.Parse(values[i]));
                                    }
                                    else if (pr.PropertyType.FullName.Contains("Microsoft.Exchange.WebServices.Data.StringList"))
                                    {
                                        // Commas and semicolons both separate entries, e.g.
                                        // "a,b;c" gives three; an empty value gives a list with
                                        // one empty entry.
                                        pr.SetValue(item, new Microsoft.Exchange.WebServices.Data.StringList(values[i].Split(',', ';')));
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // The log names the property and its type along with the
                                // conversion message; the item keeps its previous value for that
                                // property.
                                Log(string.Format("Field {0} Type {1}\r\nEmpty or corrupt data received from origin: {2}", pr.Name, pr.PropertyType.FullName, e.Message), Logging.Logger.loglevel.error);
                            }
                        }
                    }
                }
            }
        }
    }
}
