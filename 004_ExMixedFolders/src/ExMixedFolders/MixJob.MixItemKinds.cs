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
				taF4IRqpa9jjPas1kgg(target, oB3YCMqTLmpTIZ1eNp0(source));
			} catch {
			}
			try {
				bool canSetSender = MemcNO0lxuhl4DUUpeK(target);
				if (canSetSender) {
					object addressType, senderAddress, senderName;
					bool hasSender = D5luPs0NHRlgYdTgJY8(source) != null;
					if (hasSender) {
						AewMw702TN5kxgh0hst(target, new EmailAddress((string)W3TiqY3II8ucc7FVEYD(D5luPs0NHRlgYdTgJY8(source)), (string)F22SNO0vAYkclboj9SM(D5luPs0NHRlgYdTgJY8(source)), (string)OtOEVl0TP0aVG5LcAuy(D5luPs0NHRlgYdTgJY8(source))));
					} else if (source.TryGetProperty(((KnownExtendedProperties)R73D3ORLecdm9HnuMGb()).PidTagSenderAddressType, out addressType)
						&& source.TryGetProperty(((KnownExtendedProperties)R73D3ORLecdm9HnuMGb()).PidTagSenderName, out senderName)
						&& source.TryGetProperty(((KnownExtendedProperties)R73D3ORLecdm9HnuMGb()).PidTagSenderEmailAddress, out senderAddress)) {
						AewMw702TN5kxgh0hst(target, new EmailAddress(senderName.ToString(), senderAddress.ToString(), addressType.ToString()));
					} else if (source.TryGetProperty(((KnownExtendedProperties)R73D3ORLecdm9HnuMGb()).PidTagSenderEmailAddress, out senderAddress)) {
						AewMw702TN5kxgh0hst(target, new EmailAddress(senderAddress.ToString()));
					} else if (source.TryGetProperty(((KnownExtendedProperties)R73D3ORLecdm9HnuMGb()).PidTagSenderSmtpAddress, out senderAddress)) {
						source.TryGetProperty(((KnownExtendedProperties)R73D3ORLecdm9HnuMGb()).PidTagSenderName, out senderName);
						AewMw702TN5kxgh0hst(target, new EmailAddress(senderAddress.ToString()));
					}
				}
			} catch {
			}
			try {
				JEMduH0VExA3lbfYkow(gVMfAm0Eos4WavLweD4(target));
				foreach (EmailAddress emailAddress in (ComplexPropertyCollection<EmailAddress>)gVMfAm0Eos4WavLweD4(source)) {
					if (NA7YPDU5fddprHUv4eN(F22SNO0vAYkclboj9SM(emailAddress))) {
						continue;
					}
					hvYYde0kdnwyDtgVkbG(emailAddress, null);
					a8FJtR0yH3XWQulAL8g(gVMfAm0Eos4WavLweD4(target), emailAddress);
				}
			} catch {
			}
			try {
				JEMduH0VExA3lbfYkow(pQ4hlV0igFFFrMrZcAZ(target));
				EmailAddress ccRecipient = null;
				foreach (EmailAddress emailAddress in (ComplexPropertyCollection<EmailAddress>)pQ4hlV0igFFFrMrZcAZ(source)) {
					ccRecipient = emailAddress;
					if (NA7YPDU5fddprHUv4eN(F22SNO0vAYkclboj9SM(emailAddress))) {
						continue;
					}
					hvYYde0kdnwyDtgVkbG(ccRecipient, null);
					a8FJtR0yH3XWQulAL8g(pQ4hlV0igFFFrMrZcAZ(target), ccRecipient);
				}
			} catch {
			}
			try {
				JEMduH0VExA3lbfYkow(cTrqbv0m4iJa1MGbfxE(target));
				EmailAddress bccRecipient = null;
				foreach (EmailAddress emailAddress in (ComplexPropertyCollection<EmailAddress>)cTrqbv0m4iJa1MGbfxE(source)) {
					bccRecipient = emailAddress;
					if (NA7YPDU5fddprHUv4eN(F22SNO0vAYkclboj9SM(emailAddress))) {
						continue;
					}
					hvYYde0kdnwyDtgVkbG(bccRecipient, null);
					a8FJtR0yH3XWQulAL8g(cTrqbv0m4iJa1MGbfxE(target), bccRecipient);
				}
			} catch {
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MixContactGroup(ContactGroup source, ContactGroup target, bool option) {
			CopyExtendedProperties(source, target, option);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MixContactGroupToEmail(ContactGroup source, EmailMessage target, bool option) {
			CopyExtendedProperties(source, target, option);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MixAppointment(Appointment source, Appointment target, bool option) {
			try {
				if (JQHtwmLB2o && (RVYPmkqWN7eM1WdZ6xj(source) || OfOtFjaNKl)) {
					string organizerSuffix = "";
					if (AddOrganizer2CleanedPrivate) {
						try {
							organizerSuffix = (string) RiPseXRnNmHdb132ewL(YP7SysUNJB1dhmKwBoO(8728), W3TiqY3II8ucc7FVEYD(TkASMJqzBEgmxMJ2iDb(source)), YP7SysUNJB1dhmKwBoO(1012));
						} catch {
						}
					}
					if (xEErNFRet4ox929cv2u(kkuGJw0pnFqDs7X1PCg(lhpV6p0QwpDBJo8Hf4V()), YP7SysUNJB1dhmKwBoO(38082))) {
						DNE7RRqa6eL4muFXyXZ(target, HQt7eSRMSN2OaWNFmfL(YP7SysUNJB1dhmKwBoO(38090), organizerSuffix));
					} else {
						DNE7RRqa6eL4muFXyXZ(target, HQt7eSRMSN2OaWNFmfL(YP7SysUNJB1dhmKwBoO(38108), organizerSuffix));
					}
					taF4IRqpa9jjPas1kgg(target, ArlrYDqjodqo2XAVbnp(""));
					VO576JqLMgivpyKbxiK(target, ExProperties.propCleanedPrivate, true);
					try {
						bool changed = (nBWdid0jCIKU3b0fkyt(target) != nBWdid0jCIKU3b0fkyt(source));
						if (changed) {
							UQgLOL0AXKQsXjKWIRC(target, nBWdid0jCIKU3b0fkyt(source));
						}
					} catch {
						UQgLOL0AXKQsXjKWIRC(target, nBWdid0jCIKU3b0fkyt(source));
					}
					QEVDORNYin((string)EUQwqHRYKvYQcHkHiFA(YP7SysUNJB1dhmKwBoO(38124), new object[0]), loglevel.debug);
					return;
				} else if (JQHtwmLB2o && !OfOtFjaNKl) {
					ppX5j9qlbfJ1pDBG1Xg(target, ExProperties.propCleanedPrivate);
				}
			} catch (Exception e) {
				QEVDORNYin((string)HQt7eSRMSN2OaWNFmfL(YP7SysUNJB1dhmKwBoO(38222), RsGZaIRhBj87PpxkLfT(e)), loglevel.error);
			}
			try {
				if (AddOrganizer2Appointments && bRftB7Hrg2 != 2) {
					string organizerSuffix = "";
					if (AddOrganizer2CleanedPrivate) {
						try {
							organizerSuffix = (string) RiPseXRnNmHdb132ewL(YP7SysUNJB1dhmKwBoO(8728), W3TiqY3II8ucc7FVEYD(TkASMJqzBEgmxMJ2iDb(source)), YP7SysUNJB1dhmKwBoO(1012));
						} catch {
						}
					}
					DNE7RRqa6eL4muFXyXZ(target, HQt7eSRMSN2OaWNFmfL(I0D6sHq3K8EHnGhrC0I(source), organizerSuffix));
					QEVDORNYin((string)EUQwqHRYKvYQcHkHiFA(YP7SysUNJB1dhmKwBoO(38252), new object[0]), loglevel.debug);
				} else {
					DNE7RRqa6eL4muFXyXZ(target, I0D6sHq3K8EHnGhrC0I(source));
				}
			} catch {
				try {
					DNE7RRqa6eL4muFXyXZ(target, I0D6sHq3K8EHnGhrC0I(source));
				} catch {
				}
			}
			try {
				taF4IRqpa9jjPas1kgg(target, oB3YCMqTLmpTIZ1eNp0(source));
			} catch {
			}
			try {
				o8U3Qq0a9Qu2MaeB1wb(target, Jw7ZFiqeVTfRqUfSNPJ(source));
			} catch {
			}
			try {
				if (nBWdid0jCIKU3b0fkyt(target) != nBWdid0jCIKU3b0fkyt(source)) {
					UQgLOL0AXKQsXjKWIRC(target, nBWdid0jCIKU3b0fkyt(source));
				}
			} catch {
				try {
					UQgLOL0AXKQsXjKWIRC(target, nBWdid0jCIKU3b0fkyt(source));
				} catch {
				}
			}
			try {
				cU2jBy0xc2El51xkQAh(target, WRwIysqbvsJWicruQKw(source));
			} catch {
			}
			try {
				cSgo560etaVuok8j2p8(target, yv320i0FsSM82BlB4y2(source));
			} catch {
			}
			try {
				I7JtSG0ZKnMtFx08cmB(target, SsS5Ck052LCDDBS33QL(source));
			} catch {
			}
			try {
				Iv1ZRLqNheQ300BgpLV(target, go1AiTqAmm2nI7iP7kl(source));
			} catch {
			}
			CopyExtendedProperties(source, target, option);
		}
	}
}
