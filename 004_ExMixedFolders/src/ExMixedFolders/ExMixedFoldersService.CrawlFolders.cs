/*
 * Binds a starting folder in a primary and in an archive Exchange mailbox and lets a Revision
 * object crawl and pair the two folder hierarchies. It then writes the pairs, their ids and
 * per-mailbox folder statistics as CSV files. DoCrawlFolders picks each mailbox's starting
 * FolderId from a configured display name and binds both folders with one shared property set.
 * After the crawl it gives each revision row a status and a comment, keeps only distinct id rows,
 * and splits the statistics by IsPrimary into two files. The exports are only produced when the
 * service is running and both mailboxes are valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.PropertyInformation;
using ExMixedFolders.FolderStructure;

namespace ExMixedFolders
{
	/// <summary>
	/// Windows Service class that allows interactions with Exchange Mailbox Folder structure
	/// </summary>
	public partial class ExMixedFoldersService : ServiceBase
	{
		/// <summary>
		/// Main processing function of the background processing. Used when called as a windows service.
		/// <para> Reads the folder hierarchy of the primary and the archive mailbox and exports the folder mapping. </para>
		/// </summary>
		/// <param name="licenceSetup"> Setup providing the mailboxes and folders to inspect </param>
		/// <param name="dataDirectory"> Directory the exports are written to </param>
		/// <param name="isPersonalFolders"> True if User wanted Personal Folders Export </param>
		/// <returns> returns true if the export was written </returns>
		private static bool DoCrawlFolders(LicenceSetup licenceSetup, DirectoryInfo dataDirectory, bool isPersonalFolders)
		{
			// Stays false when the service is not running or a mailbox is invalid, so those cases
			// return false instead of throwing.
			bool result = false;
			try
			{
				if (service_is_running)
				{
					// Both mailboxes must be valid; if either is not, nothing is bound or written
					// and the method returns false.
					if (licenceSetup.PrimaryMailbox.IsValid
					    && licenceSetup.ArchiveMailbox.IsValid)
					{
						// Folder id of the folder to inspect
						FolderId fid = new FolderId(licenceSetup.PrimaryMailboxDisplayName);

						// The display name doubles as a folder id unless it equals one of two
						// marker constants. InboxFolderID selects MsgFolderRoot, the top of the
						// information store, and RootFolderID selects the hierarchy Root above it.
						// With a blank email address the well-known folder is resolved in the
						// service account's own mailbox; otherwise it is resolved in the named
						// mailbox.
						if (licenceSetup.PrimaryMailboxDisplayName == Constants.InboxFolderID)
						{
							// Primary Mailbox top of information store
							if(licenceSetup.PrimaryMailboxEmailAddress.IsBlank())
								fid = new FolderId(WellKnownFolderName.MsgFolderRoot);
							else
								fid = new FolderId(WellKnownFolderName.MsgFolderRoot,
									new Mailbox(licenceSetup.PrimaryMailboxEmailAddress));
						}
						else if (licenceSetup.PrimaryMailboxDisplayName == Constants.RootFolderID)
						{
							// Same choice as above, but for Root, the topmost folder of the
							// mailbox hierarchy.
							if (licenceSetup.PrimaryMailboxEmailAddress.IsBlank())
								fid = new FolderId(WellKnownFolderName.Root);
							else
								fid = new FolderId(WellKnownFolderName.Root,
									new Mailbox(licenceSetup.PrimaryMailboxEmailAddress));
						}
						
						// Cast Service to Exchange Service object.
						ExchangeService esprimary = (ExchangeService)ExService.Service(licenceSetup.PrimaryMailbox.Account);

						// Both binds request this one property set, so the primary and archive
						// folders given to Revision carry the same loaded properties.
						PropertySet properties = new PropertySet(BasePropertySet.IdOnly,
							new KnownExtendedProperties().PidTagAttributeHidden,
							FolderSchema.DisplayName,
							FolderSchema.ChildFolderCount,
							FolderSchema.ParentFolderId,
							FolderSchema.TotalCount,
							FolderSchema.FolderClass);

						Folder primaryRootFolder = FolderBind(esprimary, fid, properties, "");

						// Archive Mailbox
						FolderId fida = new FolderId(licenceSetup.ArchiveMailboxDisplayName);

						// Only the InboxFolderID marker is translated for the archive; any other
						// value, RootFolderID included, stays the FolderId built from the display
						// name.
						if (licenceSetup.ArchiveMailboxDisplayName == Constants.InboxFolderID)
						{
							// Archive Mailbox top of information store
							if (licenceSetup.ArchiveMailboxEmailAddress.IsBlank())
								fida = new FolderId(WellKnownFolderName.MsgFolderRoot);
							else
								fida = new FolderId(WellKnownFolderName.MsgFolderRoot,
									new Mailbox(licenceSetup.ArchiveMailboxEmailAddress));
						}

						// Cast Service to Exchange Service object.
						ExchangeService esarchive = (ExchangeService)ExService.Service(licenceSetup.ArchiveMailbox.Account);

						Folder archiveRootFolder = FolderBind(esarchive, fida, properties, "");
						// Revision receives both bound start folders together with HierarchyInfo,
						// and its results drive every export below.
						var rev = new Revision(primaryRootFolder, archiveRootFolder, licenceSetup.HierarchyInfo);

						if (isPersonalFolders)
							WriteDebug(Constants.CommandCrawlFolders, "Reading Folder Hierarchy for " + licenceSetup.HostName);
						else
							WriteDebug(Constants.CommandCrawlFolders, "Reading Folder Hierarchy for " + licenceSetup.HostName);

						// A failed crawl throws before any CSV is written, and the exception
						// reaches the caller through the rethrow below.
						if (!rev.CrawlHierarchy(dataDirectory, licenceSetup.HostName, licenceSetup.UseDisplayPath))
							throw new Exception("Could not crawl folders in remote store");

						// write log files
						var revisionData = rev.ExportRevisionData();
						var revFolderStatistic = rev.ExportFolderStatistic();

						// Exports go to ExportDirectoryName under dataDirectory, or to
						// PersonalFoldersDirectoryName for a personal-folders run; the directory
						// is created when missing.
						var lastRun = Path.Combine(dataDirectory.FullName, Constants.ExportDirectoryName);
						if (isPersonalFolders)
							lastRun = Path.Combine(dataDirectory.FullName, Constants.PersonalFoldersDirectoryName);

						if (!Directory.Exists(lastRun))
							Directory.CreateDirectory(lastRun);

						// export file named after the host
						var exportPath = lastRun + Constants.DirectorySeparator + licenceSetup.HostName + Constants.FileExtensionCsv;

						// Capacity covers the header plus one row per revision entry. The second
						// list later receives only rows whose status is active.
						var foldersCsvContent = new List<string>(revisionData.Count + 1);
						var foldersCsvContentLF = new List<string>(revisionData.Count + 1); 
						var idCsvContent = new List<string>();

						var foldersHeader = string.Format(Constants.FoldersCsvLineFormat, 
							Constants.FieldFolderPath, 
							Constants.FieldFolderClass, 
							Constants.FieldType, 
							Constants.FieldFolderParentId, 
							Constants.FieldFolderId, 
							Constants.FieldFolderAclTag, 
							Constants.FieldFolderRights, 
							"HasSubfolders", 
							Constants.FieldDisplayName, 
							Constants.FieldFolderRevision,
							Constants.FieldFolderInternRevision, 
							Constants.FieldItemsFolderId, 
							"MessageCount", 
							"MessageHashWithoutFlags", 
							"MessageHashWithoutFlagsAndCategoriesAndImportance", 
							"MessageHashSubjectAndBody", 
							"MessageHashSubject");

						// Both folder exports start with the same header line.
						foldersCsvContent.Add(foldersHeader);
						foldersCsvContentLF.Add(foldersHeader);

						var idsHeader = string.Format(Constants.IdsCsvLineFormat, 
							Constants.FieldType, 
							Constants.FieldFolderId, 
							Constants.FieldParentFolderId, 
							Constants.FieldItemId, 
							Constants.FieldAclTag, 
							Constants.FieldRights, 
							Constants.FieldItemRevision);

						idCsvContent.Add(idsHeader);

						if (isPersonalFolders)
							WriteDebug(Constants.CommandCrawlFolders, "Writing Folder Structure Personal Folders " + licenceSetup.HostName);
						else
							WriteDebug(Constants.CommandCrawlFolders, "Writing Folder Structure " + licenceSetup.HostName);

						// Each revision entry yields one folder row and at most one new id row.
						foreach (var data in revisionData)
						{
							// pairs with missing folder information are not mapped
							var skip = data.IsExcluded
							           || data.PrimaryFolderPath.IsBlank()
							           || data.ArchiveFolderPath.IsBlank()
							           || data.PrimaryFolderId.IsBlank()
							           || data.ArchiveFolderId.IsBlank();

							// Null names become empty strings so the decoding below never receives
							// null, which Convert.FromBase64String rejects.
							if (data.DisplayPath == null)
								data.DisplayPath = "";
							if (data.FolderName == null)
								data.FolderName = "";
							if (data.TargetPath == null)
								data.TargetPath = "";

							// names are stored base64 encoded
							var displayPath = Encoding.UTF8.GetString(Convert.FromBase64String(data.DisplayPath));
							var folderName = Encoding.UTF8.GetString(Convert.FromBase64String(data.FolderName));
							var targetPath = Encoding.UTF8.GetString(Convert.FromBase64String(data.TargetPath));

							// Line breaks in names become '?' so that a name cannot split its CSV
							// row across lines.
							displayPath = displayPath.Replace('\r', '?').Replace('\n', '?').Replace('\r', '?').Replace('\n', '?');
							folderName = folderName.Replace('\r', '?').Replace('\n', '?').Replace('\r', '?').Replace('\n', '?');

							// With name encoding enabled, the raw base64 values are written
							// instead of the decoded text; base64 contains no line breaks.
							// Decoding still runs first, so invalid base64 throws in either mode.
							if (IsNameEncodingEnabled(ExportOptions))
							{
								displayPath = data.DisplayPath;
								folderName = data.FolderName;
								targetPath = data.TargetPath;
							}

							// An incomplete pair starts with CommentIncomplete; the checks below
							// may replace it and may also clear the skip flag.
							var comment = skip ? Constants.CommentIncomplete : data.Comment;

							// When both paths are blank, the ids decide the row. For example, a
							// row with a blank primary id whose archive id matches the archive
							// start folder becomes CommentRootFolder and is kept, although skip
							// was true. A row with both ids blank stays skipped as
							// CommentNoFolders. An archive id that the service reports as
							// MsgFolderRoot becomes CommentTopOfInformationStore and is kept.
							if (data.PrimaryFolderPath.IsBlank() && data.ArchiveFolderPath.IsBlank())
							{
								if (data.PrimaryFolderId.IsBlank())
								{
									if (fida.UniqueId == data.ArchiveFolderId)
									{
										comment = Constants.CommentRootFolder;
										skip = false;
									}
									else if (data.ArchiveFolderId.IsBlank())
									{
										comment = Constants.CommentNoFolders;
										skip = true;
									}
									else if (ExService.IsWellKnownFolder(licenceSetup.ArchiveMailbox.Account, ExService.ToFolderId(data.ArchiveFolderId), WellKnownFolderName.MsgFolderRoot))
									{
										comment = Constants.CommentTopOfInformationStore;
										skip = false;
									}
									else
										comment = Constants.CommentPrimaryFolderMissing;
								}
								else if (data.ArchiveFolderId.IsBlank())
								{
									// Mirrors the archive-side checks for a row that has only a
									// primary id.
									if (fid.UniqueId == data.PrimaryFolderId)
									{
										comment = Constants.CommentRootFolder;
										skip = false;
									}
									else if (ExService.IsWellKnownFolder(licenceSetup.PrimaryMailbox.Account, ExService.ToFolderId(data.PrimaryFolderId), WellKnownFolderName.MsgFolderRoot))
									{
										comment = Constants.CommentTopOfInformationStore;
										skip = false;
									}
									else
										comment = Constants.CommentArchiveFolderMissing;
								}
							}
							else if (data.PrimaryFolderPath.IsBlank())
								comment = Constants.CommentPrimaryPathMissing;
							else if (data.ArchiveFolderPath.IsBlank())
								comment = Constants.CommentArchivePathMissing;
							else if (data.PrimaryFolderId.IsBlank())
								comment = Constants.CommentPrimaryFolderMissing;
							else if (data.ArchiveFolderId.IsBlank())
								comment = Constants.CommentArchiveFolderMissing;

							// The ignored marker replaces only the comment; the status still
							// follows the skip flag decided above.
							if (data.PrimaryFolderPath == Constants.IgnoredFolderPath || data.ArchiveFolderPath == Constants.IgnoredFolderPath)
								comment = Constants.CommentIgnored;

							var status = skip ? Constants.StatusSkipped : Constants.StatusActive;

							// Only kept rows are checked for duplicates. For rows sharing this
							// primary id and path, a duplicate exists when their count exceeds the
							// number of distinct archive ids. For example, archive ids A, A, B
							// give 3 rows but 2 groups, so the row is marked; A, B, C give 3 and
							// 3, so it is not. Each check scans all of revisionData, so the cost
							// grows with the square of the row count.
							if (!skip)
							{
								// a primary folder mapped more than once
								var samePrimary = revisionData.Where(r => r.PrimaryFolderId == data.PrimaryFolderId);
								var samePrimaryPath = samePrimary.Where(r => r.PrimaryFolderPath == data.PrimaryFolderPath);

								if (samePrimaryPath.Count() > 1
								    && samePrimaryPath.Count() != samePrimaryPath.GroupBy(r => r.ArchiveFolderId).Select(g => g).Count())
								{
									status = Constants.StatusDuplicate;
									comment = Constants.CommentDuplicate;
								}

								// an archive folder mapped more than once
								var sameArchive = revisionData.Where(r => r.ArchiveFolderId == data.ArchiveFolderId);
								// Same rule with the roles swapped: rows sharing this archive id
								// and path, grouped by primary id.
								var sameArchivePath = sameArchive.Where(r => r.ArchiveFolderPath == data.ArchiveFolderPath);

								if (sameArchivePath.Count() > 1
								    && sameArchivePath.Count() != sameArchivePath.GroupBy(r => r.PrimaryFolderId).Select(g => g).Count())
								{
									status = Constants.StatusDuplicate;
									comment = Constants.CommentDuplicate;
								}
							}

							var folderRow = string.Format(Constants.FoldersCsvLineFormat,
								status,
								comment,
								data.PrimaryFolderId,
								data.PrimaryFolderPath,
								data.ArchiveFolderId,
								data.ArchiveFolderPath,
								data.FolderClass,
								displayPath,
								folderName,
								targetPath,
								targetPath,
								data.ItemsFolderId,
								data.MessageCount,
								data.MessageHashWithoutFlags,
								data.MessageHashWithoutFlagsAndCategoriesAndImportance,
								data.MessageHashSubjectAndBody,
								data.MessageHashSubject);

							// Every row, skipped or not, goes to the main export.
							foldersCsvContent.Add(folderRow);

							// active mappings go to their own export as well
							if (string.Equals(status, Constants.StatusActive))
								foldersCsvContentLF.Add(folderRow);

							var idRow = string.Format(Constants.IdsCsvLineFormat,
								data.PrimaryFolderId,
								data.ArchiveFolderId,
								targetPath,
								(object)data.ItemId,
								(object)data.AclTag,
								(object)data.Rights,
								(object)data.ItemRevision);

							// Id rows are kept unique by exact string equality through a linear
							// search of the list.
							if (!idCsvContent.Contains(idRow))
								idCsvContent.Add(idRow);
						}

						// A count above 1 means at least one active row besides the header;
						// otherwise no active-folders file is written.
						if (foldersCsvContentLF.Count() > 1)
							File.WriteAllLines(exportPath.Replace(Constants.FileExtensionCsv, Constants.ActiveFoldersFileSuffix), foldersCsvContentLF.ToArray(), new UTF8Encoding(false));

						// UTF8Encoding(false) writes UTF-8 without a byte order mark. This file
						// and the ids file are written on every successful crawl.
						File.WriteAllLines(exportPath, foldersCsvContent.ToArray(), new UTF8Encoding(false));

						File.WriteAllLines(exportPath.Replace(Constants.FileExtensionCsv, Constants.IdsFileSuffix), idCsvContent.ToArray(), new UTF8Encoding(false));

						// folder statistics of the primary mailbox
						var statisticsCsvContent = new List<string>();
						// Each statistics file holds a header and then one row per statistic, with
						// its base64 folder path decoded.
						statisticsCsvContent.Add(string.Format(Constants.StatisticsCsvLineFormat, Constants.FieldParentFolderId, Constants.FieldTotalCount, Constants.FieldChildFolderCount));

						// Only statistics flagged IsPrimary go into the primary file.
						foreach (var statistic in revFolderStatistic.Where(s => s.IsPrimary))
						{
							statisticsCsvContent.Add(string.Format(Constants.StatisticsCsvLineFormat,
								Encoding.UTF8.GetString(Convert.FromBase64String(statistic.FolderPath)),
								statistic.TotalCount,
								statistic.ChildFolderCount));
						}

						File.WriteAllLines(exportPath.Replace(Constants.FileExtensionCsv, Constants.PrimaryStatisticsFileSuffix), statisticsCsvContent.ToArray(), new UTF8Encoding(false));

						// folder statistics of the archive mailbox
						statisticsCsvContent.Clear();
						// The cleared list is reused for the archive file, so the header has to be
						// added again.
						statisticsCsvContent.Add(string.Format(Constants.StatisticsCsvLineFormat, Constants.FieldParentFolderId, Constants.FieldTotalCount, Constants.FieldChildFolderCount));

						foreach (var statistic in revFolderStatistic.Where(s => !s.IsPrimary))
						{
							statisticsCsvContent.Add(string.Format(Constants.StatisticsCsvLineFormat,
								Encoding.UTF8.GetString(Convert.FromBase64String(statistic.FolderPath)),
								statistic.TotalCount,
								statistic.ChildFolderCount));
						}

						File.WriteAllLines(exportPath.Replace(Constants.FileExtensionCsv, Constants.ArchiveStatisticsFileSuffix), statisticsCsvContent.ToArray(), new UTF8Encoding(false));

						// True only after all exports have been written without an exception.
						result = true;
						WriteDebug(Constants.CommandCrawlFolders, Constants.MessageCrawlFoldersFinished + licenceSetup.HostName);
					}
					else
					{
						result = false;
					}
				}
			}
			catch
			{
				// The exception is rethrown unchanged, so errors reach the caller instead of
				// turning into a false result.
				throw;
			}
			// False here also covers the case where the service is not running.
			return result;
		}
	}
}
