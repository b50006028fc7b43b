/*
 * Builds the Exchange Web Services property sets that callers use to load different kinds of
 * items: mail, post items, receipts, reminders, appointments, contacts, posts and contact groups.
 * Each field starts from a fixed base list given in its initializer. Create then walks every
 * extended property in ExProperties.extended_properties and looks up each one's known-property
 * metadata (areas, canonical names, references). Tag, id and metadata tests decide which sets
 * receive that property. After the loop, Create adds four shared extended properties to eight of
 * the sets and one more property to the appointment-without-attachments set. A plain constructor
 * call yields only the base lists, so callers need Create to get the extended properties.
 */
using System;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.PropertyInformation;

namespace ExMixedFolders
{
    internal class ItemPropertySets
    {
        /// <summary>
        /// Asks only for the item id and the read flag. Create never adds anything to this set.
        /// </summary>
        public PropertySet propReference = new PropertySet(BasePropertySet.IdOnly,
            EmailMessageSchema.IsRead);

        /// <summary>
        /// The IdOnly base means the server returns just the id, the properties listed here and
        /// whatever Create adds. InternetMessageHeaders is what separates this list from the
        /// receipt list.
        /// </summary>
        public PropertySet propEmail = new PropertySet(BasePropertySet.IdOnly,
            ItemSchema.ItemClass,
            ItemSchema.Attachments,
            ItemSchema.Body,
            EmailMessageSchema.From,
            EmailMessageSchema.ToRecipients,
            EmailMessageSchema.CcRecipients,
            EmailMessageSchema.BccRecipients,
            ItemSchema.InternetMessageHeaders,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

        /// <summary>
        /// Reads the read flag through PostItemSchema rather than EmailMessageSchema, but otherwise
        /// asks for the same attachment, body and modification fields used elsewhere.
        /// </summary>
        public PropertySet propPostItem = new PropertySet(BasePropertySet.IdOnly,
            ItemSchema.Attachments,
            ItemSchema.Body,
            PostItemSchema.IsRead,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

        /// <summary>
        /// Matches the email list without InternetMessageHeaders. Create adds extended properties
        /// here only through the metadata tests, never in the shared block after the loop.
        /// </summary>
        public PropertySet propReceipt = new PropertySet(BasePropertySet.IdOnly,
            ItemSchema.ItemClass,
            ItemSchema.Attachments,
            ItemSchema.Body,
            EmailMessageSchema.From,
            EmailMessageSchema.ToRecipients,
            EmailMessageSchema.CcRecipients,
            EmailMessageSchema.BccRecipients,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

        /// <summary>
        /// Starts from FirstClassProperties instead of IdOnly, so the server's default first-class
        /// fields come back as well as the reminder flag, attachments and body listed here.
        /// </summary>
        public PropertySet propReminder = new PropertySet(BasePropertySet.FirstClassProperties,
            ItemSchema.IsReminderSet,
            ItemSchema.Attachments,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName,
            ItemSchema.Body);

        /// <summary>
        /// Differs from propAppointmentWithoutAttachments in its base list only by
        /// ItemSchema.Attachments. Create also feeds the two sets differently: the attachment-free
        /// set gets a narrower subset in the references block and alone receives
        /// propCleanedPrivate.
        /// </summary>
        public PropertySet propAppointment = new PropertySet(BasePropertySet.FirstClassProperties,
            AppointmentSchema.LegacyFreeBusyStatus,
            AppointmentSchema.StartTimeZone,
            ItemSchema.Attachments,
            AppointmentSchema.LegacyFreeBusyStatus,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName,
            ItemSchema.IsReminderSet,
            AppointmentSchema.ModifiedOccurrences,
            AppointmentSchema.IsMeeting);

        /// <summary>
        /// Used where appointments are loaded without their attachments. It is the only set that
        /// gets ExProperties.propCleanedPrivate.
        /// </summary>
        public PropertySet propAppointmentWithoutAttachments = new PropertySet(BasePropertySet.FirstClassProperties,
            AppointmentSchema.LegacyFreeBusyStatus,
            AppointmentSchema.StartTimeZone,
            AppointmentSchema.LegacyFreeBusyStatus,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName,
            ItemSchema.IsReminderSet,
            AppointmentSchema.ModifiedOccurrences,
            AppointmentSchema.IsMeeting);

        /// <summary>
        /// Combines the first-class contact fields with both Body and TextBody, the postal address
        /// index, the picture flag and attachments.
        /// </summary>
        public PropertySet propContact = new PropertySet(BasePropertySet.FirstClassProperties,
            ContactSchema.PostalAddressIndex,
            ContactSchema.HasPicture,
            ItemSchema.Body,
            ItemSchema.TextBody,
            ItemSchema.Attachments,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

        /// <summary>
        /// Holds the smallest first-class base. Most of its contents come from the references tests
        /// and the shared block in Create.
        /// </summary>
        public PropertySet propPost = new PropertySet(BasePropertySet.FirstClassProperties,
            ItemSchema.Attachments,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

        /// <summary>
        /// Member list, display and file-as names plus both body forms. Create adds nothing to this
        /// set.
        /// </summary>
        public PropertySet propContactGroup = new PropertySet(BasePropertySet.FirstClassProperties,
            ItemSchema.Body,
            ItemSchema.TextBody,
            ContactGroupSchema.DisplayName,
            ContactGroupSchema.FileAs,
            ContactGroupSchema.Members);

        /// <summary>
        /// Spells out the full list of contact fields explicitly on a FirstClassProperties base.
        /// Create leaves this set untouched, so it holds only what is listed here.
        /// </summary>
        public PropertySet propInitialise = new PropertySet(BasePropertySet.FirstClassProperties,
            ContactSchema.PostalAddressIndex,
            ContactSchema.HasPicture,
            ItemSchema.Body,
            ItemSchema.TextBody,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName,
            ContactSchema.Alias,
            ContactSchema.AssistantName,
            ContactSchema.AssistantPhone,
            ContactSchema.Birthday,
            ContactSchema.BusinessAddressCity,
            ContactSchema.BusinessAddressCountryOrRegion,
            ContactSchema.BusinessAddressPostalCode,
            ContactSchema.BusinessAddressState,
            ContactSchema.BusinessAddressStreet,
            ContactSchema.BusinessFax,
            ContactSchema.BusinessHomePage,
            ContactSchema.BusinessPhone,
            ContactSchema.BusinessPhone2,
            ContactSchema.Callback,
            ContactSchema.CarPhone,
            ContactSchema.Companies,
            ContactSchema.CompanyMainPhone,
            ContactSchema.CompanyName,
            ContactSchema.CompleteName,
            ContactSchema.Department,
            ContactSchema.DirectoryId,
            ContactSchema.DirectReports,
            ContactSchema.DisplayName,
            ContactSchema.EmailAddress1,
            ContactSchema.EmailAddress2,
            ContactSchema.EmailAddress3,
            ContactSchema.EmailAddresses,
            ContactSchema.FileAs,
            ContactSchema.FileAsMapping,
            ContactSchema.Generation,
            ContactSchema.GivenName,
            ContactSchema.HasPicture,
            ContactSchema.HomeAddressCity,
            ContactSchema.HomeAddressCountryOrRegion,
            ContactSchema.HomeAddressPostalCode,
            ContactSchema.HomeAddressState,
            ContactSchema.HomeAddressStreet,
            ContactSchema.HomeFax,
            ContactSchema.HomePhone,
            ContactSchema.HomePhone2,
            ContactSchema.ImAddress1,
            ContactSchema.ImAddress2,
            ContactSchema.ImAddress3,
            ContactSchema.ImAddresses,
            ContactSchema.Initials,
            ContactSchema.Isdn,
            ContactSchema.JobTitle,
            ContactSchema.Manager,
            ContactSchema.ManagerMailbox,
            ContactSchema.MiddleName,
            ContactSchema.Mileage,
            ContactSchema.MobilePhone,
            ContactSchema.NickName,
            ContactSchema.Notes,
            ContactSchema.OfficeLocation,
            ContactSchema.OtherAddressCity,
            ContactSchema.OtherAddressCountryOrRegion,
            ContactSchema.OtherAddressPostalCode,
            ContactSchema.OtherAddressState,
            ContactSchema.OtherAddressStreet,
            ContactSchema.OtherFax,
            ContactSchema.OtherTelephone,
            ContactSchema.Pager,
            ContactSchema.PhoneNumbers,
            ContactSchema.PhoneticFirstName,
            ContactSchema.PhoneticFullName,
            ContactSchema.PhoneticLastName,
            ContactSchema.Photo,
            ContactSchema.PhysicalAddresses,
            ContactSchema.PostalAddressIndex,
            ContactSchema.PrimaryPhone,
            ContactSchema.Profession,
            ContactSchema.RadioPhone,
            ContactSchema.SpouseName,
            ContactSchema.Surname,
            ContactSchema.Telex,
            ContactSchema.TtyTddPhone,
            ContactSchema.UserSMIMECertificate);

        /// <summary>
        /// Returns a new instance whose sets have been extended in place. Each call allocates fresh
        /// PropertySet objects, so changes a caller makes to one result do not reach another.
        /// </summary>
        public static ItemPropertySets Create()
        {
            // The field initializers run here, so every set starts from its base list before any
            // extended property is added.
            ItemPropertySets sets = new ItemPropertySets();

            // Each extended property is checked on its own. A property can match several
            // independent tests and so be added to several sets, or to the same set more than
            // once.
            foreach (ExtendedPropertyDefinition property in ExProperties.extended_properties)
            {
                // A null lookup result leaves the three metadata strings at their initial values.
                // All later tests then see those values rather than failing on a missing entry.
                KnownExtendedPropertyInfo? info = KnownExtendedProperties.Instance.GetKnownExtendedPropertyInfo(property);
                string areas = "";
                string canonicalNames = "";
                string references = "";
                if (info.HasValue)
                {
                    areas = info.Value.Areas;
                    canonicalNames = info.Value.CanonicalNames;
                    references = info.Value.References;
                }

                // A property with this tag is added to seven sets: every set except receipt,
                // contact group, reference and initialise.
                if (property.Tag == 12299)
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propAppointment.Add(property);
                    sets.propAppointmentWithoutAttachments.Add(property);
                    sets.propPost.Add(property);
                    sets.propContact.Add(property);
                    sets.propReminder.Add(property);
                }

                // These two canonical-name tests run before the skip checks below. Any property
                // they match lands in the email, post item and receipt sets even if a later check
                // stops processing.
                if (canonicalNames == "")
                {
                    sets.propEmail.Add(property);
                }

                if (canonicalNames == "")
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propReceipt.Add(property);
                }

                // Ends the loop body for one tag or for an areas value equal to the literal. Sets
                // filled above keep the property, but none of the reference-driven routing below
                // applies.
                if (property.Tag == 4105 || areas == "")
                    continue;

                // Excludes eight specific tags and one specific property id from the routing
                // below. The tag and id checks are ORed, so matching either is enough.
                if (property.Tag == 4115 || property.Tag == 4096 || property.Tag == 4117 || property.Tag == 4116 ||
                    property.Tag == 4094 || property.Tag == 4088 || property.Tag == 26446 || property.Tag == 3615 ||
                    property.Id == 33346)
                    continue;

                // Canonical-name exclusions: a match skips the remaining tests for this property.
                if (canonicalNames == "" || canonicalNames == "" || canonicalNames == "" ||
                    canonicalNames == "" || canonicalNames == "" || canonicalNames == "" ||
                    canonicalNames == "")
                    continue;

                // From here on, each test matches the references text, sometimes combined with a
                // canonical-name or tag check, and adds the property to the sets in its block. The
                // tests are independent if statements, not an else chain, so every matching block
                // fires.
                if (references.Contains(""))
                {
                    sets.propPost.Add(property);
                    sets.propContact.Add(property);
                }

                // Matches on either the references text or one of two canonical-name comparisons.
                // A hit always adds to the appointment and receipt sets.
                if (references.Contains("") || canonicalNames == "" || canonicalNames == "")
                {
                    sets.propAppointment.Add(property);
                    // The containment direction is reversed here: the literal must contain the
                    // canonical name. Only names passing that test reach the
                    // appointment-without-attachments set.
                    if ("".Contains(canonicalNames))
                    {
                        sets.propAppointmentWithoutAttachments.Add(property);
                    }
                    sets.propReceipt.Add(property);
                }

                if (references.Contains("") && canonicalNames == "")
                {
                    sets.propEmail.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propReceipt.Add(property);
                }

                // Requires both the references match and tag 16430 before adding to the three
                // mail-like sets.
                if (references.Contains("") && property.Tag == 16430)
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propReceipt.Add(property);
                }

                // This block adds to propPostItem twice. It also reaches reminder and contact but
                // not receipt or post.
                if (references.Contains("") && canonicalNames == "")
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propAppointment.Add(property);
                    sets.propContact.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propReminder.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propEmail.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propPost.Add(property);
                    sets.propContact.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propPost.Add(property);
                    sets.propContact.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propPost.Add(property);
                    sets.propContact.Add(property);
                }

                // This block and the next add the property to seven sets, including propPost,
                // which the block above skips.
                if (references.Contains(""))
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propAppointment.Add(property);
                    sets.propPost.Add(property);
                    sets.propContact.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propReminder.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propAppointment.Add(property);
                    sets.propPost.Add(property);
                    sets.propContact.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propReminder.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propEmail.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propPostItem.Add(property);
                    sets.propEmail.Add(property);
                    sets.propReceipt.Add(property);
                }

                if (references.Contains(""))
                {
                    sets.propEmail.Add(property);
                }

                // Adds only to the reminder set. It is the one references test that targets
                // reminders alone.
                if (references.Contains(""))
                {
                    sets.propReminder.Add(property);
                }

                if (references.Contains("") && canonicalNames == "")
                {
                    sets.propEmail.Add(property);
                    sets.propPostItem.Add(property);
                    sets.propReceipt.Add(property);
                }
            }

            // Runs once after the loop, so these four properties reach the sets whatever the
            // metadata said. They go to email, post item, appointment, post, contact, reminder and
            // appointment without attachments, but not to receipt, contact group, reference or
            // initialise.
            sets.propEmail.Add(ExProperties.propLastModifier);
            sets.propPostItem.Add(ExProperties.propLastModifier);
            sets.propAppointment.Add(ExProperties.propLastModifier);
            sets.propPost.Add(ExProperties.propLastModifier);
            sets.propContact.Add(ExProperties.propLastModifier);
            sets.propPostItem.Add(ExProperties.propLastModifier);
            sets.propReminder.Add(ExProperties.propLastModifier);
            sets.propAppointmentWithoutAttachments.Add(ExProperties.propLastModifier);

            sets.propEmail.Add(ExProperties.propVersion);
            sets.propPostItem.Add(ExProperties.propVersion);
            sets.propAppointment.Add(ExProperties.propVersion);
            sets.propPost.Add(ExProperties.propVersion);
            sets.propContact.Add(ExProperties.propVersion);
            sets.propPostItem.Add(ExProperties.propVersion);
            sets.propReminder.Add(ExProperties.propVersion);
            sets.propAppointmentWithoutAttachments.Add(ExProperties.propVersion);

            sets.propEmail.Add(ExProperties.propLastModifierDisplayName);
            sets.propPostItem.Add(ExProperties.propLastModifierDisplayName);
            sets.propAppointment.Add(ExProperties.propLastModifierDisplayName);
            sets.propPost.Add(ExProperties.propLastModifierDisplayName);
            sets.propContact.Add(ExProperties.propLastModifierDisplayName);
            sets.propPostItem.Add(ExProperties.propLastModifierDisplayName);
            sets.propReminder.Add(ExProperties.propLastModifierDisplayName);
            sets.propAppointmentWithoutAttachments.Add(ExProperties.propLastModifierDisplayName);

            sets.propEmail.Add(ExProperties.propPidTagLastModificationTime);
            sets.propPostItem.Add(ExProperties.propPidTagLastModificationTime);
            sets.propAppointment.Add(ExProperties.propPidTagLastModificationTime);
            sets.propPost.Add(ExProperties.propPidTagLastModificationTime);
            sets.propContact.Add(ExProperties.propPidTagLastModificationTime);
            sets.propPostItem.Add(ExProperties.propPidTagLastModificationTime);
            sets.propReminder.Add(ExProperties.propPidTagLastModificationTime);
            sets.propAppointmentWithoutAttachments.Add(ExProperties.propPidTagLastModificationTime);

            // Added only here, after the shared block, so no other set ever requests this
            // property.
            sets.propAppointmentWithoutAttachments.Add(ExProperties.propCleanedPrivate);

            // The sets returned here already hold their base lists plus everything the loop and
            // the shared block added.
            return sets;
        }
    }
}
