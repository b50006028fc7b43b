/*
 * Tree node view model that loads its children lazily. A node made with lazyLoadChildren gets one
 * shared placeholder child, so the tree shows an expander for it. On the first expansion the
 * placeholder is removed and the virtual LoadChildren fills Children. Expanding any node also
 * expands all of its ancestors.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// A node of a tree view whose children are loaded when it is first expanded
    /// </summary>
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A single placeholder shared by all nodes, built with the private constructor, so it has
        /// no parent and no children.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();
        private readonly ObservableCollection<TreeViewItemViewModel> _children = new ObservableCollection<TreeViewItemViewModel>();
        private readonly TreeViewItemViewModel _parent;
        private bool _isExpanded;
        private bool _isSelected;

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            _parent = parent;
            if (lazyLoadChildren)
                _children.Add(DummyChild);
        }

        private TreeViewItemViewModel()
        {
        }

        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Expanding the node loads its children once
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
                // Runs even when the value did not change, so setting true again still walks up
                // the parents. The recursion stops at the root, whose parent is null.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;
                // The placeholder is recognised by reference and removed before LoadChildren runs,
                // so later expansions never load again. If LoadChildren adds nothing, the node
                // simply stays empty.
                if (_isExpanded && _children.Count == 1 && _children[0] == DummyChild)
                {
                    _children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                    return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        protected virtual void LoadChildren()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
