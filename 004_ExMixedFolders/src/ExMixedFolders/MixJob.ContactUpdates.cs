/*
 * Helpers of the partial MixJob class bring an Exchange contact or contact group in line with
 * incoming data and report whether anything changed. The update methods compare current against
 * incoming values, copy them over when they differ, and return a flag that tells the caller a save
 * is needed. ValuesDiffer supplies the string comparison. The Email removal helpers strip one
 * email slot's extended properties, and CopyInternetHeaders carries a source item's internet
 * headers onto another item as extended properties.
 */
using System;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
	public partial class MixJob
	{
		/// <summary>
		/// The incoming changed flag is ORed in, so a true from earlier checks also causes this
		/// address to be copied even when it matches. Entries are compared under key but copied
		/// under keyIndex cast to a key.
		/// </summary>
		private bool UpdatePhysicalAddress(Contact contact, bool changed, object addresses, int keyIndex, PhysicalAddressKey key)
		{
			PhysicalAddressDictionary source = (PhysicalAddressDictionary)addresses;
			PhysicalAddressEntry current = contact.PhysicalAddresses[key];
			PhysicalAddressEntry incoming = source[key];
			if (current.Street != incoming.Street)
			{
				// The plain != only screens; ValuesDiffer decides, so values that differ only by
				// the removed substrings, or null against empty, leave changed as it was.
				changed |= ValuesDiffer(current.Street, incoming.Street);
			}
			if (current.City != incoming.City)
			{
				changed |= ValuesDiffer(current.City, incoming.City);
			}
			if (current.State != incoming.State)
			{
				changed |= ValuesDiffer(current.State, incoming.State);
			}
			if (current.CountryOrRegion != incoming.CountryOrRegion)
			{
				changed |= ValuesDiffer(current.CountryOrRegion, incoming.CountryOrRegion);
			}
			if (current.PostalCode != incoming.PostalCode)
			{
				changed |= ValuesDiffer(current.PostalCode, incoming.PostalCode);
			}
			if (changed)
			{
				PhysicalAddressEntry target = contact.PhysicalAddresses[(PhysicalAddressKey)keyIndex];
				PhysicalAddressEntry update = source[(PhysicalAddressKey)keyIndex];
				target.Street = update.Street;
				target.City = update.City;
				target.State = update.State;
				target.CountryOrRegion = update.CountryOrRegion;
				target.PostalCode = update.PostalCode;
				Log(GetString(39742) + key.ToString(), Logger.loglevel.debug);
			}
			return changed;
		}

		private bool ValuesDiffer(string first, string second)
		{
			bool differ;
			// With both values non-empty, two substrings are stripped from each before comparing.
			// Otherwise they differ only when exactly one is null or empty, so null and empty
			// count as equal.
			if (!string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second))
			{
				first = first.Replace(GetString(39686), "").Replace(GetString(39692), "");
				second = second.Replace(GetString(39686), "").Replace(GetString(39692), "");
				differ = first != second;
			}
			else
			{
				differ = string.IsNullOrEmpty(first) != string.IsNullOrEmpty(second);
			}
			return differ;
		}

		/// <summary>
		/// The flag named empty actually means the group changed: it is set by added members, a
		/// rebuild, a new display name or a changed body.
		/// </summary>
		private bool UpdateContactGroup(NameResolution resolution, Contact contact, ContactGroup group)
		{
			bool empty = false;
			ExpandGroupResults results = contact.Service.ExpandGroup(resolution.Mailbox.Address);
			foreach (EmailAddress address in results.Members)
			{
				// A member is added only when no existing member has the same address, so
				// duplicates are not created.
				if (group.Members.Count(member => member.AddressInformation.Address == address.Address) == 0)
				{
					empty = true;
					group.Members.Add(new GroupMember(address.Address));
				}
			}
			// After the additions, a count above the expansion's means stale members remain, so
			// the list is rebuilt from the expansion alone. For example, 3 members against an
			// expansion of 2 gives a cleared list with 2 re-added.
			if (group.Members.Count > results.Members.Count())
			{
				group.Members.Clear();
				empty = true;
				foreach (EmailAddress address in results.Members)
				{
					group.Members.Add(new GroupMember(address.Address));
				}
			}
			try
			{
				// A name difference counts only for existing groups; a new group takes the
				// contact's name without raising the flag.
				if (!group.IsNew)
				{
					if (group.DisplayName != contact.DisplayName)
						empty = true;
				}
				group.DisplayName = contact.DisplayName;
				try
				{
					// The body is synced only when the requested version is newer than
					// Exchange2010_SP2, and any exception here is swallowed so member and name
					// updates still stand.
					if (contact.Service.RequestedServerVersion > ExchangeVersion.Exchange2010_SP2)
					{
						// Line breaks at the ends of the group body are trimmed so they alone do
						// not count as a change.
						string groupBody = group.Body.ToString().Trim(new char[] {'\n', '\r'});
						if (groupBody != contact.Body.ToString())
						{
							empty = true;
						}
						group.Body = new MessageBody(contact.Body.Text);
					}
				}
				catch
				{
				}
			}
			catch (Exception)
			{
				throw;
			}
			return empty;
		}

		private bool RemoveEmail1Entry(Contact contact)
		{
			object email1Address = null;
			// The address is read before removal, so the result reports whether this slot held an
			// address.
			contact.TryGetProperty(ExProperties.PidLidEmail1Address, out email1Address);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail1DisplayName);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail1AddressType);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail1Address);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail1OriginalDisplayName);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail1OriginalEntryId);
			return email1Address != null;
		}

		private bool RemoveEmail2Entry(Contact contact)
		{
			object email2Address = null;
			contact.TryGetProperty(ExProperties.PidLidEmail2Address, out email2Address);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail2DisplayName);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail2AddressType);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail2Address);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail2OriginalDisplayName);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail2OriginalEntryId);
			return email2Address != null;
		}

		private bool RemoveEmail3Entry(Contact contact)
		{
			object email3Address = null;
			contact.TryGetProperty(ExProperties.PidLidEmail3Address, out email3Address);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail3DisplayName);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail3AddressType);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail3Address);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail3OriginalDisplayName);
			contact.RemoveExtendedProperty(ExProperties.PidLidEmail3OriginalEntryId);
			return email3Address != null;
		}

		private void CopyInternetHeaders(Item source, Item destination)
		{
			bool contains = source.InternetMessageHeaders != null;
			if (!contains)
			{
				return;
			}
			// Each header becomes a string extended property in the internet headers set, named
			// after the header; a header that fails is logged and the rest are still copied.
			foreach (InternetMessageHeader header in source.InternetMessageHeaders)
			{
				ExtendedPropertyDefinition def = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.InternetHeaders, header.Name, MapiPropertyType.String);
				try
				{
					destination.SetExtendedProperty(def, header.Value);
				}
				catch (Exception ex)
				{
					Log("Problem setting: " + ex.Message + def.ToString(), Logger.loglevel.error);
				}
			}
		}
	}
}
