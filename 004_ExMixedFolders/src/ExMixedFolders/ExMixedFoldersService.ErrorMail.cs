/*
 * Runs a background loop that, every ten minutes, re-tunes parallelism and, on every seventh pass,
 * mails the collected error log to each Exchange account that has an error mail address. The mail
 * body is the text of errors.log, and service.log goes along as an attachment, zipped once it
 * passes 1 MB. After the mail round, errors.log is moved aside to errors.temp so that later errors
 * collect in a new file.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading.Tasks;
using static ExMixedFolders.Logging.Logger;
using static ExMixedFolders.Properties.Resources;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        public async System.Threading.Tasks.Task ErrorMailTask()
        {
            // Starting at 4 rather than 0 makes the first mail go out on the fourth pass, about 30
            // minutes after start. After that it goes out every 70 minutes, because the counter
            // climbs from 0 to 7 over seven delays.
            int errormailcounter = 4;
            while (!ServiceCancellation.IsCancellationRequested)
            {
                ModifyParallelism();
                if (errormailcounter > 6)
                {
                    errormailcounter = 0;
                    SendErrorMail();
                }
                // Cancelling the token ends the wait early with an exception, which also ends the
                // loop.
                await System.Threading.Tasks.Task.Delay(10 * 60 * 1000, ServiceCancellation.Token);
                errormailcounter++;
            }
        }

        // one pass of ErrorMailTask: errors.log (with service.log, zipped over 1 MB) to the accounts with an error mail address
        internal void SendErrorMail()
        {
            {
                {
                    string datapath = GetDataPath(ServiceName);
                    string logfile = Path.Combine(datapath, "errors.log");
                    string attachmentfile = Path.Combine(datapath, "service.log");
                    string tmp_logfile = Path.Combine(datapath, "errors.temp");
                    foreach (ExchangeServiceAcc service in exchangeServices.Where(x => x.HasErrorMail))
                    {
                        if (File.Exists(logfile))
                        {
                            try
                            {
                                // An account without a connected service is initialised here. If
                                // it still has no service, it is skipped silently.
                                if (service.Service == null) service.Init(null, true);
                                if (service.Service != null)
                                {
                                    EmailMessage erromailmessage = new EmailMessage(service.Service);
                                    erromailmessage.Subject = string.Format(ExMixedFolders.Properties.Resources.ErrorMailSubject, ServiceName, Environment.MachineName);
                                    string content = File.ReadAllText(logfile);
                                    FileInfo fileInfo = new FileInfo(attachmentfile);
                                    // If service.log is missing, this throws. The catch below logs
                                    // it and moves on to the next account.
                                    if (fileInfo.Length > 1024 * 1024)
                                    {
                                        string logfileZipped = attachmentfile + ExMixedFolders.Properties.Resources.FileExtensionZip;
                                        // Opening in Create mode fails if the zip already exists,
                                        // so a zip left from the last round is deleted first.
                                        if (File.Exists(logfileZipped)) File.Delete(logfileZipped);
                                        using (ZipArchive archive = ZipFile.Open(logfileZipped, ZipArchiveMode.Create))
                                        {
                                            archive.CreateEntryFromFile(attachmentfile, Path.GetFileName(attachmentfile));
                                        }
                                        erromailmessage.Attachments.AddFileAttachment(attachmentfile + ExMixedFolders.Properties.Resources.FileExtensionZip);
                                    }
                                    else
                                    {
                                        erromailmessage.Attachments.AddFileAttachment(attachmentfile);
                                    }
                                    erromailmessage.Body = new MessageBody(BodyType.Text, content);
                                    erromailmessage.ToRecipients.Add(service.ErrorMailAddress);
                                    erromailmessage.Send();
                                    erromailmessage = null;
                                    content = null;
                                    fileInfo = null;
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure is logged per account, so one bad account doesn't stop
                                // the mail to the others.
                                LogError(ExMixedFolders.Properties.Resources.ErrorMailSentError, ex.Message);
                            }
                        }
                    }
                    // The move happens whether or not the sends above succeeded, but only when
                    // some account is set up for error mail. Without one, errors.log keeps
                    // growing.
                    if (File.Exists(logfile) && exchangeServices.Any(x => x.HasErrorMail))
                    {
                        try
                        {
                            // The move is made under the logger's lock object, so it can't
                            // interleave with code that holds the same lock. Any older errors.temp
                            // is replaced.
                            lock(ExMixedFolders.Logging.Logger.logfilelock)
                            {
                                if (File.Exists(tmp_logfile)) File.Delete(tmp_logfile);
                                File.Move(logfile, tmp_logfile);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogInfo(ExMixedFolders.Properties.Resources.ErrorMailSentError, ex.Message);
                        }
                    }
                }
            }
        }
    }
}
