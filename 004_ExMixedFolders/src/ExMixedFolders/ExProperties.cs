/*
 * Defines the Exchange Web Services extended property definitions the program uses on items.
 * Per-instance definitions live in the property set given by myguid and are identified by string
 * name. Static definitions cover the three Address-set e-mail slots and six named properties in
 * the PublicStrings set. The static constructor assigns every static field before the instance
 * constructor runs. As a result, the instance constructor can group the static e-mail definitions
 * into three five-element arrays without ever seeing a null entry.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.ServiceProcess;
using Exception = System.Exception;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.InteropServices;
using Word=DocumentFormat.OpenXml.Wordprocessing;
using A=DocumentFormat.OpenXml.Drawing;
using System.Net.WebSockets;
using Humanizer;

namespace ExMixedFolders
{
    public class ExProperties
    {
        /// <summary>
        /// Public and writable, and read by the instance constructor on each construction, so
        /// assigning a new value later changes the property set of instances created afterwards but
        /// not of existing ones.
        /// </summary>
        public static Guid myguid;
        /// <summary>
        /// Rebuilt on every construction from myguid and a string name; the MAPI type fixes the
        /// value kind, here Binary, Integer, String and String in declaration order.
        /// </summary>
        public ExtendedPropertyDefinition ExMixedFoldersLinkId;
        public ExtendedPropertyDefinition IsContactLink4Birthday;
		public ExtendedPropertyDefinition GalLinkID;
		public ExtendedPropertyDefinition CSVLinkID;


		public static ExtendedPropertyDefinition PidLidEmail1DisplayName;
		public static ExtendedPropertyDefinition PidLidEmail1AddressType;
		public static ExtendedPropertyDefinition PidLidEmail1Address;
		public static ExtendedPropertyDefinition PidLidEmail1OriginalDisplayName;
		public static ExtendedPropertyDefinition PidLidEmail1OriginalEntryId;
		/// <summary>
		/// Each group lists one slot's definitions in the order display name, address type,
		/// address, original display name, original entry id; the arrays hold references to the
		/// shared static definitions, so all instances point at the same objects.
		/// </summary>
		public ExtendedPropertyDefinition[] Email1PropertyGroup;

		public static ExtendedPropertyDefinition PidLidEmail2DisplayName;
		public static ExtendedPropertyDefinition PidLidEmail2AddressType;
		public static ExtendedPropertyDefinition PidLidEmail2Address;
		public static ExtendedPropertyDefinition PidLidEmail2OriginalDisplayName;
		public static ExtendedPropertyDefinition PidLidEmail2OriginalEntryId;
		public ExtendedPropertyDefinition[] Email2PropertyGroup;

		public static ExtendedPropertyDefinition PidLidEmail3DisplayName;
		public static ExtendedPropertyDefinition PidLidEmail3AddressType;
		public static ExtendedPropertyDefinition PidLidEmail3Address;
		public static ExtendedPropertyDefinition PidLidEmail3OriginalDisplayName;
		public static ExtendedPropertyDefinition PidLidEmail3OriginalEntryId;
		public ExtendedPropertyDefinition[] Email3PropertyGroup;

		/// <summary>
		/// Named properties in the PublicStrings set, each name prefixed with ExMixedFolders, typed
		/// String, String, String, SystemTime, Integer and Boolean in declaration order.
		/// </summary>
		public static ExtendedPropertyDefinition propForceWrite;
		public static ExtendedPropertyDefinition propLastModifier;
		public static ExtendedPropertyDefinition propLastModifierDisplayName;
		public static ExtendedPropertyDefinition propPidTagLastModificationTime;
		public static ExtendedPropertyDefinition propVersion;
		public static ExtendedPropertyDefinition propCleanedPrivate;

		/// <summary>
		/// Assigned last in the static constructor from KnownExtendedProperties.Instance, so that
		/// singleton is touched whenever this type is first initialized.
		/// </summary>
		public static ExtendedPropertyDefinition[] extended_properties;


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ExProperties()
		{
			ExMixedFoldersLinkId = new ExtendedPropertyDefinition(myguid, "ExMixedFoldersLinkId", MapiPropertyType.Binary);
			IsContactLink4Birthday = new ExtendedPropertyDefinition(myguid, "IsContactLink4Birthday", MapiPropertyType.Integer);
			GalLinkID = new ExtendedPropertyDefinition(myguid, "GalLinkID", MapiPropertyType.String);
			CSVLinkID = new ExtendedPropertyDefinition(myguid, "CSVLinkID", MapiPropertyType.String);
			// These arrays can only be built here because the static constructor has already
			// assigned every field they list; all three arrays are created anew for each instance.
			Email1PropertyGroup = new ExtendedPropertyDefinition[] { PidLidEmail1DisplayName, PidLidEmail1AddressType, PidLidEmail1Address, PidLidEmail1OriginalDisplayName, PidLidEmail1OriginalEntryId };
			Email2PropertyGroup = new ExtendedPropertyDefinition[] { PidLidEmail2DisplayName, PidLidEmail2AddressType, PidLidEmail2Address, PidLidEmail2OriginalDisplayName, PidLidEmail2OriginalEntryId };
			Email3PropertyGroup = new ExtendedPropertyDefinition[] { PidLidEmail3DisplayName, PidLidEmail3AddressType, PidLidEmail3Address, PidLidEmail3OriginalDisplayName, PidLidEmail3OriginalEntryId };
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ExProperties()
		{
			// Set first, although only the instance constructor reads it; none of the static
			// definitions below depend on it.
			myguid = new Guid("{6ED8DA90-450B-101B-98DA-00AA003F1305}");
			// Id-based definitions in the Address set: slot 1 uses 0x8080 and 0x8082 to 0x8085,
			// slot 2 the same low digits under 0x809x, and slot 3 under 0x80Ax, with the entry id
			// typed Binary and the other four typed String.
			PidLidEmail1DisplayName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8080, MapiPropertyType.String);
			PidLidEmail1AddressType = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8082, MapiPropertyType.String);
			PidLidEmail1Address = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8083, MapiPropertyType.String);
			PidLidEmail1OriginalDisplayName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8084, MapiPropertyType.String);
			PidLidEmail1OriginalEntryId = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8085, MapiPropertyType.Binary);
			PidLidEmail2DisplayName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8090, MapiPropertyType.String);
			PidLidEmail2AddressType = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8092, MapiPropertyType.String);
			PidLidEmail2Address = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8093, MapiPropertyType.String);
			PidLidEmail2OriginalDisplayName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8094, MapiPropertyType.String);
			PidLidEmail2OriginalEntryId = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x8095, MapiPropertyType.Binary);
			PidLidEmail3DisplayName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A0, MapiPropertyType.String);
			PidLidEmail3AddressType = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A2, MapiPropertyType.String);
			PidLidEmail3Address = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A3, MapiPropertyType.String);
			PidLidEmail3OriginalDisplayName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A4, MapiPropertyType.String);
			PidLidEmail3OriginalEntryId = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.Address, 0x80A5, MapiPropertyType.Binary);
			// Unlike the id-based definitions above, these are identified by name, so the name
			// string itself must stay unchanged for existing items to be found again.
			propForceWrite = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "ExMixedFoldersForceWrite", MapiPropertyType.String);
			propLastModifier = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "ExMixedFoldersLastModifier", MapiPropertyType.String);
			propLastModifierDisplayName = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "ExMixedFoldersLastModifierDisplayName", MapiPropertyType.String);
			propPidTagLastModificationTime = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "ExMixedFoldersPidTagLastModificationTime", MapiPropertyType.SystemTime);
			propVersion = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "ExMixedFoldersVersion", MapiPropertyType.Integer);
			propCleanedPrivate = new ExtendedPropertyDefinition(DefaultExtendedPropertySet.PublicStrings, "ExMixedFoldersCleanedPrivate", MapiPropertyType.Boolean);
			// If this call throws, the static constructor fails with a
			// TypeInitializationException, and every later use of ExProperties in the process
			// fails too.
			extended_properties = ExMixedFolders.PropertyInformation.KnownExtendedProperties.Instance.GetAllPropertyDefinitions();
		}

    } // class : ExProperties
} // namespace: ExMixedFolders
