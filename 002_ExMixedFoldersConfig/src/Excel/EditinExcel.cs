/*
 * Converts the configuration's service accounts and mix jobs into a single .xlsx table and back,
 * and wraps each direction in a save or open dialog. GenerateExcel writes one row per service,
 * then one row per job, with column 0 naming the kind of row. ReadFromExcel walks the rows back in
 * the same column order and appends the rebuilt objects to edited_services and edited_mixjobs.
 * Service rows fill columns 0 to 15, and job rows leave columns 2 to 15 blank so their settings
 * start at column 16; both methods depend on that layout. Password cells are wrapped in ~~~
 * markers on export so that import can tell stored values from newly typed ones.
 */
using System.Collections.Generic;
using System;
namespace ExMixedFoldersConfig.Excel
{
    internal partial class EditinExcel
    {
        /// <summary>
        /// Builds the workbook bytes before the dialog opens, so the table is generated even when
        /// the user cancels; the file is written only when ShowDialog returns true.
        /// </summary>
        public void exportToExcel(List<ExMixedFolders.MixJob> mixjobs, List<ExMixedFolders.ExchangeServiceAcc> services)
        {
            try
            {
                byte[] byteArray = GenerateExcel(mixjobs, services);

                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.FileName = "ExMixedFoldersConfiguration.xlsx"; // Default file name
                dialog.DefaultExt = ".xlsx"; // Default file extension
                dialog.Filter = "ExMixedFolders Export Table (.xlsx)|*.xlsx"; // Filter files by extension

                // Show save file dialog box
                bool? result = dialog.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                    System.IO.File.WriteAllBytes(dialog.FileName, byteArray);
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The configuration as an .xlsx table
        /// </summary>
        public byte[] GenerateExcel(List<ExMixedFolders.MixJob> mixjobs, List<ExMixedFolders.ExchangeServiceAcc> services)
        {
            {

                // Header cells come from the header string, and each data row is a list of strings
                // in the fixed column order that ReadFromExcel expects.
                OpenXMLExcel.SLExcelUtility.SLExcelData exceldata = new OpenXMLExcel.SLExcelUtility.SLExcelData();

                // Splitting on both semicolons and spaces and dropping empty entries means "Type;
                // Id Url" yields three headers, Type, Id and Url, so no header name can contain a
                // space.
                char[] splitchar = { ';', ' ' };
                foreach (string h in header.Split(splitchar,
                 StringSplitOptions.RemoveEmptyEntries))
                {
                    exceldata.Headers.Add(h);
                }

                // Each service becomes a 16-cell row: the marker "Service" in column 0, then
                // columns 1 to 15 in the order ReadFromExcel reads them.
                foreach (var service in services)
                {
                    List<string> list = new List<string>();
                    list.Add("Service");
                    list.Add(service.Serviceid);
                    list.Add(service.Serviceurl);
                    list.Add(service.Domain);
                    list.Add(service.MailAddress);
                    list.Add(service.Username);
                    // Wrapping as ~~~value~~~ lets ReadFromExcel store the value back unchanged. A
                    // null password becomes an empty, unmarked cell, which import then passes
                    // through EncryptMessage.
                    if (service.Password != null)
                        list.Add("~~~" + service.Password + "~~~");
                    else
                        list.Add("");
                    // Numeric settings are written with ToString and read back with int.Parse.
                    list.Add((service.Requested_server_version).ToString());
                    // These three settings are written as stored. On import each must parse as a
                    // bool and is rewritten as "True" or "False", so a cell holding "true" comes
                    // back as "True".
                    list.Add(service.Autodiscover);
                    list.Add(service.TrustEachCert);
                    list.Add(service.UseImpersonation);
                    list.Add((service.ImpersonationIdType).ToString());
                    list.Add(service.ProxyURL);
                    list.Add(service.ProxyPort);
                    list.Add(service.ProxyUserName);
                    // Same ~~~ marking as the account password.
                    if (service.ProxyPassword != null)
                        list.Add("~~~" +service.ProxyPassword + "~~~");
                    else
                        list.Add("");
                    exceldata.DataRows.Add(list);
                }

                // Job rows follow all service rows, and each job row has 46 cells, columns 0 to
                // 45.
                foreach (var mixjob in mixjobs)
                {
                    List<string> list = new List<string>();
                    // Only one kind label is written, and the flags are checked in this order. A
                    // job with both IsGAL and IsBackup set therefore exports as GalJob and
                    // re-imports with only IsGAL true.
                    if (mixjob.IsGAL)
                        list.Add("GalJob");
                    else if (mixjob.IsCategorySync)
                        list.Add("CategorySyncJob");
                    else if (mixjob.IsBackup)
                        list.Add("BackupJob");
                    else if (mixjob.IsRecover)
                        list.Add("RecoverJob");
                    else if (mixjob.JobType == ExMixedFolders.MixJob.SyncType.CSV)
                        list.Add("CSVImportJob");
                    else
                        list.Add("MixJob");

                    list.Add(mixjob.SMixJobID);
                    // Pads columns 2 to 15 so that job settings begin at column 16, past the
                    // service columns. ReadFromExcel jumps straight to index 16 and never reads
                    // these cells.
                    for (int i = 0; i < 14; i++)
                        list.Add("");

                    // From here the order must match the ++k reads in ReadFromExcel cell for cell:
                    // Servicename1 lands in column 16 and ErrorRetry in column 45.
                    list.Add(mixjob.Servicename1);
                    list.Add(mixjob.FolderPath1);
                    list.Add(mixjob.Mailbox1);
                    list.Add(mixjob.ImpersonationUser1);
                    list.Add((mixjob.Direction).ToString());
                    list.Add(mixjob.Servicename2);
                    list.Add(mixjob.FolderPath2);
                    list.Add(mixjob.Mailbox2);
                    list.Add(mixjob.ImpersonationUser2);
                    // Bool settings become True or False through ToString, which bool.Parse
                    // accepts on import.
                    list.Add((mixjob.SyncSubfolders).ToString());
                    list.Add((mixjob.Reset).ToString());
                    list.Add(mixjob.DefaultItemType);
                    list.Add((mixjob.GalSyncInterval).ToString());
                    list.Add(mixjob.SelectedGALList);
                    list.Add((mixjob.FilterMeetingRequest).ToString());
                    list.Add((mixjob.RemoveReminders).ToString());
                    list.Add((mixjob.SetMeetingAsAppointment).ToString());
                    list.Add((mixjob.SetMeetingAccepted).ToString());
                    list.Add((mixjob.SyncOnlyRespondedRequests).ToString());
                    list.Add((mixjob.CategorySyncInterval).ToString());
                    list.Add((mixjob.Migrationflags).ToString());
                    list.Add((mixjob.Paused).ToString());
                    list.Add((mixjob.BackupInterval).ToString());
                    list.Add(mixjob.Backup_directory);
                    list.Add(mixjob.AfterBackupCMD);
                    list.Add(mixjob.AfterBackupArgs);
                    list.Add((mixjob.SyncOnlyFutureChanges).ToString());
                    // A null limit is written as an empty cell. On import, an empty or non-numeric
                    // cell turns back into null.
                    if (mixjob.LastModificationLimit != null)
                        list.Add(((int)mixjob.LastModificationLimit).ToString());
                    else
                        list.Add("");
                    list.Add(mixjob.ImportFile);
                    list.Add((mixjob.ErrorRetry).ToString());


                    exceldata.DataRows.Add(list);
                }

                //This is the main part for generate Excel
                OpenXMLExcel.SLExcelUtility.SLExcelWriter excelWriter = new OpenXMLExcel.SLExcelUtility.SLExcelWriter();
                // SLExcelWriter turns the headers and rows into the .xlsx byte array that is
                // returned to the caller.
                return excelWriter.GenerateExcel(exceldata);
            }
        }

        /// <summary>
        /// The progress manager is switched to intermediate mode and the file is read only when a
        /// file is chosen. A read error is shown in a message box and then rethrown to the caller.
        /// </summary>
        public void ImportFromExcel(ProgressManager pm)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.FileName = "ExMixedFoldersConfiguration.xlsx"; // Default file name
            dialog.DefaultExt = ".csv"; // Default file extension
            dialog.Filter = "ExMixedFolders Import Table (.xlsx)|*.xlsx"; // Filter files by extension

            // Show open file dialog box
            bool? result = dialog.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                pm.SetIntermediateMode(true);
                try
                {
                    // BeginWaiting and SetTitle run before the read starts; ReadFromExcel then
                    // updates the title with each service id or job id as it reaches it.
                    pm.BeginWaiting();
                    pm.SetTitle("Reading from Excel");
                    ReadFromExcel(dialog.FileName, pm);
                }

                catch (Exception e)
                {
                    System.Windows.MessageBox.Show("Error: " + e.Message + " Line: " + e.Source, "Error");
                    throw;
                }
            }
            // Runs whether or not a file was chosen, and returns the progress manager to its
            // normal mode after a successful read.
            pm.SetIntermediateMode(false);
        }

        /// <summary>
        /// Reads the services and jobs of an .xlsx table into edited_services and edited_mixjobs
        /// </summary>
        public void ReadFromExcel(string filepath, ProgressManager pm)
        {
            {
                {
                    // Rows are handled from top to bottom, and the first cell of each row decides
                    // whether it becomes a service or a job, or ends the read.
                    OpenXMLExcel.SLExcelUtility.SLExcelData exceldata = new OpenXMLExcel.SLExcelUtility.SLExcelReader().ReadExcel(filepath);

                    for (int i = 0; i < exceldata.DataRows.Count; i++)
                    {
                        // k is the column cursor. Every field read uses ++k, so the reads must
                        // stay in the same order as the columns that GenerateExcel writes.
                        int k = 0;
                        var jobtype = exceldata.DataRows[i][k];

                        // Any row whose first cell is not one of the seven known labels stops the
                        // loop there, so later rows are ignored even if they are valid.
                        if (jobtype == "Service")
                        {
                            var newService = new ExMixedFolders.ExchangeServiceAcc();
                            newService.Serviceid = (exceldata.DataRows[i][++k]);
                            newService.Serviceurl = (exceldata.DataRows[i][++k]);
                            newService.Domain = (exceldata.DataRows[i][++k]);
                            newService.MailAddress = (exceldata.DataRows[i][++k]);
                            newService.Username = (exceldata.DataRows[i][++k]);

                            // pm may be null here, so this method can run without a progress
                            // display.
                            if (pm != null)
                                pm.SetTitle(newService.Serviceid);
                            // A cell wrapped in ~~~ is unwrapped and stored as it is: for
                            // "~~~abc~~~" (length 9), Substring(3, 9 - 6) gives "abc". Any other
                            // cell, including an empty one, goes through EncryptMessage first.
                            if (exceldata.DataRows[i][++k].StartsWith("~~~") && exceldata.DataRows[i][k].EndsWith("~~~"))
                                newService.Password = exceldata.DataRows[i][k].Substring(3,exceldata.DataRows[i][k].Length - 6);
                            else
                                newService.Password = ExMixedFolders.ExchangeServiceAcc.EncryptMessage(exceldata.DataRows[i][k], "service1@exchangeserver1");
                            // If the cell does not parse as an int, Requested_server_version keeps
                            // whatever value the new object starts with. k has already advanced,
                            // because ++k runs before int.Parse.
                            try
                            {
                                newService.Requested_server_version = int.Parse(exceldata.DataRows[i][++k]);
                            }
                            catch
                            { }
                            // bool.Parse is not guarded. A cell that is not true or false
                            // (case-insensitive) throws and ends the whole import, while rows
                            // added earlier stay in the lists.
                            newService.Autodiscover = (bool.Parse(exceldata.DataRows[i][++k])).ToString();
                            newService.TrustEachCert = (bool.Parse(exceldata.DataRows[i][++k])).ToString();
                            newService.UseImpersonation = (bool.Parse(exceldata.DataRows[i][++k])).ToString();
                            try
                            {
                                newService.ImpersonationIdType = int.Parse(exceldata.DataRows[i][++k]);
                            }
                            catch
                            { }
                            // An empty proxy cell leaves the property at its initial value instead
                            // of assigning an empty string.
                            if (!string.IsNullOrEmpty(exceldata.DataRows[i][++k]))
                                newService.ProxyURL = exceldata.DataRows[i][k];
                            if (!string.IsNullOrEmpty(exceldata.DataRows[i][++k]))
                                newService.ProxyPort = exceldata.DataRows[i][k];
                            if (!string.IsNullOrEmpty(exceldata.DataRows[i][++k]))
                                newService.ProxyUserName = exceldata.DataRows[i][k];
                            // Same ~~~ rule as the account password.
                            if (exceldata.DataRows[i][++k].StartsWith("~~~") && exceldata.DataRows[i][k].EndsWith("~~~"))
                                newService.ProxyPassword = exceldata.DataRows[i][k].Substring(3, exceldata.DataRows[i][k].Length - 6);
                            else
                                newService.ProxyPassword = ExMixedFolders.ExchangeServiceAcc.EncryptMessage(exceldata.DataRows[i][k], "service1@exchangeserver1");

                            // This method only appends to edited_services and never clears it.
                            edited_services.Add(newService);
                        }

                        else if (jobtype == "MixJob" || jobtype == "GalJob" || jobtype == "CategorySyncJob" || jobtype == "BackupJob" || jobtype == "RecoverJob" || jobtype == "CSVImportJob")
                        {
                            // Each kind flag is set explicitly, so only the flag matching the
                            // row's label is true. JobType is assigned only for CSVImportJob;
                            // otherwise it keeps the value the new MixJob starts with.
                            var newJob = new ExMixedFolders.MixJob();
                            if (jobtype == "GalJob")
                                newJob.IsGAL = true;
                            else
                                newJob.IsGAL = false;
                            if (jobtype == "CategorySyncJob")
                                newJob.IsCategorySync = true;
                            else
                                newJob.IsCategorySync = false;
                            if (jobtype == "BackupJob")
                                newJob.IsBackup = true;
                            else
                                newJob.IsBackup = false;
                            if (jobtype == "RecoverJob")
                                newJob.IsRecover = true;
                            else
                                newJob.IsRecover = false;
                            if (jobtype == "CSVImportJob")
                                newJob.JobType = ExMixedFolders.MixJob.SyncType.CSV;


                            newJob.SMixJobID = exceldata.DataRows[i][++k];
                            // Skips the blank padding in columns 2 to 15 and reads Servicename1
                            // from column 16. Without this jump, every later field would be read
                            // from the wrong column.
                            k = 16;
                            newJob.Servicename1 = exceldata.DataRows[i][k];
                            newJob.FolderPath1 = exceldata.DataRows[i][++k];
                            newJob.Mailbox1 = exceldata.DataRows[i][++k];
                            if (pm != null)
                                pm.SetTitle(newJob.SMixJobID);

                            newJob.ImpersonationUser1 = exceldata.DataRows[i][++k];
                            try
                            {
                                // Direction keeps its initial value when the cell is not an
                                // integer.
                                newJob.Direction = int.Parse(exceldata.DataRows[i][++k]);
                            }
                            catch
                            { }
                            newJob.Servicename2 = exceldata.DataRows[i][++k];
                            newJob.FolderPath2 = exceldata.DataRows[i][++k];
                            newJob.Mailbox2 = exceldata.DataRows[i][++k];
                            newJob.ImpersonationUser2 = exceldata.DataRows[i][++k];

                            // Not guarded: a cell that is not a bool throws here and aborts the
                            // import.
                            newJob.SyncSubfolders = bool.Parse(exceldata.DataRows[i][++k]);
                            newJob.Reset = bool.Parse(exceldata.DataRows[i][++k]);
                            newJob.DefaultItemType = exceldata.DataRows[i][++k];
                            try
                            { newJob.GalSyncInterval = int.Parse(exceldata.DataRows[i][++k]); }
                            catch
                            { }
                            newJob.SelectedGALList = exceldata.DataRows[i][++k];
                            newJob.FilterMeetingRequest = bool.Parse(exceldata.DataRows[i][++k]);
                            newJob.RemoveReminders = bool.Parse(exceldata.DataRows[i][++k]);
                            newJob.SetMeetingAsAppointment = bool.Parse(exceldata.DataRows[i][++k]);
                            newJob.SetMeetingAccepted = bool.Parse(exceldata.DataRows[i][++k]);
                            newJob.SyncOnlyRespondedRequests = bool.Parse(exceldata.DataRows[i][++k]);
                            try
                            {

                                newJob.CategorySyncInterval = int.Parse(exceldata.DataRows[i][++k]);
                            }
                            catch
                            { }
                            try
                            {
                                newJob.Migrationflags = int.Parse(exceldata.DataRows[i][++k]);
                            }
                            catch
                            { }
                            newJob.Paused = bool.Parse(exceldata.DataRows[i][++k]);

                            // Unlike the other integer fields, BackupInterval is not wrapped in
                            // try. An empty or non-integer cell throws here and ends the import.
                            newJob.BackupInterval = int.Parse(exceldata.DataRows[i][++k]);

                            newJob.Backup_directory = (exceldata.DataRows[i][++k]);
                            newJob.AfterBackupCMD = (exceldata.DataRows[i][++k]);
                            newJob.AfterBackupArgs = (exceldata.DataRows[i][++k]);
                            newJob.SyncOnlyFutureChanges = (bool.Parse(exceldata.DataRows[i][++k]));

                            // Parsed as a double and then truncated, so a cell of "30" gives 30
                            // and "7.9" gives 7. An empty, non-numeric or null cell gives null.
                            object LML = exceldata.DataRows[i][++k];
                            if(LML != null)
                            {
                                double LMLd = 0;
                                if(double.TryParse(LML.ToString(), out LMLd))
                                {
                                    newJob.LastModificationLimit = (int)LMLd;
                                }
                                else
                                {
                                    newJob.LastModificationLimit = null;
                                }
                            }
                            else
                            {
                                newJob.LastModificationLimit = null;
                            }

                            newJob.ImportFile = exceldata.DataRows[i][++k];
                            try
                            {
                                // ErrorRetry is the last column read, index 45; a failed parse
                                // keeps its initial value.
                                newJob.ErrorRetry = int.Parse(exceldata.DataRows[i][++k]);
                            }
                            catch
                            { }

                            // Appends in the same way as for services; earlier entries stay in
                            // edited_mixjobs.
                            edited_mixjobs.Add(newJob);
                        }
                        else
                            break;
                    }
                }
            }
        }
    }
}
