/*
 * A tree node bound to one FolderItem. Attach subscribes to the folder's property and
 * child-collection changes and Detach unsubscribes, so one node can be reused for another folder.
 * Children load lazily: a placeholder child makes the node expandable, expanding replaces it with
 * real nodes built by the owning FolderTreeControl, and Unload puts the placeholder back.
 * Child-collection changes, context-menu clicks and expand or collapse are passed on to that
 * control. In-place renaming uses the template's EditBox: EnterEditState stores a callback, and
 * Enter, Escape or focus leaving the node hands it the typed text or the old caption.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.XamlCore;
using garsaNex.XamlCore.PropertyCore;
using garsaNex.XamlCore.XamlExtensions;

namespace Lanvafen.AgOlap.Controls.General
{
    public class FolderTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// The keys stay private so only this class can set the icon and edit state, while the
        /// public DependencyProperty fields below can be read and bound.
        /// </summary>
        private static readonly DependencyPropertyKeyXm ActualIconPropertyKey = DPM.RegisterReadOnly<ImageSource, FolderTreeViewItem>("ActualIcon");
        private static readonly DependencyPropertyKeyXm IsEditStatePropertyKey = DPM.RegisterReadOnly<bool, FolderTreeViewItem>("IsEditState");

        public static readonly DependencyProperty IsEditStateProperty = IsEditStatePropertyKey.DependencyProperty;
        public static readonly DependencyProperty ActualIconProperty = ActualIconPropertyKey.DependencyProperty;

        /// <summary>
        /// Null until the first Attach; Detach unsubscribes but keeps the reference.
        /// </summary>
        private FolderItem _folder;

        private readonly FolderTreeControl _folderTreeControl;
        private TextBox _editBox;
        /// <summary>
        /// Callback from EnterEditState; it receives the typed text on commit or the unchanged
        /// caption on cancel.
        /// </summary>
        private Action<string> _endEditAction;
        /// <summary>
        /// True only when the right-button press on this node captured the mouse; the release is
        /// handled only in that case.
        /// </summary>
        private bool _hasCapture;
        private TreeViewItem _lazyLoadItem;

        public FolderTreeViewItem(FolderTreeControl folderTreeControl)
        {
            _folderTreeControl = folderTreeControl;

            DefaultStyleKey = typeof(FolderTreeViewItem);

            // With no folder yet, UpdateIcon does nothing and the header becomes an empty string.
            UpdateIcon();
            UpdateHeader();
        }
        /// <summary>
        /// Stops listening to the current folder and resets load and expansion state so the node
        /// can be attached again; setting IsExpanded false runs OnCollapsed if the node was
        /// expanded. Items are left as they are.
        /// </summary>
        internal void Detach()
        {
            if (_folder == null)
            {
                return;
            }

            _folder.PropertyChanged -= FolderOnPropertyChanged;
            _folder.ChildFolders.CollectionChanged -= ChildFoldersOnCollectionChanged;

            IsLoaded = false;
            IsExpanded = false;
        }

        /// <summary>
        /// Does not unsubscribe from a previous folder, so Detach must come first when a node is
        /// reused.
        /// </summary>
        internal void Attach(FolderItem folder)
        {
            _folder = folder;

            _folder.PropertyChanged += FolderOnPropertyChanged;

            _folder.ChildFolders.CollectionChanged += ChildFoldersOnCollectionChanged;
            // A folder with children gets only the placeholder, which gives the node an expander;
            // real child nodes wait for EnsureLoaded. A childless folder counts as loaded at once.
            if (_folder.ChildFolders.Any())
            {
                Items.Add(LazyLoadItem);
            }
            else
            {
                IsLoaded = true;
            }

            UpdateIcon();
            UpdateHeader();
        }
        private TreeViewItem LazyLoadItem
        {
            // One placeholder instance per node, created on first use and added again by each
            // Unload.
            get { return _lazyLoadItem ?? (_lazyLoadItem = new TreeViewItem()); }
        }

        /// <summary>
        /// True when Items holds the real child nodes, or when there are no children to load.
        /// </summary>
        internal bool IsLoaded { get; private set; }

        public bool IsEditState
        {
            get { return (bool)GetValue(IsEditStateProperty); }
            private set { this.SetValue(IsEditStatePropertyKey, value); }
        }

        public FolderItem Folder
        {
            get { return _folder; }
        }

        public ImageSource ActualIcon
        {
            get { return (ImageSource)GetValue(ActualIconProperty); }
            private set { this.SetValue(ActualIconPropertyKey, value); }
        }

        #region Events

        private void ChildFoldersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps the tree in step with the folder's children through the owning control;
            // Replace is handled as a removal followed by an addition.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    _folderTreeControl.OnFoldersAdded(Folder, e.NewItems.Cast<FolderItem>().ToList());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    _folderTreeControl.OnFoldersRemoved(Folder, e.OldItems.Cast<FolderItem>().ToList());
                    break;
                case NotifyCollectionChangedAction.Replace:
                    _folderTreeControl.OnFoldersRemoved(Folder, e.OldItems.Cast<FolderItem>().ToList());
                    _folderTreeControl.OnFoldersAdded(Folder, e.NewItems.Cast<FolderItem>().ToList());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    _folderTreeControl.Reset();
                    break;
                // Move, the only action not listed above, ends here and throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnApplyTemplate()
        {
            // Handlers on the previous template's edit box are removed before the template is
            // rebuilt, so the old box no longer drives editing.
            if (_editBox != null)
            {
                _editBox.LostFocus -= EditBoxOnLostFocus;
                _editBox.GotFocus -= EditBoxOnGotFocus;
                _editBox.KeyDown -= EditBoxOnKeyDown;
            }

            base.OnApplyTemplate();

            // Null when the template has no part of that name; a part of another type makes this
            // cast throw.
            _editBox = (TextBox)GetTemplateChild("EditBox");

            // Edit state can be entered before the template exists; the box is filled and focused
            // once it does.
            if (IsEditState)
            {
                InitializeEditBox();
            }

            // LostFocus is not hooked here; EditBoxOnGotFocus adds it only while editing.
            if (_editBox != null)
            {
                _editBox.GotFocus += EditBoxOnGotFocus;
                _editBox.KeyDown += EditBoxOnKeyDown;
            }
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // With tab stops disabled on the tree, the base focus handling is skipped.
            if (_folderTreeControl.DisableTabStop)
                return;

            base.OnGotFocus(e);
        }
        private void EditBoxOnGotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all lets typing replace the whole caption; EndEdit and CancelEdit remove
            // the LostFocus hook again.
            if (IsEditState)
            {
                _editBox.SelectAll();
                _editBox.LostFocus += EditBoxOnLostFocus;
            }
        }

        /// <summary>
        /// Enter commits and Escape restores the current caption; F2 and Delete keep their meaning
        /// in the text box alone. The listed keys are marked handled so the tree does not also act
        /// on them. All other keys reach the text box.
        /// </summary>
        private void EditBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            switch (e.Key)
            {
                case Key.Enter:
                    EndEdit(true);
                    break;
                case Key.Escape:
                    CancelEdit(true);
                    break;
                case Key.F2:
                    break;
                case Key.Delete:
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void EditBoxOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // If focus has left the node entirely, as FocusHelper reports, the edit commits with
            // the typed text without pulling focus back; otherwise focus moved within the node and
            // is sent back to the editor.
            if (!FocusHelper.HasFocus(this))
            {
                EndEdit(false);
                return;
            }

            FocusEditor();
        }
        private void FocusEditor()
        {
            if (IsEditState && _editBox != null)
            {
                // Queued on the dispatcher instead of called directly, so the focus call runs
                // after the current event has finished.
                Dispatcher.BeginInvoke(() => _editBox.Focus());
            }
        }
        #endregion
        /// <summary>
        /// The callback is stored before IsEditState is set, since every way of ending the edit
        /// calls it.
        /// </summary>
        internal void EnterEditState(Action<string> onEndEdit)
        {
            _endEditAction = onEndEdit;
            IsEditState = true;
            // Does nothing until the template has supplied the box; OnApplyTemplate repeats this
            // step then.
            InitializeEditBox();
        }
        private void InitializeEditBox()
        {
            if (_editBox == null)
            {
                return;
            }

            _editBox.Text = Folder.Caption;
            FocusEditor();
        }
        /// <summary>
        /// Hands the callback the folder's current caption, so the caller hears the edit end even
        /// when nothing changed; focus true, as after Escape, returns keyboard focus to the node.
        /// </summary>
        private void CancelEdit(bool focus)
        {
            if (!IsEditState)
            {
                return;
            }
            _endEditAction(Folder.Caption);
            IsEditState = false;
            _editBox.LostFocus -= EditBoxOnLostFocus;
            if (focus)
            {
                Focus();
            }
        }
        /// <summary>
        /// Passes the typed text to the callback and clears it; the IsEditState guard means a
        /// commit by Enter followed by a focus change calls it only once.
        /// </summary>
        private void EndEdit(bool focus)
        {
            if (!IsEditState)
            {
                return;
            }
            _endEditAction(_editBox.Text);
            _endEditAction = null;
            IsEditState = false;
            _editBox.LostFocus -= EditBoxOnLostFocus;
            if (focus)
            {
                Focus();
            }
        }
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // A failed capture returns at once and leaves the event unhandled, and the later
            // release is then ignored.
            _hasCapture = CaptureMouse();

            if (!_hasCapture)
            {
                return;
            }

            e.Handled = true;

            // Selecting on press makes the node under the pointer the selected one when the menu
            // opens on release.
            IsSelected = true;
        }
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            if (!_hasCapture)
            {
                return;
            }
            _hasCapture = false;
            ReleaseMouseCapture();

            // The owning control shows the menu for this node after capture is released.
            _folderTreeControl.ShowContextMenu(this);

            e.Handled = true;
        }
        private void FolderOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as strings; any other property change is ignored.
            switch (e.PropertyName)
            {
                case "ExpandedIcon":
                case "CollapsedIcon":
                    UpdateIcon();
                    break;
                case "Caption":
                    UpdateHeader();
                    break;
            }
        }

        private void UpdateHeader()
        {
            Header = Folder != null ? Folder.Caption : string.Empty;
        }
        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);

            // Children are built only on the first expand after Attach or Unload; later expands
            // find IsLoaded true and keep them.
            UpdateIcon();

            _folderTreeControl.OnExpanded(this);

            EnsureLoaded();
        }
        /// <summary>
        /// Drops the built child nodes through the control and, if the folder still has children,
        /// restores the placeholder so the next expand rebuilds them.
        /// </summary>
        internal void Unload()
        {
            if (!IsLoaded)
            {
                return;
            }

            _folderTreeControl.ClearItems(Items);

            if (Folder.ChildFolders.Any())
            {
                Items.Add(LazyLoadItem);
                IsLoaded = false;
            }
            else
            {
                IsLoaded = true;
            }
        }

        internal void EnsureLoaded()
        {
            // Also returns while no folder is attached.
            if (IsLoaded || Folder == null)
            {
                return;
            }

            // Clear removes the placeholder before the real nodes are added.
            Items.Clear();
            _folderTreeControl.CreateFolderItems(Items, Folder.ChildFolders, true);

            IsLoaded = true;
        }
        internal void UpdateIcon()
        {
            if (_folder == null)
            {
                return;
            }

            // A folder's own icon wins over the control's default for the same state: an expanded
            // node whose folder has a null ExpandedIcon shows the control's ExpandedIcon.
            ActualIcon = IsExpanded
                ? _folder.ExpandedIcon ?? _folderTreeControl.ExpandedIcon
                : _folder.CollapsedIcon ?? _folderTreeControl.CollapsedIcon;
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);

            UpdateIcon();

            // Collapsing keeps the loaded children; only Unload or Detach changes load state.
            _folderTreeControl.OnCollapsed(this);
        }

        /// <summary>
        /// Leaves edit state as Escape does, but without moving focus to the node.
        /// </summary>
        internal void ExitEditState()
        {
            CancelEdit(false);
        }
    }
}
