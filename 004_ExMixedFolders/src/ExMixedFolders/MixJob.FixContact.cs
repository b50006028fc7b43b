/*
 * Compares an Exchange contact read from a source with a target contact, copies the source's
 * values onto the target, and reports whether anything differed. It walks the source's public
 * properties by reflection and considers only those the source actually loaded. Each value type
 * gets its own handling: e-mail, phone, physical and IM address dictionaries use per-key merge
 * rules, writable scalars are compared by their string form, and the notes text is compared with
 * whitespace removed. For an existing target, the caller's property set is extended and the target
 * is loaded before any comparison. State and country cleanup of the postal addresses is delegated
 * to the FixStateCountry helpers of the same class.
 */
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using Task = System.Threading.Tasks.Task;
using Newtonsoft.Json.Serialization;
using System.Threading.Tasks;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Returns true when at least one compared value on the target was found different, added
        /// or removed. The target is changed in memory only; nothing here saves it. For existing
        /// targets the ps argument is extended in place, so the caller's property set grows with
        /// each call. NoInlining keeps the JIT from inlining this method into its caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool FixContact(NameResolution nameResolution, Contact sourceContact, Contact targetContact, PropertySet ps)
        {
            bool bRet = false;
            // Accumulates detected changes across all properties and becomes the return value. The
            // physical-address helper hands the flag back; apart from that, it is only ever set to
            // true.
            bool bModified = false;
            try
            {


                // Public instance properties of the runtime contact type, inherited ones included,
                // read by reflection; the loop below handles each one in turn.
                System.Reflection.PropertyInfo[] sourceProps = sourceContact.GetType().GetProperties(System.Reflection.BindingFlags.Instance
                                                                                                                    | System.Reflection.BindingFlags.Public);
                // Definitions the source actually loaded. A property whose name is not in this
                // list is never read, because an EWS item raises an exception when an unloaded
                // property is read. The list is held as dynamic, so the pdb.Name lookup below is
                // resolved at run time.
                dynamic loadedProps = sourceContact.GetLoadedPropertyDefinitions().ToList<PropertyDefinitionBase>();

                // A new target exists only in memory, so there is nothing to load. An existing one
                // is loaded with the source's property definitions added, so its current values
                // are available for the comparisons below.
                if (!targetContact.IsNew)
                {
                    ps.AddRange(sourceContact.GetLoadedPropertyDefinitions());  // Copy all Properties
                    targetContact.Load(ps);
                }


                // Each property is processed independently: a failure inside one is caught at the
                // end of this loop body, and the loop continues with the next property.
                for (int i = 0; i < sourceProps.Length; i++)
                {
                    System.Reflection.PropertyInfo prop = sourceProps[i];

                    try
                    {
                        // MimeContent is excluded from copying and comparison; every other
                        // property goes through the load check below.
                        if (prop.Name != "MimeContent")
                        {
                            //  Check if Property was loaded from source
                            //  Some Propertys (like id, mimecontent) cant get loaded seperatly (= exception)
                            bool bLoaded = false;

                            // Linear name match against the loaded definitions. When nothing
                            // matches, value stays null and the property is skipped entirely, so
                            // an unloaded source value never clears a target value.
                            foreach (var pdb in loadedProps)
                                if (prop.Name == pdb.Name) bLoaded = true;

                            object value = null;

                            //  Source Property was loaded
                            if (bLoaded == true)
                                value = prop.GetValue(sourceContact, null);

                            //  Copy EmailAdresses in EmailAdresses Dictionary
                            if (value != null)
                            {
                                // The e-mail dictionary has two modes. With CopyEmailAddress, the
                                // first slot is replaced by the resolved mailbox; otherwise the
                                // source's SMTP entries are packed into the target's slots
                                // starting from the first one.
                                if (value is EmailAddressDictionary)
                                {
                                    if (CopyEmailAddress)       // Disables EmailAddressAdjustment by setting Primary to Backup Address)
                                    {
                                        //  Entries werden jedesmal neu gesetzt, also gibt es keine "Übrigen"
                                        if (targetContact.EmailAddresses.Contains(EmailAddressKey.EmailAddress1))    // Index=0
                                        {
                                            if (targetContact.EmailAddresses[EmailAddressKey.EmailAddress1] != null)
                                            {
                                                // Compares the resolved mailbox address with the
                                                // target's first e-mail address as strings; a
                                                // different address or a null entry counts as a
                                                // change.
                                                if (nameResolution.Mailbox.Address.ToString() != targetContact.EmailAddresses[EmailAddressKey.EmailAddress1].Address.ToString())
                                                    bModified = true;
                                            }
                                            else
                                                bModified = true;

                                        }
                                        else
                                        {
                                            // When the target has no first-slot key, a change is
                                            // recorded only if a resolved mailbox exists; the slot
                                            // is written below either way.
                                            if (nameResolution.Mailbox != null)
                                                bModified = true;
                                        }



                                        // The first slot is always overwritten, even when
                                        // unchanged, and its mailbox type is set to OneOff; the
                                        // other e-mail slots are not touched in this mode.
                                        targetContact.EmailAddresses[EmailAddressKey.EmailAddress1] = nameResolution.Mailbox;
                                        ((EmailAddress)(targetContact.EmailAddresses[EmailAddressKey.EmailAddress1])).MailboxType = MailboxType.OneOff;    // reset MailboxType
                                        // In this mode only the business and other postal
                                        // addresses pass through their state/country helpers; the
                                        // home address does not.
                                        if (FixStateCountryBus(targetContact)) bModified = true;
                                        if (FixStateCountryOther(targetContact)) bModified = true;
                                    }
                                    else  // Adjust EmailAdresses (default)
                                    {
                                        // Next free target slot: each accepted SMTP address goes
                                        // to iStartAt, which then advances, so skipped source
                                        // entries leave no gaps. Example: source slot 0 holds a
                                        // non-SMTP address and slot 1 an SMTP one; the SMTP one
                                        // lands in target slot 0, and iStartAt ends at 1.
                                        int iStartAt = 0;

                                        // j runs over the three e-mail keys by integer cast. In
                                        // the same pass, the matching postal address (0 home, 1
                                        // business, 2 other) goes through its state/country helper
                                        // unless copying of that address is blocked.
                                        for (int j = 0; j <= 2; j++)
                                        {
                                            if ((j == 0) && (BlockCopyHomeAddress == false))
                                            {
                                                if (FixStateCountryHome(targetContact)) bModified = true;

                                            }
                                            else if ((j == 1) && (BlockCopyBusinessAddress == false))
                                            {
                                                if (FixStateCountryBus(targetContact)) bModified = true;
                                            }
                                            else if ((j == 2) && (BlockCopyOtherAddress == false))
                                            {
                                                if (FixStateCountryOther(targetContact)) bModified = true;
                                            }
                                            // Only source slots that exist are considered; a
                                            // missing source slot neither advances iStartAt nor
                                            // clears anything here.
                                            if (((EmailAddressDictionary)value).Contains((EmailAddressKey)j))
                                            {
                                                try    // try this Address
                                                {
                                                    string key = "smtp";
                                                    if (((EmailAddressDictionary)value)[(EmailAddressKey)j].Address.Contains(":"))
                                                        key = ((EmailAddressDictionary)value)[(EmailAddressKey)j].Address.Split(':')[0];      // remove CAN:
                                                    if (key.ToLower() == "smtp")
                                                    {
                                                        string sValue = "";
                                                        if (((EmailAddressDictionary)value)[(EmailAddressKey)j].Address.Contains(":"))
                                                            sValue = ((EmailAddressDictionary)value)[(EmailAddressKey)j].Address.Split(':')[1];      // remove SMTP:
                                                        else
                                                            sValue = ((EmailAddressDictionary)value)[(EmailAddressKey)j].Address;
                                                        // there is a SMTP, try to set primary (if exists)
                                                        try
                                                        {
                                                            // The target slot is compared with the new address
                                                            // string. A missing key, a different address, or an
                                                            // exception while reading the slot all count as a
                                                            // change.
                                                            if (targetContact.EmailAddresses.Contains((EmailAddressKey)iStartAt))    // Index=0
                                                            {
                                                                // Key exists
                                                                // Only mark as modified When different
                                                                if (((EmailAddressDictionary)(targetContact.EmailAddresses))[(EmailAddressKey)iStartAt].Address != sValue)
                                                                {
                                                                    bModified = true;
                                                                }


                                                            }
                                                            else
                                                            {
                                                                // Key Not present -> add
                                                                bModified = true;
                                                            }



                                                        }
                                                        catch
                                                        {
                                                            // EmailAddress does not exist -> Key was new -> Overwrite
                                                            bModified = true;
                                                            // just Overwrite/add it
                                                        }
                                                        // The slot is written in every case, using the
                                                        // address as both name and address and the prefix as
                                                        // routing type; its mailbox type is then set to
                                                        // OneOff.
                                                        targetContact.EmailAddresses[(EmailAddressKey)iStartAt] = new EmailAddress(sValue, sValue, key);
                                                        ((EmailAddress)targetContact.EmailAddresses[(EmailAddressKey)iStartAt]).MailboxType = MailboxType.OneOff;    // reset MailboxType
                                                        iStartAt++;


                                                    }
                                                    else
                                                    {
                                                        // Non-SMTP entries are not copied to the target and
                                                        // take no slot.
                                                        Log("Skipped non-smtp Address " + ((EmailAddressDictionary)value)[(EmailAddressKey)j] + " from ", Logger.loglevel.debug);
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    // An exception while handling one slot is logged at
                                                    // debug level with its inner exception. The loop
                                                    // then moves to the next slot without advancing
                                                    // iStartAt.
                                                    Log("Expection in SetMailboxType: " + e.InnerException, Logger.loglevel.debug);
                                                }
                                            }
                                        }

                                        //   Restliche löschen

                                        for (int j = iStartAt; j <= 2; j++)
                                        {
                                            // Slots from iStartAt up to the third were not filled
                                            // from the source and are cleared. Their postal
                                            // addresses go through the state/country helper again,
                                            // this time without checking the block flags. Example:
                                            // with one SMTP address copied, slots 1 and 2 are
                                            // cleared, and the business and other helpers run a
                                            // second time.
                                            switch (j)
                                            {
                                                case 0:
                                                    if (FixStateCountryHome(targetContact)) bModified = true;
                                                    break;
                                                case 1:
                                                    if (FixStateCountryBus(targetContact)) bModified = true;
                                                    break;
                                                case 2:
                                                    if (FixStateCountryOther(targetContact)) bModified = true;
                                                    break;
                                            }

                                            try
                                            {
                                                // Reading an absent key throws, and the empty catch
                                                // below swallows it. A present, non-null entry is
                                                // removed by setting it to null and is counted as a
                                                // change.
                                                EmailAddress email = (EmailAddress)targetContact.EmailAddresses[(EmailAddressKey)j];    // WORKAROUND: crashes without default

                                                if (email != null)
                                                {
                                                    if (targetContact.EmailAddresses[(EmailAddressKey)j] != null)
                                                        bModified = true;

                                                    targetContact.EmailAddresses[(EmailAddressKey)j] = null;
                                                }
                                            }
                                            catch (Exception )
                                            {
                                            }

                                        }

                                    }
                                }
                                else if (value is PhoneNumberDictionary)
                                {
                                    // Phone keys are visited by casting every integer from 0 to
                                    // 18. A key is handled when either side has it, so target-only
                                    // numbers are removed and source-only numbers are added.
                                    for (int j = 0; j <= 18; j++)   // property  has no entries in Array :(
                                    {
                                        if (((PhoneNumberDictionary)value).Contains((PhoneNumberKey)j) || ((PhoneNumberDictionary)targetContact.PhoneNumbers).Contains((PhoneNumberKey)j))
                                        {
                                            try    // try this Address
                                            {
                                                PhoneNumberKey key = (PhoneNumberKey)j;
                                                {
                                                    try
                                                    {
                                                        // Three cases: when both sides have the key, the
                                                        // number is replaced only if the strings differ;
                                                        // when only the target has it, it is removed; when
                                                        // only the source has it, it is added unless its
                                                        // value is null.
                                                        if (((PhoneNumberDictionary)targetContact.PhoneNumbers).Contains(key) && ((PhoneNumberDictionary)value).Contains(key))
                                                        {
                                                            // Key exists
                                                            // Only overwrite When different
                                                            if (((PhoneNumberDictionary)targetContact.PhoneNumbers)[key] != ((PhoneNumberDictionary)value)[key])
                                                            {
                                                                targetContact.PhoneNumbers[(PhoneNumberKey)j] = ((PhoneNumberDictionary)value)[(PhoneNumberKey)j];
                                                                Log("Changed phone number " + key.ToString(), Logger.loglevel.debug);
                                                                bModified = true;
                                                            }
                                                        }
                                                        else if (((PhoneNumberDictionary)targetContact.PhoneNumbers).Contains(key))
                                                        {
                                                            targetContact.PhoneNumbers[(PhoneNumberKey)j] = null;
                                                            Log("Removed phone number " + key.ToString(), Logger.loglevel.debug);
                                                            bModified = true;
                                                        }
                                                        else if (((PhoneNumberDictionary)value).Contains(key) && (((PhoneNumberDictionary)value)[(PhoneNumberKey)j] != null))
                                                        {
                                                            // Key does not exist -> add to target
                                                            targetContact.PhoneNumbers[(PhoneNumberKey)j] = ((PhoneNumberDictionary)value)[(PhoneNumberKey)j];
                                                            Log("Added phone number " + key.ToString(), Logger.loglevel.debug);
                                                            bModified = true;
                                                        }

                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // A failure is logged only when the source value for
                                                        // this key is null or empty; other failures are
                                                        // dropped silently.
                                                        if (string.IsNullOrEmpty(((PhoneNumberDictionary)value)[key]))
                                                        {
                                                            Log("Expection in PhoneNumberDictionary " + key.ToString() + ": " + e.InnerException, Logger.loglevel.debug);
                                                        }
                                                    }
                                                }



                                            }
                                            catch (Exception e)
                                            {
                                                Log("Expection in PhoneNumberDictionary " + e.InnerException, Logger.loglevel.debug);
                                            }
                                        }
                                    }
                                }

                                else if (value is PhysicalAddressDictionary)
                                {
                                    // Physical address keys 0 to 2 are visited by cast; as with
                                    // phones, a key is handled when either side has it.
                                    for (int j = 0; j <= 2; j++)
                                    {
                                        if (((PhysicalAddressDictionary)value).Contains((PhysicalAddressKey)j) || ((PhysicalAddressDictionary)targetContact.PhysicalAddresses).Contains((PhysicalAddressKey)j))
                                        {
                                            try    // try this Address
                                            {
                                                PhysicalAddressKey key = (PhysicalAddressKey)j;
                                                {
                                                    try
                                                    {
                                                        if (((PhysicalAddressDictionary)targetContact.PhysicalAddresses).Contains(key) && ((PhysicalAddressDictionary)value).Contains(key))
                                                        {
                                                            // Key exists on both sides
                                                            bModified = UpdatePhysicalAddress(targetContact, bModified, value, j, key);
                                                        }
                                                        else if (((PhysicalAddressDictionary)targetContact.PhysicalAddresses).Contains(key))
                                                        {
                                                            // A postal address present only on the target is
                                                            // removed by assigning null, as with phone numbers.
                                                            targetContact.PhysicalAddresses[(PhysicalAddressKey)j] = null;
                                                            Log("Removed PhysicalAddress " + key.ToString(), Logger.loglevel.debug);
                                                            bModified = true;
                                                        }
                                                        else if (((PhysicalAddressDictionary)value).Contains(key) && (((PhysicalAddressDictionary)value)[(PhysicalAddressKey)j] != null))
                                                        {
                                                            PhysicalAddressEntry entry = ((PhysicalAddressDictionary)value)[(PhysicalAddressKey)j];

                                                            // A source entry whose street, city, state, country
                                                            // and postal code are all null is not added. Any
                                                            // other entry gets a fresh empty entry on the
                                                            // target, which UpdatePhysicalAddress then fills.
                                                            if ((entry.Street == null) && (entry.City == null) && (entry.State == null) && (entry.CountryOrRegion == null) && (entry.PostalCode == null))
                                                            {
                                                                Log("Skipped PhysicalAddress " + key.ToString() + ", source is empty", Logger.loglevel.debug);
                                                            }
                                                            else
                                                            {
                                                                // Key does not exist -> Key was new -> add
                                                                targetContact.PhysicalAddresses[key] = new PhysicalAddressEntry();
                                                                Log("Added PhysicalAddress " + key.ToString(), Logger.loglevel.debug);
                                                                bModified = UpdatePhysicalAddress(targetContact, bModified, value, j, key);
                                                            }
                                                        }

                                                    }
                                                    catch (Exception e)
                                                    {
                                                        // A failure for one key is logged at debug level,
                                                        // and the next key is tried.
                                                        Log("Exc setting PhysicalAddress " + key.ToString() + ": " + e.InnerException, Logger.loglevel.debug);
                                                    }
                                                }



                                            }
                                            catch (Exception e)
                                            {
                                                Log("Expection in PhysicalAddressDictionary " + e.InnerException, Logger.loglevel.debug);
                                            }
                                        }
                                    }
                                }
                                else if (value is ImAddressDictionary)
                                {
                                    // Unlike phones and postal addresses, only keys present in the
                                    // source are visited, so IM addresses that exist only on the
                                    // target are kept.
                                    for (int j = 0; j <= 2; j++)
                                    {
                                        if (((ImAddressDictionary)value).Contains((ImAddressKey)j))
                                        {
                                            try    // try this Address
                                            {
                                                ImAddressKey key = (ImAddressKey)j;
                                                {
                                                    try
                                                    {
                                                        // The comparison sits in its own try, so a failed
                                                        // read of the target only loses the change flag; the
                                                        // assignment after it runs either way.
                                                        bool isDifferent = (targetContact.ImAddresses[key] != ((ImAddressDictionary)value)[key]);

                                                        if (isDifferent)
                                                        {
                                                            Log("Modified: " + prop.Name, Logger.loglevel.debug);
                                                            bModified = true;
                                                        }
                                                    }
                                                    catch (Exception e)
                                                    {
                                                        Log("Expection in ImAddressDictionary setting key '" + key + "': " + e.InnerException, Logger.loglevel.debug);
                                                    }



                                                    // Always Update
                                                    targetContact.ImAddresses[key] = ((ImAddressDictionary)value)[key];
                                                }



                                            }
                                            catch (Exception e)
                                            {
                                                Log("Expection in ImAddressDictionary " + e.InnerException, Logger.loglevel.debug);
                                            }
                                        }
                                    }

                                }
                                else
                                {


                                    // The display name is always copied. On an existing target a
                                    // difference is recorded here. On a new target, the generic
                                    // writable-property path below records the change, because no
                                    // target value is read there.
                                    if (prop.Name == "DisplayName")
                                    {
                                        if (!targetContact.IsNew)
                                        {
                                            if (targetContact.DisplayName != sourceContact.DisplayName)
                                                bModified = true;
                                        }

                                        targetContact.DisplayName = sourceContact.DisplayName;  // for now: Rewrite each time

                                        // In a non-incremental run the name is split at the first
                                        // space. Example: 'First Middle Last' gives given name
                                        // 'First' and surname 'Middle Last'; a single word becomes
                                        // only the surname, and an empty name changes nothing.
                                        if (!Incremental)  // split displayname into given name and surname
                                        {
                                            if (sourceContact.DisplayName.Contains(" "))
                                            {
                                                targetContact.GivenName = sourceContact.DisplayName.Split(' ')[0];
                                                targetContact.Surname = sourceContact.DisplayName.Split(new char[] { ' ' }, 2)[1];
                                            }
                                            else if (sourceContact.DisplayName.Length > 0) targetContact.Surname = sourceContact.DisplayName;
                                        }
                                    }

                                    // When the given name and surname were derived from the
                                    // display name above, the source's own values for them are
                                    // skipped; otherwise they go through the generic path below.
                                    if ((prop.Name == "GivenName") && (sourceContact.DisplayName.Contains(" ")) && (!Incremental)) continue;

                                    if ((prop.Name == "Surname") && (sourceContact.DisplayName.Contains(" ")) && (!Incremental)) continue;

                                    // Writable properties take the generic compare-and-copy path,
                                    // except values of type ExchangeService. Properties without a
                                    // setter are ignored, apart from Notes, which is handled
                                    // below.
                                    if ((prop.CanWrite == true) && !(value is ExchangeService))
                                    {
                                        object mutate = null;
                                        if (!targetContact.IsNew)
                                        {
                                            try
                                            {
                                                // Reading a target property that was not loaded
                                                // throws. The exception is swallowed and mutate
                                                // stays null, which the code below treats as a
                                                // change.
                                                mutate = prop.GetValue(targetContact, null);
                                            }
                                            catch (TargetInvocationException)
                                            {
                                            }
                                        }

                                        if (mutate != null)
                                        {
                                            // Values are compared through ToString, so two values
                                            // with the same text are treated as equal.
                                            if (mutate.ToString() != value.ToString())
                                            {
                                                // String lists are compared element by element: an
                                                // index missing on one side, or holding different
                                                // text, writes the source list. Example: target
                                                // ['a'] and source ['a','b'] differ at index 1, so
                                                // the source list is written.
                                                if (mutate.GetType() == typeof(Microsoft.Exchange.WebServices.Data.StringList))
                                                {
                                                    Microsoft.Exchange.WebServices.Data.StringList stringList = (Microsoft.Exchange.WebServices.Data.StringList)mutate;
                                                    Microsoft.Exchange.WebServices.Data.StringList valueList = (Microsoft.Exchange.WebServices.Data.StringList)value;

                                                    for (int k = 0; k < Math.Max(valueList.Count(), stringList.Count); k++)
                                                    {
                                                        if ((k >= stringList.Count) || (k >= valueList.Count()) || (valueList[k] != stringList[k]))
                                                        {
                                                            Log("StringList Modified: " + prop.Name, Logger.loglevel.debug);
                                                            prop.SetValue(targetContact, value, null);
                                                            bModified = true;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // The value is written, but a different given name
                                                    // or surname does not count as a change here.
                                                    prop.SetValue(targetContact, value, null);
                                                    if ((prop.Name != "GivenName") && (prop.Name != "Surname"))
                                                    {
                                                        Log("Modified: " + prop.Name, Logger.loglevel.debug);
                                                        bModified = true;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No target value could be read (a new target, an
                                            // unloaded property or a null value), so the source
                                            // value is written and counted as a change.
                                            Log("Mutated Property: " + prop.Name, Logger.loglevel.debug);
                                            prop.SetValue(targetContact, value, null);
                                            bModified = true;
                                        }
                                    }
                                    else if (prop.Name == "Notes")   // "Outlook does not support style information, so you can instead use MessageBody and set the body type to HTML." [https://github.com/OfficeDev/ews-managed-api/blob/master/Core/Properties/ServiceObjectSchema.cs#L153]
                                    {
                                        try
                                        {
                                            // Notes and the target body are compared after
                                            // removing carriage returns, line feeds and spaces.
                                            // Example: 'a b\r\n' and 'ab' compare equal, so no
                                            // change is recorded. Any exception during the
                                            // comparison is ignored.
                                            string s = value.ToString().Replace("\r", "");
                                            s = s.Replace("\n", "");
                                            s = s.Replace(" ", "");

                                            string target = targetContact.Body.ToString().Replace("\r", "");
                                            target = target.Replace("\n", "");
                                            target = target.Replace(" ", "");

                                            // Check if Body is different
                                            bool different = (s != target);

                                            if (different)
                                            {
                                                bModified = true;
                                            }
                                        }
                                        catch { }

                                        // The body is replaced with the notes text in every case,
                                        // whether or not a difference was found.
                                        targetContact.Body = new MessageBody(value.ToString());
                                    }


                                }

                            }



                        }
                    }
                    catch (TargetInvocationException)
                    {
                    }
                    catch (Exception e)
                    {
                        // Other exceptions for a property are logged at debug level with the
                        // property name; a TargetInvocationException above is dropped without a
                        // log.
                        Log("InvocationException (target: " + prop.Name + "): " + e.InnerException, Logger.loglevel.debug);
                    }
                }


                // newly created target without FileAs: use the DisplayName
                if ((targetContact.IsNew == true) && (sourceContact.FileAs == null))
                {
                    bModified = true;
                    targetContact.FileAs = sourceContact.DisplayName;
                }
            }
            catch (Exception)
            {
                // Errors outside the per-property handlers, such as a failed load of the target,
                // propagate to the caller.
                throw;
            }

            // After all properties, the source body is assigned to the target when present,
            // replacing any body set from Notes. This assignment does not set the change flag, and
            // any exception from it is ignored.
            try
            {
                if (sourceContact.Body != null)
                {
                    targetContact.Body = sourceContact.Body;
                }
            }
            catch
            { }

            // The returned flag reflects only the comparisons made above, not the final body copy.
            bRet = bModified;
            return bRet;
        }
    }
}
