/*
 * Builds one shared registry of MAPI extended-property definitions, each stored with its published
 * area, canonical name and reference. The private constructor creates every definition through Lid
 * (a property set plus a numeric id) or Tag (a bare property tag). Both pass the definition to
 * Add, which appends it with its info to the list known and returns the same object, so each
 * readonly field and its list entry are one instance. GetAllPropertyDefinitions hands the
 * definitions out in the order Add received them. GetKnownExtendedPropertyInfo maps any definition
 * with matching values back to its info. The list is filled once and never changed afterwards.
 */
using Microsoft.Exchange.WebServices.Data;
using System.Collections.Generic;

namespace ExMixedFolders.PropertyInformation
{
    /// <summary>
    /// What [MS-OXPROPS] publishes about a known property: its area, its canonical name(s) and its defining reference(s).
    /// </summary>
    public struct KnownExtendedPropertyInfo
    {
        /// <summary>
        /// Add fills each field with one string. For PidTagSubject, Areas is "General Message
        /// Properties", CanonicalNames is "PidTagSubject" and References is "[MS-OXCMSG]". A
        /// default instance of the struct has all three null.
        /// </summary>
        public string Areas;
        public string CanonicalNames;
        public string References;

        public KnownExtendedPropertyInfo(string areas, string canonicalNames, string references)
        {
            Areas = areas;
            CanonicalNames = canonicalNames;
            References = references;
        }
    }

    /// <summary>
    /// The MAPI properties the sync and revision code reads and copies as extended properties,
    /// by their published property tags (PidTag*) and named-property ids (PidLid*). Reached through Instance.
    /// </summary>
    public class KnownExtendedProperties
    {
        /// <summary>
        /// Initialised with the class, so the private constructor runs once and every caller of
        /// Instance shares the same list and the same definition objects.
        /// </summary>
        private static readonly KnownExtendedProperties instance = new KnownExtendedProperties();

        public static KnownExtendedProperties Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Holds the pairs in the order the constructor creates them, 29 in all. Lookups scan it
        /// from the start, and a duplicate would be kept, with the first entry winning.
        /// </summary>
        private readonly List<KeyValuePair<ExtendedPropertyDefinition, KnownExtendedPropertyInfo>> known =
            new List<KeyValuePair<ExtendedPropertyDefinition, KnownExtendedPropertyInfo>>();

        // PSETID_Appointment {00062002-0000-0000-C000-000000000046}
        public readonly ExtendedPropertyDefinition PidLidAppointmentRecur;
        public readonly ExtendedPropertyDefinition PidLidRecurrenceType;
        public readonly ExtendedPropertyDefinition PidLidRecurrencePattern;
        public readonly ExtendedPropertyDefinition PidLidRecurrenceDuration;
        public readonly ExtendedPropertyDefinition PidLidResponseStatus;
        // PSETID_Meeting {6ED8DA90-450B-101B-98DA-00AA003F1305}
        public readonly ExtendedPropertyDefinition PidLidIsRecurring;
        public readonly ExtendedPropertyDefinition PidLidMeetingType;
        public readonly ExtendedPropertyDefinition PidLidStartRecurrenceDate;
        public readonly ExtendedPropertyDefinition PidLidStartRecurrenceTime;
        // PSETID_Common {00062008-0000-0000-C000-000000000046}
        public readonly ExtendedPropertyDefinition PidLidReminderSet;
        public readonly ExtendedPropertyDefinition PidLidPrivate;
        public readonly ExtendedPropertyDefinition PidLidContactLinkSearchKey;
        public readonly ExtendedPropertyDefinition PidLidContactLinkName;
        // property tags
        public readonly ExtendedPropertyDefinition PidTagSubject;
        /// <summary>
        /// The order of the assignments in the constructor, not the order of these declarations,
        /// sets the order in known: PidTagNormalizedSubject is declared second among the tags but
        /// is added seventh.
        /// </summary>
        public readonly ExtendedPropertyDefinition PidTagNormalizedSubject;
        public readonly ExtendedPropertyDefinition PidTagSenderEntryId;
        public readonly ExtendedPropertyDefinition PidTagSenderName;
        public readonly ExtendedPropertyDefinition PidTagSenderSearchKey;
        public readonly ExtendedPropertyDefinition PidTagSenderAddressType;
        public readonly ExtendedPropertyDefinition PidTagSenderEmailAddress;
        public readonly ExtendedPropertyDefinition PidTagFlagStatus;
        public readonly ExtendedPropertyDefinition PidTagAttributeHidden;
        public readonly ExtendedPropertyDefinition PidTagSearchKey;
        public readonly ExtendedPropertyDefinition PidTagStoreSupportMask;
        public readonly ExtendedPropertyDefinition PidTagResolveMethod;
        public readonly ExtendedPropertyDefinition PidTagSenderFlags;
        public readonly ExtendedPropertyDefinition PidTagSenderSimpleDisplayName;
        public readonly ExtendedPropertyDefinition PidTagSenderIdStatus;
        public readonly ExtendedPropertyDefinition PidTagSenderSmtpAddress;

        /// <summary>
        /// Each call below both sets a field and registers it. A field assigned without going
        /// through Lid or Tag would be missing from GetAllPropertyDefinitions and from the lookup.
        /// </summary>
        private KnownExtendedProperties()
        {
            // For named properties, an id counts only within its property set, so the same number
            // in another set is a different property. That is why the lookup compares PropertySet
            // as well as Id.
            PidLidAppointmentRecur = Lid(DefaultExtendedPropertySet.Appointment, 0x8216, MapiPropertyType.Binary, "Calendar", "PidLidAppointmentRecur", "[MS-OXOCAL]");
            PidLidRecurrenceType = Lid(DefaultExtendedPropertySet.Appointment, 0x8231, MapiPropertyType.Integer, "Calendar", "PidLidRecurrenceType", "[MS-OXOCAL]");
            PidLidRecurrencePattern = Lid(DefaultExtendedPropertySet.Appointment, 0x8232, MapiPropertyType.String, "Calendar", "PidLidRecurrencePattern", "[MS-OXOCAL]");
            // no PidLidRecurrenceDuration is published; the callers copy it with the recurrence: the appointment's duration (PidLidAppointmentDuration)
            PidLidRecurrenceDuration = Lid(DefaultExtendedPropertySet.Appointment, 0x8213, MapiPropertyType.Integer, "Calendar", "PidLidAppointmentDuration", "[MS-OXOCAL]");
            PidLidResponseStatus = Lid(DefaultExtendedPropertySet.Appointment, 0x8218, MapiPropertyType.Integer, "Meetings", "PidLidResponseStatus", "[MS-OXOCAL]");
            // The MapiPropertyType is part of each definition and of the lookup's comparison.
            // PidLidIsRecurring is registered as Boolean, so a definition for 0x0005 in the
            // Meeting set typed as Integer finds no info.
            PidLidIsRecurring = Lid(DefaultExtendedPropertySet.Meeting, 0x0005, MapiPropertyType.Boolean, "Meetings", "PidLidIsRecurring", "[MS-OXOCAL]");
            PidLidMeetingType = Lid(DefaultExtendedPropertySet.Meeting, 0x0026, MapiPropertyType.Integer, "Meetings", "PidLidMeetingType", "[MS-OXOCAL]");
            PidLidStartRecurrenceDate = Lid(DefaultExtendedPropertySet.Meeting, 0x000D, MapiPropertyType.Integer, "Meetings", "PidLidStartRecurrenceDate", "[MS-OXOCAL]");
            PidLidStartRecurrenceTime = Lid(DefaultExtendedPropertySet.Meeting, 0x000E, MapiPropertyType.Integer, "Meetings", "PidLidStartRecurrenceTime", "[MS-OXOCAL]");
            PidLidReminderSet = Lid(DefaultExtendedPropertySet.Common, 0x8503, MapiPropertyType.Boolean, "Reminders", "PidLidReminderSet", "[MS-OXORMDR]");
            PidLidPrivate = Lid(DefaultExtendedPropertySet.Common, 0x8506, MapiPropertyType.Boolean, "General Message Properties", "PidLidPrivate", "[MS-OXCMSG]");
            PidLidContactLinkSearchKey = Lid(DefaultExtendedPropertySet.Common, 0x8584, MapiPropertyType.Binary, "Contact Properties", "PidLidContactLinkSearchKey", "[MS-OXCMSG]");
            PidLidContactLinkName = Lid(DefaultExtendedPropertySet.Common, 0x8586, MapiPropertyType.String, "Contact Properties", "PidLidContactLinkName", "[MS-OXCMSG]");

            // Tags are 16-bit property ids, with the type passed separately: PidTagSubject is
            // 0x0037 with String. These entries leave PropertySet, Id and Name unset.
            PidTagSubject = Tag(0x0037, MapiPropertyType.String, "General Message Properties", "PidTagSubject", "[MS-OXCMSG]");
            PidTagSenderEntryId = Tag(0x0C19, MapiPropertyType.Binary, "Address Properties", "PidTagSenderEntryId", "[MS-OXOMSG]");
            PidTagSenderName = Tag(0x0C1A, MapiPropertyType.String, "Address Properties", "PidTagSenderName", "[MS-OXOMSG]");
            PidTagSenderSearchKey = Tag(0x0C1D, MapiPropertyType.Binary, "Address Properties", "PidTagSenderSearchKey", "[MS-OXOMSG]");
            PidTagSenderAddressType = Tag(0x0C1E, MapiPropertyType.String, "Address Properties", "PidTagSenderAddressType", "[MS-OXOMSG]");
            PidTagSenderEmailAddress = Tag(0x0C1F, MapiPropertyType.String, "Address Properties", "PidTagSenderEmailAddress", "[MS-OXOMSG]");
            PidTagNormalizedSubject = Tag(0x0E1D, MapiPropertyType.String, "Email", "PidTagNormalizedSubject", "[MS-OXCMSG]");
            PidTagFlagStatus = Tag(0x1090, MapiPropertyType.Integer, "Miscellaneous Properties", "PidTagFlagStatus", "[MS-OXOFLAG]");
            PidTagAttributeHidden = Tag(0x10F4, MapiPropertyType.Boolean, "Access Control Properties", "PidTagAttributeHidden", "[MS-OXCFOLD]");
            PidTagSearchKey = Tag(0x300B, MapiPropertyType.Binary, "ID Properties", "PidTagSearchKey", "[MS-OXCPRPT]");
            PidTagStoreSupportMask = Tag(0x340D, MapiPropertyType.Integer, "Miscellaneous Properties", "PidTagStoreSupportMask", "[MS-OXCSTOR]");
            PidTagResolveMethod = Tag(0x3FE7, MapiPropertyType.Integer, "MapiStatus", "PidTagResolveMethod", "[MS-OXCFXICS]");
            PidTagSenderFlags = Tag(0x4019, MapiPropertyType.Integer, "Miscellaneous Properties", "PidTagSenderFlags", "[MS-OXOMSG]");
            PidTagSenderSimpleDisplayName = Tag(0x4030, MapiPropertyType.String, "Address Properties", "PidTagSenderSimpleDisplayName", "[MS-OXOMSG]");
            PidTagSenderIdStatus = Tag(0x4079, MapiPropertyType.Integer, "Secure Messaging Properties", "PidTagSenderIdStatus", "[MS-OXOMSG]");
            PidTagSenderSmtpAddress = Tag(0x5D01, MapiPropertyType.String, "Mail", "PidTagSenderSmtpAddress", "[MS-OXOMSG]");
        }

        /// <summary>
        /// Builds a named-property definition from a default property set and a numeric id, then
        /// registers it with its info.
        /// </summary>
        private ExtendedPropertyDefinition Lid(DefaultExtendedPropertySet set, int id, MapiPropertyType type, string area, string name, string reference)
        {
            return Add(new ExtendedPropertyDefinition(set, id, type), area, name, reference);
        }

        /// <summary>
        /// Builds a definition from a bare property tag, then registers it with its info.
        /// </summary>
        private ExtendedPropertyDefinition Tag(int tag, MapiPropertyType type, string area, string name, string reference)
        {
            return Add(new ExtendedPropertyDefinition(tag, type), area, name, reference);
        }

        /// <summary>
        /// Appends without checking for an existing entry and returns the object it was given, so
        /// the caller's field and the list entry are one instance.
        /// </summary>
        private ExtendedPropertyDefinition Add(ExtendedPropertyDefinition definition, string area, string name, string reference)
        {
            known.Add(new KeyValuePair<ExtendedPropertyDefinition, KnownExtendedPropertyInfo>(definition, new KnownExtendedPropertyInfo(area, name, reference)));
            return definition;
        }

        /// <summary>
        /// Every call builds a new array in registration order. Callers may change the array
        /// without affecting the registry, but its elements are the shared definition objects.
        /// </summary>
        public ExtendedPropertyDefinition[] GetAllPropertyDefinitions()
        {
            return known.ConvertAll(k => k.Key).ToArray();
        }

        /// <summary>
        /// Returns null for a null argument or for a definition with no matching entry; otherwise
        /// it returns the info of the first match.
        /// </summary>
        public KnownExtendedPropertyInfo? GetKnownExtendedPropertyInfo(ExtendedPropertyDefinition definition)
        {
            if (definition == null)
                return null;
            foreach (KeyValuePair<ExtendedPropertyDefinition, KnownExtendedPropertyInfo> k in known)
            {
                ExtendedPropertyDefinition d = k.Key;
                // Compares values, not references, so a definition built elsewhere with the same
                // tag, set, id, name and type finds its info. new
                // ExtendedPropertyDefinition(0x0037, MapiPropertyType.String) matches
                // PidTagSubject, while the same tag with MapiPropertyType.Integer does not.
                if (d.Tag == definition.Tag && d.Id == definition.Id && d.Name == definition.Name
                    && d.PropertySet == definition.PropertySet && d.PropertySetId == definition.PropertySetId && d.MapiType == definition.MapiType)
                    return k.Value;
            }
            return null;
        }
    }
}
