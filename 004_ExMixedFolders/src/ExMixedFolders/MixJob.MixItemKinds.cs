/*
 * Copies content from a source Exchange item onto a target item for three item kinds: meeting
 * messages onto emails, contact groups, and appointments. Each Mix method copies one field per try
 * block and swallows that block's error, so a field the target rejects does not stop the fields
 * after it. MixAppointment can instead blank a private appointment's subject and body and return
 * early. A separate helper finds each index just past occurrences of a marker string in a text.
 */
using System;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Logging;
using ExMixedFolders.PropertyInformation;
using static gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8;
using static ExMixedFolders.Logging.Logger;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ExMixedFolders {
	public partial class MixJob {
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static HashSet<int> FindPositionsAfterMarker(object text) {
			HashSet<int> positions = new HashSet<int>();
			int index = ((string)text).IndexOf(vjR6Pk3o18(38306), 0);
			while (index > 0) {
				int next = index + vjR6Pk3o18(38306).Length;
				positions.Add(next);
				index = ((string)text).IndexOf(vjR6Pk3o18(38306), next);
			}
			return positions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MixMeetingMessage(MeetingMessage source, EmailMessage target, bool option) {
			CopyExtendedProperties(source, target, option);
			try {
				SetItemBody(target, GetItemBody(source));
			} catch {
			}
			try {
				// The sender is written only on a target that is not yet saved.
				bool canSetSender = GetIsNew(target);
				if (canSetSender) {
					object addressType, senderAddress, senderName;
					// Sender fallback order: the source's From address; then sender type, name and
					// address properties together; then the address alone; then the SMTP address
					// alone. If none of these exist, From is left as it is.
					bool hasSender = GetFrom(source) != null;
					if (hasSender) {
						SetFrom(target, new EmailAddress((string)GetAddressName(GetFrom(source)), (string)GetAddress(GetFrom(source)), (string)GetRoutingType(GetFrom(source))));
					} else if (source.TryGetProperty(KnownExtendedProperties.Instance.PidTagSenderAddressType, out addressType)
						&& source.TryGetProperty(KnownExtendedProperties.Instance.PidTagSenderName, out senderName)
						&& source.TryGetProperty(KnownExtendedProperties.Instance.PidTagSenderEmailAddress, out senderAddress)) {
						SetFrom(target, new EmailAddress(senderName.ToString(), senderAddress.ToString(), addressType.ToString()));
					} else if (source.TryGetProperty(KnownExtendedProperties.Instance.PidTagSenderEmailAddress, out senderAddress)) {
						SetFrom(target, new EmailAddress(senderAddress.ToString()));
					} else if (source.TryGetProperty(KnownExtendedProperties.Instance.PidTagSenderSmtpAddress, out senderAddress)) {
						source.TryGetProperty(KnownExtendedProperties.Instance.PidTagSenderName, out senderName);
						SetFrom(target, new EmailAddress(senderAddress.ToString()));
					}
				}
			} catch {
			}
			try {
				// The target list is cleared first so that a repeated mix replaces recipients
				// rather than appending duplicates. Entries with an empty address are skipped. The
				// id is nulled before each address is added to the target.
				ClearRecipients(GetToRecipients(target));
				foreach (EmailAddress emailAddress in (ComplexPropertyCollection<EmailAddress>)GetToRecipients(source)) {
					if (IsNullOrEmptyText(GetAddress(emailAddress))) {
						continue;
					}
					SetAddressId(emailAddress, null);
					AddRecipient(GetToRecipients(target), emailAddress);
				}
			} catch {
			}
			try {
				ClearRecipients(GetCcRecipients(target));
				EmailAddress ccRecipient = null;
				foreach (EmailAddress emailAddress in (ComplexPropertyCollection<EmailAddress>)GetCcRecipients(source)) {
					ccRecipient = emailAddress;
					if (IsNullOrEmptyText(GetAddress(emailAddress))) {
						continue;
					}
					SetAddressId(ccRecipient, null);
					AddRecipient(GetCcRecipients(target), ccRecipient);
				}
			} catch {
			}
			try {
				ClearRecipients(GetBccRecipients(target));
				EmailAddress bccRecipient = null;
				foreach (EmailAddress emailAddress in (ComplexPropertyCollection<EmailAddress>)GetBccRecipients(source)) {
					bccRecipient = emailAddress;
					if (IsNullOrEmptyText(GetAddress(emailAddress))) {
						continue;
					}
					SetAddressId(bccRecipient, null);
					AddRecipient(GetBccRecipients(target), bccRecipient);
				}
			} catch {
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MixContactGroup(ContactGroup source, ContactGroup target, bool option) {
			// Contact groups carry over only their extended properties, including when the target
			// is an email.
			CopyExtendedProperties(source, target, option);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MixContactGroupToEmail(ContactGroup source, EmailMessage target, bool option) {
			CopyExtendedProperties(source, target, option);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MixAppointment(Appointment source, Appointment target, bool option) {
			try {
				// The cleaning path runs when cleaning is on and the source is private or the
				// filter flag is set. It writes a fixed subject chosen by the current culture's
				// two-letter language code, plus an optional organizer suffix. It also empties the
				// body, flags the target as cleaned and copies sensitivity. It then returns, so
				// none of the copy steps below run, not even CopyExtendedProperties.
				if (CleanPrivate && (IsPrivate(source) || FilterPrivate)) {
					string organizerSuffix = "";
					if (AddOrganizer2CleanedPrivate) {
						try {
							organizerSuffix = (string) ConcatValues(GetString(8728), GetAddressName(GetAppointmentOrganizer(source)), GetString(1012));
						} catch {
						}
					}
					if (TextNotEquals(GetTwoLetterIsoLanguageName(GetCurrentCulture()), GetString(38082))) {
						SetItemSubject(target, Concat(GetString(38090), organizerSuffix));
					} else {
						SetItemSubject(target, Concat(GetString(38108), organizerSuffix));
					}
					SetItemBody(target, ToMessageBody(""));
					SetItemExtendedProperty(target, ExProperties.propCleanedPrivate, true);
					try {
						bool changed = (GetSensitivity(target) != GetSensitivity(source));
						if (changed) {
							SetSensitivity(target, GetSensitivity(source));
						}
					} catch {
						SetSensitivity(target, GetSensitivity(source));
					}
					Log((string)FormatWithArgs(GetString(38124), new object[0]), loglevel.debug);
					return;
				} else if (CleanPrivate && !FilterPrivate) {
					// With cleaning on but the filter off, an item that is not private loses any
					// earlier cleaned flag, so a private-then-public change is undone.
					RemoveItemExtendedProperty(target, ExProperties.propCleanedPrivate);
				}
			} catch (Exception e) {
				Log((string)Concat(GetString(38222), GetMessage(e)), loglevel.error);
			}
			try {
				// The organizer suffix is appended only when this flag is set, Direction is not 2,
				// and AddOrganizer2CleanedPrivate is also true. Otherwise the subject is copied
				// unchanged, and the catch block retries the plain copy.
				if (AddOrganizer2Appointments && Direction != 2) {
					string organizerSuffix = "";
					if (AddOrganizer2CleanedPrivate) {
						try {
							organizerSuffix = (string) ConcatValues(GetString(8728), GetAddressName(GetAppointmentOrganizer(source)), GetString(1012));
						} catch {
						}
					}
					SetItemSubject(target, Concat(GetItemSubject(source), organizerSuffix));
					Log((string)FormatWithArgs(GetString(38252), new object[0]), loglevel.debug);
				} else {
					SetItemSubject(target, GetItemSubject(source));
				}
			} catch {
				try {
					SetItemSubject(target, GetItemSubject(source));
				} catch {
				}
			}
			try {
				SetItemBody(target, GetItemBody(source));
			} catch {
			}
			try {
				SetItemCategories(target, GetItemCategories(source));
			} catch {
			}
			try {
				// Sensitivity is set only when it differs. If the comparison throws, it is set
				// without the check.
				if (GetSensitivity(target) != GetSensitivity(source)) {
					SetSensitivity(target, GetSensitivity(source));
				}
			} catch {
				try {
					SetSensitivity(target, GetSensitivity(source));
				} catch {
				}
			}
			try {
				SetStart(target, GetStart(source));
			} catch {
			}
			try {
				SetEnd(target, GetEnd(source));
			} catch {
			}
			try {
				SetLocation(target, GetLocation(source));
			} catch {
			}
			try {
				SetLegacyFreeBusyStatus(target, GetLegacyFreeBusyStatus(source));
			} catch {
			}
			// Extended properties are copied last, after the standard fields.
			CopyExtendedProperties(source, target, option);
		}
	}
}
