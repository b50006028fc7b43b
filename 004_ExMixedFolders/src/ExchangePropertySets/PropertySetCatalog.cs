/*
 * Builds the Exchange Web Services property sets used to load items of the synchronized folders,
 * one set per kind of load: read flag, messages with or without headers, modified items,
 * attachments, appointments, appointment times, reminders, contacts, contact details and contact
 * groups. The constructor fills each set with fixed schema properties. BuildPropertySets then
 * walks every extended property in ExProperties.extended_properties, looks up its known areas,
 * canonical names and references, and adds it to the sets chosen by its tag, Id and string matches
 * against resource strings. Finally it appends five shared extended properties. All this work
 * mutates the fields of one catalog instance in place.
 */
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders;
using ExMixedFolders.PropertyInformation;

namespace ExchangePropertySets
{
    /// <summary>
    /// Property sets for loading the items of the synchronized folders.
    /// </summary>
    internal class PropertySetCatalog
    {
        /// <summary>
        /// Each set is assigned only by the constructor and then grown by BuildPropertySets, so a
        /// caller of BuildPropertySets receives sets holding both schema and extended properties.
        /// ReadFlagProperties receives no extended properties here and keeps only the item ID and
        /// IsRead.
        /// </summary>
        public PropertySet ReadFlagProperties;
        /// <summary>
        /// Filled by the loop from the tag 12299 rule and several reference rules, usually together
        /// with ContactProperties, plus the trailing shared properties.
        /// </summary>
        public PropertySet AttachmentModifiedProperties;
        public PropertySet AppointmentProperties;
        /// <summary>
        /// Receives extended properties only from the tag 12299 rule, the canonical-name check
        /// inside the appointment rule, and the trailing additions, including propCleanedPrivate,
        /// which no other set gets.
        /// </summary>
        public PropertySet AppointmentTimeProperties;
        public PropertySet MessageProperties;
        public PropertySet ItemModifiedProperties;
        /// <summary>
        /// Gets fewer extended properties than MessageProperties: none from the trailing shared
        /// additions, and none from the rules that add only to MessageProperties.
        /// </summary>
        public PropertySet MessageWithoutHeadersProperties;
        public PropertySet ItemReminderProperties;
        public PropertySet ContactProperties;
        /// <summary>
        /// Never touched by BuildPropertySets, so it holds only the schema properties listed in the
        /// constructor.
        /// </summary>
        public PropertySet ContactDetailProperties;
        /// <summary>
        /// Never touched by BuildPropertySets, so it holds only its constructor properties.
        /// </summary>
        public PropertySet ContactGroupProperties;

        /// <summary>
        /// Creates the property sets and adds the known extended properties to them.
        /// </summary>
        public static PropertySetCatalog BuildPropertySets()
        {
            // The constructor must run first because every AddPropertyDefinition call below needs
            // a non-null set to add to.
            PropertySetCatalog catalog = new PropertySetCatalog();
            // The loop visits the definitions in array order, and each rule below is a separate
            // if, so one definition can match several rules and be added to the same set more than
            // once.
            ExtendedPropertyDefinition[] definitions = ExProperties.extended_properties;

            for (int index = 0; index < definitions.Length; index++)
            {
                ExtendedPropertyDefinition definition = definitions[index];
                // The lookup returns a nullable value. GetKnownExtendedProperties returns the
                // shared Instance on every iteration, so no per-definition state is created here.
                KnownExtendedPropertyInfo? info = GetKnownExtendedProperties().GetKnownExtendedPropertyInfo(definition);
                // These defaults let a definition with no known info still pass through every
                // rule. With empty strings, only the tag and Id tests and comparisons against the
                // resource strings decide where it goes.
                string areas = "";
                string canonicalNames = "";
                string references = "";
                if (info.HasValue)
                {
                    areas = info.Value.Areas;
                    canonicalNames = info.Value.CanonicalNames;
                    references = info.Value.References;
                }

                // This rule and the two canonical-name rules after it run before the skip block,
                // so a matching definition keeps these memberships even if it would also match the
                // skip conditions. For example, a definition with Tag 12299 is added to seven sets
                // here before any skip test is made.
                if (definition.Tag == 12299)
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.AppointmentProperties, definition);
                    AddPropertyDefinition(catalog.AppointmentTimeProperties, definition);
                    AddPropertyDefinition(catalog.AttachmentModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                    AddPropertyDefinition(catalog.ItemReminderProperties, definition);
                }

                // StringEquals uses ordinal, case-sensitive equality, so the whole canonical-name
                // string must match exactly, not just contain the resource text.
                if (StringEquals(canonicalNames, GetStringById(49208)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                }

                // This adds to the three message-oriented sets, and this match happens before the
                // skip check below.
                if (StringEquals(canonicalNames, GetStringById(49248)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.MessageWithoutHeadersProperties, definition);
                }

                // Properties that are never requested
                if (definition.Tag == 4105
                    || StringEquals(areas, GetStringById(49298))
                    || definition.Tag == 4115
                    || definition.Tag == 4096
                    || definition.Tag == 4117
                    || definition.Tag == 4116
                    || definition.Tag == 4094
                    || definition.Tag == 4088
                    || definition.Tag == 26446
                    || definition.Tag == 3615
                    || definition.Id == 33346
                    || StringEquals(canonicalNames, GetStringById(49328))
                    || StringEquals(canonicalNames, GetStringById(49370))
                    || StringEquals(canonicalNames, GetStringById(49412))
                    || StringEquals(canonicalNames, GetStringById(49450))
                    || StringEquals(canonicalNames, GetStringById(49500))
                    || StringEquals(canonicalNames, GetStringById(49542))
                    || StringEquals(canonicalNames, GetStringById(49580)))
                {
                    // The continue skips only the rules that follow. For a definition with Tag
                    // 4105, any adds from the three rules above remain, and none of the
                    // reference-based rules below are applied.
                    continue;
                }

                // ContainsSubstring matches the resource text anywhere inside references, so a
                // references string listing several sources can satisfy several of the following
                // rules at once.
                if (ContainsSubstring(references, GetStringById(49630)))
                {
                    AddPropertyDefinition(catalog.AttachmentModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                }

                // One reference match or either of two exact canonical names is enough to enter
                // this branch.
                if (ContainsSubstring(references, GetStringById(49658))
                    || StringEquals(canonicalNames, GetStringById(49684))
                    || StringEquals(canonicalNames, GetStringById(49714)))
                {
                    AddPropertyDefinition(catalog.AppointmentProperties, definition);
                    // The resource string is passed as the text to search and canonicalNames as
                    // the term, so this is true when the canonical-name string occurs inside the
                    // resource string. AppointmentTimeProperties therefore gets only a subset of
                    // what AppointmentProperties gets in this branch.
                    if (ContainsSearchTerm(GetStringById(49756), canonicalNames))
                    {
                        AddPropertyDefinition(catalog.AppointmentTimeProperties, definition);
                    }
                    // MessageWithoutHeadersProperties is added whichever way the inner test went.
                    AddPropertyDefinition(catalog.MessageWithoutHeadersProperties, definition);
                }

                // Both conditions must hold: the references text must contain the resource string
                // and the canonical names must equal another resource string exactly.
                if (ContainsSubstring(references, GetStringById(51944)) && StringEquals(canonicalNames, GetStringById(51970)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52022)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.MessageWithoutHeadersProperties, definition);
                }

                // Here a reference match alone is not enough; the definition's Tag must also be
                // 16430.
                if (ContainsSubstring(references, GetStringById(52106)) && definition.Tag == 16430)
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.MessageWithoutHeadersProperties, definition);
                }

                // This rule needs both a reference match and an exact canonical name, and it
                // spreads the definition across the message, appointment, contact and reminder
                // sets.
                if (ContainsSubstring(references, GetStringById(52164)) && StringEquals(canonicalNames, GetStringById(52190)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.AppointmentProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ItemReminderProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52432)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                }

                // This rule and the two that follow target the same pair of sets as the rule at
                // the top of the reference checks, so a definition matching more than one of them
                // is added to that pair repeatedly.
                if (ContainsSubstring(references, GetStringById(52510)))
                {
                    AddPropertyDefinition(catalog.AttachmentModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52534)))
                {
                    AddPropertyDefinition(catalog.AttachmentModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52560)))
                {
                    AddPropertyDefinition(catalog.AttachmentModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                }

                // This rule and the next add the definition to the same sets as the canonical-name
                // rule above, but they need only the reference substring.
                if (ContainsSubstring(references, GetStringById(52642)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.AppointmentProperties, definition);
                    AddPropertyDefinition(catalog.AttachmentModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ItemReminderProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52668)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.AppointmentProperties, definition);
                    AddPropertyDefinition(catalog.AttachmentModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ContactProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.ItemReminderProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52724)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52780)))
                {
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.MessageWithoutHeadersProperties, definition);
                }

                if (ContainsSubstring(references, GetStringById(52946)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                }

                // Only the reminder set is widened by this rule.
                if (ContainsSubstring(references, GetStringById(53032)))
                {
                    AddPropertyDefinition(catalog.ItemReminderProperties, definition);
                }

                // This is the last rule. It requires both a reference substring and an exact
                // canonical-name match before adding to the three message-oriented sets.
                if (ContainsSubstring(references, GetStringById(53280)) && StringEquals(canonicalNames, GetStringById(53306)))
                {
                    AddPropertyDefinition(catalog.MessageProperties, definition);
                    AddPropertyDefinition(catalog.ItemModifiedProperties, definition);
                    AddPropertyDefinition(catalog.MessageWithoutHeadersProperties, definition);
                }
            }

            // These four properties are appended unconditionally after the loop, so they appear
            // even if the loop added them already. They go into seven sets;
            // MessageWithoutHeadersProperties, ReadFlagProperties, ContactDetailProperties and
            // ContactGroupProperties do not get them.
            AddPropertyDefinition(catalog.MessageProperties, ExProperties.propLastModifier);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propLastModifier);
            AddPropertyDefinition(catalog.AppointmentProperties, ExProperties.propLastModifier);
            AddPropertyDefinition(catalog.AttachmentModifiedProperties, ExProperties.propLastModifier);
            AddPropertyDefinition(catalog.ContactProperties, ExProperties.propLastModifier);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propLastModifier);
            AddPropertyDefinition(catalog.ItemReminderProperties, ExProperties.propLastModifier);
            AddPropertyDefinition(catalog.AppointmentTimeProperties, ExProperties.propLastModifier);

            AddPropertyDefinition(catalog.MessageProperties, ExProperties.propVersion);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propVersion);
            AddPropertyDefinition(catalog.AppointmentProperties, ExProperties.propVersion);
            AddPropertyDefinition(catalog.AttachmentModifiedProperties, ExProperties.propVersion);
            AddPropertyDefinition(catalog.ContactProperties, ExProperties.propVersion);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propVersion);
            AddPropertyDefinition(catalog.ItemReminderProperties, ExProperties.propVersion);
            AddPropertyDefinition(catalog.AppointmentTimeProperties, ExProperties.propVersion);

            AddPropertyDefinition(catalog.MessageProperties, ExProperties.propLastModifierDisplayName);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propLastModifierDisplayName);
            AddPropertyDefinition(catalog.AppointmentProperties, ExProperties.propLastModifierDisplayName);
            AddPropertyDefinition(catalog.AttachmentModifiedProperties, ExProperties.propLastModifierDisplayName);
            AddPropertyDefinition(catalog.ContactProperties, ExProperties.propLastModifierDisplayName);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propLastModifierDisplayName);
            AddPropertyDefinition(catalog.ItemReminderProperties, ExProperties.propLastModifierDisplayName);
            AddPropertyDefinition(catalog.AppointmentTimeProperties, ExProperties.propLastModifierDisplayName);

            AddPropertyDefinition(catalog.MessageProperties, ExProperties.propPidTagLastModificationTime);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propPidTagLastModificationTime);
            AddPropertyDefinition(catalog.AppointmentProperties, ExProperties.propPidTagLastModificationTime);
            AddPropertyDefinition(catalog.AttachmentModifiedProperties, ExProperties.propPidTagLastModificationTime);
            AddPropertyDefinition(catalog.ContactProperties, ExProperties.propPidTagLastModificationTime);
            AddPropertyDefinition(catalog.ItemModifiedProperties, ExProperties.propPidTagLastModificationTime);
            AddPropertyDefinition(catalog.ItemReminderProperties, ExProperties.propPidTagLastModificationTime);
            AddPropertyDefinition(catalog.AppointmentTimeProperties, ExProperties.propPidTagLastModificationTime);

            // propCleanedPrivate is added only here, so of all the sets only
            // AppointmentTimeProperties requests it.
            AddPropertyDefinition(catalog.AppointmentTimeProperties, ExProperties.propCleanedPrivate);

            // The returned catalog's sets are the same objects the constructor created, now
            // extended in place.
            return catalog;
        }

        /// <summary>
        /// The constructor only sets up the schema properties; extended properties come from
        /// BuildPropertySets. Sets built on IdOnly request just the item ID plus the listed
        /// properties. Sets built on FirstClassProperties also request the item's first-class
        /// properties.
        /// </summary>
        public PropertySetCatalog()
        {
            // This is the smallest load: the ID and the read flag.
            ReadFlagProperties = new PropertySet(BasePropertySet.IdOnly,
            EmailMessageSchema.IsRead);

            // It builds on FirstClassProperties and adds attachments and last-modified time and
            // name.
            AttachmentModifiedProperties = new PropertySet(BasePropertySet.FirstClassProperties,
            ItemSchema.Attachments,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

            // This set includes ItemSchema.Attachments, which AppointmentTimeProperties below
            // lacks; otherwise it lists the same schema properties.
            AppointmentProperties = new PropertySet(BasePropertySet.FirstClassProperties,
            AppointmentSchema.LegacyFreeBusyStatus,
            AppointmentSchema.StartTimeZone,
            ItemSchema.Attachments,
            AppointmentSchema.LegacyFreeBusyStatus,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName,
            ItemSchema.IsReminderSet,
            AppointmentSchema.ModifiedOccurrences,
            AppointmentSchema.IsMeeting);

            AppointmentTimeProperties = new PropertySet(BasePropertySet.FirstClassProperties,
            AppointmentSchema.LegacyFreeBusyStatus,
            AppointmentSchema.StartTimeZone,
            AppointmentSchema.LegacyFreeBusyStatus,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName,
            ItemSchema.IsReminderSet,
            AppointmentSchema.ModifiedOccurrences,
            AppointmentSchema.IsMeeting);

            // This set includes ItemSchema.InternetMessageHeaders. MessageWithoutHeadersProperties
            // below has the same list without it.
            MessageProperties = new PropertySet(BasePropertySet.IdOnly,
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

            // It uses PostItemSchema.IsRead rather than EmailMessageSchema.IsRead, alongside body,
            // attachments and modification data.
            ItemModifiedProperties = new PropertySet(BasePropertySet.IdOnly,
            ItemSchema.Attachments,
            ItemSchema.Body,
            PostItemSchema.IsRead,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

            MessageWithoutHeadersProperties = new PropertySet(BasePropertySet.IdOnly,
            ItemSchema.ItemClass,
            ItemSchema.Attachments,
            ItemSchema.Body,
            EmailMessageSchema.From,
            EmailMessageSchema.ToRecipients,
            EmailMessageSchema.CcRecipients,
            EmailMessageSchema.BccRecipients,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

            // It requests the reminder flag together with body, attachments and modification data
            // on top of first-class properties.
            ItemReminderProperties = new PropertySet(BasePropertySet.FirstClassProperties,
            ItemSchema.IsReminderSet,
            ItemSchema.Attachments,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName,
            ItemSchema.Body);

            // This is the lighter contact load: postal address index, picture flag, both bodies,
            // attachments and modification data.
            ContactProperties = new PropertySet(BasePropertySet.FirstClassProperties,
            ContactSchema.PostalAddressIndex,
            ContactSchema.HasPicture,
            ItemSchema.Body,
            ItemSchema.TextBody,
            ItemSchema.Attachments,
            ItemSchema.LastModifiedTime,
            ItemSchema.LastModifiedName);

            // This is the full contact field list, without ItemSchema.Attachments, and it is never
            // extended by BuildPropertySets.
            ContactDetailProperties = new PropertySet(BasePropertySet.FirstClassProperties,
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

            // This set holds the group's display name, file-as value and member list, plus both
            // bodies.
            ContactGroupProperties = new PropertySet(BasePropertySet.FirstClassProperties,
            ItemSchema.Body,
            ItemSchema.TextBody,
            ContactGroupSchema.DisplayName,
            ContactGroupSchema.FileAs,
            ContactGroupSchema.Members);
        }

        /// <summary>
        /// This returns the shared KnownExtendedProperties instance used for every lookup in
        /// BuildPropertySets.
        /// </summary>
        internal static KnownExtendedProperties GetKnownExtendedProperties()
        {
            return KnownExtendedProperties.Instance;
        }

        /// <summary>
        /// This adds the definition to the given set in place; the set must not be null.
        /// </summary>
        internal static void AddPropertyDefinition(PropertySet propertySet, PropertyDefinitionBase definition)
        {
            propertySet.Add(definition);
        }

        /// <summary>
        /// The resource string behind each id is looked up at call time, so every rule in the loop
        /// re-reads its strings on each iteration.
        /// </summary>
        internal static string GetStringById(int id)
        {
            return global::Resources.StringResources.GetString(id);
        }

        /// <summary>
        /// This uses C# string ==, which is ordinal and case-sensitive.
        /// </summary>
        internal static bool StringEquals(string first, string second)
        {
            return first == second;
        }

        /// <summary>
        /// This is an ordinal, case-sensitive substring test of value within text.
        /// </summary>
        internal static bool ContainsSubstring(string text, string value)
        {
            return text.Contains(value);
        }

        /// <summary>
        /// It behaves the same as ContainsSubstring. Its single caller passes the resource string
        /// as text and the canonical names as value.
        /// </summary>
        internal static bool ContainsSearchTerm(string text, string value)
        {
            return text.Contains(value);
        }
    }
}
