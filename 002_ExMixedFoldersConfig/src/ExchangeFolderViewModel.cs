/*
 * Adapts ExchangeFolder objects for a WPF tree view. The root type wraps each top-level folder in
 * a view model with no parent. Each view model exposes its folder's values for binding and fills
 * its Children from the folder's subfolders in LoadChildren. The constructor decides, from the
 * wrapped folder and the earlier selection, which nodes start expanded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Root node of exchange folders
    /// </summary>
    public class ExchangeFolderViewModelRoot
    {
        private readonly ReadOnlyCollection<ExchangeFolderViewModel> _exchangeFolders;

        /// <summary>
        /// Create a new exchange folder view model
        /// </summary>
        /// <param name="exchangeFolders">All exchange folder</param>
        public ExchangeFolderViewModelRoot(ExchangeFolder[] exchangeFolders)
        {
            // Each top-level folder gets a null parent, which the view model constructor uses to
            // recognise a root node.
            _exchangeFolders = new ReadOnlyCollection<ExchangeFolderViewModel>(
                (from exchangefolder in exchangeFolders
                 select new ExchangeFolderViewModel(exchangefolder, null))
                .ToList());
        }
        public ReadOnlyCollection<ExchangeFolderViewModel> ExchangeFolders
        {
            get { return _exchangeFolders; }
        }
    }

    /// <summary>
    /// Exchange folder view model
    /// </summary>
    public class ExchangeFolderViewModel : TreeViewItemViewModel
    {
        private readonly ExchangeFolder _exchangeFolder;

        /// <summary>
        /// Create a new Exchangefolder view model
        /// </summary>
        /// <param name="exchangefolder">Exchange folder</param>
        /// <param name="parentExchangeFolderViewModel">Parent Node</param>
        public ExchangeFolderViewModel(ExchangeFolder exchangefolder, ExchangeFolderViewModel parentExchangeFolderViewModel) : base(parentExchangeFolderViewModel, true)
        {
            _exchangeFolder = exchangefolder;
            // Three cases start expanded: folders without children, root nodes when there is no
            // earlier selection, and folders whose UID is among the earlier selection.
            if (!_exchangeFolder.exchangeFolderHasChilds)
            {
                IsExpanded = true;
            }
            if (_exchangeFolder.canLoadChildsOfMailbox && parentExchangeFolderViewModel == null)
            {
                IsExpanded = true;
            }
            if (_exchangeFolder.isPreviousSelectedFolder)
            {
                IsExpanded = true;
            }
        }

        /// <summary>
        /// Get folder type
        /// </summary>
        public string foldertype
        {
            get
            {
                 return _exchangeFolder.foldertype;
            }
        }

        /// <summary>
        /// Is previously selected folder
        /// </summary>
        public string IsSelected
        {
            get
            {
                // Returns the string "True" or "False", or null when there is no earlier
                // selection.
                return _exchangeFolder.selectFolder;
            }
        }

        public string Mailbox
        {
            get
            {
                return _exchangeFolder.Mailbox;
            }
        }

        /// <summary>
        /// Mailbox types
        /// </summary>
        public MailboxTypeEnum MailboxType
        {
            get
            {
                return _exchangeFolder.MailboxType;
            }
        }

        /// <summary>
        /// Get folder path
        /// </summary>
        public string FolderPath
        {
            get
            {
                return _exchangeFolder.FolderPath;
            }
        }

        /// <summary>
        /// Exchange folder name
        /// </summary>
        public string ExchangeFolderName
        {
            get
            {
                return _exchangeFolder.FolderName;
            }
        }

        /// <summary>
        /// Folder ID
        /// </summary>
        public FolderId Folderid
        {
            get 
            {
                return _exchangeFolder.Folderid;
            }
        }

        /// <summary>
        /// Folder tooltip
        /// </summary>
        public string Tooltip
        {
            get
            {
                return _exchangeFolder.Tooltip;
            }
        }

        /// <summary>
        /// Load all childrens of this tree node
        /// </summary>
        protected override void LoadChildren()
        {
            // Shows a wait cursor while subfolders are fetched from the server; the finally block
            // resets it even when fetching throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                foreach (var subItem in GetSubfolders(_exchangeFolder))
                {
                    // Each child gets this node as its parent, so its constructor does not treat
                    // it as a root.
                    Children.Add(new ExchangeFolderViewModel(subItem, this));
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// The parameter has the same name as the field; the method just delegates to Subfolders,
        /// which pages through the server and builds a new wrapper for each child.
        /// </summary>
        IEnumerable<ExchangeFolder> GetSubfolders(ExchangeFolder _exchangeFolder)
        {
            return _exchangeFolder.Subfolders();
        }

    }
}
