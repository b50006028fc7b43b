/*
 * Wraps one Exchange folder, fetched through EWS, as a node for a folder-picker tree. From the
 * folder's class and effective rights it derives a display name, a tooltip, whether the node can
 * be selected, and a base folder type. One constructor binds by FolderId and renames mailbox and
 * archive roots; the other takes an already loaded Folder. Both then call init, which runs
 * canEnableItem before it reads the results. Subfolders pages through the child folders and wraps
 * each one with the same class filter, earlier selected UIDs, mailbox and mailbox type, so these
 * settings flow down the tree; FolderPath and Subfolders call the server each time they are used.
 */
using ExMixedFolders;
using ExMixedFolders.Logging;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// An exchange folder. A folder inside an office 365/exchange mailbox.
    /// </summary>
    public class ExchangeFolder
    {
        /// <summary>
        /// Folder as loaded from the server; stays null when the first constructor gets a null
        /// folderid, and then init never runs.
        /// </summary>
        Folder _folder;
        private string _mailbox = null;
        private MailboxTypeEnum _mailboxtype;
        ExchangeService _service;
        /// <summary>
        /// UIDs of folders chosen earlier; only the first entry drives selectFolder, while any
        /// entry counts for isPreviousSelectedFolder.
        /// </summary>
        string[] _previousFolderUIDs;
        /// <summary>
        /// Properties fetched whenever this class binds a folder: display name, child count, parent
        /// id, class and effective rights, which the members below read.
        /// </summary>
        readonly PropertySet folderNodePropertySet = new PropertySet(BasePropertySet.IdOnly, FolderSchema.DisplayName, FolderSchema.ChildFolderCount, FolderSchema.ParentFolderId, FolderSchema.FolderClass, FolderSchema.EffectiveRights);
        private string _thisFolderClass;
        /// <summary>
        /// Prefix that a folder's class must start with to be selectable; null or empty accepts
        /// every class.
        /// </summary>
        private string _folderclassfilter = "";
        readonly List<ExchangeFolder> _ExchangeFolders = new List<ExchangeFolder>();
        /// <summary>
        /// Constructor for an exchange folder
        /// </summary>
        /// <param name="service">The exchange service</param>
        /// <param name="folderid">The folderid</param>
        /// <param name="folderclass">Folderclass filter</param>
        /// <param name="previousFolderUIDs">Previously selected folder UID of folder tree node</param>
        /// <param name="username">Username</param>
        /// <param name="mailbox">SMTP of mailbox. Can be null.</param>
        /// <param name="mailboxtype">Mailbox type.</param>
        public ExchangeFolder(ExchangeService service, FolderId folderid, string folderclass, string[] previousFolderUIDs, string username, string mailbox = null, MailboxTypeEnum mailboxtype = MailboxTypeEnum.Unspecific)
        {
            _previousFolderUIDs = previousFolderUIDs;
            _service = service;
            _folderclassfilter = folderclass;
            Folderid = folderid;
            _mailbox = mailbox;
            _mailboxtype = mailboxtype;
            // With a null folderid nothing is bound and init is skipped, so FolderName, Tooltip
            // and the selection properties keep their defaults.
            if (Folderid != null)
            {
                _folder = Folder.Bind(service, Folderid, folderNodePropertySet);
                bool MsgFoldersRoot = (Folderid.FolderName == WellKnownFolderName.MsgFolderRoot);
                bool Archive = (Folderid.FolderName == WellKnownFolderName.ArchiveMsgFolderRoot);
                FolderName = _folder.DisplayName;
                // Mailbox and archive roots, and top-of-store folders recognised by their English,
                // German or French display names, get a friendlier name; it starts as "Mailbox"
                // and is refined below from impersonation and the mailbox carried by the FolderId.
                if (MsgFoldersRoot || Archive || FolderName == "Top of Information Store" || FolderName == "Oberste Ebene des Informationsspeichers" || FolderName == "Partie supérieure de la banque d'informations")
                {
                    FolderName = "Mailbox";
                    // With impersonation and a non-empty id, an address on the FolderId's mailbox
                    // wins, prefixed "Impersonated Archive: " for the archive root; a FolderId
                    // without a mailbox shows the impersonated id instead, and an empty
                    // impersonation id leaves "Mailbox".
                    if (_service.ImpersonatedUserId != null)
                    {
                        if (!String.IsNullOrEmpty(_service.ImpersonatedUserId.Id))
                        {
                            if (Folderid.Mailbox != null)
                            {
                                if (Folderid.Mailbox.Address != null)
                                {
                                    FolderName = Folderid.Mailbox.Address;
                                    if (Archive)
                                    {
                                        FolderName = "Impersonated Archive: " + FolderName;
                                    }
                                }
                            }
                            else
                            {
                                FolderName = "Impersonated Mailbox: " + _service.ImpersonatedUserId.Id;
                            }
                        }
                    }
                    else
                    {
                        // Without impersonation the FolderId's mailbox address is used, with
                        // "Archive: " in front for an archive root; a FolderId with no mailbox
                        // falls back to the username argument.
                        if (Folderid.Mailbox != null)
                        {
                            if (Folderid.Mailbox.Address != null)
                            {
                                FolderName = Folderid.Mailbox.Address;
                                if (Archive)
                                {
                                   FolderName = "Archive: " + FolderName;
                                }
                            }
                        }
                        else
                        {
                            FolderName = username;
                        }
                    }
                }
                init();
            }
        }

        /// <summary>
        /// ExchangeFolder class
        /// </summary>
        /// <param name="service">Exchange service</param>
        /// <param name="folder">Exchange folder</param>
        /// <param name="folderclass">Folderclass as string to filter</param>
        /// <param name="previousFolderUIDs">Previous folder to sekect</param>
        /// <param name="mailbox">Mailbox</param>
        /// <param name="mailboxtype">Mailbox type</param>
        public ExchangeFolder(ExchangeService service, Folder folder, string folderclass, string[] previousFolderUIDs, string mailbox = null, MailboxTypeEnum mailboxtype = MailboxTypeEnum.Unspecific)
        {
            _mailbox = mailbox;
            _previousFolderUIDs = previousFolderUIDs;
            _folderclassfilter = folderclass;
            _service = service;
            // Takes a folder that is already loaded, such as one returned by Subfolders, so no
            // extra bind is made; the folder must not be null, since its Id and DisplayName are
            // read at once.
            Folderid = folder.Id;
            _folder = folder;
            FolderName = _folder.DisplayName;
            _mailboxtype = mailboxtype;
            init();
            
        }

        /// <summary>
        /// Init method
        /// </summary>
        public void init()
        {
            // canEnableItem has to run first, because it sets canEnable4Select and foldertype from
            // the class filter and rights.
            canEnableItem();
            Tooltip = _folder.EffectiveRights.ToString();
            Tooltip = Tooltip + " | FolderClass: [" + _folder.FolderClass + "]";
            // The warning prefix is added when the rights include both Read and CreateContents,
            // whatever the Modify flag holds.
            if (_folder.EffectiveRights.HasFlag(EffectiveRights.Read) && _folder.EffectiveRights.HasFlag(EffectiveRights.CreateContents))
            {
                Tooltip = "ATTENTION: NO MODIFIY RIGHT FOUND! | " + Tooltip;
            }
            // The public folders subtree is renamed after the tooltip is built, so only the shown
            // name changes.
            if (FolderName == "IPM_SUBTREE")
            {
                FolderName = "Public";
            }
            _thisFolderClass = _folder.FolderClass;
            // selectFolder becomes "True" or "False" only when earlier UIDs exist, and only the
            // first UID is compared; otherwise it stays null.
            if (_previousFolderUIDs != null && _previousFolderUIDs.Length > 0)
            {
                if (_folder.Id.UniqueId == _previousFolderUIDs[0])
                {
                    selectFolder = true.ToString();
                }
                else
                {
                    selectFolder = false.ToString();
                }
            }
        }

        /// <summary>
        /// Checks if this folder is previous selected
        /// </summary>
        public bool isPreviousSelectedFolder
        {
            get
            {
                if (_previousFolderUIDs == null)
                {
                    return false;
                }
                // Matches any entry, not just the first, so every folder whose UID is listed
                // counts as previously selected.
                foreach (string test in _previousFolderUIDs)
                {
                    if (_folder.Id.UniqueId == test)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks if folder tree should auto load
        /// </summary>
        public bool canLoadChildsOfMailbox
        {
            get
            {
                // Children may load at once only when there is no earlier selection: null and an
                // empty array both give true.
                if (_previousFolderUIDs == null)
                {
                    return true;
                }
                else
                {
                    return _previousFolderUIDs.Length == 0;
                }
            }
        }

        /// <summary>
        /// Mailbox SMTP
        /// </summary>
        public string Mailbox
        {
            get
            {
                return _mailbox;
            }
        }

        /// <summary>
        /// Mailbox type
        /// </summary>
        public MailboxTypeEnum MailboxType
        {
            get
            {
                return _mailboxtype;
            }
        }
        
        /// <summary>
        /// Checks if this folder has childs
        /// </summary>
        public bool exchangeFolderHasChilds
        {
            get
            {
                // Reads ChildFolderCount from the loaded property set, so no server call is made.
                return _folder.ChildFolderCount > 0;
            }
        }

        /// <summary>
        /// Checks if this folder can enablete. Including folderclass in folder dialog
        /// </summary>
        private void canEnableItem()
        {
            // A folder without a class is treated as IPF.Post, both for filtering and for
            // foldertype.
            string folderclass = "";
            if (_folder.FolderClass == null)
            {
                folderclass = "IPF.Post";
            }
            else
            {
                folderclass = _folder.FolderClass;
            }

            if (String.IsNullOrEmpty(_folderclassfilter))
            {
                canEnable4Select = true;
            }
            else
            {
                // Prefix match: with the filter "IPF.Appointment", the class
                // "IPF.Appointment.Birthday" passes and "IPF.Note" does not.
                canEnable4Select = folderclass.StartsWith(_folderclassfilter);
            }

            if (canEnable4Select) 
            { 
                 // A folder that passes the filter also needs Read together with Modify or
                 // CreateContents to stay selectable.
                 if (_folder.EffectiveRights.HasFlag(EffectiveRights.Read) && _folder.EffectiveRights.HasFlag(EffectiveRights.Modify))
                {
                    canEnable4Select = true;
                }
                else if (_folder.EffectiveRights.HasFlag(EffectiveRights.Read) && _folder.EffectiveRights.HasFlag(EffectiveRights.CreateContents))
                {
                    canEnable4Select = true;
                }
                else
                {
                    canEnable4Select = false;
                    // Check if this folder is the public folders root. Check is a bit hacky.
                    try
                    {
                        // Otherwise it stays selectable only if it is the public folders root,
                        // found by binding that well-known folder and comparing UniqueIds; any
                        // failure of that bind is swallowed and leaves the folder unselectable.
                        var testPublicFoldersRoot = Folder.Bind(_folder.Service, WellKnownFolderName.PublicFoldersRoot, BasePropertySet.IdOnly);
                        if (testPublicFoldersRoot.Id.UniqueId == _folder.Id.UniqueId)
                        {
                            canEnable4Select = true;
                        }
                    }
                    catch { }
                
                }
            }
            
            if (canEnable4Select)
            {
                string[] folderparts = folderclass.Split(new char[] { '.' }); // For example Outlook.Task.Active
                foldertype = folderclass;
                // Classes with more than two dotted parts are cut to the first two, so
                // "IPF.Post.Schedule.MD" becomes "IPF.Post" while "IPF.Note" stays as is;
                // unselectable folders get "DONTSHOW" instead.
                if (folderparts.Length > 2)
                {
                    foldertype = folderparts[0] + "." + folderparts[1]; // Base folder class IPF.Post instead of IPF.Post.Schedule.MD
                    return;
                }
            }
            else
            {
                foldertype = "DONTSHOW";
            }
        }

        /// <summary>
        /// Exchange folderid
        /// </summary>
        public FolderId Folderid
        {
            get;
            private set;
        }

        /// <summary>
        /// Exchange folder effektive access rights
        /// </summary>
        public string Tooltip
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks if folder can activated in UI of folder dialog
        /// </summary>
        public bool canEnable4Select
        {
            get;
            private set;
        }

        /// <summary>
        /// Foldertype of this folder
        /// </summary>
        public string foldertype
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks is previous folder
        /// </summary>
        public string selectFolder
        {
            get;
            private set;
        }

        /// <summary>
        /// Exchange folder display name
        /// </summary>
        public string FolderName
        {
            get;
            private set;
        }

        public List<ExchangeFolder> ExchangeFolders
        {
            get
            {
                return _ExchangeFolders;
            }
        }

        /// <summary>
        /// Folderclass of this folder, e.g. IPF.Post
        /// </summary>
        public string ThisFolderClass
        {
            get
            {
                return _thisFolderClass;
            }
        }

        /// <summary>
        /// Enumeration for subfolders
        /// </summary>
        /// <returns>Subfolder of this folder</returns>
        internal IEnumerable<ExchangeFolder> Subfolders()
        {
            List<Folder> folders = new List<Folder>();
            bool moreItems = false;
            // moreItems really means "done": the loop ends when the server reports no more folders
            // or when a call fails.
            while (moreItems != true)
            {
                try
                {

                    FindFoldersResults subfolders;
                    {
                        // Pages hold 100 folders and start at the number collected so far, so 250
                        // children take three calls, at offsets 0, 100 and 200.
                        FolderView viewSource = new FolderView(100, folders.Count);
                        subfolders = _folder.FindFolders(viewSource);
                        folders.AddRange(subfolders.Folders);
                        moreItems = !subfolders.MoreAvailable;
                    }
                }
                catch (Exception e){
                        // A failing page is logged and ends the paging, so the folders gathered
                        // before it are still returned.
                        Logger.Log("FolderBrowser", e.Message);
                        moreItems = true;
                }
                
            }
            List<ExchangeFolder> retSubfolders = new List<ExchangeFolder>();
            foreach (Folder subfolder in folders)
            {
                // Children whose class is in MixJob.excludedFolderTypes are dropped; each kept
                // child gets the same filter, earlier UIDs, mailbox and mailbox type, so these
                // settings reach the whole tree.
                if (!MixJob.excludedFolderTypes.Contains(subfolder.FolderClass))
                { 
                    retSubfolders.Add(new ExchangeFolder(_service,subfolder,_folderclassfilter, _previousFolderUIDs,_mailbox, _mailboxtype));
                }
            }
            return retSubfolders;

        }

        /// <summary>
        /// Return folderpath for tooltip of folder
        /// </summary>
        public string FolderPath
        {
            get
            {
                // Builds the path by binding each parent in turn, one server call per level, and
                // puts each name in front followed by a slash.
                string path = "";
                Folder parent = _folder;
                if (_folder == null)
                {
                    return "-";
                }
                bool top = false;
                do
                {
                    if(top){
                        break;
                    }
                    path = parent.DisplayName + "/" + path;
                    // A folder whose parent id equals its own id is taken as the top: its name is
                    // added, one more bind follows, and the loop then stops, e.g. Sub under Inbox
                    // under such a top gives "Top/Inbox/Sub/".
                    if (parent.ParentFolderId.ToString() == parent.Id.ToString())
                    {
                        top = true;
                        
                    }
                    parent = Folder.Bind(_service, parent.ParentFolderId, folderNodePropertySet);
                }while(parent != null);
                return path;
            }
        }
        
    }
}
