/*
 * Shows a hierarchy of folder objects as a tree and turns context-menu choices into create, rename
 * and delete request events for the host to handle. Setting the root folder, toggling ShowRoot or
 * applying the template rebuilds the top-level nodes; nodes come from a pool, are bound to a
 * folder when taken and unbound when returned. Callers report model changes through OnFoldersAdded
 * and OnFoldersRemoved, which patch expanded nodes in place and unload collapsed ones. Selection
 * flows both ways between the tree and SelectedFolder, and an in-progress rename is cancelled when
 * selection moves, clears, or a node expands or collapses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore;
using garsaNex.XamlCore.CommandCore;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using garsaNex.Core;

namespace Lanvafen.AgOlap.Controls.General
{
    public class FolderTreeControl : Control
    {
        #region Dependency properties

        public static readonly DependencyProperty RootFolderProperty = DPM.Register<RootFolderItem, FolderTreeControl>(
            "RootFolder",
            f => f.OnRootFolderChanged);

        public static readonly DependencyProperty ExpandedIconProperty = DPM.Register<ImageSource, FolderTreeControl>(
            "ExpandedIcon",
            f => f.UpdateIcons);

        public static readonly DependencyProperty CollapsedIconProperty = DPM.Register<ImageSource, FolderTreeControl>(
            "CollapsedIcon",
            f => f.UpdateIcons);

        public static readonly DependencyProperty SelectedFolderProperty = DPM.Register<FolderItem, FolderTreeControl>(
            "SelectedFolder",
            f => f.OnSelectedFolderChanged);

        public static readonly DependencyProperty ShowRootProperty = DPM.Register<bool, FolderTreeControl>(
            "ShowRoot",
            f => f.OnShowRootChanged);

        #endregion

        #region Events

        public event EventHandler<FolderActionRequestEventArgs> CreateFolderRequest;
        public event EventHandler<FolderActionRequestEventArgs> DeleteFolderRequest;
        public event EventHandler<FolderActionRequestEventArgs> RenameFolderRequest;

        #endregion

        #region Private and internal members

        /// <summary>
        /// One menu serves every node; its commands act on whatever ContextItem holds when a menu
        /// entry is chosen.
        /// </summary>
        private readonly DropDownMenu _contextMenu;
        private readonly RelayCommand _createCommand;
        private readonly RelayCommand _deleteCommand;
        private readonly garsaNex.UI.Controls.DropDownControlHost _menuHost;
        private readonly RelayCommand _renameCommand;
        /// <summary>
        /// Nodes are reused rather than recreated; GetTreeViewItem takes one and binds it,
        /// ReleaseTreeViewItem unbinds it and returns it.
        /// </summary>
        private readonly ObjectPool<FolderTreeViewItem> _treeViewItemPool;
        /// <summary>
        /// Set by ShowContextMenu and never cleared afterwards, so it keeps pointing at the last
        /// node whose menu was opened.
        /// </summary>
        private FolderTreeViewItem _contextItem;
        /// <summary>
        /// Non-null only while a rename started by RenameFolder is in progress; CancelRename uses
        /// it to end that edit.
        /// </summary>
        private FolderTreeViewItem _editFolderItem;
        private Panel _rootGrid;
        private FolderTreeView _treeView;

        #endregion

        public FolderTreeControl()
        {
            DefaultStyleKey = typeof (FolderTreeControl);
            // The factory passes this control to each new node, so nodes can reach the internal
            // callbacks such as ShowContextMenu and OnExpanded.
            _treeViewItemPool = new ObjectPool<FolderTreeViewItem>(CreateFolderItem);

            _createCommand = new RelayCommand(CreateFolderCommand, CanExecuteCreateFolderCommand);
            _renameCommand = new RelayCommand(RenameFolderCommand, CanExecuteRenameFolderCommand);
            _deleteCommand = new RelayCommand(DeleteFolderCommand, CanExecuteDeleteFolderCommand);

            _contextMenu = new DropDownMenu
                               {
                                   Items =
                                       {
                                           new MenuItem
                                               {
                                                   Header = Localization.FolderCreate,
                                                   Command = _createCommand,
                                                   Icon = UriResources.GetImage("/lanvafen.olap;component/Controls/Images/Add_Folder.png")
                                               },
                                           new MenuItem
                                               {
                                                   Header = Localization.FolderRename,
                                                   Command = _renameCommand,
                                                   Icon = UriResources.GetImage("/lanvafen.olap;component/Controls/Images/rename_folder_2.png")
                                               },
                                           new MenuItem
                                               {
                                                   Header = Localization.FolderDelete,
                                                   Command = _deleteCommand,
                                                   Icon = UriResources.GetImage("/lanvafen.olap;component/Controls/Images/delete_Folder.png")
                                               }
                                       }
                               };

            // The host wraps the menu so OnApplyTemplate can put it into the template's Root
            // panel.
            _menuHost = new DropDownControlHost
                            {
                                DropDownControl = _contextMenu
                            };
        }
        
        public bool ShowRoot
        {
            get { return (bool) GetValue(ShowRootProperty); }
            set { SetValue(ShowRootProperty, value); }
        }

        /// <summary>
        /// The setter refreshes all three commands so the menu entries enable or disable for the
        /// newly targeted node before the menu is shown.
        /// </summary>
        protected virtual FolderTreeViewItem ContextItem
        {
            get { return _contextItem; }
            set
            {
                _contextItem = value;
                _createCommand.UpdateCanExecuteState();
                _renameCommand.UpdateCanExecuteState();
                _deleteCommand.UpdateCanExecuteState();
            }
        }

        public FolderItem SelectedFolder
        {
            get { return (FolderItem) GetValue(SelectedFolderProperty); }
            set { SetValue(SelectedFolderProperty, value); }
        }

        public ImageSource ExpandedIcon
        {
            get { return (ImageSource) GetValue(ExpandedIconProperty); }
            set { SetValue(ExpandedIconProperty, value); }
        }

        public ImageSource CollapsedIcon
        {
            get { return (ImageSource) GetValue(CollapsedIconProperty); }
            set { SetValue(CollapsedIconProperty, value); }
        }

        public RootFolderItem RootFolder
        {
            get { return (RootFolderItem) GetValue(RootFolderProperty); }
            set { SetValue(RootFolderProperty, value); }
        }

        internal bool DisableTabStop { get; set; }

        /// <summary>
        /// With no ContextItem all three commands report false, so the menu is disabled until a
        /// node has opened it.
        /// </summary>
        protected virtual bool CanExecuteDeleteFolderCommand()
        {
            return ContextItem != null && ContextItem.Folder.CanDelete;
        }

        protected virtual bool CanExecuteRenameFolderCommand()
        {
            return ContextItem != null && ContextItem.Folder.CanRename;
        }

        protected virtual bool CanExecuteCreateFolderCommand()
        {
            return ContextItem != null && ContextItem.Folder.CanCreate;
        }

        /// <summary>
        /// A null value is ignored and the tree keeps its current selection; a folder whose node is
        /// not found, for example under an unloaded node, changes nothing. The IsSelected check
        /// stops a loop with TreeViewOnSelectedItemChanged, which sets SelectedFolder in turn.
        /// </summary>
        protected virtual void OnSelectedFolderChanged()
        {
            if (SelectedFolder == null)
                return;

            var treeViewItem = FindFolderTreeViewItem(SelectedFolder);

            if (treeViewItem != null && !treeViewItem.IsSelected)
                treeViewItem.IsSelected = true;
        }

        /// <summary>
        /// Only nodes reachable through loaded parents are refreshed, since VisitFolderItems does
        /// not descend into unloaded ones; the visitor returns true so the walk never stops early.
        /// </summary>
        private void UpdateIcons()
        {
            VisitFolderItems(f =>
                                 {
                                     f.UpdateIcon();
                                     return true;
                                 });
        }

        internal void OnFoldersAdded(FolderItem parent, List<FolderItem> added)
        {
            var parentFolderTreeViewItem = FindFolderTreeViewItem(parent);

            // A parent that has no node, or sits under an unloaded node, needs no update.
            if (parentFolderTreeViewItem == null)
                return;

            //Если папка свернута, просто делает треубемый участок памяти свободным
            if (!parentFolderTreeViewItem.IsExpanded)
            {
                parentFolderTreeViewItem.Unload();
            }
            else // Если папка развернута, просто добавляет новые дочерние
            {
                // Passing false keeps the existing children and merges the new ones in, re-sorting
                // all of them by caption.
                CreateFolderItems(parentFolderTreeViewItem.Items, added, false);
                parentFolderTreeViewItem.IsExpanded = true;
            }
        }

        internal void OnFoldersRemoved(FolderItem parent, List<FolderItem> removed)
        {
            var parentFolderTreeViewItem = FindFolderTreeViewItem(parent);

            if (parentFolderTreeViewItem == null)
                return;

            // A collapsed parent is unloaded instead of having each removed child taken out.
            if (!parentFolderTreeViewItem.IsExpanded)
            {
                parentFolderTreeViewItem.Unload();
            }
            else
            {
                // The set gives constant-time lookups while scanning every child.
                var set = new HashSet<FolderItem>(removed);

                int index = -1;

                // Index i is stepped back after each removal so the next child, which shifts into
                // slot i, is not skipped. If the selected child is removed, index points at the
                // sibling before it in the shrinking list.
                for (int i = 0; i < parentFolderTreeViewItem.Items.Count; i++)
                {
                    var folderTreeViewItem = (FolderTreeViewItem) parentFolderTreeViewItem.Items[i];

                    if (set.Contains(folderTreeViewItem.Folder))
                    {
                        if (folderTreeViewItem.IsSelected)
                            index = i - 1;

                        ReleaseTreeViewItem(folderTreeViewItem);

                        parentFolderTreeViewItem.Items.RemoveAt(i);

                        i--;
                    }
                }

                // Example: children A, B, C with B selected and removed at i 1 give index 0, so A
                // becomes selected. If A and B are both removed, B is found at slot 0, index
                // becomes -1, ElementAtOrDefault returns null and nothing is reselected.
                var nextSelection = parentFolderTreeViewItem.Items.Cast<object>().ElementAtOrDefault(index) as FolderTreeViewItem;

                if (nextSelection != null)
                    nextSelection.IsSelected = true;
            }
        }

        private void RenameFolderCommand()
        {
            OnRenameRequest(ContextItem.Folder);
        }

        private void DeleteFolderCommand()
        {
            OnDeleteRequest(ContextItem.Folder);
        }

        private void CreateFolderCommand()
        {
            OnCreateRequest(ContextItem.Folder);
        }

        /// <summary>
        /// Adapts a visitor without a result into one that always continues, so every folder is
        /// visited.
        /// </summary>
        protected void VisitFolders(Action<FolderItem> folderVisitor)
        {
            VisitFolders(f =>
                             {
                                 folderVisitor(f);
                                 return true;
                             });
        }

        protected void VisitFolders(Func<FolderItem, bool> folderVisitor)
        {
            VisitFolders(folderVisitor, RootFolder);
        }

        /// <summary>
        /// Walks the model depth first with an explicit stack instead of recursion. Children are
        /// pushed in order, so the last child is visited first among siblings. A visitor returning
        /// false stops the whole walk, not just that branch; a null start folder visits nothing.
        /// </summary>
        protected void VisitFolders(Func<FolderItem, bool> folderVisitor, FolderItem item)
        {
            if (item == null)
                return;

            var stack = new Stack<FolderItem>();

            stack.Push(item);

            while (stack.Any())
            {
                var folder = stack.Pop();

                if (!folderVisitor(folder))
                    break;

                foreach (var subFolder in folder.ChildFolders)
                    stack.Push(subFolder);
            }
        }

        /// <summary>
        /// Walks the tree's nodes the same way as VisitFolders but starts from every top-level
        /// node. Children of a node are pushed only when it is loaded, so folders whose nodes were
        /// never created or were unloaded are never reached.
        /// </summary>
        private void VisitFolderItems(Func<FolderTreeViewItem, bool> folderVisitor)
        {
            if (_treeView == null)
                return;

            var stack = new Stack<FolderTreeViewItem>(_treeView.Items.Cast<FolderTreeViewItem>());

            while (stack.Any())
            {
                var folderItem = stack.Pop();

                if (!folderVisitor(folderItem))
                    break;

                if (folderItem.IsLoaded)
                {
                    foreach (var subFolderItem in folderItem.Items.Cast<FolderTreeViewItem>())
                        stack.Push(subFolderItem);
                }
            }
        }

        /// <summary>
        /// Matches by reference, not by equality, and stops at the first hit; returns null when the
        /// folder has no reachable node.
        /// </summary>
        internal protected FolderTreeViewItem FindFolderTreeViewItem(FolderItem folder)
        {
            FolderTreeViewItem result = null;

            VisitFolderItems(f =>
                                 {
                                     if (!ReferenceEquals(f.Folder, folder))
                                         return true;

                                     result = f;
                                     return false;
                                 });

            return result;
        }

        /// <summary>
        /// Stores the node being edited so selection changes, expanding and collapsing can cancel
        /// the edit; a folder with no reachable node is ignored and onEndEdit is not called.
        /// </summary>
        public void RenameFolder(FolderItem folder, Action<string> onEndEdit)
        {
            _editFolderItem = FindFolderTreeViewItem(folder);

            if (_editFolderItem == null)
                return;

            _editFolderItem.EnterEditState(n =>
                                               {
                                                   // Cleared before calling back so the handler sees no
                                                   // rename in progress.
                                                   _editFolderItem = null;
                                                   onEndEdit(n);
                                               });
        }

        private void OnRootFolderChanged()
        {
            UpdateFolderView();
        }

        /// <summary>
        /// With clear set, existing nodes and their descendants go back to the pool first;
        /// otherwise they are kept and the new ones are added to them.
        /// </summary>
        internal void CreateFolderItems(ItemCollection itemCollection, IEnumerable<FolderItem> folders, bool clear = true)
        {
            if (clear)
                ClearItems(itemCollection);

            // The working list is built before the collection is emptied, because the kept nodes
            // must be read out of it first.
            var treeViewItems = clear
                                    ? new List<FolderTreeViewItem>()
                                    : itemCollection.Cast<FolderTreeViewItem>().ToList();

            treeViewItems.AddRange(folders.Select(GetTreeViewItem));

            // Clearing and re-adding puts the merged nodes in caption order; for example existing
            // Beta plus added Alpha becomes Alpha, Beta. Kept nodes are only removed and re-added
            // here, not released.
            itemCollection.Clear();
            itemCollection.AddRange(treeViewItems.OrderBy(f => f.Folder.Caption));
        }

        /// <summary>
        /// Children are released before their parent, depth first, so every node in the subtree
        /// returns to the pool.
        /// </summary>
        internal void ClearItems(ItemCollection itemCollection)
        {
            foreach (FolderTreeViewItem x in itemCollection.Cast<FolderTreeViewItem>())
            {
                if (x.Items.Count > 0)
                    ClearItems(x.Items);

                ReleaseTreeViewItem(x);
            }
            // The collection is emptied only after the loop, since removing items during the
            // enumeration would break it.
            itemCollection.Clear();
        }

        /// <summary>
        /// The node is unbound from its folder before it can be handed out again.
        /// </summary>
        private void ReleaseTreeViewItem(FolderTreeViewItem treeViewItem)
        {
            treeViewItem.Detach();
            _treeViewItemPool.Release(treeViewItem);
        }

        private FolderTreeViewItem GetTreeViewItem(FolderItem folderItem)
        {
            var result = _treeViewItemPool.GetObject();
            result.Attach(folderItem);
            return result;
        }

        private void OnShowRootChanged()
        {
            UpdateFolderView();
        }

        /// <summary>
        /// Does nothing until the template has supplied the tree; OnApplyTemplate calls this again
        /// once it has.
        /// </summary>
        private void UpdateFolderView()
        {
            if (_treeView == null)
                return;

            _treeView.Items.Clear();

            if (RootFolder == null)
                return;

            // ShowRoot true gives a single top-level node for the root; false puts the root's
            // children at the top level instead.
            CreateFolderItems(_treeView.Items, ShowRoot ? (IEnumerable<FolderItem>)new FolderItem[] {RootFolder} : RootFolder.ChildFolders);
        }

        private FolderTreeViewItem CreateFolderItem()
        {
            return new FolderTreeViewItem(this);
        }

        /// <summary>
        /// Unhooking the old tree and taking the menu host out of the old panel first keeps a
        /// repeated template application from subscribing twice or leaving the host parented to two
        /// panels.
        /// </summary>
        public override void OnApplyTemplate()
        {
            if (_treeView != null)
                _treeView.SelectedItemChanged -= TreeViewOnSelectedItemChanged;

            if (_rootGrid != null)
                _rootGrid.Children.Remove(_menuHost);

            base.OnApplyTemplate();
            _treeView = (FolderTreeView) GetTemplateChild("TreeView");
            _rootGrid = (Panel) GetTemplateChild("Root");

            if (_treeView != null)
                _treeView.SelectedItemChanged += TreeViewOnSelectedItemChanged;

            if (_rootGrid != null)
                _rootGrid.Children.Add(_menuHost);

            // Nodes can only be built once the template's tree exists, so the view is rebuilt
            // here.
            UpdateFolderView();
        }

        private void TreeViewOnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A cleared selection leaves SelectedFolder unchanged but still ends any rename.
            if (_treeView.SelectedItem == null)
            {
                CancelRename();
                return;
            }

            SelectedFolder = ((FolderTreeViewItem) _treeView.SelectedItem).Folder;

            // Selecting the node being renamed keeps the edit going; selecting any other node
            // cancels it.
            if (!ReferenceEquals(_editFolderItem, _treeView.SelectedItem))
                CancelRename();
        }

        private void CancelRename()
        {
            if (_editFolderItem != null)
                _editFolderItem.ExitEditState();
        }

        /// <summary>
        /// ContextItem is set before opening so the commands' enabled states match this node when
        /// the menu appears.
        /// </summary>
        internal void ShowContextMenu(FolderTreeViewItem folderTreeViewItem)
        {
            ContextItem = folderTreeViewItem;
            _contextMenu.IsOpen = true;
        }

        /// <summary>
        /// The event only asks the host to act; this control does not change the folder model
        /// itself.
        /// </summary>
        protected virtual void OnDeleteRequest(FolderItem folder)
        {
            var handler = DeleteFolderRequest;

            if (handler != null)
                handler(this, new FolderActionRequestEventArgs(folder));
        }

        protected virtual void OnCreateRequest(FolderItem folder)
        {
            var handler = CreateFolderRequest;

            if (handler != null)
                handler(this, new FolderActionRequestEventArgs(folder));
        }

        protected virtual void OnRenameRequest(FolderItem folder)
        {
            var handler = RenameFolderRequest;

            if (handler != null)
                handler(this, new FolderActionRequestEventArgs(folder));
        }

        /// <summary>
        /// These internal wrappers let nodes raise the request events through the protected virtual
        /// methods, so subclass overrides still apply.
        /// </summary>
        internal void OnDeleteRequestInt(FolderItem folder)
        {
            OnDeleteRequest(folder);
        }

        internal void OnCreateRequestInt(FolderItem folder)
        {
            OnCreateRequest(folder);
        }

        internal void OnRenameRequestInt(FolderItem folder)
        {
            OnRenameRequest(folder);
        }

        /// <summary>
        /// Expanding or collapsing any node ends a rename in progress, whichever node is being
        /// edited.
        /// </summary>
        internal void OnExpanded(FolderTreeViewItem folderTreeViewItem)
        {
            CancelRename();
        }

        internal void OnCollapsed(FolderTreeViewItem folderTreeViewItem)
        {
            CancelRename();
        }

        /// <summary>
        /// Rebuilds the top-level nodes from RootFolder and ShowRoot, as a root change does.
        /// </summary>
        internal void Reset()
        {
            UpdateFolderView();
        }
    }

    public class FolderTreeView : TreeView
    {
        /// <summary>
        /// Not calling the base skips TreeView's own handling when focus is lost.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            //Предотвращает сброс выбранного узла при потере фокуса
        }
    }
}
