/*
 * Pairs each child folder of a source Exchange folder with a same-named child of a target folder,
 * creates the target child when it is missing, and raises events so each matched pair can be
 * synced. Both parent folders are bound first. If either one is no longer found, its job id is
 * removed, IsErrordisabled is set and the method returns. For each child, CanSyncSubfolder, the
 * OnBeforeSubfolderCreate handler and the job's Direction decide whether it is skipped, created or
 * checked for removal. Matched or created pairs then get SyncFolderSettings and a
 * syncSubfolderHandlers event. Errors are logged with E-codes and routed to HandleMixException.
 */
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System;
using ExMixedFolders.Logging;
using ExMixedFolders.FolderStructure;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        #region eoh

        /// <summary>
        /// When sourcesecondtime is true, the source and target ids trade places in the sync event
        /// arguments. When keepFolder is true, a child whose parents can no longer be bound is
        /// logged instead of soft-deleted.
        /// </summary>
        internal void MixSubfolders(ExchangeService sourceService, ExchangeService targetService, FolderId sourceFolderId, FolderId targetFolderId, bool sourcesecondtime, bool keepFolder)
        {
            // Exceptions rethrown by the two bind blocks, and any thrown by HandleMixException in
            // the inner catches, end up in the outer catch at the end of the method.
            try
            {
                // Both start as null. Each bind block either assigns its folder, returns or
                // rethrows, so both are set before the loop uses them.
                ExFolder sourceFolder = null;
                ExFolder targetFolder = null;
                try
                {
                    sourceFolder = new ExFolder(sourceService, sourceFolderId);
                    // A null Folder() only skips this log line. GetChildren is still called on
                    // sourceFolder later.
                    if (sourceFolder.Folder() != null)
                    {
                        Log(String.Format("Mixfolder: Syncparentfolderpermissions: {0}", sourceFolder.Folder().DisplayName), Logger.loglevel.info);
                    }
                }
                catch (ServiceResponseException ex)
                {
                    // A missing source folder is treated as a normal end, not an error. The source
                    // job id is dropped and the job is disabled before the target is touched.
                    if (ex.ErrorCode == ServiceError.ErrorItemNotFound)
                    {
                        Log(String.Format("Source folder was deleted before sync could start. Aborting"), Logger.loglevel.info);
                        DeleteSourceExMixJobID();
                        IsErrordisabled = true;
                        return;
                    }
                    else
                    {
                        Log(String.Format("Error in Mixfolders, GetSrcFolder (E1): {0}", ex.Message), Logger.loglevel.info);
                        // The bare throw keeps the original stack. The outer catch logs it as
                        // E3P-1 and hands it to HandleMixException.
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    Log(String.Format("Error in Mixfolders, GetSrcFolder (E1): {0}", ex.Message), Logger.loglevel.info);
                    throw;
                }

                try
                {
                    targetFolder = new ExFolder(targetService, targetFolderId);
                }
                catch (ServiceResponseException ex)
                {
                    // Same handling as for the source, but here the subfolder job id is removed.
                    if (ex.ErrorCode == ServiceError.ErrorItemNotFound)
                    {
                        Log(String.Format("Target folder was deleted before sync could start. Aborting"), Logger.loglevel.info);
                        DeleteSubfolderExMixJobID();
                        IsErrordisabled = true;
                        return;
                    }
                    else
                    {
                        Log(String.Format("Error in Mixfolders, GetDestFolder (E2): {0}", ex.Message), Logger.loglevel.info);
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    Log(String.Format("Error in Mixfolders, GetDestFolder (E2): {0}", ex.Message), Logger.loglevel.info);
                    throw;
                }

                // On the second pass only Direction 2 goes on to the children. For example,
                // sourcesecondtime true with Direction 1 returns here, after both folders have
                // been confirmed to exist.
                if (sourcesecondtime && Direction != 2)
                {
                    return;
                }

                try
                {
                    Log(String.Format("Mixfolder: Folder2Folder (Sub): {0}", FolderPath1), Logger.loglevel.debug3);

                    // service_is_running is checked before each child, so a shutdown stops the
                    // walk between children and leaves the rest unprocessed.
                    foreach (ExFolder sourceItem in sourceFolder.GetChildren(AllSubfoldersFilter))
                    {
                        if (!ExMixedFoldersService.service_is_running)
                        {
                            break;
                        }
                        // Direction 3 is passed as a flag. A false result skips this child without
                        // searching the target.
                        if (CanSyncSubfolder(sourceService, sourceItem.Folder(), SMixJobID, Direction == 3, getWellKnownFolderName(sourceItem.Folder())) == false)
                        {
                            continue;
                        }
                        bool exists2Target = false;
                        Folder existing2Target = null;
                        // The server-side search narrows the target children to the same display
                        // name. The loop below checks again with exact C# string equality and
                        // keeps only the first child that matches exactly.
                        SearchFilter isequal = new SearchFilter.SearchFilterCollection(LogicalOperator.And, new SearchFilter[]
                        {
                        AllSubfoldersFilter
                        , new SearchFilter.IsEqualTo(FolderSchema.DisplayName, sourceItem.Folder().DisplayName)});
                        foreach (ExFolder targetItem in targetFolder.GetChildren(isequal))
                        {
                            if (sourceItem.Folder().DisplayName == targetItem.Folder().DisplayName)
                            {
                                exists2Target = true;
                                existing2Target = targetItem.Folder();
                                break;
                            }
                        }

                        try
                        {
                            if (exists2Target == false)
                            {
                                Log(String.Format("Mixfolder: Subfolder not found in target (Sub): {0}", ExFolder.FolderPath(sourceItem.Folder())), Logger.loglevel.debug);
                                // With no OnBeforeSubfolderCreate handler, the result stays 1 and
                                // the folder is created. A handler can return 2 to check the
                                // parents and possibly remove the folder, or any other value to
                                // skip it.
                                int myretval = 1;
                                if (OnBeforeSubfolderCreate != null)
                                {
                                    // The source child's unique id fills both id slots, and both
                                    // text slots are empty.
                                    SubfolderEventArgs e = new SubfolderEventArgs(sourceItem.Folderid.UniqueId, "", "", sourceItem.Folderid.UniqueId);
                                    OnBeforeSubfolderCreate(this, e);
                                    myretval = e.retval;
                                }

                                if (myretval == 2)
                                {
                                    // Both parents are bound again with IdOnly properties. Only a
                                    // null result from either bind starts the removal path. If
                                    // both bind, nothing further happens for this child, and
                                    // because exists2Target stays false, no sync event is raised.
                                    Folder targetParent = ExMixedFoldersService.FolderBind(targetService, targetFolderId, new PropertySet(BasePropertySet.IdOnly), "");
                                    Folder sourceParent = ExMixedFoldersService.FolderBind(sourceService, sourceFolderId, new PropertySet(BasePropertySet.IdOnly), "");
                                    if (targetParent == null || sourceParent == null)
                                    {
                                        if (deleteSubfolderHandlers != null)
                                        {
                                            deleteSubfolderHandlers(this, new SubfolderEventArgs(
                                              sourceItem.Folderid.UniqueId
                                              , "Folder does not exist anymore"
                                              , "Folder does not exist anymore"
                                              , sourceItem.Folderid.UniqueId));
                                        }

                                        // Unless keepFolder is set, the folder bound by the source
                                        // child's unique id on the target service is soft-deleted
                                        // after the delete handler has been told.
                                        if (!keepFolder)
                                        {
                                            Folder deletedFolder = ExMixedFoldersService.FolderBind(targetService, new FolderId(sourceItem.Folderid.UniqueId), new PropertySet(BasePropertySet.IdOnly, new PropertyDefinitionBase[] { FolderSchema.DisplayName }), "");
                                            DeleteFolder(deletedFolder, DeleteMode.SoftDelete);
                                        }
                                        else
                                        {
                                            Log(String.Format("Mixfolder: Subfolder kept (Sub): {0}", ExFolder.FolderPath(sourceItem.Folder())), Logger.loglevel.debug);
                                        }
                                    }
                                }
                                else if (myretval != 1)
                                {
                                    Log(String.Format("Mixfolder: Subfolder skipped (Sub): {0}", ExFolder.FolderPath(sourceItem.Folder())), Logger.loglevel.debug);
                                }

                                // The target folder type is chosen by the prefix of the source
                                // folder class. For example, "IPF.Appointment.Birthday" creates a
                                // CalendarFolder, while a null or unmatched class creates a plain
                                // Folder.
                                if (myretval == 1)
                                {
                                    Log(String.Format("Mixfolder: Create Subfolder (Sub): {0}", ExFolder.FolderPath(sourceItem.Folder())), Logger.loglevel.info);
                                    string folderClass = sourceItem.Folder().FolderClass;
                                    if (folderClass != null && folderClass.StartsWith("IPF.Contact"))
                                    {
                                        ContactsFolder contactsFolder = new ContactsFolder(targetService);
                                        CreateContactsFolder(targetFolderId, sourceItem.Folder(), contactsFolder);
                                        existing2Target = contactsFolder;
                                    }
                                    else if (folderClass != null && folderClass.StartsWith("IPF.Appointment"))
                                    {
                                        CalendarFolder calendarFolder = new CalendarFolder(targetService);
                                        CreateCalendarFolder(targetFolderId, sourceItem.Folder(), calendarFolder);
                                        existing2Target = calendarFolder;
                                    }
                                    else if (folderClass != null && folderClass.StartsWith("IPF.Task"))
                                    {
                                        TasksFolder taskFolder = new TasksFolder(targetService);
                                        CreateTasksFolder(targetFolderId, sourceItem.Folder(), taskFolder);
                                        existing2Target = taskFolder;
                                    }
                                    else
                                    {
                                        existing2Target = new Folder(targetService);
                                        CleaneOutlookFolderAndCreate(targetFolderId, sourceItem.Folder(), existing2Target);
                                    }
                                    // Setting this flag lets the block below copy settings and
                                    // raise the sync event for the newly created folder too.
                                    exists2Target = true;
                                }
                            }

                            if (exists2Target && existing2Target != null)
                            {
                                if (syncSubfolderHandlers != null)
                                {
                                    // With FullFolderNames off, only the first character of the
                                    // name is passed on. For example, "Projects" becomes "P".
                                    string srcPath = existing2Target.DisplayName;
                                    if (!Properties.Settings.Default.FullFolderNames)
                                    {
                                        srcPath = existing2Target.DisplayName.Substring(0, 1);
                                    }
                                    // Settings are copied only inside this handler check, so when
                                    // no sync handler is registered, a matched pair's settings are
                                    // not synced.
                                    SyncFolderSettings(sourceItem.Folder(), existing2Target);

                                    // On the second pass the target id goes first and is repeated
                                    // in the fourth slot. Otherwise the source id takes those
                                    // slots.
                                    if (sourcesecondtime)
                                    {
                                        syncSubfolderHandlers(this, new SubfolderEventArgs(
                                          existing2Target.Id.UniqueId
                                          , sourceItem.Folderid.UniqueId
                                          , srcPath
                                          , existing2Target.Id.UniqueId));
                                    }
                                    else
                                    {
                                        syncSubfolderHandlers(this, new SubfolderEventArgs(
                                          sourceItem.Folderid.UniqueId
                                          , existing2Target.Id.UniqueId
                                          , srcPath
                                          , sourceItem.Folderid.UniqueId));
                                    }
                                }
                                else
                                {
                                    Log("Mixfolder: No subfolder handler registered (Sub)", Logger.loglevel.debug3);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The child's path is logged before rethrowing. This ends the loop, so
                            // later children are not handled, and the catches just below receive
                            // the exception.
                            Log(String.Format("Error in Mixfolders, Subfolder (E3): {0} {1}", ex.Message, ExFolder.FolderPath(sourceItem.Folder())), Logger.loglevel.info);
                            throw;
                        }
                    }
                }
                catch (ServiceResponseException se)
                {
                    // ItemNotFound while walking the children is reported to the delete handler
                    // with the parent source and target ids. It does not go to HandleMixException.
                    if (se.ErrorCode == ServiceError.ErrorItemNotFound)
                    {
                        if (deleteSubfolderHandlers != null)
                        {
                            deleteSubfolderHandlers(this, new SubfolderEventArgs(
                              sourceFolderId.UniqueId
                              , targetFolderId.UniqueId
                              , "Folder does not exist anymore"
                              , ""));
                        }
                    }
                    else
                    {
                        // Any other service error, and any other exception below, is passed on
                        // with the E4 prefix.
                        HandleMixException(se, "Error in Mixfolders, ContinueWithSync (E4): ");
                    }
                }
                catch (Exception ex)
                {
                    HandleMixException(ex, "Error in Mixfolders, ContinueWithSync (E4): ");
                }
            }
            catch (Exception ex)
            {
                // The message is logged first as E3P-1 and then passed to HandleMixException under
                // the same E4 prefix as the inner handlers.
                Log(String.Format("Error in Mixfolders, Folder2Folder (E3P-1): {0}", ex.Message), Logger.loglevel.info);
                HandleMixException(ex, "Error in Mixfolders, ContinueWithSync (E4): ");
            }
        }
        #endregion
    }
}
