/*
 * Copies a source item's attachments onto a destination item. It first compares the two attachment
 * lists byte by byte and leaves the destination untouched when they already match. Otherwise it
 * clears the destination and rebuilds it in source order. File attachments carry over their
 * content, names and content IDs, and a missing ID is recovered from the source body text. Item
 * attachments are reloaded with a property set for their type, then passed to the class's
 * conversion method for that type and to CopyExtendedProperties, while the primaryFolders and
 * secondaryFolders fields switch on extra inline and contact-photo handling.
 */
using System;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.Logging;
using ExMixedFolders.Helper;

namespace ExMixedFolders
{
	public partial class MixJob
	{
		/// <summary>
		/// fixPidTagFlags is only passed through to the nested conversion and
		/// CopyExtendedProperties calls. A failure while copying any attachment is logged and
		/// rethrown after the destination list has already been cleared.
		/// </summary>
		private void CopyAttachmentsToMimeMessage(Item srcItem, Item dstMessage, bool fixPidTagFlags)
		{
			bool previousWasInline = false;
			// Starts true so that the lists count as different whenever the comparison below
			// doesn't run, that is with no source attachments or with different counts.
			bool attachmentsDiffer = true;
			if (srcItem.Attachments != null && srcItem.Attachments.Count > 0 && dstMessage.Attachments != null && dstMessage.Attachments.Count == srcItem.Attachments.Count)
			{
				attachmentsDiffer = false;
				int dstIndex = 0;
				foreach (Attachment srcAtt in srcItem.Attachments)
				{
					// Non-file pairs aren't compared by content; they mark the lists as different
					// and the scan moves to the next pair.
					if (!(srcAtt is FileAttachment) || !(dstMessage.Attachments[dstIndex] is FileAttachment))
					{
						attachmentsDiffer = true;
						dstIndex++;
						continue;
					}
					FileAttachment srcFile = (FileAttachment)srcAtt;
					FileAttachment dstFile = (FileAttachment)dstMessage.Attachments[dstIndex];
					// Both sides are loaded so Content holds the bytes before the length and byte
					// comparisons.
					LoadFileAttachment(srcFile);
					LoadFileAttachment(dstFile);
					// A length mismatch stops the scan at once, without the contact-photo
					// exception below.
					if (srcFile.Content.Length != dstFile.Content.Length)
					{
						attachmentsDiffer = true;
						break;
					}
					byte[] srcContent = srcFile.Content;
					for (int pos = 0; pos < srcContent.Length; pos++)
					{
						if (srcContent[pos] != dstFile.Content[pos])
						{
							attachmentsDiffer = true;
							break;
						}
					}
					if (attachmentsDiffer)
					{
						// On Exchange 2010 or later, a differing destination file flagged as a
						// contact photo is treated as equal, so its content alone doesn't trigger
						// a rebuild; the scan still stops here.
						if (dstMessage.Service.RequestedServerVersion >= ExchangeVersion.Exchange2010 && dstFile.IsContactPhoto)
						{
							attachmentsDiffer = false;
						}
						break;
					}
					dstIndex++;
				}
			}

			bool hasSourceAttachments = srcItem.Attachments != null && srcItem.Attachments.Count > 0;
			// Two outcomes return early. With no source attachments the destination is emptied,
			// since attachmentsDiffer is still true; with matching lists the destination is left
			// as it is. For example, a source with 0 attachments and a destination with 2 leaves
			// the destination empty.
			if (!(hasSourceAttachments && attachmentsDiffer))
			{
				if (attachmentsDiffer)
				{
					dstMessage.Attachments.Clear();
				}
				return;
			}

			// 1-based position of the source attachment, counted for every attachment including
			// skipped ones, and matched against the order of the references found in the body.
			int attachmentIndex = 0;
			dstMessage.Attachments.Clear();
			foreach (Attachment srcAtt in srcItem.Attachments)
			{
				attachmentIndex++;
				if (srcAtt is FileAttachment)
				{
					try
					{
						FileAttachment srcAttTyped = (FileAttachment)srcAtt;
						LoadFileAttachment(srcAttTyped);
						// When both folder lists are non-empty, only the first of a run of
						// consecutive inline attachments is copied. For example, inline, inline,
						// file, inline copies the 1st, 3rd and 4th, because previousWasInline
						// isn't updated on a skip.
						if (primaryFolders.Count >= 1 && secondaryFolders.Count >= 1)
						{
							if (previousWasInline && srcAttTyped.IsInline)
							{
								Log("cid found for " + srcAttTyped.Name, Logger.loglevel.debug);
								continue;
							}
							previousWasInline = srcAttTyped.IsInline;
						}
						string filename = srcAttTyped.FileName;
						if (filename == null) filename = srcAttTyped.Name;
						string contentType = srcAttTyped.ContentType;
						string contentId = srcAttTyped.ContentId;
						string contentLocation = srcAttTyped.ContentLocation;
						// Without a content ID, one is recovered from the source body: for the
						// n-th attachment, the n-th position returned by FindPositionsAfterMarker
						// is read up to the next double quote.
						if (srcAttTyped.ContentId == null)
						{
							try
							{
								int refIndex = 0;
								HashSet<int> inlineRefs = FindPositionsAfterMarker(srcItem.Body.Text);
								if (inlineRefs.Count > 0)
								{
									foreach (int index in inlineRefs)
									{
										refIndex++;
										string rawheader = srcItem.Body.Text.Substring(index);
										// IndexOf returns -1 when no quote follows, and Substring
										// then throws. The empty catch below absorbs that and a
										// null body, and keeps whatever filename and contentType
										// were already set.
										rawheader = rawheader.Substring(0, rawheader.IndexOf('"'));
										if (attachmentIndex != refIndex) continue;
										// A missing or extension-less name gets the extension of
										// the MIME type sniffed from the content, and the sniffed
										// type replaces the source content type. For example, a
										// third attachment with no name becomes InlineAttachtment3
										// plus that extension.
										if (filename == null || !filename.Contains("."))
										{
											contentType = ImageHelper.GetImageMimeType(srcAttTyped.Content);
											if (filename == null)
											{
												filename = "InlineAttachtment" + attachmentIndex.ToString() + ImageHelper.GetFileExtentionFromContentType(contentType);
											}
											else
											{
												filename = filename + ImageHelper.GetFileExtentionFromContentType(contentType);
											}
										}
										contentId = rawheader;
										break;
									}
								}
							}
							catch
							{
							}
						}
						FileAttachment targetAttachment = dstMessage.Attachments.AddFileAttachment(filename, srcAttTyped.Content);
						targetAttachment.ContentId = contentId;
						targetAttachment.ContentLocation = contentLocation;
						targetAttachment.ContentType = contentType;

						if (dstMessage.Service.RequestedServerVersion >= ExchangeVersion.Exchange2010)
						{
							try
							{
								// The case-sensitive check looks for lowercase "inline" in the
								// final file name. It runs only on Exchange 2010 or later, and a
								// failure to set the flag is ignored.
								targetAttachment.IsInline = filename.Contains("inline");
							}
							catch
							{
							}
						}

						// With both folder lists non-empty, the source's IsInline overwrites the
						// name-based value set above. IsContactPhoto is copied only from email
						// messages, and each setter failure is ignored on its own.
						if (primaryFolders.Count >= 1 && secondaryFolders.Count >= 1)
						{
							if (srcItem is EmailMessage)
							{
								try
								{
									targetAttachment.IsContactPhoto = srcAttTyped.IsContactPhoto;
								}
								catch
								{ }
							}
							try
							{
								targetAttachment.IsInline = srcAttTyped.IsInline;
							}
							catch
							{
							}
						}
					}
					catch (Exception excptFull)
					{
						// Logged at info level and rethrown, so the caller sees the failure with
						// the destination already cleared and only partly rebuilt.
						Log("Error in copy of attachment. Aborting." + ExMixedFoldersService.GetExceptionMessageChain(excptFull), Logger.loglevel.info);
						throw;
					}
				}
				else     // Item
				{
					try
					{
						ItemAttachment srcAttTyped = (ItemAttachment)srcAtt;
						// This first load, with no property set, makes the attached item available
						// so its type can pick the branch; each branch then reloads with its own
						// set before converting.
						LoadItemAttachment(srcAttTyped, null);
						// Every branch follows the same steps: add a typed item attachment,
						// reload, convert with the type's own method, copy extended properties,
						// then copy content ID, location, type and name. The name falls back to
						// the subject when it is null, and an item of any other type adds nothing.
						if (srcAttTyped.Item is EmailMessage)
						{
							ItemAttachment<EmailMessage> tempAttachmentEmailMessage = dstMessage.Attachments.AddItemAttachment<EmailMessage>();
							LoadItemAttachment(srcAttTyped, TaggedPropertySetPropertySets.EmailMessageAttachmentWithItemMimePlusExtended);
							ConvertaEmailMessage((EmailMessage)srcAttTyped.Item, tempAttachmentEmailMessage.Item, fixPidTagFlags);
							CopyExtendedProperties(srcAttTyped.Item, tempAttachmentEmailMessage.Item, fixPidTagFlags);
							tempAttachmentEmailMessage.ContentId = srcAttTyped.ContentId;
							tempAttachmentEmailMessage.ContentLocation = srcAttTyped.ContentLocation;
							tempAttachmentEmailMessage.ContentType = srcAttTyped.ContentType;
							tempAttachmentEmailMessage.Name = srcAttTyped.Name;
							if (tempAttachmentEmailMessage.Name == null)
							{
								tempAttachmentEmailMessage.Name = srcAttTyped.Item.Subject;
							}
						}
						else if (srcAttTyped.Item is Appointment)
						{
							ItemAttachment<Appointment> tempAttachmentAppointment = dstMessage.Attachments.AddItemAttachment<Appointment>();
							LoadItemAttachment(srcAttTyped, TaggedPropertySetPropertySets.AppointmentAttachmentWithItemMime);
							MixAppointment((Appointment)srcAttTyped.Item, tempAttachmentAppointment.Item, fixPidTagFlags);
							CopyExtendedProperties(srcAttTyped.Item, tempAttachmentAppointment.Item, fixPidTagFlags);
							tempAttachmentAppointment.ContentId = srcAttTyped.ContentId;
							tempAttachmentAppointment.ContentLocation = srcAttTyped.ContentLocation;
							tempAttachmentAppointment.ContentType = srcAttTyped.ContentType;
							tempAttachmentAppointment.Name = srcAttTyped.Name;
							if (tempAttachmentAppointment.Name == null)
							{
								tempAttachmentAppointment.Name = srcAttTyped.Item.Subject;
							}
						}
						else if (srcAttTyped.Item is Task)
						{
							ItemAttachment<Task> tempAttachmentTask = dstMessage.Attachments.AddItemAttachment<Task>();
							LoadItemAttachment(srcAttTyped, TaggedPropertySetPropertySets.TaskAttachmentWithItemMime);
							CopyTaskChanges((Task)srcAttTyped.Item, tempAttachmentTask.Item);
							CopyExtendedProperties(srcAttTyped.Item, tempAttachmentTask.Item, fixPidTagFlags);
							tempAttachmentTask.ContentId = srcAttTyped.ContentId;
							tempAttachmentTask.ContentLocation = srcAttTyped.ContentLocation;
							tempAttachmentTask.ContentType = srcAttTyped.ContentType;
							tempAttachmentTask.Name = srcAttTyped.Name;
							if (tempAttachmentTask.Name == null)
							{
								tempAttachmentTask.Name = srcAttTyped.Item.Subject;
							}
						}
						else if (srcAttTyped.Item is MeetingMessage)
						{
							ItemAttachment<MeetingMessage> tempAttachmentMeetingMessage = dstMessage.Attachments.AddItemAttachment<MeetingMessage>();
							LoadItemAttachment(srcAttTyped, TaggedPropertySetPropertySets.MeetingMessageAttachmentWithItemMime);
							MixMeetingMessage((MeetingMessage)srcAttTyped.Item, tempAttachmentMeetingMessage.Item, fixPidTagFlags);
							CopyExtendedProperties(srcAttTyped.Item, tempAttachmentMeetingMessage.Item, fixPidTagFlags);
							tempAttachmentMeetingMessage.ContentId = srcAttTyped.ContentId;
							tempAttachmentMeetingMessage.ContentLocation = srcAttTyped.ContentLocation;
							tempAttachmentMeetingMessage.ContentType = srcAttTyped.ContentType;
							tempAttachmentMeetingMessage.Name = srcAttTyped.Name;
							if (tempAttachmentMeetingMessage.Name == null)
							{
								tempAttachmentMeetingMessage.Name = srcAttTyped.Item.Subject;
							}
						}
						else if (srcAttTyped.Item is Contact)
						{
							ItemAttachment<Contact> tempAttachmentContact = dstMessage.Attachments.AddItemAttachment<Contact>();
							PropertySet contactPropertySet = new PropertySet(TaggedPropertySetPropertySets.ContactAttachmentWithItemMime);
							// Properties are dropped when either service targets an older schema
							// version, so the load doesn't request properties that version lacks:
							// HasPicture for Exchange 2007 SP1, and TextBody for anything before
							// Exchange 2013.
							if (dstMessage.Service.RequestedServerVersion == ExchangeVersion.Exchange2007_SP1 || srcItem.Service.RequestedServerVersion == ExchangeVersion.Exchange2007_SP1)
							{
								contactPropertySet.Remove(ContactSchema.HasPicture);
							}
							if (dstMessage.Service.RequestedServerVersion < ExchangeVersion.Exchange2013 || srcItem.Service.RequestedServerVersion < ExchangeVersion.Exchange2013)
							{
								contactPropertySet.Remove(ItemSchema.TextBody);
							}
							LoadItemAttachment(srcAttTyped, contactPropertySet);
							// Merge_Contact receives false rather than fixPidTagFlags, which still
							// goes to CopyExtendedProperties.
							Merge_Contact((Contact)srcAttTyped.Item, tempAttachmentContact.Item, false);
							CopyExtendedProperties(srcAttTyped.Item, tempAttachmentContact.Item, fixPidTagFlags);
							tempAttachmentContact.ContentId = srcAttTyped.ContentId;
							tempAttachmentContact.ContentLocation = srcAttTyped.ContentLocation;
							tempAttachmentContact.ContentType = srcAttTyped.ContentType;
							tempAttachmentContact.Name = srcAttTyped.Name;
							if (tempAttachmentContact.Name == null)
							{
								tempAttachmentContact.Name = srcAttTyped.Item.Subject;
							}
						}
						else if (srcAttTyped.Item is PostItem)
						{
							ItemAttachment<PostItem> tempAttachmentPostItem = dstMessage.Attachments.AddItemAttachment<PostItem>();
							LoadItemAttachment(srcAttTyped, TaggedPropertySetPropertySets.PostItemAttachmentWithItemMime);
							ConvertaPostItem((PostItem)srcAttTyped.Item, tempAttachmentPostItem.Item);
							CopyExtendedProperties(srcAttTyped.Item, tempAttachmentPostItem.Item, fixPidTagFlags);
							tempAttachmentPostItem.ContentId = srcAttTyped.ContentId;
							tempAttachmentPostItem.ContentLocation = srcAttTyped.ContentLocation;
							tempAttachmentPostItem.ContentType = srcAttTyped.ContentType;
							tempAttachmentPostItem.Name = srcAttTyped.Name;
							if (tempAttachmentPostItem.Name == null)
							{
								tempAttachmentPostItem.Name = srcAttTyped.Item.Subject;
							}
						}
					}
					catch (Exception excp)
					{
						// Logged at error level, unlike the file branch, and rethrown.
						Log("Error in copy of attachment. Aborting." + ExMixedFoldersService.GetExceptionMessageChain(excp), Logger.loglevel.error);

						throw;
					}
				}
			}
			return;
		}
	}
}
