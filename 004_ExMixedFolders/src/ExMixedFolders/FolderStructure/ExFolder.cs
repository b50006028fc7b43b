/*
 * Wraps an Exchange Web Services folder so callers can read its id, item count and child-folder
 * flag, page through its subfolders, fetch its items, build a backslash path and find which
 * well-known folder it is. Both constructors end holding a Folder, either bound here or passed in,
 * and then call getCountValues to cache TotalCount. GetChildren rebinds the folder without
 * WellKnownFolderName, pages FindFolders 100 at a time under a retry policy from RetryFactory, and
 * wraps each result through the Folder constructor. The static helpers FolderPath and
 * GetWellKnownFolderNameFromFolder walk up the parents or probe well-known folders through
 * ExMixedFoldersService.FolderBind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using ExMixedFolders.PropertyInformation;
using ExMixedFolders.Logging;
using ExMixedFolders.Helper;
using Microsoft.Practices.TransientFaultHandling;

namespace ExMixedFolders.FolderStructure {
    /// <summary>
    /// A class represinting a folder object
    /// </summary>
    public class ExFolder {
        /// <summary>
        /// Properties requested on bind, and the base for the child query in GetChildren; only the
        /// service constructor adds WellKnownFolderName, and only on Exchange2013 or later.
        /// </summary>
        private PropertySet loadPropertySet;
        /// <summary>
        /// The bound folder; it stays null when the service constructor gets a null id, in which
        /// case getCountValues swallows the error and TotalItemCount stays 0.
        /// </summary>
        private Folder o_exchangeFolder;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FolderId m_Folderid;
        public Microsoft.Exchange.WebServices.Data.FolderId Folderid
        {
            get { return m_Folderid; }
            private set { m_Folderid = value; }
        }

        /// <summary>
        /// Set from ExMixedFoldersService.GetService in the first constructor or from
        /// folder.Service in the second; GetItems uses it to build ExItems.
        /// </summary>
        private ExchangeService m_serv;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Int32 mTotalItemCount;


        public Int32 TotalItemCount
        {
            get { return mTotalItemCount; }
            set { mTotalItemCount = value; }
        }



        /// <summary>
        /// Exposed through ExchangeFolders for callers that build a tree; GetChildren returns a new
        /// list of its own instead of filling this one.
        /// </summary>
        readonly List<ExFolder> childFolders;

        public ExFolder(ExchangeService service, FolderId folderid) {
            loadPropertySet = new PropertySet
                (
                    BasePropertySet.IdOnly,
                    KnownExtendedProperties.Instance.PidTagAttributeHidden,
                    FolderSchema.DisplayName,
                    FolderSchema.ChildFolderCount,
                    FolderSchema.ParentFolderId,
                    FolderSchema.TotalCount,
                    FolderSchema.FolderClass
                );
            childFolders = new List<ExFolder>();

            // WellKnownFolderName is a property of the Exchange2013 schema, so it is requested
            // only when the service targets that version or later.
            if (service.RequestedServerVersion >= ExchangeVersion.Exchange2013)
            {
                loadPropertySet.Add(FolderSchema.WellKnownFolderName);
            }

            m_serv = ExMixedFoldersService.GetService(service);
            this.Folderid = folderid;

            if (Folderid != null)
            {
                try
                {
                    // If the bind with the full set fails for any reason, it is tried again once
                    // with a copy that lacks WellKnownFolderName; the copy keeps loadPropertySet
                    // unchanged, and a second failure escapes the constructor.
                    o_exchangeFolder  = ExMixedFoldersService.FolderBind(service, Folderid, loadPropertySet, "");
                }
                catch
                {
                    PropertySet testLodpropertySet = new PropertySet(loadPropertySet);
                    testLodpropertySet.Remove(FolderSchema.WellKnownFolderName);
                    o_exchangeFolder = ExMixedFoldersService.FolderBind(service, Folderid, testLodpropertySet, "");
                }
            }

            getCountValues();



        }

        /// <summary>
        /// Wraps a folder that is already loaded without calling the server, so only the properties
        /// the caller loaded can be read; GetChildren passes folders loaded with its reduced
        /// property set.
        /// </summary>
        public ExFolder(Folder folder)
        {
            Folderid = folder.Id;
            childFolders = new List<ExFolder>();
            m_serv = folder.Service;
            loadPropertySet = new PropertySet
                (
                    BasePropertySet.IdOnly,
                    KnownExtendedProperties.Instance.PidTagAttributeHidden,
                    FolderSchema.DisplayName,
                    FolderSchema.ChildFolderCount,
                    FolderSchema.ParentFolderId,
                    FolderSchema.TotalCount,
                    FolderSchema.FolderClass
                );
            o_exchangeFolder = folder;
            getCountValues(); 

        }

        /// <summary>
        /// returns the Exchange Folder Object
        /// </summary>
        /// <returns></returns>
        public Folder Folder()
        {
            return o_exchangeFolder;
        }

        /// <summary>
        /// tries to retrieve the TotalItemCount Value from Exchange Server
        /// if that fails, it doesn't do anything...
        /// 
        /// </summary>
        private void getCountValues()
        {
            try
            {
                // Reading TotalCount throws when the property was not loaded or has no value,
                // which the empty catch absorbs.
                TotalItemCount = o_exchangeFolder.TotalCount;
            }
            catch {
                // no TotalCount available on e.g. Search Folders
                // TotalItemCount is "0" by default
            }
        }

        public bool exchangeFolderHasChilds
        {
            // Check if folder has more child folders
            get
            {
                // Uses ChildFolderCount as loaded at construction, so it reflects the server state
                // at that time and not a fresh count.
                return (o_exchangeFolder.ChildFolderCount > 0);
            }
        }

        /// <summary>
        /// A List of ExFolders to walk the folder tree using recursion
        /// </summary>
        public List<ExFolder> ExchangeFolders
        {
            get
            {
                return childFolders;
            }
        }


        internal IEnumerable<ExFolder> GetChildren()
        {
            return GetChildren(null);
        }


        internal IEnumerable<ExFolder> GetChildren(SearchFilter query)
        {
            List<ExFolder> exFolders = new List<ExFolder>();
            ExchangeService service = ExMixedFoldersService.GetService(o_exchangeFolder.Service);
            try
            {
                // The rebind and every FindFolders page use a copy without WellKnownFolderName, so
                // child folders load the same way on any server version.
                PropertySet testLodpropertySet = new PropertySet(loadPropertySet);
                testLodpropertySet.Remove(FolderSchema.WellKnownFolderName);
                Folder exchangeFolder = ExMixedFoldersService.FolderBind(service, o_exchangeFolder.Id, testLodpropertySet, "");

                List<Folder> exchangeFolders = new List<Folder>();


                // When the cached ChildFolderCount is 0, no FindFolders call is made and an empty
                // list is returned.
                if (exchangeFolderHasChilds)
                {

                    // The name reads inverted: true means paging is finished, because it is set
                    // from the negation of MoreAvailable.
                    Boolean moreAvailable = false;
                    while (!moreAvailable)
                    {
                        try
                        {
                            // The offset is the number of folders gathered so far; with 250
                            // children the pages start at 0, 100 and 200, and the third returns 50
                            // with MoreAvailable false, which ends the loop at 250.
                            FolderView view = new FolderView(100, exchangeFolders.Count);
                            view.PropertySet = testLodpropertySet;

                            // A new policy is built for every page, and the logging handler is
                            // attached only for the length of that call.
                            var policy = RetryFactory.MakeEWSRetryPolicyL3("GetChildFOLDERS");
                            policy.Retrying += new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);

                            FindFoldersResults findFoldersResults = policy.ExecuteAction<FindFoldersResults>(
                            delegate
                            {
                                if (query != null)
                                {
                                    return (exchangeFolder.FindFolders(query, view));
                                }
                                else
                                {
                                    return exchangeFolder.FindFolders(view);
                                }
                            });

                            policy.Retrying -= new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);

                            exchangeFolders.AddRange(findFoldersResults.Folders);
                            // Pages are appended in server order, so the count that drives the
                            // next offset grows by the size of each page.
                            moreAvailable = !findFoldersResults.MoreAvailable;
                        }
                        catch (Exception)
                        {
                            // The error is thrown again at once; the outer catch logs it under
                            // "GetChildren" and throws it once more to the caller.
                            moreAvailable = true;
                            throw;
                        }
                    }



                }
                foreach (var f in exchangeFolders)
                {
                    // Each child caches its own TotalItemCount from the TotalCount that was loaded
                    // with the page.
                    exFolders.Add(new ExFolder(f));
                }

            }
            catch (Exception exception)
            {
                Logger.LogError("GetChildren", exception.ToString());
                throw;
            }
            return exFolders;
        }


        public static IEnumerable<ExFolder> GetSubfolders(ExFolder _exchangeFolder)
        {
            return _exchangeFolder.GetChildren();
        }

        public static IEnumerable<ExFolder> GetSubfolders(ExFolder _exchangeFolder, SearchFilter searchfilter)
        {
            return _exchangeFolder.GetChildren(searchfilter);

        }



/// <summary>
/// The whole ExItems.GetItems call runs inside the retry policy, so a failure repeats it from the
/// start with the given property set.
/// </summary>
public IEnumerable<Microsoft.Exchange.WebServices.Data.Item> GetItems(PropertySet ps)
{
    var policy = RetryFactory.MakeEWSRetryPolicyL3("GetItems");
    policy.Retrying += new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);

    IEnumerable<Microsoft.Exchange.WebServices.Data.Item> items = policy.ExecuteAction<IEnumerable<Microsoft.Exchange.WebServices.Data.Item>>(
    delegate
    {
        return new ExItems(m_serv, o_exchangeFolder).GetItems(ps);
        
    });

    policy.Retrying -= new EventHandler<RetryingEventArgs>(RetryFactory.policy_Retrying);

    return items;
}


        /// <summary>
        /// Generates the FolderPath from a Exchange Folder
        /// </summary>
        /// <param name="folder">any Exchange Folder Object</param>
        /// <returns>A String containig the FolderPath e.g: '\subfolder\searchfolder\'</returns>
        public static string FolderPath(Folder folder)
        {
            // The path is built from the leaf upward by putting each DisplayName and a separator
            // in front; e.g. folder B whose parent A sits under Root gives "B\", then "A\B\", then
            // "\A\B\" when Root is reached.
            string path = "";
            String seperator = @"\";

            // A null folder yields the empty path.
            if (folder == null)
            {
                return path;
            }

            while (true)
            {
                // Each level costs one Root check through the service, plus one parent bind when
                // the folder is not Root.
                bool isRoot = ExMixedFoldersService.IsWellKnownFolderName(folder.Service, folder.Id, WellKnownFolderName.Root);

                if (isRoot)
                {
                    path = @"\" + path;
                    break;
                }

                path = folder.DisplayName + seperator + path;

                // A folder that is its own parent ends the walk; the path then has no leading
                // backslash.
                if (folder.ParentFolderId.ToString() == folder.Id.ToString())
                {
                    break;
                }

                // Only Id, ParentFolderId and DisplayName are loaded for each parent, which is all
                // the loop reads; if FolderBind returns null, the loop ends with the path built so
                // far.
                folder = ExMixedFoldersService.FolderBind(folder.Service, folder.ParentFolderId, new PropertySet(FolderSchema.Id, FolderSchema.ParentFolderId, FolderSchema.DisplayName) , "");

                if (folder == null)
                {
                    break;
                }
            }
            return path;
        }

        public static Nullable<WellKnownFolderName> GetWellKnownFolderNameFromFolder(Folder folder)
        {
            int startTickCount = Environment.TickCount;
            bool isMissingWellKnownFoldersPropertySchema = false;
            if (folder.Service.RequestedServerVersion >= ExchangeVersion.Exchange2013)
            {
                Collection<PropertyDefinitionBase> loadedPropertyDefinitions = folder.GetLoadedPropertyDefinitions();
                // When the property is already loaded, it is returned without a server call.
                if (folder.GetLoadedPropertyDefinitions().Contains(FolderSchema.WellKnownFolderName))
                {
                    return folder.WellKnownFolderName;
                }
                else
                {
                    try
                    {
                        // A bind that asks only for WellKnownFolderName; if it fails, the code
                        // falls through to probing.
                        Folder test = ExMixedFoldersService.FolderBind(folder.Service, folder.Id, new PropertySet(FolderSchema.WellKnownFolderName), "");
                        return test.WellKnownFolderName;
                    }
                    catch
                    {
                        isMissingWellKnownFoldersPropertySchema = true;
                    }
                }
            }
            else
            {
                // Servers before Exchange2013 have no such property, so those always go to
                // probing.
                isMissingWellKnownFoldersPropertySchema = true;
            }

            if (isMissingWellKnownFoldersPropertySchema)
            {
                // Each remaining enum value is bound with IdOnly and its UniqueId is compared with
                // this folder's; the first match is returned, and a failed bind counts as that
                // folder not existing; the listed names, and Root before Exchange2013, are
                // skipped.
                foreach (WellKnownFolderName wkfn in Enum.GetValues(typeof(WellKnownFolderName)))
                {
                    if (wkfn == WellKnownFolderName.Calendar ||
                        wkfn == WellKnownFolderName.Contacts ||
                        wkfn == WellKnownFolderName.DeletedItems ||
                        wkfn == WellKnownFolderName.Drafts ||
                        wkfn == WellKnownFolderName.Inbox ||
                        wkfn == WellKnownFolderName.Journal ||
                        wkfn == WellKnownFolderName.Notes ||
                        wkfn == WellKnownFolderName.Outbox ||
                        wkfn == WellKnownFolderName.SentItems ||
                        wkfn == WellKnownFolderName.Tasks ||
                        (wkfn == WellKnownFolderName.Root && folder.Service.RequestedServerVersion < ExchangeVersion.Exchange2013))
                    {
                        continue;
                    }
                    else
                    {
                        try
                        {
                            Folder wkfnFolder = ExMixedFoldersService.FolderBind(folder.Service, wkfn, new PropertySet(BasePropertySet.IdOnly), "");

                            if (wkfnFolder != null && wkfnFolder.Id.UniqueId == folder.Id.UniqueId)
                            {
                                return wkfn;
                            }

                        }
                        catch
                        {
                            // The folder does not exist
                        }


                    }
                }
            }
            // Null when no probed folder matches, or when probing was not reached.
            return null;
        }
    }


    
}
