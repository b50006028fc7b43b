/*
 * Copies names, job title, postal address index and the business and home address fields from one
 * Exchange contact onto another, and tests one contact property against a filter by reflection.
 * Merge_Contact hands names to Merge_Contact_Names, then sets the other fields on the second
 * contact in memory; no save call is made here. Find_String_In_Contact finds the property named by
 * the filter, tests whether its text contains the filter value, and flips the answer when the
 * filter's Invert flag is set.
 */
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Linq;
using System.Reflection;
using static global::ExMixedFolders.Logging.Logger;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        /// <summary>
        /// Merges the contacts to the destination contact. Missing business and home addresses of the destination contact are created, and address fields that differ from the source contact are overwritten.
        /// </summary>
        /// <param name="vcontact1">The contact to get the fields from. This object won´t be changed</param>
        /// <param name="vcontact2">The contact where the fields should be copied to. This object will be updated.</param>
        private void Merge_Contact(Contact vcontact1, Contact vcontact2, bool vDryRun)
        {
            Merge_Contact_Names(vcontact1, vcontact2, vDryRun);

            // Any exception from reading or setting the value, such as a property not loaded with
            // the contact, is swallowed so the remaining fields are still merged.
            try
            {
                vcontact2.JobTitle = vcontact1.JobTitle;
            }
            catch { }

            try
            {
                vcontact2.PostalAddressIndex = vcontact1.PostalAddressIndex;
            }
            catch { }

            PhysicalAddressEntry entry1 = null;
            PhysicalAddressEntry entry2 = null;

            // The destination address is only changed when the source has one; a destination
            // business address is kept as is when the source lacks it.
            if (vcontact1.PhysicalAddresses.Contains(PhysicalAddressKey.Business))
            {
                entry1 = vcontact1.PhysicalAddresses[PhysicalAddressKey.Business];

                if (!vcontact2.PhysicalAddresses.Contains(PhysicalAddressKey.Business))
                {
                    // An empty entry is added first so the indexer reads below find the key on the
                    // destination.
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry();
                }

                // Each field is assigned only when it differs, so equal fields are left untouched;
                // a null source field still overwrites a filled destination field.
                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].City != entry1.City)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].City = entry1.City;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].CountryOrRegion != entry1.CountryOrRegion)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].CountryOrRegion = entry1.CountryOrRegion;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].PostalCode != entry1.PostalCode)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].PostalCode = entry1.PostalCode;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].Street != entry1.Street)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].Street = entry1.Street;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].State != entry1.State)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Business].State = entry1.State;
                }
            }

            // Same steps as the business block, for the home key; other address keys are not
            // merged.
            if (vcontact1.PhysicalAddresses.Contains(PhysicalAddressKey.Home))
            {
                entry2 = vcontact1.PhysicalAddresses[PhysicalAddressKey.Home];

                if (!vcontact2.PhysicalAddresses.Contains(PhysicalAddressKey.Home))
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Home] = new PhysicalAddressEntry();
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].City != entry2.City)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].City = entry2.City;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].CountryOrRegion != entry2.CountryOrRegion)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].CountryOrRegion = entry2.CountryOrRegion;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].PostalCode != entry2.PostalCode)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].PostalCode = entry2.PostalCode;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].Street != entry2.Street)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].Street = entry2.Street;
                }

                if (vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].State != entry2.State)
                {
                    vcontact2.PhysicalAddresses[PhysicalAddressKey.Home].State = entry2.State;
                }
            }
        }

        private bool Find_String_In_Contact(Contact vcontact, out string vresult, Filter vfilter)
        {
            // Stays empty unless the named property has a non-null value.
            vresult = "";

            try
            {
                PropertyInfo[] myPropertyInfo;
                // Names are matched case-sensitively and exactly against vfilter.Property.
                myPropertyInfo = vcontact.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (PropertyInfo property in myPropertyInfo)
                {
                    // A getter that throws is swallowed and the loop moves on, so the method ends
                    // by returning vfilter.Invert.
                    try
                    {
                        bool booleancheck = property.Name == vfilter.Property;

                        if (!booleancheck) continue;

                        vresult = "";

                        object result;

                        // A null value leaves vresult empty and falls through, giving the same
                        // result as a missing property.
                        if ((result = property.GetValue(vcontact, null)) != null)
                        {
                            vresult = result.ToString();

                            // Example: Property "Department", Value "Sales", value "Sales East":
                            // Invert false returns true, Invert true returns false; value
                            // "Support" gives the reverse.
                            if (result.ToString().Contains(vfilter.Value))
                            {
                                return !vfilter.Invert;
                            }

                            return vfilter.Invert;
                        }
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
               // Only failures outside the per-property try, such as reading the property list,
               // reach here; they are logged and rethrown.
               Log("Error at Find_String_In_Contact" + ex,Logger.loglevel.error);
                throw;
            }

            // Reached when no property matched or its value was null, so "not found" counts as
            // "does not contain".
            return vfilter.Invert;
        }
    }
}
