using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// A folder of a folder tree: its caption, its sub-folders, the actions allowed on it and its
    /// own icons. Caption and icon changes are raised through PropertyChanged.
    /// </summary>
    public class FolderItem : INotifyPropertyChanged
    {
        private readonly ObservableCollection<FolderItem> _childFolders = new ObservableCollection<FolderItem>();
        private FolerItemAttributes _attributes = FolerItemAttributes.AllowAll;
        private string _caption;
        private ImageSource _expandedIcon;
        private ImageSource _collapsedIcon;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        public ObservableCollection<FolderItem> ChildFolders
        {
            get { return _childFolders; }
        }

        /// <summary>
        /// Every action is allowed until this is set.
        /// </summary>
        public virtual FolerItemAttributes Attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }

        public bool CanCreate
        {
            get { return (Attributes & FolerItemAttributes.AllowCreate) != 0; }
        }

        public bool CanDelete
        {
            get { return (Attributes & FolerItemAttributes.AllowDelete) != 0; }
        }

        public bool CanRename
        {
            get { return (Attributes & FolerItemAttributes.AllowRename) != 0; }
        }

        /// <summary>
        /// Null leaves the tree's own icon for an expanded folder.
        /// </summary>
        public ImageSource ExpandedIcon
        {
            get { return _expandedIcon; }
            set
            {
                _expandedIcon = value;
                OnPropertyChanged("ExpandedIcon");
            }
        }

        /// <summary>
        /// Null leaves the tree's own icon for a collapsed folder.
        /// </summary>
        public ImageSource CollapsedIcon
        {
            get { return _collapsedIcon; }
            set
            {
                _collapsedIcon = value;
                OnPropertyChanged("CollapsedIcon");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
