/*
 * Shows a storage folder hierarchy as a tree whose top level is built from the first two entries
 * of the root description's Folders, which the code calls the user and system roots. When the
 * control is editable, a context menu lets the user create, rename and delete folders. Each
 * FolderTreeNode carries its StorageFolderDescription in TagContent, so edits change the
 * description objects in place and are then sent through the storage manager: a save sends the
 * whole root description as XML, and a delete sends only the removed folder. SetStorageManager
 * must be called before any edit that sends a request, and Initialize builds the tree and restores
 * a selection. Completion of either request raises FolderStructureSavedEvent, and selection
 * changes and node double-clicks are forwarded as SelectedFolderChanged and
 * ApplySelectionCloseDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.AgOlap.Utils;
using garsaNex.UI;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using System.Collections.Generic;

namespace Lanvafen.AgOlap.Controls.Choices
{
    using ContextMenu = garsaNex.UI.Controls.ContextMenu;

    public class FolderChoiceCtrl : AgTreeControlBase, IChoiceControl
    {
        /// <summary>
        /// Rebuilt wholesale by BuildTreeFolder; its selected node is what every menu action and
        /// getter reads.
        /// </summary>
        CustomTree FoldersTree;

        /// <summary>
        /// Expected to hold exactly two folders: index 0 becomes the user root node and index 1 the
        /// system root node. The menu-opening and selection code index both without checking the
        /// count.
        /// </summary>
        public StorageFolderDescription RootFolderDescription;
        public FolderTreeNode RootFolderNodeUser { get; set; }
        public FolderTreeNode RootFolderNodeSystem { get; set; }

        /// <summary>
        /// Node found during a build whose Id matches CurrentFolder. It is reset to null at the
        /// start of each build, and SetSelectedFolderDescription uses it to select and expand that
        /// node.
        /// </summary>
        private FolderTreeNode folderTreeNodeToExpand;
        public StorageFolderDescription CurrentFolder;

        /// <summary>
        /// Null until SetStorageManager is called; SaveFolderStructure and DeleteFolder dereference
        /// it.
        /// </summary>
        private IStorageManager StorageManager { get; set; }
        private StorageContentTypes ContentType { get; set; }
        public string ProjectName { get; set; }

        private StorageActionArgs args;
        public StorageActionArgs StorageActionArgs
        {
            get
            {
                // Created on first use and then reused, so every save and delete overwrites the
                // fields of this same instance before sending it.
                return args ?? (args = new StorageActionArgs());
            }
        }
        /// <summary>
        /// Becomes true on the first selection change and is never set back to false by this class.
        /// </summary>
        public bool IsReadyToSelection { get; private set; }

        public event EventHandler SelectedFolderChanged;

        public event EventHandler<CustomEventArgs<CustomTreeNode>> ApplySelectionCloseDialog;
        /// <summary>
        /// Raised from a double-click on any folder node, passing that node's event args through
        /// unchanged.
        /// </summary>
        protected virtual void OnApplySelectionCloseDialog(CustomEventArgs<CustomTreeNode> e)
        {
            if (ApplySelectionCloseDialog != null)
                ApplySelectionCloseDialog(this, e);
        }

        #region FolderStructureSavedEvent

        /// <summary>
        /// Raised when the storage manager reports completion of either a save or a delete request.
        /// </summary>
        public event EventHandler FolderStructureSavedEvent;
        protected virtual void OnFolderStructureSavedEvent()
        {
            if (FolderStructureSavedEvent != null)
                FolderStructureSavedEvent(this, EventArgs.Empty);
        }
        #endregion

        #region  MenuItems
        private ContextMenu m_ContextMenuTree;
        private MenuItem CreateFolder_ContextMenuItem;
        private MenuItem RenameFolder_ContextMenuItem;
        private MenuItem DeleteFolder_ContextMenuItem;

        /// <summary>
        /// Builds the menu once and caches it. The three item fields stay null until this runs,
        /// which happens only in the constructor when the control is editable.
        /// </summary>
        private ContextMenu GetCurrentContextMenuTree()
        {
            if (m_ContextMenuTree == null)
            {
                m_ContextMenuTree = new ContextMenu();
                m_ContextMenuTree.Opened += new EventHandler(m_ContextMenuTree_Opened);

                CreateFolder_ContextMenuItem = new MenuItem
                {
                    Header = Localization.Createfolder,
                    Icon = UriResources.Images.Folder16
                };
                CreateFolder_ContextMenuItem.Click += new RoutedEventHandler(CreateFolder_ContextMenuItem_Click);
                m_ContextMenuTree.Items.Add(CreateFolder_ContextMenuItem);

                RenameFolder_ContextMenuItem = new MenuItem
                {
                    Header = Localization.Renamefolder,
                    Icon = UriResources.Images.Edit16
                };
                RenameFolder_ContextMenuItem.Click += new RoutedEventHandler(RenameFolder_ContextMenuItem_Click);
                m_ContextMenuTree.Items.Add(RenameFolder_ContextMenuItem);


                DeleteFolder_ContextMenuItem = new MenuItem
                {
                    Header = Localization.Toolbar_DeleteButton_ToolTip,
                    Icon = UriResources.Images.RemoveCross16
                };
                DeleteFolder_ContextMenuItem.Click += new RoutedEventHandler(DeleteFolder_ContextMenuItem_Click);
                m_ContextMenuTree.Items.Add(DeleteFolder_ContextMenuItem);
            }
            return m_ContextMenuTree;
        }

        /// <summary>
        /// Disables rename and delete only for a top-level node whose Id equals the user or system
        /// root Id; every other selection, including none, re-enables both. Example: selecting the
        /// system root gives id == Folders[1].Id, so both items are greyed out.
        /// </summary>
        void m_ContextMenuTree_Opened(object sender, EventArgs e)
        {
            FolderTreeNode node = FoldersTree.GetSelectedNode() as FolderTreeNode;
            StorageFolderDescription selectedDescription = GetSelectedFolderDescription();
            string id = selectedDescription != null ? selectedDescription.Id : null;
            string Id_UserFolder = RootFolderDescription.Folders[0].Id;
            string Id_SysteFolder = RootFolderDescription.Folders[1].Id;
            if (node != null && node.ParrentFolderTreeNode == null)
            {
                if (id == Id_UserFolder || id == Id_SysteFolder)
                {
                    RenameFolder_ContextMenuItem.IsEnabled = false;
                    DeleteFolder_ContextMenuItem.IsEnabled = false;
                    return;
                }
            }
            RenameFolder_ContextMenuItem.IsEnabled = true;
            DeleteFolder_ContextMenuItem.IsEnabled = true;
        }

        /// <summary>
        /// Both branches subscribe the same handler and differ only in whether the dialog opens
        /// prefilled with the default new-folder name. A selection named "[RootFolder]" is treated
        /// like no selection here. The handler adds the folder under the selected node, so with
        /// nothing selected the entered name is not added to the tree.
        /// </summary>
        private void CreateFolder_ContextMenuItem_Click(object sender, EventArgs e)
        {
            var folderDesription = GetSelectedFolderDescription();
            if (folderDesription != null && folderDesription.FolderName != "[RootFolder]")
            {
                FolderEditorDialog folderEditorDlg = new FolderEditorDialog(this);
                folderEditorDlg.FolderNameChangedEvent += new EventHandler<FolderEventArgs>(folderEditorDlg_FolderNameChangedEvent);
                folderEditorDlg.Show(FolderEditorDialog.ConstNewFolderName);
            }
            else
            {
                //Create first level Folder
                FolderEditorDialog folderEditorDlg = new FolderEditorDialog(this);
                folderEditorDlg.FolderNameChangedEvent += new EventHandler<FolderEventArgs>(folderEditorDlg_FolderNameChangedEvent);
                folderEditorDlg.Show();
            }
        }

        /// <summary>
        /// Uses a separate handler, rename_Folder, which changes the selected node instead of
        /// adding one.
        /// </summary>
        private void RenameFolder_ContextMenuItem_Click(object sender, EventArgs e)
        {
            FolderTreeNode selectedFolderTreeNode = FoldersTree.GetSelectedNode() as FolderTreeNode;
            if (selectedFolderTreeNode != null)
            {
                FolderEditorDialog folderEditorDlg = new FolderEditorDialog(this);
                folderEditorDlg.FolderNameChangedEvent += new EventHandler<FolderEventArgs>(rename_Folder);
                folderEditorDlg.Show(selectedFolderTreeNode.Text);
            }
        }
        private void DeleteFolder_ContextMenuItem_Click(object sender, EventArgs e)
        {
            // The confirmation text starts with the selected node's caption; with no node
            // selected there is nothing to delete.
            var selectedNode = FoldersTree.GetSelectedNode();
            if (selectedNode == null)
                return;
            string MsgText = selectedNode.Text;

            // The callback runs after the window closes; any result other than OK leaves the tree
            // untouched.
            LanvafenMessageWindow.Show(this, MsgText + "\r\n" + Localization.DeleteCurrent_Question, Localization.MessageBox_Warning,
                        MessageWindowButtons.OKCancel, (result) =>
                        {
                            if (result.Result != MessageWindowResultKind.OK)
                                return;

                            DeleteFolderIsSelectedIt();
                        });
        }
        #endregion

        #region Methods

        /// <summary>
        /// Holds the Ids of every folder created by the last build, both roots included.
        /// CreateFolderTreeNode fills it and BuildTreeFolder clears it, so folders added or deleted
        /// since the last build are not reflected until the next one.
        /// </summary>
        List<string> foldersId = new List<string>();
        /// <summary>
        /// The context menu, and with it all editing, is attached only when isReadOnly is false;
        /// the default builds a view-only tree.
        /// </summary>
        public FolderChoiceCtrl(bool isReadOnly = true)
        {
            FoldersTree = new CustomTree();

            Grid main = new Grid();
            this.Content = main;
            main.Children.Add(this.FoldersTree);

            FoldersTree.VerticalAlignment = VerticalAlignment.Stretch;
            FoldersTree.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(FilesFoldersTree_SelectedItemChanged);
            if (!isReadOnly)
            {
                ContextMenuService.SetContextMenu(FoldersTree, this.GetCurrentContextMenuTree());
            }
        }

        /// <summary>
        /// Initialize UI
        /// </summary>
        public void Initialize(StorageFolderDescription RootFolder, StorageFolderDescription currentFolder)
        {
            // A null currentFolder makes BuildTreeFolder capture the node selected before the
            // rebuild and reselect it. A non-null folder is instead selected here after the build,
            // so SetSelectedFolderDescription runs once either way.
            CurrentFolder = currentFolder;
            RootFolderDescription = RootFolder;
            BuildTreeFolder(CurrentFolder == null);
            if (CurrentFolder != null)
                this.SetSelectedFolderDescription(CurrentFolder);
        }

        /// <summary>
        /// Answers from foldersId, so a file counts as contained when its FolderId matches any
        /// folder of the last build, at any depth, not only the selected one.
        /// </summary>
        public bool ContainsFileInFolder(StorageFileDescription fileDescription)
        {
            if (fileDescription != null && foldersId.Contains(fileDescription.FolderId))
                return true;

            return false;
        }

        public void SetStorageManager(IStorageManager storageManager, StorageContentTypes contentType, string projectName)
        {
            this.StorageManager = storageManager;
            this.ContentType = contentType;
            this.ProjectName = projectName;
        }

        /// <summary>
        /// Serializes the entire RootFolderDescription, so it must run after the in-memory
        /// descriptions have been changed. The handler is removed before it is added so repeated
        /// saves keep a single subscription; removing with a new delegate instance works because
        /// delegates with the same target and method compare equal.
        /// </summary>
        public void SaveFolderStructure()
        {
            StorageActionArgs.ActionType = StorageActionTypes.SaveFolder;
            StorageActionArgs.ContentType = ContentType;
            StorageActionArgs.ProjectName = ProjectName;
            StorageActionArgs.Content = XmlSerializationUtility.Obj2XmlStr(RootFolderDescription, "Lanvafen.UILibrary.Olap");
            StorageManager.InvokeCompleted -= new EventHandler<Lanvafen.Olap.Core.Common.DataLoaderEventArgs>(StorageManager_InvokeCompleted);
            StorageManager.InvokeCompleted += new EventHandler<Lanvafen.Olap.Core.Common.DataLoaderEventArgs>(StorageManager_InvokeCompleted);
            StorageManager.Invoke(this, XmlSerializationUtility.Obj2XmlStr(StorageActionArgs, "Lanvafen.UILibrary.Olap"), StorageActionArgs);
        }

        /// <summary>
        /// Sends only the deleted folder's description, not the whole structure; the caller removes
        /// it from the in-memory tree first.
        /// </summary>
        public void DeleteFolder(StorageFolderDescription folderDescription)
        {
            StorageActionArgs.ActionType = StorageActionTypes.DeleteFolder;
            StorageActionArgs.ContentType = ContentType;
            StorageActionArgs.ProjectName = ProjectName;
            StorageActionArgs.Content = XmlSerializationUtility.Obj2XmlStr(folderDescription, "Lanvafen.UILibrary.Olap");
            StorageManager.InvokeCompleted -= new EventHandler<Lanvafen.Olap.Core.Common.DataLoaderEventArgs>(StorageManager_InvokeCompleted);
            StorageManager.InvokeCompleted += new EventHandler<Lanvafen.Olap.Core.Common.DataLoaderEventArgs>(StorageManager_InvokeCompleted);
            StorageManager.Invoke(this, XmlSerializationUtility.Obj2XmlStr(StorageActionArgs, "Lanvafen.UILibrary.Olap"), StorageActionArgs);
        }

        /// <summary>
        /// Raises FolderStructureSavedEvent for any completed request without inspecting its
        /// result, so deletes raise it as well.
        /// </summary>
        void StorageManager_InvokeCompleted(object sender, Lanvafen.Olap.Core.Common.DataLoaderEventArgs e)
        {
            OnFolderStructureSavedEvent();
        }

        /// <summary>
        /// Creates the new description under the selected folder, inheriting IsSystem from it
        /// (false when nothing is selected). The new node is linked to its parent both ways:
        /// ParrentFolderTreeNode for expanding and deleting, and ParrentNode for sorting. Its
        /// ancestors are then expanded, it is selected, and the whole structure is saved.
        /// </summary>
        void folderEditorDlg_FolderNameChangedEvent(object sender, FolderEventArgs e)
        {
            StorageFolderDescription selectedFolderDescription = this.GetSelectedFolderDescription();
            FolderTreeNode selelectedTreeNode = FoldersTree.GetSelectedNode() as FolderTreeNode;
            StorageFolderDescription newFolderDescription = new StorageFolderDescription(e.FolderName, selectedFolderDescription, selectedFolderDescription != null && selectedFolderDescription.IsSystem);

            if (selelectedTreeNode != null)
            {
                FolderTreeNode newFolderTreeNode = new FolderTreeNode
                {
                    Text = e.FolderName,
                    TagContent = newFolderDescription,
                    ParrentFolderTreeNode = selelectedTreeNode
                };
                selelectedTreeNode.AddChildNode(newFolderTreeNode);
                newFolderTreeNode.ParrentNode = selelectedTreeNode;
                this.ExpandToRootFolder(newFolderTreeNode);
                newFolderTreeNode.IsSelected = true;
                this.SaveFolderStructure();
            }
        }

        /// <summary>
        /// Updates both the node caption and the tagged description. It then re-sorts the renamed
        /// node's siblings, using the parent's children or the tree's top level for a root node,
        /// and reselects and focuses the node before saving.
        /// </summary>
        void rename_Folder(object sender, FolderEventArgs e)
        {
            FolderTreeNode folderTreeNode = FoldersTree.GetSelectedNode() as FolderTreeNode;
            if (folderTreeNode != null)
            {
                folderTreeNode.Text = e.FolderName;
                GetSelectedFolderDescription().FolderName = e.FolderName;
                
                if (folderTreeNode.ParrentNode != null)
                    (folderTreeNode.ParrentNode as CustomTreeNode).SortChildNodes();
                else
                    FoldersTree.SortChildNodes();
                
                folderTreeNode.IsSelected = true;
                folderTreeNode.Focus();
                SaveFolderStructure();
            }
        }

        /// <summary>
        /// Deletes only a leaf node; a node with child items is left alone and the user gets the
        /// MsgContainingFiles notice. The description is removed from its parent description's
        /// Folders, or from the root's for a top-level node, and the node from its parent node or
        /// the tree. The delete request is sent after that.
        /// </summary>
        private void DeleteFolderIsSelectedIt()
        {
            FolderTreeNode selectedFolderTreeNode = FoldersTree.GetSelectedNode() as FolderTreeNode;
            StorageFolderDescription selectedFolderDescription = this.GetSelectedFolderDescription();
            if (selectedFolderTreeNode != null && selectedFolderTreeNode.Items.Count == 0)
            {
                if (selectedFolderTreeNode.ParrentFolderTreeNode != null)
                {
                    StorageFolderDescription d = selectedFolderTreeNode.ParrentFolderTreeNode.TagContent as StorageFolderDescription;
                    if (d != null)
                        d.Folders.Remove(selectedFolderDescription);

                    selectedFolderTreeNode.ParrentFolderTreeNode.RemoveChildNode(selectedFolderTreeNode);
                }
                else 
                {
                    this.RootFolderDescription.Folders.Remove(selectedFolderDescription);
                    FoldersTree.RemoveChildNode(selectedFolderTreeNode);
                }
                this.DeleteFolder(selectedFolderDescription);
            }
            // Checked after the removal branch, and a node removed there had no items, so at most
            // one of the two branches runs.
            if (selectedFolderTreeNode != null && selectedFolderTreeNode.Items.Count > 0)
            {
                MessageBox.Show(Localization.MsgContainingFiles, Localization.MessageBox_Information, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Marks the control ready before forwarding, so handlers of SelectedFolderChanged already
        /// see IsReadyToSelection as true.
        /// </summary>
        void FilesFoldersTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IsReadyToSelection = true;
            if (SelectedFolderChanged != null)
                SelectedFolderChanged(this, EventArgs.Empty);
        }

        private void newFolderTreeNode_MouseDoubleClick(object sender, CustomEventArgs<CustomTreeNode> e)
        {
            this.OnApplySelectionCloseDialog(e);
        }

        /// <summary>
        /// Returns null when nothing is selected or when the selected node is not a FolderTreeNode
        /// carrying a StorageFolderDescription.
        /// </summary>
        public StorageFolderDescription GetSelectedFolderDescription()
        {
            FolderTreeNode selectedFolder = FoldersTree.GetSelectedNode() as FolderTreeNode;
            if (selectedFolder != null)
            {
                StorageFolderDescription folderDescription = selectedFolder.TagContent as StorageFolderDescription;
                if (folderDescription != null)
                    return folderDescription;
            }
            return null;
        }

        public FolderTreeNode GetSelectedFolder()
        {
            FolderTreeNode selectedFolder = FoldersTree.GetSelectedNode() as FolderTreeNode;
            return selectedFolder;
        }

        /// <summary>
        /// Falls back to CurrentFolder, and with both null selects the system root. A match on a
        /// root Id selects and expands that root, and any deeper match relies on
        /// folderTreeNodeToExpand, which the build set from CurrentFolder. Example: if
        /// CurrentFolder is a grandchild of the user root, neither root Id matches, so the
        /// grandchild is selected and expanded up to the user root.
        /// </summary>
        private void SetSelectedFolderDescription(StorageFolderDescription selected)
        {
            StorageFolderDescription currentFolderDescription = selected ?? CurrentFolder;
            if (currentFolderDescription == null)
            {
                this.RootFolderNodeSystem.IsSelected = true;
                return;
            }
            if (currentFolderDescription.Id == this.RootFolderDescription.Folders[0].Id )
            {
                this.RootFolderNodeUser.IsSelected = true;
                this.RootFolderNodeUser.IsExpanded = true;

            }
            if (currentFolderDescription.Id == this.RootFolderDescription.Folders[1].Id)
            {
                this.RootFolderNodeSystem.IsSelected = true;
                this.RootFolderNodeSystem.IsExpanded = true;
            }
            if (folderTreeNodeToExpand != null)
            {
                folderTreeNodeToExpand.IsSelected = true;
                ExpandToRootFolder(folderTreeNodeToExpand);
            }
        }

        /// <summary>
        /// Expands the node and then each ParrentFolderTreeNode up the chain; the recursion ends at
        /// a root, whose parent link is null.
        /// </summary>
        protected void ExpandToRootFolder(FolderTreeNode folderTreeNode)
        {
            folderTreeNode.IsExpanded = true;
            if (folderTreeNode.ParrentFolderTreeNode != null)
                ExpandToRootFolder(folderTreeNode.ParrentFolderTreeNode);
        }
        #region Build Folder Tree

        /// <summary>
        /// When restoring, the selection is read before the nodes are cleared, because nothing is
        /// left to read afterwards. The tree is rebuilt only when the root description has exactly
        /// two folders; otherwise the previous root nodes, now emptied, are added back.
        /// </summary>
        private void BuildTreeFolder(bool isRestoreSelectedFolder)
        {
            if (isRestoreSelectedFolder)
                CurrentFolder = GetSelectedFolderDescription();

            foldersId.Clear();
            folderTreeNodeToExpand = null;
            if(RootFolderNodeUser != null)
                RootFolderNodeUser.Items.Clear();
            if (RootFolderNodeSystem != null)
                RootFolderNodeSystem.Items.Clear();

            FoldersTree.ClearNodes();
            if (RootFolderDescription != null && RootFolderDescription.Folders.Count == 2)
            {
                RootFolderNodeUser = CreateFolderTreeNode(RootFolderDescription.Folders[0], null);
                RootFolderNodeUser.MouseDoubleClick += new EventHandler<CustomEventArgs<CustomTreeNode>>(newFolderTreeNode_MouseDoubleClick);
                RootFolderNodeUser.IsExpanded = true;
                if (RootFolderDescription.Folders[0].Folders.Count > 0)
                    BuildChildrensFolder(RootFolderNodeUser, RootFolderDescription.Folders[0]);
                
                RootFolderNodeSystem = CreateFolderTreeNode(RootFolderDescription.Folders[1], null);
                RootFolderNodeSystem.MouseDoubleClick += new EventHandler<CustomEventArgs<CustomTreeNode>>(newFolderTreeNode_MouseDoubleClick);
                RootFolderNodeSystem.IsExpanded = true;
                if (RootFolderDescription.Folders[1].Folders.Count > 0)
                    BuildChildrensFolder(RootFolderNodeSystem, RootFolderDescription.Folders[1]);
            }
            if (RootFolderNodeUser != null)
            FoldersTree.AddChildNode(RootFolderNodeUser);
            if (RootFolderNodeSystem != null)
            FoldersTree.AddChildNode(RootFolderNodeSystem);

            if ( isRestoreSelectedFolder)
                SetSelectedFolderDescription(CurrentFolder);
        }

        /// <summary>
        /// Works depth-first: each child gets a node, the double-click handler and both parent
        /// links, and its own children are built before the next sibling. A child whose Id equals
        /// CurrentFolder's becomes folderTreeNodeToExpand, and if several match, the last one wins.
        /// </summary>
        private void BuildChildrensFolder(FolderTreeNode treeNode, StorageFolderDescription folderDescription)
        {
            foreach (StorageFolderDescription childFolderDescription in folderDescription.Folders)
            {
                FolderTreeNode newFolderTreeNode = CreateFolderTreeNode(childFolderDescription, treeNode);
                if (CurrentFolder != null && CurrentFolder.Id == childFolderDescription.Id)
                    folderTreeNodeToExpand = newFolderTreeNode;

                newFolderTreeNode.MouseDoubleClick += new EventHandler<CustomEventArgs<CustomTreeNode>>(newFolderTreeNode_MouseDoubleClick);
                treeNode.AddChildNode(newFolderTreeNode);
                newFolderTreeNode.ParrentNode = treeNode;
                if (childFolderDescription.Folders.Count > 0)
                    BuildChildrensFolder(newFolderTreeNode, childFolderDescription);
            }
        }

        /// <summary>
        /// Records the Id in foldersId as a side effect, so ContainsFileInFolder counts every node
        /// built through here. Top-level nodes pass a null parent, which is how the menu and
        /// ExpandToRootFolder recognize them.
        /// </summary>
        private FolderTreeNode CreateFolderTreeNode(StorageFolderDescription folderDescription, FolderTreeNode parrent)
        {
            foldersId.Add(folderDescription.Id);

            FolderTreeNode folderTreeNode = new FolderTreeNode
            {
                Text = folderDescription.FolderName,
                TagContent = folderDescription,
                ParrentFolderTreeNode = parrent
            };
            return folderTreeNode;
        }

        #endregion Build Folder Tree
        #endregion Methods
    }
}
