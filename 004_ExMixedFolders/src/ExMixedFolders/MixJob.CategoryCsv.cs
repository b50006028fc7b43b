/*
 * Runs two periodic jobs for a MixJob. Category sync copies the folder-mapping XML stored in a
 * calendar user configuration from the first service account to the second. It either replaces the
 * target data outright or merges mappings by their ItemIDmapping attribute. The CSV job reads a
 * semicolon-separated or Excel file and creates or updates one Exchange item per row, keyed by a
 * link ID stored in the CSVLinkID extended property. It collects the link IDs it sees for an
 * optional deletion pass. The pollTicks counter and LastSyncTime carry state between calls, so
 * each job does real work only when its interval has passed or its file has changed.
 */
using Microsoft.Exchange.WebServices.Data;
using OpenXMLExcel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.XPath;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    ///<summary>One instance of a MixJob</summary>
    public partial class MixJob
    {
        //Exchange data is fetched by polling
        internal void pollDataFromExchange()
        {
            pollTicks++;
            // With a CategorySyncInterval of 5, the sync body runs only on every 300th call. The
            // counter is reset before the try block, so a failed run still waits a full interval
            // before the next attempt.
            if (pollTicks < CategorySyncInterval * 60) return;
            pollTicks = 0;
            try {
                if (!IsCategorySync)
                {
                    // This return skips the progress report at the end of the method, so
                    // non-category jobs log this error once per interval and send nothing to the
                    // configurator.
                    Log("This job is not a category sync job. It is for export/import.", Logger.loglevel.error);
                    return;
                }   
                else
                {
                    Log("Check syncronisation exchange services for mixjob......", Logger.loglevel.debug);
                    // Each account is initialised again only when its service is not valid. If
                    // either one is still invalid afterwards, nothing is synchronised and only the
                    // progress report below is sent.
                    if (!isExchangeServiceValid(ServiceAccount1)) ServiceAccount1.Init(null);
                    if (!isExchangeServiceValid(ServiceAccount2)) ServiceAccount2.Init(null);
                    if (isExchangeServiceValid(ServiceAccount2) && isExchangeServiceValid(ServiceAccount1))
                    {
                        // Reads the configuration object named after this job's ID from the source
                        // calendar, with its XML data loaded.
                        UserConfiguration configurationsource = (UserConfiguration)getCName(Esource(ServiceAccount1), SMixJobID, WellKnownFolderName.Calendar, UserConfigurationProperties.XmlData);
                        string connectionIDfromfirtstsettings = (string)mixjobConnections(ExMixedFoldersService.ServiceExMixedFolders)[SMixJobID, "connectionID"];
                        // When the job settings hold a connection ID, it is passed to
                        // setConnectionID together with the source XML data before that data is
                        // read again for the stream below.
                        if (!String.IsNullOrEmpty(connectionIDfromfirtstsettings)) setConnectionID(connectionIDfromfirtstsettings, getUserConfigurationData(configurationsource));
                        StreamReader sr = new StreamReader(new MemoryStream(getUserConfigurationData(configurationsource)), Encoding.UTF8, true);
                        UserConfiguration configurationtarget = (UserConfiguration)getCName(Etarget(ServiceAccount2), SMixJobID, WellKnownFolderName.Calendar, UserConfigurationProperties.XmlData);
                        // In two-way mode the target XML is overwritten byte for byte with the
                        // source XML. Any target-only mappings are lost.
                        if (Direction == (int)SyncDirection.TwoWays) setUserConfigurationData(configurationtarget, getUserConfigurationData(configurationsource));
                        else
                        {
                            StreamReader sr2 = new StreamReader(new MemoryStream(getUserConfigurationData(configurationtarget)), Encoding.UTF8, true);

                            XmlTextReader configfile1 = null;
                            configfile1 = new XmlTextReader(sr);
                            // DTDs are prohibited, so a configuration containing one makes Load
                            // throw, and the whole run ends in the catch block.
                            configfile1.DtdProcessing = DtdProcessing.Prohibit;
                            XmlTextReader configfile2 = null;
                            configfile2 = new XmlTextReader(sr2);
                            configfile2.DtdProcessing = DtdProcessing.Prohibit;

                            XmlDocument configfile1XMLData = new XmlDocument();
                            configfile1XMLData.Load(configfile1);
                            XmlDocument configfile2XMLData = new XmlDocument();
                            configfile2XMLData.Load(configfile2);

                            // The namespace prefix is bound to the source document's root
                            // namespace and is used for both queries. If the target root uses a
                            // different namespace, no target mappings match, and every source
                            // mapping is appended as new.
                            XmlNamespaceManager manager = new XmlNamespaceManager(configfile1XMLData.NameTable);
                            manager.AddNamespace("ns", configfile1XMLData.DocumentElement.NamespaceURI);
                            XmlNodeList configfile1Mappings = configfile1XMLData.SelectNodes("//ns:folderMapping", manager);
                            XmlNodeList configfile2Mappings = configfile2XMLData.SelectNodes("//ns:folderMapping", manager);
                            List<XmlNode> moddedNewMappings = new List<XmlNode>();
                            // Merge rule: source mappings A and B against target mappings A and C
                            // give a target with A's name and colour updated, C kept, and B
                            // appended. A mapping missing any of the three attributes throws a
                            // NullReferenceException, which the outer catch logs.
                            foreach (XmlNode f1 in configfile1Mappings)
                            {
                                bool idsequal = false;
                                foreach (XmlNode f2 in configfile2Mappings)
                                {
                                    if (f2.Attributes["ItemIDmapping"].InnerText == f1.Attributes["ItemIDmapping"].InnerText)
                                    {
                                        idsequal = true;
                                        f2.Attributes["categoryName"].Value = f1.Attributes["categoryName"].InnerText;
                                        f2.Attributes["categoryColor"].Value = f1.Attributes["categoryColor"].InnerText;
                                        break;
                                    }
                                }
                                // Unmatched source mappings are only queued here because they
                                // belong to the source document and cannot be appended to the
                                // target as they are.
                                if (!idsequal) moddedNewMappings.Add(f1);
                            }
                            // Appending needs the ExMixedFolders root element. If the target lacks
                            // it, the node is null and CreateElement's use of it throws.
                            XmlNode configfile2RootNode = configfile2XMLData.SelectSingleNode("//ns:ExMixedFolders", manager);
                            foreach (XmlNode moddedNewMapping in moddedNewMappings)
                            {
                                // The new element is rebuilt in the target document with the
                                // root's namespace, and each attribute is copied by name and
                                // value.
                                XmlElement el = configfile2XMLData.CreateElement("folderMapping", configfile2RootNode.NamespaceURI);
                                foreach (XmlAttribute attr in moddedNewMapping.Attributes)
                                {
                                    XmlAttribute attr2 = null;
                                    attr2 = configfile2XMLData.CreateAttribute(attr.Name);
                                    attr2.Value = attr.InnerText;
                                    el.SetAttributeNode(attr2);
                                }
                                configfile2RootNode.AppendChild(el);
                            }
                            // The merged target document is serialised to a byte array so it can
                            // replace the configuration's XML data.
                            MemoryStream xmlStreamConfig2 = new MemoryStream();
                            configfile2XMLData.Save(xmlStreamConfig2);
                            setUserConfigurationData(configurationtarget, xmlStreamConfig2.ToArray());
                        }
                        // Both branches persist their change only through this Update call on the
                        // target configuration.
                        configurationtarget.Update();
                    }
                }
            } catch (Exception ex)
            {
                // Exceptions are only logged and not rethrown, so the polling caller keeps running
                // and the next attempt happens after another full interval.
                Log("- MixJob for categorysync failed - " + RecursiveExceptionMessage(ex), Logger.loglevel.error);
            }
            ExMixedFoldersService.sendProgressInformationToConfigurator(GetOwner(), SMixJobID, 0, this);
        }

        /// <summary>
        /// Returns the text after the first '@', so "a@b" gives "b" and "a@b@c" gives "b@c". A
        /// string without '@' gives an empty string.
        /// </summary>
        private static string GetAdressFromSMTPString(string AdressSMTP)
        {
            int pos = 0;
            string returnString = "";
            if (!AdressSMTP.Contains('@'))
            {
                returnString = "";
            }
            else
            {
                pos = AdressSMTP.IndexOf('@');
                returnString = AdressSMTP.Substring(pos + 1);
            }

            return returnString;
        }

        internal void doCSV()
        {
            // The import proceeds only for CSV jobs. Any other job type is logged as an error and
            // ends the method.
            bool input = (JobType == SyncType.CSV);
            if (!input)
            {
                Log("CSV interface not set to Export not input. Neither or both are set..aborting job.", Logger.loglevel.error);
                return;
            }
            try
            {
                // The lock is tested up to ten times in a row with no pause between checks. If it
                // is still locked on the tenth check, an error is logged and the import is
                // abandoned until the next call.
                int counter = 10;
                while (IsFileLocked(ImportFile))
                {
                    counter--;
                    Log("Import file: " + ImportFile + " is in use!", Logger.loglevel.info);
                    if (counter <= 0)
                    {
                        Log("Import file: " + ImportFile + " is in use!", Logger.loglevel.error);
                        return;
                    }
                }
                //cancel when file is not changed since last sync
                if (File.GetLastWriteTimeUtc(ImportFile) == LastSyncTime)
                    return;
                if (!isExchangeServiceValid(ServiceAccount2)) ServiceAccount2.Init(null);
                if (isExchangeServiceValid(ServiceAccount2))
                {
                    List<string> header = new List<string>();
                    List<string> lines = new List<string>();
                    var ids = new ConcurrentBag<string>();
                    // Any path containing ".xls", including ".xlsx", goes to the Excel reader.
                    // Everything else is read as delimited text.
                    if (ImportFile.Contains(".xls"))
                    {
                        SLExcelUtility.SLExcelData worksheet = new SLExcelUtility.SLExcelReader().ReadExcel(ImportFile);

                        worksheet.Headers.ForEach(hd => header.Add(hd));
                        var dictionaries = worksheet.DataRows.Cast<object>();
                        var options = new ParallelOptions() { MaxDegreeOfParallelism = ExMixedFoldersService.MaxDegreeOfParallelism };
                        // Rows run on several threads at once. The link IDs therefore go into a
                        // ConcurrentBag, and processCSVLine is called concurrently against the
                        // same target service.
                        Parallel.ForEach(dictionaries, options, row =>
                        {
                            // Each row is cast to a list of strings. A failure here or inside
                            // processCSVLine surfaces as an AggregateException that the general
                            // catch logs, and LastSyncTime is then left unchanged.
                            string linkid = processCSVLine((List<string>)row, header, Etarget(ServiceAccount2));
                            if (linkid != null) ids.Add(linkid);
                        });
                    }
                    else
                    {
                        lines = File.ReadAllLines(ImportFile).ToList();
                        string seperator = ";";
                        string endmarker = "";
                        // endmarker is always empty, so the header is a plain semicolon split. The
                        // first line becomes the header only when the file has more than one line.
                        // A single-line file keeps an empty header, so its one row is logged as
                        // lacking autodetectionsettings.
                        if (lines.Count() > 1)
                        {
                            if (String.IsNullOrEmpty(endmarker)) header = lines[0].Split(new[] { seperator }, StringSplitOptions.None).ToList();
                            else lines[0].Split(new[] { seperator + endmarker }, StringSplitOptions.None).ToList().ForEach(hd => header.Add(hd));
                            lines.RemoveAt(0);
                        }
                        var options = new ParallelOptions() { MaxDegreeOfParallelism = ExMixedFoldersService.MaxDegreeOfParallelism };
                        Parallel.ForEach(lines, options, line =>
                            {
                                // Fields are split on every semicolon with no quote handling, so a
                                // semicolon inside a value shifts all later columns against the
                                // header.
                                var seperatedLine = line.Split(new[] { seperator }, StringSplitOptions.None).ToList();
                                string linkid = processCSVLine(seperatedLine, header, Etarget(ServiceAccount2));
                                if (linkid != null) ids.Add(linkid);
                            });
                    }
                    // The deletion pass gets the IDs of rows that were created, updated, kept or
                    // had an unrecognised item type. Rows in addreminders mode or without the
                    // settings column contribute nothing.
                    if (CSVDeleteItems) CheckDeleted(ids.ToList(), 0);
                    LastSyncTime = File.GetLastWriteTimeUtc(ImportFile);
                }
                else
                {
                    Log("exchangeservice not ready!", Logger.loglevel.error);
                }
            }
            catch (IOException ex)
            {
                Log("Exception in Import CSV" + RecursiveExceptionMessage(ex), Logger.loglevel.info);
            }
            catch (Exception ex)
            {
                Log("Exception in Import CSV" + RecursiveExceptionMessage(ex), Logger.loglevel.error);
            }
        }

        /// <summary>
        /// The autodetectionsettings column holds the link ID used both to find an existing item
        /// and to tag a new one. The optional autodetectionlogic column chooses the mode:
        /// addreminders soft-deletes the matching item, add leaves an existing item untouched, and
        /// any other value creates or updates the item.
        /// </summary>
        private string processCSVLine(List<string> contentline, List<string> headerfromfirstline, ExchangeService service)
        {
            if (headerfromfirstline.Contains("autodetectionsettings"))
            {
                // FindIndex returns the first matching header column. A row with fewer fields than
                // that index throws ArgumentOutOfRangeException.
                string settings = contentline[headerfromfirstline.FindIndex(x => x == "autodetectionsettings")];
                string logicelement = "";
                if (headerfromfirstline.Contains("autodetectionlogic"))
                    logicelement = contentline[headerfromfirstline.FindIndex(hl => hl == "autodetectionlogic")];
                else
                    Log("autodetectionlogic element was not found!", Logger.loglevel.info);
                // The addreminders mode returns null whether or not the item was found, so this
                // link ID is never reported to the deletion pass.
                if (logicelement == "addreminders")
                {
                    Item tmpitemforremindercheck = FindByIDProperty2(settings);
                    if (tmpitemforremindercheck != null)
                    {
                        Log(string.Format("deleting {0} with subject {1}", settings, GetSubject(tmpitemforremindercheck)), Logger.loglevel.info);
                        DeleteItem(tmpitemforremindercheck, Microsoft.Exchange.WebServices.Data.DeleteMode.SoftDelete, SMixJobID);

                    }
                    else
                    {
                        Log(string.Format("can't delete because it was not found in public folders: {0}.", settings), Logger.loglevel.info);
                    }
                    return null;
                }
                // The item type is chosen by substring of the upper-cased DefaultItemType, in the
                // order appointment, contact, post item or message, then task. A value such as
                // "IPM.Appointment" selects the appointment branch.
                if (DefaultItemType.ToUpper().Contains("APPOINTMENT"))
                {
                    // The cast throws when the item found for this link ID is of another class. A
                    // null result passes through the cast and leads to a new item.
                    Appointment targetitem = (Appointment)FindByIDProperty2(settings);
                    if (targetitem == null)
                    {
                        targetitem = new Appointment(service);
                        // Tagging the new item with the link ID lets later imports find it through
                        // FindByIDProperty2 instead of creating a duplicate.
                        targetitem.SetExtendedProperty(CSVLinkID, settings);
                    } else if (logicelement == "add")
                    {
                        return settings;
                    }
                    // Column values are applied to new and existing items alike. An existing item
                    // is only skipped earlier, in add mode.
                    SetPropertyToItem(contentline, headerfromfirstline, targetitem);
                    if (targetitem.IsNew)
                    {
                        // New items are created in FolderId2 using the SaveOnly disposition.
                        CreateTargetItem(FolderId2, targetitem, MessageDisposition.SaveOnly);
                        Log(string.Format("New item in PublicFolders, subject: {0}", settings), Logger.loglevel.info);
                    }
                    else
                    {
                        Log(string.Format("updated item, subject: {0}", settings), Logger.loglevel.info);
                        UpdateItem(targetitem);
                    }
                }
                else if (DefaultItemType.ToUpper().Contains("CONTACT"))
                {
                    Contact targetitem = (Contact)FindByIDProperty2(settings);
                    if (targetitem == null)
                    {
                        targetitem = new Contact(service);
                        targetitem.SetExtendedProperty(CSVLinkID, settings);
                    }
                    else if (logicelement == "add")
                    {
                        return settings;
                    }
                    SetPropertyToItem(contentline, headerfromfirstline, targetitem);
                    if (targetitem.IsNew)
                    {
                        CreateTargetItem(FolderId2, targetitem, MessageDisposition.SaveOnly);
                        Log(string.Format("New item in PublicFolders, subject: {0}", settings), Logger.loglevel.info);
                    }
                    else
                    {
                        Log(string.Format("updated item, subject: {0}", settings), Logger.loglevel.info);
                        UpdateItem(targetitem);
                    }
                }
                else if (DefaultItemType.ToUpper().Contains("POSTITEM") || DefaultItemType.ToUpper().Contains("MESSAGE"))
                {
                    PostItem targetitem = (PostItem)FindByIDProperty2(settings);
                    if (targetitem == null)
                    {
                        targetitem = new PostItem(service);
                        targetitem.SetExtendedProperty(CSVLinkID, settings);
                    } else if (logicelement == "add")
                    {
                        return settings;
                    }
                    SetPropertyToItem(contentline, headerfromfirstline, targetitem);
                    if (targetitem.IsNew)
                    {
                        CreateTargetItem(FolderId2, targetitem, MessageDisposition.SaveOnly);
                        Log(string.Format("New item in PublicFolders, subject: {0}", settings), Logger.loglevel.info);
                    }
                    else
                    {
                        Log(string.Format("updated item, subject: {0}", settings), Logger.loglevel.info);
                        UpdateItem(targetitem);
                    }
                }
                else if (DefaultItemType.ToUpper().Contains("TASK"))
                {
                    Microsoft.Exchange.WebServices.Data.Task targetitem = (Microsoft.Exchange.WebServices.Data.Task)FindByIDProperty2(settings);
                    if (targetitem == null)
                    {
                        targetitem = new Microsoft.Exchange.WebServices.Data.Task(service);
                        targetitem.SetExtendedProperty(CSVLinkID, settings);
                    } else if (logicelement == "add")
                    {
                        return settings;
                    }
                    SetPropertyToItem(contentline, headerfromfirstline, targetitem);
                    if (targetitem.IsNew)
                    {
                        CreateTargetItem(FolderId2, targetitem, MessageDisposition.SaveOnly);
                        Log(string.Format("New item in PublicFolders, subject: {0}", settings), Logger.loglevel.info);
                    }
                    else
                    {
                        Log(string.Format("updated item, subject: {0}", settings), Logger.loglevel.info);
                        UpdateItem(targetitem);
                    }
                }
                // The link ID is returned after a create or update, and also when DefaultItemType
                // matches none of the four branches and no item was touched.
                return settings;
            }
            else
            {
                // Without the settings column no item can be matched, so every row is logged as an
                // error and contributes no ID.
                Log("autodetectionsettings element was not found!", Logger.loglevel.error);
                return null;
            }
        }
    }
}
